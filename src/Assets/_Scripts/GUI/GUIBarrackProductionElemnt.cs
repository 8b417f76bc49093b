/*
 * Shows one queued unit in a barracks production queue: its icon, an "xN" count and a remove
 * control that calls back to the owning barracks dialog. init must run before the amount methods,
 * because it looks up the text widget they write to.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class GUIBarrackProductionElemnt : MonoBehaviour
{
	private GUIBarrackDialog _barrackDialog;
	private UnitModel _info;
	private Image _graphic;
	private TextMeshProUGUI _amountText;
	private int _amount;
	private Image _unlockButton;
	public GameObject _removeElement;
	public void init(GUIBarrackDialog parent, UnitModel info) { 
		_graphic = transform.Find("Graphic").GetComponent<Image>();
		_amountText = transform.Find("Amount").GetComponent<TextMeshProUGUI>();
		_barrackDialog = parent;
		Sprite newSprite = SpriteCache<GarnoVikSpriteCache>.Instance.getGUISprite(info.IconExportName);
		_graphic.sprite = newSprite;
		name = "Unit " + info.Name;
		_info = info;
        _removeElement.GetComponent<GUIHoldElement>().init(clickInRemove);
	}
	
	public void updateData(int amount) {
		_amount = amount;
		_amountText.text = "x" + _amount;
	}
	/// <summary>
	/// setAmount and updateData both store the amount and redraw; modifyAmount adds a signed
	/// change, so 3 with -1 shows x2.
	/// </summary>
	public void setAmount(int amount) {
        _amount = amount;
        updateData(_amount);
    }
    public void modifyAmount(int amountToAdd)
    {
        _amount = _amount + amountToAdd;
        updateData(_amount);
    }

    public int getAmount()
    {
        return _amount;
    }

	public void clickInRemove() {
		_barrackDialog.clickInRemove (_info);
	}
}
