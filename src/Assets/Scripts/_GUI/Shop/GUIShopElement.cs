/*
 * Base shop item card. Awake caches the card's image and price components by child path.
 * updateData fills the name and image from an IShopElementData and re-enables the button. click
 * forwards the card, its data and its block flag to GUIShop.clickInShopElement. Subclasses extend
 * init and updateData for their own fields.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.iOS;
using TMPro;

public class GUIShopElement : MonoBehaviour
{
	//data
	protected IShopElementData _data;
	
	/// <summary>
	/// Reset to false on every updateData. GUIShop receives it, and when it is true a building
	/// click explains why the building can't be built instead of placing it.
	/// </summary>
	protected bool _block;

	//components
	protected Image _background;
	protected Image _image;
	protected Image _button;
	protected TextMeshProUGUI _costTextButton;
	protected Image _costResourceImage;
	protected TextMeshProUGUI _costTextButton2;
	protected Image _costResourceImage2;

	//FUNCTIONS

	void Awake()
	{
		init();
	}
	
	//Set the fixed components
	public virtual void init()
	{
		// Content/Graphic and the first price fields are required; Price2 and ResourceImage2 are
		// optional and start hidden when present.
		_background = GetComponent<Image>();
		_image = transform.Find("Content/Graphic").GetComponent<Image>();
		_costTextButton = transform.Find("Footer/Resources/Price").GetComponent<TextMeshProUGUI>();
		_costResourceImage = transform.Find("Footer/Resources/ResourceImage").GetComponent<Image>();
		Transform precio2 = transform.Find("Footer/Resources/Price2");
		if(precio2 != null)
		{
			_costTextButton2 = precio2.GetComponent<TextMeshProUGUI>();
			_costTextButton2.gameObject.SetActive(false);
		}
		Transform resourceImage2 = transform.Find("Footer/Resources/ResourceImage2");
		if(resourceImage2 != null)
		{
			_costResourceImage2 = resourceImage2.GetComponent<Image>();
			_costResourceImage2.gameObject.SetActive(false);
		}
	}

	//Set the components with the shop object information
	public virtual void updateData(IShopElementData info)
	{
		_block = false;
		_data = info;
		transform.Find("Header/Text").GetComponent<TextMeshProUGUI>().text = _data.getName();
		_image.sprite = _data.getImage();
		GetComponent<UIButton>().interactable = true;
	}

	protected void paintWhite()
	{
		_background.color = Color.white;
	}

	protected void paintGray()
	{
		_background.color = Color.gray;
	}

	public virtual void click()
	{
		if(this is GUIShopBillingElement)
		{
			// Billing cards wait 0.15 s through the time planner before forwarding the click; all
			// other cards forward at once.
			SingletonEntity<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), 0.15f, new InvokeTimeFinish(continueClick), 0.15f);
		}
		else
			continueClick();
	}

	public void continueClick()
	{
		Singleton<GUIManager>.Instance.getGUIShop().clickInShopElement(this, _data, _block);
	}

	/*** GET & SET ***/

	public IShopElementData getData()
	{
		return _data;
	}
}
