/*
 * Runs the spell book and the equipped-spell slots of the spells dialog. init builds the equip
 * slots and the paged book entries once. updateData then fills both from the player's research
 * levels and equipped list, and shows page 1. Drag and drop passes through startDragging,
 * setSelectedSlot and finishDragging, which share _dragging, _currSelected and the moving spell's
 * type and slot index. finishDragging changes the equipped data and refreshes only the affected
 * slots and entries.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using TMPro;

using SimpleJSON;

public class GUISpellSelection : MonoBehaviour{

	public GUISpellElemnt _prefab;
	private GUISpellDialog _spellDialog;

	private GameObject [] _pages;
	private UIList _currentPage;

	private SpellModel [] spells;
	
	private Transform _mainParent;

	private SpellHouse _spellHouse;
	private SpellEquipped _spellEquiped;
	
	/// <summary>
	/// Keyed by type. Each entry is created without a model and gets its data in updateData.
	/// </summary>
	private Dictionary<TID, GUISpellElemnt> _spellElemnts; //one instance of every spell
	private List<GUISpellEquipElemnt> _equipElements;

	private TextMeshProUGUI _pageText;
	private int currentPage;
	private int numPages;

	//drag and drop the spells
	private bool _dragging;
	private GameObject _dragGraphics;
	private GUISpellSlot _currSelected;
	private GUISpellDrag _spellDrag;

	//move equipped one
	private bool _movingOneEquipped;
	private TID _TIDMoving;
	private int _indexMoving;

	private int _elemntPerPage = 6;
	private int _spellForBattle = 3;

	public void init(GUISpellDialog spellDialog){
		_spellDialog = spellDialog;

		_spellElemnts = new Dictionary<TID, GUISpellElemnt>();

		_mainParent = transform.Find("SpellBook/SpellPages");
		_pageText = transform.Find("Pages/PageIndex").GetComponent<TextMeshProUGUI>();

		_equipElements = new List<GUISpellEquipElemnt>();

		// The field default of 3 is replaced before the slots are built, so up to four slots are
		// searched.
		_spellForBattle = 4;
		generateSpellsEquipped();
		generateSpells();

		_dragGraphics = transform.Find("Draggable").gameObject;
		_dragGraphics.SetActive(false);

		_spellDrag = transform.Find("DragSpell").GetComponent<GUISpellDrag>();
		_spellDrag.init(this);
		_spellDrag.gameObject.SetActive(false);
	}

	public void generateSpells(){
		int counter = 0;
		int numPageCurrent = 0;

		int elemntPerRow = 2;
		int distanceBetwenElements = 10;

		// filters
		// get a list with ids all spells. this is for filter after with the original levels for each of just to have one of each spell
		HashSet<TID> firstLevelSpells = new HashSet<TID>();
		// The set keeps one type per spell, so each spell gets a single book entry; the order of
		// the entries follows the set's enumeration.
		foreach (SpellModel spell in BaseModel<SpellModel>.getAllExcelRowsFirstLevel()) {
			if (spell.ShowInResearchLab){
				firstLevelSpells.Add(spell.TID);
			}
		}
		// pages
		numPages = firstLevelSpells.Count / _elemntPerPage + 1;
		_pages = new GameObject[numPages];

		//page 1
		_pages[numPageCurrent] = new GameObject("Page0"+(numPageCurrent+1));
		_pages[numPageCurrent].AddComponent<RectTransform>();
		_currentPage = _pages[numPageCurrent].AddComponent<UIList>();
		_currentPage.setNumPerColumns(elemntPerRow);
		_currentPage.setSpaceBetweenElements(distanceBetwenElements);
		Transform pageTransform = _pages[numPageCurrent].transform;
		pageTransform.SetParent(_mainParent);
		pageTransform.localPosition = Vector3.zero;
		pageTransform.localScale = Vector3.one;
		numPageCurrent++;

		SpellModel infoSpell;
		int level;
        foreach (TID tid in firstLevelSpells)
        {
            // Book entries are built at level 1, and the real research levels are applied later by
            // updateAllSpells.
            level = 1;
            infoSpell = BaseModel<SpellModel>.getByTID(tid, level);
            generateSingleSpell(infoSpell,counter++,_elemntPerPage,pageTransform);

            // After every sixth spell, the current page is laid out and a new page is started.
            if (counter % _elemntPerPage == 0){
                //end of page
                _currentPage.Reposition(true);

                //new page
                _pages[numPageCurrent] = new GameObject("Page0" + (numPageCurrent + 1));
                _pages[numPageCurrent].AddComponent<RectTransform>();
                _currentPage = _pages[numPageCurrent].AddComponent<UIList>();
                _currentPage.setNumPerColumns(elemntPerRow);
                _currentPage.setSpaceBetweenElements(distanceBetwenElements);
                pageTransform = _pages[numPageCurrent].transform;
                pageTransform.SetParent(_mainParent);
                pageTransform.localPosition = Vector3.zero;
                pageTransform.localScale = Vector3.one;
                numPageCurrent++;
            }
        }

		// Last page reposition
		_currentPage.Reposition(true);
	}

	private void generateSingleSpell(SpellModel model, int index, int elemntPerPage, Transform parent){
		// Dictionary.Add throws on a duplicate type, which the set above prevents.
		GUISpellElemnt spell = Instantiate(_prefab) as GUISpellElemnt;
		spell.transform.SetParent(parent);
		spell.transform.localScale = Vector3.one;
		spell.init(this);
		_spellElemnts.Add(model.TID, spell);
	}

	private void generateSpellsEquipped(){
		GUISpellEquipElemnt guiSpellEquipElemnt;
		Transform slotParent;
		for (int i = 0; i < _spellForBattle; i++)
		{
			// Slots are found by child name, SpellForBattle01 onward. A missing slot is skipped,
			// yet each slot found still receives its loop index.
			slotParent = transform.Find("SpellForBattle/Spells/SpellForBattle0" + (i + 1));
			if (slotParent != null){
				guiSpellEquipElemnt = slotParent.GetComponent<GUISpellEquipElemnt>();
				_equipElements.Add(guiSpellEquipElemnt);

				guiSpellEquipElemnt.init(this, i);
			}
		}
	}

	public void updateData(SpellHouse spellHouse){
		_spellHouse = spellHouse;
		_spellEquiped = Singleton<DataPersistent>.Instance.getMainPlayer().getSpellEquipped();

		updateAllSpells();
		updateSpellsEquipped();

		// Only page 1 stays active. currentPage is 1-based while _pages is 0-based.
		for (int i = 1; i < numPages; i++) {
			_pages[i].SetActive(false);
		}
		_pages[0].SetActive(true);
		currentPage = 1;

		updatePageText();
	}

	private void updateAllSpells(){
		int levelSpellResearch = 1;
		SpellModel infoSpell;
		foreach (KeyValuePair<TID, GUISpellElemnt> pair in _spellElemnts){
			levelSpellResearch = Singleton<DataPersistent>.Instance.getMainPlayer().getReserachInfo().getLevel(pair.Key);
			infoSpell = BaseModel<SpellModel>.getByTID(pair.Key, levelSpellResearch);
			pair.Value.updateData(infoSpell, _spellHouse, _spellEquiped);
		}
	}

	private void updateSpellsEquipped(){
		// Position i in the equipped list maps to _equipElements[i], so the list can't be longer
		// than the number of slots found. An undefined type shows as an empty slot.
		List<TID> spells = _spellEquiped.getSpells();
		SpellModel infoSpell;
		int levelSpellResearch;
		for (int i = 0; i < spells.Count; i++)
		{
			if(spells[i] != TID.TID_UNDEFINED){
				levelSpellResearch = Singleton<DataPersistent>.Instance.getMainPlayer().getReserachInfo().getLevel(spells[i]);
				infoSpell = BaseModel<SpellModel>.getByTID(spells[i], levelSpellResearch);
			}else{
				infoSpell = null;
			}
			_equipElements[i].updateData(_spellHouse,infoSpell);
		}
	}

	private void updatePageText(){
		_pageText.text = currentPage + "/" + numPages;
	}

	private void updateSpell(TID tid){
			int level = Singleton<DataPersistent>.Instance.getMainPlayer().getReserachInfo().getLevel(tid);
			SpellModel infoSpell = BaseModel<SpellModel>.getByTID(tid, level);
			_spellElemnts[tid].updateData(infoSpell, _spellHouse, _spellEquiped);
	}

	private void updateEquippedSpell(int pos, SpellModel model){
		_equipElements[pos].updateData(_spellHouse,model);
	}

	public void clickInArrowRight(){
		if (currentPage < numPages){
			_pages[currentPage-1].SetActive(false);
            // Moves forward one page, bounded by numPages, so on page 2 of 2 this arrow does
            // nothing.
            currentPage = ++currentPage;
			_pages[currentPage-1].SetActive(true);
            updatePageText();
		}
	}

	public void clickInArrowLeft(){
        if (currentPage > 1){
			_pages[currentPage-1].SetActive(false);
            currentPage = --currentPage;
			_pages[currentPage-1].SetActive(true);
            updatePageText();
		}
	}

    public void clickInInfo(SpellModel info){
        _spellDialog.clickInInfo(info);
    }

	//DRAG AND DROP
	public bool isDragging(){
		return _dragging;
	}

	public void startDragging(GameObject gameObject){
		GUISpellEquipElemnt equipedSpellOrigin = gameObject.GetComponent<GUISpellEquipElemnt>();
		// A drag from an equip slot remembers the slot's index and the type stored there. A drag
		// from the book takes the type of the entry's model.
		if(equipedSpellOrigin != null){ //equiped one is moving
			_movingOneEquipped = true;
			_indexMoving = equipedSpellOrigin.getIndex();
			_TIDMoving = _spellEquiped.getSpells()[_indexMoving];
		}else{
			_movingOneEquipped = false;
			_TIDMoving = gameObject.GetComponent<GUISpellElemnt>().getModel().TID;
		}
		_dragging = true;
		_dragGraphics.SetActive(true);

		// The drag image shows the spell at the player's research level.
		int level = Singleton<DataPersistent>.Instance.getMainPlayer().getReserachInfo().getLevel(_TIDMoving);
        SpellModel infoSpell = BaseModel<SpellModel>.getByTID(_TIDMoving, level);
		_spellDrag.updateData(infoSpell);
		_spellDrag.startDragging(gameObject.transform.position);

        Singleton<BattleMap>.Instance.addEffectAndPlay("GUIButtonEffect", 0, 0, 0, 0, 0);
	}

	public void setSelectedSlot(GUISpellSlot guiSpellSlot){
		// Runs only when the hovered slot changes. The previous highlight is removed first, and
		// only equip slots carry a highlight.
		if(guiSpellSlot != _currSelected){
			//deselect
			if(_currSelected != null && _currSelected.getSlot() == GUISpellSlot.SlotType.SLOT){
				_equipElements[_currSelected.getIndex()].setSelection(false);
			}

			if(guiSpellSlot != null){
				//select the new
				if(guiSpellSlot.getSlot() == GUISpellSlot.SlotType.SLOT){
					// An equip slot counts only if its index is below the building's NumSpells.
					// For example, with NumSpells 2, hovering slot 2 or 3 leaves nothing selected.
					bool isIndexCorrect = guiSpellSlot.getIndex() < _spellHouse.buildingModel.NumSpells;
					if(!isIndexCorrect){//we are over a slot that still isn't unlocked
						_currSelected = null;
						return;
					}
				}
				_currSelected = guiSpellSlot;
				if(_currSelected.getSlot() == GUISpellSlot.SlotType.SLOT){
					_equipElements[_currSelected.getIndex()].setSelection(true);
				}
			}else{
				_currSelected = null;
			}
		}
	}

	public void finishDragging(){
		// With no target selected, the drag simply ends.
		if(_currSelected != null){
			//make the change
			Singleton<BattleMap>.Instance.addEffectAndPlay("GUIButtonEffect", 0, 0, 0, 0, 0);
			if(_movingOneEquipped){ //we are working with equipped ones
				if(_currSelected.getSlot() == GUISpellSlot.SlotType.SLOT){ //change two slots of equipe
					int newIndex = _currSelected.getIndex();
					// The target's type is read before the swap, so the source slot can show the
					// spell it received. Dropping on the same slot swaps it with itself, and both
					// updates show the same spell.
					TID tidInNewIndex = _spellEquiped.getSpells()[newIndex];
					_spellEquiped.swapSpellPos(newIndex,_indexMoving);

					int level = Singleton<DataPersistent>.Instance.getMainPlayer().getReserachInfo().getLevel(_TIDMoving);
					SpellModel spellMoving = BaseModel<SpellModel>.getByTID(_TIDMoving, level);
					_equipElements[newIndex].updateData(_spellHouse, spellMoving);
					_equipElements[newIndex].setSelection(false);
					level = Singleton<DataPersistent>.Instance.getMainPlayer().getReserachInfo().getLevel(tidInNewIndex);
					SpellModel spellNew = BaseModel<SpellModel>.getByTID(tidInNewIndex, level);
					_equipElements[_indexMoving].updateData(_spellHouse, spellNew);
					_equipElements[_indexMoving].setSelection(false);
				}else if (_currSelected.getSlot() == GUISpellSlot.SlotType.SPELL_BOOK){ //delete the spell if outside
					// Dropping an equipped spell on the book unequips it, clears its slot and
					// refreshes its book entry.
					_spellEquiped.unEquipSpell(_indexMoving);
					_equipElements[_indexMoving].updateData(_spellHouse, null); //clean it
					//update the others
					int level = Singleton<DataPersistent>.Instance.getMainPlayer().getReserachInfo().getLevel(_TIDMoving);
					SpellModel spellModel = BaseModel<SpellModel>.getByTID(_TIDMoving, level);
					_spellElemnts[_TIDMoving].updateData(spellModel, _spellHouse, _spellEquiped);
				}
			}else{ //we have a new one in the slot
				if (_currSelected.getSlot() == GUISpellSlot.SlotType.SLOT){
					int levelSpellResearch;
					SpellModel infoSpell;
					int indexToSwap = _currSelected.getIndex();
					// The displaced type is read first so its book entry can be refreshed after
					// the equip. A book spell dropped back on the book changes nothing.
					TID prevEquip = _spellEquiped.getSpellByPos(indexToSwap);
					//change in equip
					_spellEquiped.equipSpell(_TIDMoving,indexToSwap,true);
					levelSpellResearch = Singleton<DataPersistent>.Instance.getMainPlayer().getReserachInfo().getLevel(_TIDMoving);
					//change the spell equip slot
					infoSpell = BaseModel<SpellModel>.getByTID(_TIDMoving, levelSpellResearch);
					_equipElements[indexToSwap].updateData(_spellHouse,infoSpell);
					_equipElements[indexToSwap].setSelection(false);
					//change the main spell slot
					_spellElemnts[_TIDMoving].updateData(infoSpell, _spellHouse, _spellEquiped);
					//update the one that was removed.
					if(prevEquip != TID.TID_UNDEFINED){
						levelSpellResearch = Singleton<DataPersistent>.Instance.getMainPlayer().getReserachInfo().getLevel(prevEquip);
						infoSpell = BaseModel<SpellModel>.getByTID(prevEquip, levelSpellResearch);
						_spellElemnts[prevEquip].updateData(infoSpell, _spellHouse, _spellEquiped);
					}
				}
			}
		}
		// The drag state is reset in every case, whether or not a target was selected.
		_dragging = false;
		_dragGraphics.SetActive(false);
		_spellDrag.finishDragging();
	}
}
