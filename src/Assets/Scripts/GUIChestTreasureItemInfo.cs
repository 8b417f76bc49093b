/*
 * Fills a treasure-detail panel from an ITreasureChestElement. init caches every text, image,
 * button and dialog reference by child path, so it must run before updateData. updateData first
 * switches between slot-machine layout (send button, big dialog, "you find" header) and plain
 * layout (close button, small dialog), then branches on the treasure type to load sprites and
 * write lines. Stat lines go into a fixed set of property slots: clearProperties empties them and
 * rewinds a shared cursor, and setSingleProperty fills the next free slot. Each text is written to
 * both its label and its shadow copy.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using UnityEngine.UI;
using TMPro;

public class GUIChestTreasureItemInfo : MonoBehaviour
{
	private TextMeshProUGUI _headerText;
	private TextMeshProUGUI _headerTextShadow;

	private TextMeshProUGUI _itemTextName;
	private TextMeshProUGUI _itemTextShadowName;
	/// <summary>
	/// After init both lists have numProperties entries; entry i points at child "Property0" +
	/// (i+1), under Text or Shadow.
	/// </summary>
	private List<TextMeshProUGUI> _itemTextProperties;
	private List<TextMeshProUGUI> _itemTextShadowProperties;
	private Image _itemImage;
	private Image _itemBackGround;
	private TextMeshProUGUI _textEquipButton;

	private GameObject _closeButton;
	private GameObject _sendButton;
	private GameObject _dialogSmall;
	private GameObject _dialogBig;

	/// <summary>
	/// Set on each updateData; clickInBackground reads it so a background click closes the panel
	/// only in plain mode.
	/// </summary>
	private bool _fromSlotMachine;

	/// <summary>
	/// Next free property slot. clearProperties resets it to 0 and setSingleProperty advances it by
	/// one.
	/// </summary>
	private int _currentIndex = 0;
	private int numProperties = 6;
	public void init()
	{
		Transform child = this.transform;
		this._headerText = child.Find("Text/Text").GetComponent<TextMeshProUGUI>();
		this._headerTextShadow = child.Find("Text/Shadow").GetComponent<TextMeshProUGUI>();

		this._itemTextName = child.Find("Content/ItemName/Text").GetComponent<TextMeshProUGUI>();
		this._itemTextShadowName = child.Find("Content/ItemName/Shadow").GetComponent<TextMeshProUGUI>();
		this._itemImage = child.Find("Content/Image/ItemImage").GetComponent<Image>();
		this._itemBackGround = child.Find("Content/Image/BackGroundImage").GetComponent<Image>();

		_dialogBig = child.Find ("DialogBig").gameObject;
		_dialogSmall = child.Find ("DialogSmall").gameObject;

		this._itemTextProperties = new List<TextMeshProUGUI>();
		this._itemTextShadowProperties = new List<TextMeshProUGUI>();
		for (int nIndex=0; nIndex < this.numProperties; ++nIndex) 
		{
			// With nIndex 0 this finds "Content/ItemProperties/Property01/Text"; the "0" prefix
			// keeps names two-digit only while numProperties stays below 10.
			this._itemTextProperties.Add(child.Find("Content/ItemProperties/Property0" + (nIndex+1) + "/Text").GetComponent<TextMeshProUGUI>());
			this._itemTextShadowProperties.Add(child.Find("Content/ItemProperties/Property0" + (nIndex+1) + "/Shadow").GetComponent<TextMeshProUGUI>());
		}

		_sendButton = child.Find ("SendToInventoryButton").gameObject;
		_closeButton = child.Find ("CloseButton").gameObject;
	}

	public void updateData(ITreasureChestElement info,bool slotMachine)
	{
		_fromSlotMachine = slotMachine;

		if (!slotMachine) {
			_sendButton.SetActive(false);
			_closeButton.SetActive(true);
			// Plain mode has no header, so both the text and its shadow are blanked.
			_headerText.text = _headerTextShadow.text = string.Empty;
			_dialogBig.SetActive(false);
			_dialogSmall.SetActive(true);
		}
		else
		{
			_sendButton.SetActive(true);
			_headerText.text = _headerTextShadow.text = "you find";
			_closeButton.SetActive(false);
			_dialogBig.SetActive(true);
			_dialogSmall.SetActive(false);
		}

		// Consumables only get their name written and their property lines cleared; image and
		// background are not touched here. Other treasure types change nothing below.
		switch (info.getTreasureType ()) {
		case TreasureChestSlotMachine.TreasureType.Item:

			HeroItemModel _item = (HeroItemModel)info.getModel();

			showGraphic("items/inventoryItems/" + _item.ExportName);
			// The quality background comes from the lowercased ItemType plus "Q", e.g. "Epic"
			// loads "gui/Dialogs/Items/Qualities/epicQ".
			showBackground("gui/Dialogs/Items/Qualities/"+_item.ItemType.ToLower()+"Q");
			changeNameItemColorDependingOfQuality(_item.ItemType);

			// slotMachine is passed on as showValue: true prints the hero item's rolled values,
			// false prints min-max ranges.
			showPropertiesItem(info,slotMachine);	
			break;
		case TreasureChestSlotMachine.TreasureType.Resource:
			showBackground("gui/Dialogs/Items/Qualities/NormalQ");
			changeNameItemColorDependingOfQuality("normal");
			showGraphic("gui/resources/"+info.getResourceName());
			// Runs after showGraphic because SetNativeSize there would otherwise replace this
			// fixed 80x95 size.
			setGraphicSize(new Vector2 (80,95));
			showPropertiesResource (info);
			break;
		case TreasureChestSlotMachine.TreasureType.Consumable:

			showPropertiesConsumible (info);
			break;
		default:
			break;
		}
	}

	/// <summary>
	/// Resources.Load returns null when no sprite exists at the path, and the image then gets no
	/// sprite.
	/// </summary>
	private void showGraphic(string path){
		string _path = path;
		Sprite _sprite = Resources.Load<Sprite> (_path);
		this._itemImage.sprite = _sprite;
		this._itemImage.SetNativeSize ();
	}

	private void setGraphicSize(Vector2 size){
		this._itemImage.GetComponent<RectTransform> ().sizeDelta = size;
	}

	private void showBackground(string path){
		string _path = path;
		Sprite _sprite = Resources.Load<Sprite> (_path);
		_itemBackGround.sprite = _sprite;
	}

	/// <summary>
	/// Case-insensitive substring test in the order epic, legendary, normal, rare; the first match
	/// wins, and a string matching none leaves the name colour as it was.
	/// </summary>
	private void changeNameItemColorDependingOfQuality(string quality){
		if (quality.ToLower().Contains("epic")) {
			this._itemTextName.color = new Color32(221,130,221,255);
		} else if (quality.ToLower().Contains("legendary")) {
			this._itemTextName.color = new Color32(255,180,90,255);
		}else if (quality.ToLower().Contains("normal")) {
			this._itemTextName.color = Color.white;
		}else if (quality.ToLower().Contains("rare")) {
			this._itemTextName.color = Color.cyan;
		}
	}


	private void showPropertiesResource(ITreasureChestElement info){
		clearProperties ();

		string amount = "" + info.getAmount ();

		// With amount 250 and Resource "gold" the single line reads "250 gold".
		amount += " " + ((TreasureChestResourceModel)info.getModel()).Resource;

		this._itemTextShadowName.text = this._itemTextName.text = info.getName();

		setSingleProperty (amount);
	}

	private void showPropertiesConsumible(ITreasureChestElement info){
		this._itemTextShadowName.text = this._itemTextName.text = info.getName();

		clearProperties ();
	}

	/// <summary>
	/// Properties are cleared first so hero lines take the first slots and unit lines follow them
	/// in the same slots.
	/// </summary>
	private void showPropertiesItem(ITreasureChestElement info,bool showValue){
		clearProperties ();
		this._itemTextShadowName.text = this._itemTextName.text = info.getName();

		showTextHeroProperties(info,showValue);
		showTextUnitProperties(info,showValue);
	}

	private void showTextHeroProperties(ITreasureChestElement info,bool showValue){
		HeroItemModel _item = (HeroItemModel)info.getModel();
		HeroItem _heroItem = info.getHeroItem ();

		// A stat gets a line only when its min and max differ; equal bounds, such as 0 and 0, show
		// nothing.
		int diferencia;

		diferencia = _item.MinHeroHitpoints - _item.MaxHeroHitpoints;
		if(diferencia != 0){
			string value;
			if (showValue) {
				value = _heroItem.heroProfile.hitpoints.ToString ();
			} else {
				// With MinHeroHitpoints 10 and MaxHeroHitpoints 20 the line reads "10-20 HP".
				value = _item.MinHeroHitpoints+"-"+_item.MaxHeroHitpoints;				
			}
			setSingleProperty(value + " HP");
		}

		diferencia = _item.MinHeroDamage - _item.MaxHeroDamage;
		if(diferencia != 0){
			string value;
			if (showValue) {
				value = _heroItem.heroProfile.damage.ToString ();
			} else {
				value = _item.MinHeroDamage+"-"+_item.MaxHeroDamage;				
			}
			setSingleProperty(value + " Damage");
		}

		float diferenciaFloat;
		diferenciaFloat = _item.MinHeroAttackSpeedPercent - _item.MaxHeroAttackSpeedPercent;
		if(diferenciaFloat != 0){
			string value;
			if (showValue) {
				value = _heroItem.heroProfile.attackSpeedPercentage + "%";
			} else {
				// Both bounds get their own sign, e.g. "5%-10% Attk Speed".
				value = _item.MinHeroAttackSpeedPercent+"%-"+_item.MaxHeroAttackSpeedPercent+"%";				
			}
			setSingleProperty(value + " Attk Speed");
		}

		diferencia = _item.MinCriticalHitProbPercent - _item.MaxCriticalHitProbPercent;
		if(diferencia != 0){
			string value;
			if (showValue) {
				value = _heroItem.heroProfile.criticalHitProbPercent + "%";
			} else {
				value = _item.MinCriticalHitProbPercent+"%-"+_item.MaxCriticalHitProbPercent +"%";				
			}
			setSingleProperty(value + " Critical");
		}
			
	}
	/// <summary>
	/// Each unit line ends with its target: AffectUnit, or "All" when that is null or empty, e.g.
	/// "3-6 Dam To All".
	/// </summary>
	private void showTextUnitProperties(ITreasureChestElement info,bool showValue){
		HeroItemModel _item = (HeroItemModel)info.getModel();
		HeroItem _heroItem = info.getHeroItem ();

		int diferencia;
		diferencia = _item.MinHitpoints - _item.MaxHitpoints;
		if(diferencia != 0){
			string value;
			if (showValue) {
				value = _heroItem.unitProfile.hitpoints.ToString ();
			} else {
				value = _item.MinHitpoints+"-"+_item.MaxHitpoints;				
			}

			value += " HP To ";
			value += (string.IsNullOrEmpty(_item.AffectUnit)) ? "All" : _item.AffectUnit;

			setSingleProperty(value);
		}

		diferencia = _item.MinDamage - _item.MaxDamage;
		if(diferencia != 0){
			string value;
			if (showValue) {
				value = _heroItem.unitProfile.damage.ToString ();
			} else {
				value = _item.MinDamage+"-"+_item.MaxDamage;				
			}
			value += " Dam To ";
			value += (string.IsNullOrEmpty(_item.AffectUnit)) ? "All" : _item.AffectUnit;
			setSingleProperty(value);
		}
		float diferenciaFloat;
		diferenciaFloat = _item.MinAttackSpeedPercent - _item.MaxAttackSpeedPercent;
		if(diferenciaFloat != 0){
			string value;
			if (showValue) {
				value = _heroItem.unitProfile.attackSpeedPercentage + "%";
			} else {
				value = _item.MinAttackSpeedPercent+"%-"+_item.MaxAttackSpeedPercent +"%";				
			}

			value += " Attk Speed To ";
			value += (string.IsNullOrEmpty(_item.AffectUnit)) ? "All" : _item.AffectUnit;

			setSingleProperty(value);
		}
	}

	private void setSingleProperty(string text){
		// Lines after the slots are full are dropped with a warning, so the order of
		// setSingleProperty calls decides which lines show.
		if (this._currentIndex >= numProperties) {
			Debug.LogWarning("more than 6 properties");
			return;
		}
		this._itemTextProperties[this._currentIndex].text = this._itemTextShadowProperties[this._currentIndex].text = text;
		this._currentIndex += 1;
	 }

	/// <summary>
	/// Must run before a new set of lines, because it also rewinds _currentIndex; without it new
	/// lines would start after the previous item's lines.
	/// </summary>
	private void clearProperties(){
		for (int nIndex=0; nIndex < this.numProperties; ++nIndex) 
		{
			_itemTextShadowProperties[nIndex].text = _itemTextProperties[nIndex].text = string.Empty;
		}
		this._currentIndex = 0;
	}

	public void clickInBackground(){
		if(!_fromSlotMachine)
			hide ();
	}

	public void hide()
	{
		this.gameObject.SetActive (false);
	}

	public void show()
	{
		this.gameObject.SetActive (true);
	}
}
