/*
 * Shows details for one unit in three areas: a header with its name and level, an icon loaded by
 * path, and up to three stat bars. updateUnitData fills these areas in order. updateRightTop
 * reuses the fixed bar array built in Awake, activating every bar and then hiding any bar it did
 * not fill.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using TMPro;

using SimpleJSON;

public class GUIArmoryUnitInfoDialog : GUIBuildingDialog{

    protected TextMeshProUGUI _description;
    protected Image _image;

    //Levels of that unit
    protected GUIFieldBarForDialogs[] _bar;
    protected int _barIndex;

    protected bool _isUpgrade;

    protected override void Awake(){
        base.Awake();

        _description = transform.Find("Dialog/Content/Bot/Description").GetComponent<TextMeshProUGUI>();
        _image = transform.Find("Dialog/Content/LeftTop/Image").GetComponent<Image>();
        // The three bars are looked up by child name and initialised once, and updateRightTop
        // relies on exactly these three slots.
        _bar = new GUIFieldBarForDialogs[3];
        _bar[0] = transform.Find("Dialog/Content/RightTop/Counter1").GetComponent<GUIFieldBarForDialogs>();
        _bar[0].init();
        _bar[1] = transform.Find("Dialog/Content/RightTop/Counter2").GetComponent<GUIFieldBarForDialogs>();
        _bar[1].init();
        _bar[2] = transform.Find("Dialog/Content/RightTop/Counter3").GetComponent<GUIFieldBarForDialogs>();
        _bar[2].init();
    }

    public void updateUnitData(UnitModel infoUnit, int level, bool toUnlock){
        if(_headerText != null){
            _headerText.text = infoUnit.Name + " ( Level " + level + " )";
        }

        updateLeftTop(infoUnit);
        updateRightTop(infoUnit, level);
        updateBot(infoUnit);
        // The description gets the same fixed text for every unit, after the other areas are
        // filled.
        _description.text = "text info about unit";
    }

    public virtual void updateLeftTop(UnitModel infoUnit){
        // Resources.Load returns null when no sprite exists at this path, which leaves the image
        // without a sprite.
        string pathImage = "gui/units/"+ infoUnit.IconExportName;
        Sprite image = Resources.Load<Sprite>(pathImage);
        _image.sprite = image;
    }

    public virtual void updateRightTop(UnitModel infoUnit, int level){
        for (int i = 0; i < 3; i++) {
            _bar[i].gameObject.SetActive(true);
        }
        _barIndex = 0;

        //get the max level
        List<UnitModel> levels = BaseModel<UnitModel>.getAllLevelsByTID(infoUnit.TID);
        // The last entry of the level list is treated as the top level, so the list must be
        // non-empty and ordered by level.
        UnitModel maxLevelModel = levels[levels.Count-1];
        UnitModel curLevelModel = BaseModel<UnitModel>.getByTID(infoUnit.TID,level);

        string icon = "gui/Dialogs/Items/health";
        // Each bar gets three numbers: the passed model's value, the value at the requested level,
        // and the top level's value as the maximum. For example, with hitpoints of 100, 120 and
        // 150 across three levels, max is 150.
        int value = infoUnit.Hitpoints;
        int valueCur = curLevelModel.Hitpoints;
        int max = maxLevelModel.Hitpoints;
        string name = "Hitpoints:";
        _bar[_barIndex++].updateData(name,icon, value, max, valueCur, _isUpgrade, string.Empty);

        icon = "gui/Dialogs/Items/atk";       
        value = infoUnit.Damage;
        valueCur = curLevelModel.Damage;
        max = maxLevelModel.Damage;
        name = "Damage:";
        _bar[_barIndex++].updateData(name, icon, value, max, valueCur, _isUpgrade, string.Empty);


        //hide empty bars
        if (_barIndex < 3){
            for (int i = _barIndex; i < 3; i++) {
                _bar[i].gameObject.SetActive(false);
            }
        }
    }

    public void updateRightTopByBuilding(UnitModel infoUnit){

    }

    public virtual void updateBot(UnitModel infoUnit){

    }
}
