/*
 * Draws one unit choice in the defense army dialog, showing its icon, level, per-level unit limit
 * and whether it is locked or already chosen. init caches the child widgets and clears the
 * selection highlight. updateData then picks the locked, chosen or available look from the
 * DefenseArmy entity's level and fills the count and level texts. Clicks forward the unit to the
 * parent dialog.
 */
using UnityEngine;
using System.Collections.Generic;
using TMPro;
using UnityEngine.UI;

public class GUIDefenseArmyElemnt : MonoBehaviour {
    UnitModel _unitInfo;
	GUIDefenseArmyDialog _defenseArmyDialog;
    Image _bgSelected;
	
	Image _backGround;
	Image _unitImage;
	TextMeshProUGUI _level;
	Image _poblationImage;
	TextMeshProUGUI _poblation;
	TextMeshProUGUI _levelRequired;
	TextMeshProUGUI _alreadyChoosen;
	Image _downImage;
	
	DefenseArmy _defenseArmy;
	public void init(GUIDefenseArmyDialog parent, UnitModel info) {
        _defenseArmyDialog = parent;
        _unitInfo = info;
        // The element's own Image is the selection highlight that setSelected toggles.
        _bgSelected = GetComponent<Image>();
		
		
		_backGround = transform.Find("BG").GetComponent<Image>();
		_unitImage = transform.Find("UnitImage").GetComponent<Image>();
		
		Sprite newSprite = SpriteCache<GarnoVikSpriteCache>.Instance.getGUISprite(info.IconExportName);
		_unitImage.sprite = newSprite;
		
		_poblationImage = transform.Find("PoblationImage").GetComponent<Image>();
		_poblation = transform.Find("Poblation").GetComponent<TextMeshProUGUI>();
		_levelRequired = transform.Find("LevelRequired").GetComponent<TextMeshProUGUI>();
        _level = transform.Find("Level").GetComponent<TextMeshProUGUI>();
		_alreadyChoosen = transform.Find("AlreadyChoosen").GetComponent<TextMeshProUGUI>();
		_downImage = transform.Find("downImage").GetComponent<Image>();
        setSelected(false);
	}

	public void updateData(BattleMapGameEntity entity) {
		_defenseArmy = (DefenseArmy)entity;
		
		// Locked when BuildingUnlockLevel exceeds the building's level, so unlock level 3 on a
		// level 2 building is locked. Otherwise the element is shown as chosen only if it is the
		// very UnitModel instance the DefenseArmy holds.
		if(_unitInfo.BuildingUnlockLevel > entity.getCommonModel().getLevel()) {
			blockLevel(true);
		}else{
			blockLevel(false);
			if(_defenseArmy.getUnitModel() == _unitInfo ) {
				setChoosen(true);
			}else{
				setChoosen(false);
			}
			
		}
		
		// The level row is found by the building level as a string and gives the maximum count for
		// this unit's name; the text is set even when locked, where its widget is hidden.
		DefenseArmyLevelModel level = DefenseArmyLevelModel.FindByName(entity.getCommonModel().getLevel().ToString());
		int maxUnitByLevel = level.getMaxUnits(_unitInfo.Name);
		_poblation.text = maxUnitByLevel.ToString();
		
		int currentLevel = _unitInfo.Level;
		KeyValuePair<string, string> levelPair = new KeyValuePair<string, string>("<level>", currentLevel.ToString());
		_level.text = TextModel.findByNameAndReplaceLbs(TID.TID_UNIT_LEVEL_GUI, levelPair);
	}
	public void blockButton(bool block) {
	}
	/// <summary>
	/// Locking clears the chosen state, greys the background and icon, shows the required level and
	/// hides the count, level and extra images. Unlocking restores the colours and level text but
	/// leaves the count widgets to setChoosen.
	/// </summary>
	public void blockLevel(bool block) {
		if(block) {
			setChoosen(false);
			_backGround.color = new Vector4(147f/255f,154f/255f,170f/255f,1);
			KeyValuePair<string, string> levelPair = new KeyValuePair<string, string>("<level>", _unitInfo.BuildingUnlockLevel.ToString());
			_levelRequired.text = TextModel.findByNameAndReplaceLbs(TID.TID_TEXT_DEF_ARMY_DIALOG_LEVEL_REQUIRED, levelPair);
			_poblation.gameObject.SetActive(false);
			_level.gameObject.SetActive(false);
			_poblationImage.gameObject.SetActive(false);
			_alreadyChoosen.gameObject.SetActive(false);
			_downImage.gameObject.SetActive(false);
			_unitImage.color = Vector4.one * 0.6f;
		}else{
			_backGround.color = Color.white;
			_level.gameObject.SetActive(true);
			_levelRequired.gameObject.SetActive(false);
			_unitImage.color = Vector4.one;
		}
	}
	
	/// <summary>
	/// Chosen shows the already-chosen label and hides the population icon and count; not chosen
	/// does the reverse.
	/// </summary>
	public void setChoosen(bool choosen) {
		if(choosen) {
			_alreadyChoosen.gameObject.SetActive(true);
			_poblationImage.gameObject.SetActive(false);
			_poblation.gameObject.SetActive(false);
		}else{
			_alreadyChoosen.gameObject.SetActive(false);
			_poblationImage.gameObject.SetActive(true);
			_poblation.gameObject.SetActive(true);
		}
	}
	
	public void setSelected(bool selected) {
		_bgSelected.enabled = selected;
	}

	public void clickInButton () {
		_defenseArmyDialog.clickInUnit (_unitInfo);
	}
	public void clickInInfo() {
		_defenseArmyDialog.clickInInfo (_unitInfo);
	}
}
