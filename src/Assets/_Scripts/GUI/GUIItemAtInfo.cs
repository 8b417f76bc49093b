/*
 * Shows one stack of units in the army camp dialog: its icon, level text and an "XN" amount, with
 * a hold-to-remove control. updateData stores the tid, level and amount and looks up the model by
 * tid and level to get its sprite and level. removeUnit sends the same tid and level back to the
 * dialog.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using TMPro;

public class GUIItemAtInfo : MonoBehaviour
{
    GUIArmyCampDataDialog _armyCampDialog;
    TID _tid;
    int _level;
    int _amount;
    public GUIItemAtInfo()
    {

    }

    public void updateData(GUIArmyCampDataDialog armyCampDialog, TID TID, int amount, int level)
    {
        _armyCampDialog = armyCampDialog;
        _tid = TID;
        _level = level;
        _amount = amount;
        transform.Find("Remove").GetComponent<GUIHoldElement>().init(removeUnit);
        setText("X" + amount.ToString());
        Sprite sprt = null;
        ICommonModel model = BaseModel<UnitModel>.getByTID(TID, level);
        sprt = model.getUISprite();
        transform.Find("Image").GetComponent<Image>().sprite = sprt;
        var levelDictionary = new KeyValuePair<string, string>("<level>", model.getLevel().ToString());
        string levelText = TextModel.findByNameAndReplaceLbs(global::TID.TID_UNIT_LEVEL_GUI, levelDictionary);
        transform.Find("LevelText").GetComponent<TextMeshProUGUI>().text = levelText;

    }

    /// <summary>
    /// Adds a signed change and redraws, so 5 with -2 shows X3; the model is not looked up again.
    /// </summary>
    public void modifyAmount(int modification)
    {
        _amount += modification;
        setText("X" + _amount);
    }

    public void setText(string text)
    {
        transform.Find("AmountText").GetComponent<TextMeshProUGUI>().text = text;
    }
	
	public void setTextColor(Color color) {
		transform.Find ("AmountText").GetComponent<TextMeshProUGUI>().color = color;
	}

    public void removeUnit()
    {
        _armyCampDialog.removeUnit(_tid, _level);
    }

    public int getAmount()
    {
        return _amount;
    }
}
