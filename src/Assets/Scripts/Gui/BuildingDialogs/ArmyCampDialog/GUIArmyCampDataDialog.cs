/*
 * Lists the attacker team's troops grouped by type and lets the player mark some of them for
 * removal. updateBot subscribes to population changes and builds the list only for the army camp.
 * removeUnit enters removal mode, lowering the shown amounts and adding up housing space. After
 * that, either clickInCancelButton restores the counts, or the confirmation callback sends one
 * removal command and drops the emptied rows. While _removing is set, population callbacks do not
 * rebuild the list, so the pending changes stay visible.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

using SimpleJSON;
using GarnoVik.Game;

public class GUIArmyCampDataDialog : GUIInfoDataDialog {
	private UIList _list;
	/// <summary>
	/// Holds one row per unit type, reused across rebuilds so that counts are updated in place.
	/// </summary>
	private Dictionary<TID,GUIItemAtInfo> _unitInfos;

	//removing unit
	private bool _removing;
	private GameObject _removeObject;
	private int _totalUnitToRemoved;
	/// <summary>
	/// Pending removals, keyed by the unit model at the clicked level, with the number marked for
	/// each.
	/// </summary>
	private Dictionary<UnitModel,int> _numUnitToRemoved;
	private Color _defaultAmountColor;
	private Color _colorRemoving;

    //other
    private GUIFieldBarForDialogs _troopField;
	private TextMeshProUGUI _removeTroopText;

	protected override void Awake(){
		base.Awake();

		_defaultAmountColor = Color.white;
		_colorRemoving = Color.red;

		_list = transform.Find("Dialog/Content/Bot/ArmyCamp/Scroll/List").GetComponent<UIList>();
		_removeObject = transform.Find("Dialog/Content/Bot/ArmyCamp/RemoveUnit").gameObject;
		_removeTroopText = transform.Find("Dialog/Content/Bot/ArmyCamp/RemoveUnit/RemoveText").GetComponent<TextMeshProUGUI>();
		_removeObject.SetActive(false);

		_unitInfos = new Dictionary<TID, GUIItemAtInfo>();
		_numUnitToRemoved = new Dictionary<UnitModel, int>();
	}

	public override void updateBot(){
		base.updateBot();
		TID tid = _commonModel.getTID();

		// The listener is added on each call, and hide is where it is removed.
		if(tid == TID.TID_BUILDING_ARMY_CAMP){
			Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().addListener(EResource.POBLATION,changeInPoblation);
			updateBotArmyCamp();
		}else{
			_list.gameObject.SetActive(false);
		}
	}

	private void updateBotArmyCamp(){
		_removing = false;
        // get a list of current units in the attacker, organized
        Dictionary<TID, UnitProfiles.UnitP> infoUnits = new Dictionary<TID, UnitProfiles.UnitP>();
        UnitProfiles.UnitP profile;
        IList<Unit> units = Singleton<BattleMap>.Instance.getAttackerTeam().getUnits();
        if (units.Count > 0){
            _description.gameObject.SetActive(false);
        }else{
            _description.gameObject.SetActive(true);
        }
        // Units are grouped by type. The level kept for a type is that of the first unit seen
        // while walking from the end of the list.
        for (int i = units.Count - 1; i >= 0; i--){
            if (infoUnits.TryGetValue(units[i].unitModel.TID, out profile)){
                profile.count++;
            }else{
                profile = new UnitProfiles.UnitP();
                profile.count = 1;
                profile.tid = units[i].unitModel.TID;
                profile.level = units[i].unitModel.Level;
                infoUnits.Add(profile.tid, profile);
            }
        }


		//update the boxes exist and add the new ones
		string pathPrefab = "gui/Dialogs/InfoDialog/NewItemAtInfo";
		GUIItemAtInfo prefab = Resources.Load<GameObject>(pathPrefab).GetComponent<GUIItemAtInfo>();
		GUIItemAtInfo newUnit;
		GUIItemAtInfo unit;
		// Existing rows are updated and new types get a new row. Types that are gone keep their
		// row here; rows are removed only after a confirmed removal or by clearList.
		foreach (KeyValuePair<TID, UnitProfiles.UnitP> pair in infoUnits){
			if(_unitInfos.TryGetValue(pair.Key, out unit)){//update the data
                unit.updateData(this, pair.Key, pair.Value.count, pair.Value.level); // amount, unit level;
			}else{
				newUnit = Instantiate(prefab.gameObject).GetComponent<GUIItemAtInfo>();
				newUnit.transform.SetParent(_list.transform);
				newUnit.transform.localScale = Vector3.one;
				newUnit.name = pair.Value.tid.ToString(); 
                newUnit.updateData(this, pair.Key, pair.Value.count, pair.Value.level); // amount, unit level;
				newUnit.setTextColor(_defaultAmountColor);
				_unitInfos.Add(pair.Key,newUnit);
			}
		}

		//update position and size
		_list.Reposition(true);
		_list.resize(0.0f,0.0f);
	}

	public void changeInPoblation(int currentPoblation, int maxPoblation){
		// During removal the shown amounts are lowered only locally, so a rebuild here would
		// overwrite them with the real counts.
		if(!_removing){ //just removing food
			updateBotArmyCamp();
		}
	}

	/// <summary>
	/// The tid must already have a row, or the indexer throws. The first call switches to removal
	/// mode, which resets the housing total. A click on a row already at zero only refreshes the
	/// text.
	/// </summary>
	public void removeUnit(TID tid, int level){
		UnitModel removedUnit = BaseModel<UnitModel>.getByTID(tid,level);

		if(!_removing){
			enableRemoveButtons(true);
		}

		//update the quantity if it's superior to 0
		if(_unitInfos[tid].getAmount() > 0){
			if(_numUnitToRemoved.ContainsKey(removedUnit)){
				_numUnitToRemoved[removedUnit]++;
			}else{
				_numUnitToRemoved.Add(removedUnit,1);
			}
			_unitInfos[tid].modifyAmount(-1);
			_totalUnitToRemoved += removedUnit.HousingSpace;
			_unitInfos[tid].setTextColor(_colorRemoving);			
		}

		int currentPoblation = Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().getCurrentValue(EResource.POBLATION);
		int maxPoblation = Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().getMaxValue(EResource.POBLATION);
		//Update the description
		KeyValuePair<string, string> valueCurrentPob = new KeyValuePair<string, string>("<current>", ""+(currentPoblation - _totalUnitToRemoved));
		KeyValuePair<string, string> valueMaxPob = new KeyValuePair<string, string>("<count>", ""+maxPoblation);
		_removeTroopText.text = TextModel.findByNameAndReplaceLbs(TID.TID_BUILDING_ARMY_CAMP_INFO_REMOVE_TROOPS, valueCurrentPob, valueMaxPob);
	}

	/// <summary>
	/// Turning removal on only resets the housing total. Turning it off adds each pending count
	/// back to its row and clears the pending set, leaving the total to be reset on the next start.
	/// </summary>
	public void enableRemoveButtons(bool enable){
		_removeObject.SetActive(enable);
		_removing = enable;
		//cancel canceled all the data
		if (!enable){
			//return all the values
			foreach(KeyValuePair<UnitModel,int> pair in _numUnitToRemoved){
				_unitInfos[pair.Key.TID].modifyAmount(pair.Value);
				_unitInfos[pair.Key.TID].setTextColor(_defaultAmountColor);
			}
			//clear the units to remove
			_numUnitToRemoved.Clear();
		}else{
			_totalUnitToRemoved = 0;
		}
	}

	/// <summary>
	/// Opens a two-button confirmation: accept runs the removal, and cancel restores the rows.
	/// </summary>
	public void clickInOkayButton(){
		//Confirmation dialog
		GUIConfirmationDialogInfo info = new GUIConfirmationDialogInfo();
		info.oneButton = false;
		info.headerText = TID.TID_BUILDING_ARMY_CAMP_INFO_REMOVE_TROOPS_CONFIR_HEADER;
		info.mainText = TID.TID_BUILDING_ARMY_CAMP_INFO_REMOVE_TROOPS_CONFIR_TEXT;

		info.acceptMethod = clickInOkayButtonInConfirmationDialog;
		info.cancelMethod = clickInCancelButton;
		Singleton<BothGUIManager>.Instance.showConfirmationDialog(info);
	}

	public void clickInOkayButtonInConfirmationDialog(){
		AttackSys attackSys = Singleton<DataPersistent>.Instance.getMainPlayer().getAttackSys();
		JSONArray arrayTroops = new JSONArray();
		// Each pending model becomes an object whose key t holds ToStringAsInt of the type, while
		// l and c hold the level and count as strings. Local data is changed once per model, but
		// the server gets a single command carrying the whole array.
		foreach(UnitModel unitModel in _numUnitToRemoved.Keys){
			int numRemoved = _numUnitToRemoved[unitModel];
			TID model = unitModel.TID;
			int level =	unitModel.Level;
			JSONNode unit = JSON.Parse("{}").AsObject;
			unit["t"] =  model.ToStringAsInt();
			unit["l"] = ""+level;
			unit["c"] = ""+numRemoved;
			arrayTroops.Add(unit);
			//Send the proto and modify local data
			attackSys.removeAnyUnits(model,level,numRemoved);
		}
		if(arrayTroops.Count > 0){
			Client.sendCmd(CMD.RemoveUnit,attackSys,new []{arrayTroops.ToString()});
		}
		// message about removed
		string msg = TextModel.findByNameAndReplaceLbs(TID.TID_BUILDING_ARMY_CAMP_REMOVED_TROOPS);
		Singleton<BothGUIManager>.Instance.showMessage(msg, Color.white);

		_removing = false;
		_removeObject.SetActive(false);

		//remove the views
		bool recreated=false;
		// Resets row colours and destroys rows whose amount reached zero. If any row was removed,
		// the list is rebuilt so the remaining rows are repositioned. The pending set is cleared
		// only after this loop, because the loop reads it.
		foreach(KeyValuePair<UnitModel,int> pair in _numUnitToRemoved){
			_unitInfos[pair.Key.TID].setTextColor(_defaultAmountColor);
			if(_unitInfos[pair.Key.TID].getAmount() <= 0){//remove it
				recreated = true;
				_unitInfos[pair.Key.TID].transform.SetParent(null);
				Destroy(_unitInfos[pair.Key.TID].gameObject);
				_unitInfos.Remove(pair.Key.TID);
			}
		}
		if(recreated){
			updateBotArmyCamp();
		}
		_numUnitToRemoved.Clear();
	}

	public void clickInCancelButton(){
		//no removal
		enableRemoveButtons(false);
	}

	public override void hide(){
		Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().removeListener(EResource.POBLATION,changeInPoblation);
		clearList();
		base.hide();
	}
	private void clearList(){
		// Unity's Destroy takes effect at the end of the frame, so destroying children while
		// walking the transform does not disturb the loop.
		foreach (Transform child in _list.transform) {
			Destroy(child.gameObject);
		}
		_numUnitToRemoved.Clear();
		_unitInfos.Clear();
		_removing = false;
		_removeObject.SetActive(false);
	}
}
