/*
 * Builds the barracks dialog's unit list: Awake creates one element for each unit row of type
 * footman, archer or tank. updateData then pushes the building's level to every element. An
 * element's info click comes back through clickInInfo, which opens the shared unit info dialog.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

using TMPro;

using SimpleJSON;

public class GUIArmoryDialog : GUIBuildingDialog{
    ////////		EXPORTED		/////////
    public GUIArmoryDialogElemnt _prefabElemnt;

    private List<GUIArmoryDialogElemnt> _elements;
    private GUIArmoryUnitInfoDialog _unitInfoDialog; // the dialog that appears with all the unit information
    private UIList _list;

    protected override void Awake(){
        base.Awake();

        _headerText.text = "Barrack";

        _list = transform.Find("Dialog/Content/UnitList").GetComponent<UIList>();
        _unitInfoDialog = transform.Find("UnitInfoDialog").GetComponent<GUIArmoryUnitInfoDialog>();

        List<TID> addUnits = new List<TID>();
        addUnits.Add(TID.TID_FOOTMAN);
        addUnits.Add(TID.TID_ARCHER);
        addUnits.Add(TID.TID_TANK);

        _elements = new List<GUIArmoryDialogElemnt>();
        // Elements follow the order of the table's rows, and only rows of the three listed types
        // become elements.
        foreach (UnitModel infoUnit in BaseModel<UnitModel>.getAllExcelRows())
        {
            if (addUnits.Contains(infoUnit.TID)) {
                generateElement(infoUnit);
            }
        }
        _list.Reposition(true);
    }

    public override void updateData(BattleMapGameEntity entity){
            base.updateData(entity);
            int level = entity.getCommonModel().getLevel();
            for (int i = 0; i < _elements.Count; i++) {
                // The second flag is true only for the element at index 1, which is the second one
                // created.
                _elements[i].updateData(level, i == 1);
            }
    }

    private GUIArmoryDialogElemnt generateElement(UnitModel info){
        GUIArmoryDialogElemnt guiElemnt = Instantiate(_prefabElemnt) as GUIArmoryDialogElemnt;
        guiElemnt.transform.SetParent(_list.transform);
        guiElemnt.transform.localScale = Vector3.one;
        guiElemnt.init(this, info);

        _elements.Add(guiElemnt);
        return guiElemnt;
    }

    /// <summary>
    /// When toUnlock is set, the list is first refreshed with the stored building entity. The info
    /// dialog is always opened at level 1, whatever the building's level.
    /// </summary>
    public void clickInInfo(UnitModel unitInfo, bool toUnlock){
        if (toUnlock) {
            //update it so it will be updated if we unlock the troop
            updateData(_bmEntity);
        }
        _unitInfoDialog.updateUnitData(unitInfo, 1, toUnlock);
        _unitInfoDialog.show(true);
    }
}
