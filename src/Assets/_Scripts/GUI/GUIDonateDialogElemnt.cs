/*
 * Shows one donatable unit type in the troop donation dialog, with its icon, level text and an
 * "XN" count taken from the counter's maxNumber. init resolves the UnitModel from the counter's
 * tid and level, tints the background grey when the unit cannot be donated, and wires a hold
 * element that reports the unit to the dialog.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using TMPro;

public class GUIDonateDialogElemnt : MonoBehaviour {
	
	GUIDonateTroopDialog _donateDialog;
	UnitModel _info;
    Image _background;
    Image _graphic;
    TextMeshProUGUI _level;
    TextMeshProUGUI _numberUnits;
	public void init(GUIDonateTroopDialog donateDialog, GUIDonateTroopDialog.UnitCounter unitCounter) {

        _background = GetComponent<Image>();
        _graphic = transform.Find("Graphic").GetComponent<Image>();
        _level = transform.Find("LevelText").GetComponent<TextMeshProUGUI>();
        _numberUnits = transform.Find("Number").GetComponent<TextMeshProUGUI>();
        
		var unitInfo = UnitModel.getByTID(unitCounter.tid, unitCounter.level);
		
		_donateDialog =  donateDialog;
		Sprite newSprite = SpriteCache<GarnoVikSpriteCache>.Instance.getGUISprite(unitInfo.IconExportName);
		var levelDictionary = new KeyValuePair<string, string>("<level>", unitInfo.Level.ToString());
		_level.text = TextModel.findByNameAndReplaceLbs(TID.TID_UNIT_LEVEL_GUI, levelDictionary);
		
		_level.text = TextModel.findByNameAndReplaceLbs(TID.TID_UNIT_LEVEL_GUI, levelDictionary);
		updateNumberUnits(unitCounter.maxNumber);
		_graphic.sprite = newSprite;
		name = "Unit " + unitInfo.Name;
		_info = unitInfo;
		
        // The hold component sits on this same object, so pressing anywhere on the element calls
        // clickInElement; grey units forward the click too.
        GetComponent<GUIHoldElement>().init(clickInElement);
		if(!_info.CanDonate) {
			_background.color = Color.gray;
		}else{
			_background.color = Color.white;
		}
	}
	
	public void updateNumberUnits(int newNumber) {
		_numberUnits.text = "X" + newNumber.ToString();
	}
	
	public void clickInElement() {
		_donateDialog.clickInUnit(_info);
	}
}
