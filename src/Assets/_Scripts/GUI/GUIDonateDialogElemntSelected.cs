/*
 * Shows one unit already picked for donation: its icon, level text and an "XN" count from the
 * counter's number rather than its maximum. The UnitModel is resolved from the counter's tid and
 * level. A hold element on the child named Remove asks the donation dialog to take this unit back
 * out.
 */
using UnityEngine;
using System.Collections.Generic;
using TMPro;
using UnityEngine.UI;

public class GUIDonateDialogElemntSelected : MonoBehaviour {
	
	GUIDonateTroopDialog _donateDialog;
	UnitModel _info;
    Image _background;
    Image _graphic;
    TextMeshProUGUI _level;
    TextMeshProUGUI _numberUnits;
    int numberUnit;
	public void init(GUIDonateTroopDialog donateDialog, GUIDonateTroopDialog.UnitCounter unitCounter) {

        _background = GetComponent<Image>();
        _graphic = transform.Find("Graphic").GetComponent<Image>();
        _level = transform.Find("LevelText").GetComponent<TextMeshProUGUI>();
        _numberUnits = transform.Find("Number").GetComponent<TextMeshProUGUI>();

		UnitModel unitInfo = UnitModel.getByTID(unitCounter.tid, unitCounter.level);
		
		_donateDialog =  donateDialog;
		Sprite newSprite = SpriteCache<GarnoVikSpriteCache>.Instance.getGUISprite(unitInfo.IconExportName);
		var levelDictionary = new KeyValuePair<string, string>("<level>", unitInfo.Level.ToString());
		_level.text = TextModel.findByNameAndReplaceLbs(TID.TID_UNIT_LEVEL_GUI, levelDictionary);
		
		_level.text = TextModel.findByNameAndReplaceLbs(TID.TID_UNIT_LEVEL_GUI, levelDictionary);
		updateNumberUnit(unitCounter.number);
		_graphic.sprite = newSprite;
		name = "Unit " + unitInfo.Name;
		_info = unitInfo;
		
        transform.Find("Remove").GetComponent<GUIHoldElement>().init(clickInRemove);
	}
	
	/// <summary>
	/// Only changes the label, so a count of 4 shows as X4; the count itself is passed in by the
	/// caller.
	/// </summary>
	public void updateNumberUnit(int newNumber) {
		_numberUnits.text = "X" + newNumber.ToString();
	}
	void clickInRemove () {
		_donateDialog.clickInRemoveUnit(_info);
	}
}
