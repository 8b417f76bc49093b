/*
 * Fills an item info dialog that extends GUIBuildingDialog. Awake caches the description text, the
 * image and three counter bars after base.Awake. updateUnitData writes a header with name and
 * level, runs the left, right and bottom update methods in that order, then sets the description
 * from the item's TID. updateRightTop and updateBot have empty bodies here and can be overridden.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class GUIItemInfoDialog : GUIBuildingDialog
{
	protected TextMeshProUGUI _description;
	protected Image _image;
	protected GUIFieldBarForDialogs[] _bar;
	protected int _barIndex;
	protected bool _isUpgrade;

	protected override void Awake()
	{
		base.Awake();
		this._description = base.transform.Find("Dialog/Content/Bot/Description").GetComponent<TextMeshProUGUI>();
		this._image = base.transform.Find("Dialog/Content/LeftTop/Image").GetComponent<Image>();
		// Exactly three bars, Counter1 to Counter3, each initialised once.
		this._bar = new GUIFieldBarForDialogs[3];
		this._bar[0] = base.transform.Find("Dialog/Content/RightTop/Counter1").GetComponent<GUIFieldBarForDialogs>();
		this._bar[0].init();
		this._bar[1] = base.transform.Find("Dialog/Content/RightTop/Counter2").GetComponent<GUIFieldBarForDialogs>();
		this._bar[1].init();
		this._bar[2] = base.transform.Find("Dialog/Content/RightTop/Counter3").GetComponent<GUIFieldBarForDialogs>();
		this._bar[2].init();
		this._isUpgrade = false;
	}
	
	
	public void updateUnitData(ItemModel infoItem,int level)
	{
		
		// The header is optional; when it is null the name and level are not shown.
		if (this._headerText != null)
			this._headerText.text = infoItem.Name + " ( Level " + level +" )";
		this.updateLeftTop(infoItem);

		this.updateRightTop(infoItem,level);

		this.updateBot(infoItem);

		string _description = TextModel.findByNameAndReplaceLbs(infoItem.TID);

		this._description.text = _description;
		
	}
	
	public virtual void updateLeftTop(ItemModel infoItem)
	{
		// The image path is "gui/units/" plus InCardImage. Resources.Load gives null when no
		// sprite is found there.
		string _path = "gui/units/" + infoItem.InCardImage;
		Sprite _sprite = Resources.Load<Sprite>(_path);
		this._image.sprite = _sprite;
	}
	
	public virtual void updateRightTop(ItemModel infoItem,int level)
	{
	}
	
	public void updateRightTopByBuilding(ItemModel infoItem)
	{
		
	}
	
	public virtual void updateBot(ItemModel infoItem)
	{
		
	}
}
