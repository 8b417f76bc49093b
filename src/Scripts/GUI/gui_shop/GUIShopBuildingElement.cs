/*
 * Shows a building or trap in the shop as a card with two faces: a front with cost, build time,
 * count and XP, and a back info panel with name and description. `init` finds the child widgets by
 * path. `updateData` fills them, and greys and blocks the card when the GUI shop's count or level
 * check fails. For resource buildings it also picks a collector or storage badge. `click` either
 * runs the base click or starts a flip made of three steps chained by timers: shrink, swap faces,
 * then grow.
 */
using UnityEngine;

using UnityEngine.UI;
using TMPro;
using Cocos2D;


public class GUIShopBuildingElement : GUIShopElement 
{

	private TextMeshProUGUI _textTime;

	private TextMeshProUGUI _textAvailable;

	public GameObject _infoPanel;

	/// <summary>
	/// True while the info panel is the visible face. `finishFlipAnimation` toggles it at the end
	/// of each flip, and `updateData` resets it to false.
	/// </summary>
	public bool _showingInfo = false;

	public bool _doingAnimation = false;

	public TextMeshProUGUI _infoNameText;

	public TextMeshProUGUI _infoDescText;

	public TextMeshProUGUI _expText;

	public GUIShopStorageImage  _storageImage;

	public GUIShopStorageImage  _collectorImage;

	public override void init()
	{
		base.init();
		
		_textTime = base.transform.Find("Footer/Time").GetComponent<TextMeshProUGUI>();

		_textAvailable = base.transform.Find("Footer/Available/Amount").GetComponent<TextMeshProUGUI>();

		_expText = base.transform.Find("Footer/Exp/ExpText").GetComponent<TextMeshProUGUI>();

		_infoPanel = base.transform.Find("Info").gameObject;

		_infoNameText = base.transform.Find("Info/Name").GetComponent<TextMeshProUGUI>();

		_infoDescText = base.transform.Find("Info/Description").GetComponent<TextMeshProUGUI>();
	}

	public override void updateData(IShopElementData info)
	{
		bool needToPaintInWhite = true; //we only need to paint it whiteif it isn't still painted gray
		base.updateData(info);

		//time
		string strTime = _data.getTimeBuiltStr();

		_textTime.text = strTime;

		// Resetting to the front face here means a card refreshed with new data never starts on
		// its info side.
		_showingInfo = false;

		_infoPanel.SetActive(false);

		_infoNameText.text = info.getName();

		_infoDescText.text = info.getDescription();

		//available
		int amount = Singleton<GUIManager>.Instance.getGUIShop().getCurrentAmount( _data.getTID());

		int maximum = Singleton<GUIManager>.Instance.getGUIShop().getMaxAmount(_data.getCommonModel());

		if(maximum != 0) //buildings
		{
			_textAvailable.text = amount + "/" + maximum;
		}
		else //traps
		{
			_textAvailable.text = string.Empty;

		}

		// `isEnabled` stays true only if both the amount check and the level check below pass.
		// Either failure greys the card and sets `_block`, and `paintWhite` runs only when neither
		// failed, so it never undoes the grey.
		bool isEnabled = true;

		if(! Singleton<GUIManager>.Instance.getGUIShop().checkAmount(_data.getCommonModel()))
		{
			paintGray();

			_block = true;

			isEnabled = false;
		}
		else
		{
			isEnabled &= true;
		}

		//resources
		_costResourceImage.sprite = _data.getCostResourceImage();

		_costTextButton.text = string.Empty + _data.getCost();

		// The cost is truncated to int for the resource check. The text turns red when the player
		// can't afford it, but the card is not blocked for this.
		if(! Singleton<GUIManager>.Instance.getGUIShop().checkResource(_data.getCostResource(), (int)_data.getCost()) )
		{
			_costTextButton.color = Color.red;
		}
		else
		{
			_costTextButton.color = Color.white;
		}

		//cost 2
		float cost2 = _data.getCost2();

		// The second cost row is shown only for a positive second cost. Otherwise its icon and
		// text are hidden, so a reused card doesn't keep the previous item's row.
		if(cost2 > 0){
			_costResourceImage2.gameObject.SetActive(true);
			_costTextButton2.gameObject.SetActive(true);

			_costResourceImage2.sprite = _data.getCostResourceImage2();

			_costTextButton2.text = string.Empty + _data.getCost2();
			
			if(! Singleton<GUIManager>.Instance.getGUIShop().checkResource(_data.getCostResource2(), (int) cost2) )
			{
				_costTextButton2.color = Color.red;
			}
			else
			{
				_costTextButton2.color = Color.white;
			}
		}
		else
		{
			_costResourceImage2.gameObject.SetActive(false);
			_costTextButton2.gameObject.SetActive(false);
		}


		if(! Singleton<GUIManager>.Instance.getGUIShop().checkLevel(_data.getCommonModel()) )
		{
			paintGray();

			_block = true;

			isEnabled = false;
		}
		else
		{
			isEnabled &= needToPaintInWhite;
		}

		if(isEnabled)
		{
			paintWhite();
		}

		_expText.text = _data.getExp().ToString();

		_image.SetNativeSize();

		//check size, if it is too big, we can't fix its size automatically
		Vector2 limit = new Vector2( 300,250);

		// The native sprite size is tripled and each axis is clamped separately to 300x250. For
		// example, a native 80x120 becomes 240x360 and then 240x250.
		Vector2 realSize = _image.GetComponent<RectTransform>().sizeDelta * 3 ;

		_image.GetComponent<RectTransform>().sizeDelta =  new Vector2( Mathf.Min(limit.x, realSize.x ),  Mathf.Min(limit.y, realSize.y  ));

		if(info.getTID().isAnyResource() && info.getTID() != TID.TID_BUILDING_ARMY_CAMP && info.getTID() != TID.TID_BUILDING_MANA_STORAGE) //because they're resource buildings but they're not collector nor storage
		{
			// The level 1 model picks the badge: a positive resource per hour means a collector,
			// otherwise a storage. Only one of the two badge images stays active.
			ICommonModel model = BuildingModel.getByTID( info.getTID(), 1);

			bool isCollector = model.getResourcePerHour() > 0;
			EResource resourceProduced = model.getResourceProduced();

			if(isCollector)
			{
				_collectorImage.gameObject.SetActive(true);
				
				_collectorImage.updateImage(  resourceProduced, isCollector);

				_storageImage.gameObject.SetActive(false);
			}
			else
			{
				_storageImage.gameObject.SetActive(true);	
				
				_storageImage.updateImage(  resourceProduced, isCollector);
				
				_collectorImage.gameObject.SetActive(false);
			}

		}
		else 
		{
			_storageImage.gameObject.SetActive(false);
			_collectorImage.gameObject.SetActive(false);
		}
	}

	public override void click()
	{
		// While a flip runs, clicks do nothing. On the front face the base click runs, and on the
		// info face a click flips the card back instead.
		if(_doingAnimation)
		{
			return;
		}

		if(! _showingInfo)
		{
			base.click();
		}
		else
		{
			//do the flip animation...
			startFlipAnimation();
		}	
	}
	
	public void clickInInfo()
	{
		//do the flip animation

		if(! _doingAnimation)
		{
			startFlipAnimation();
		}
	}
	
	public void startFlipAnimation()
	{
		float flipTime = 0.2f;
		
		// Schedules `secondFlipAnimation` after 0.2 s while the card scales to width 0 over the
		// same 0.2 s, so the faces swap while the card is edge-on.
		SingletonEntity<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow( AdminID.getNextValidID(),flipTime,
		                                                                           new InvokeTimeFinish( delegate{ secondFlipAnimation();}), flipTime);
		
		CCScaleTo scaleTo = new CCScaleTo(flipTime , 0, 1);
		Singleton<CCActionManager>.Instance.AddAction(scaleTo, this.transform, false);



	}

	public void secondFlipAnimation()
	{
		// The panel is toggled at the midpoint of the flip, using `_showingInfo` before
		// `finishFlipAnimation` toggles it.
		_infoPanel.SetActive(   ! _showingInfo );

		float flipTime = 0.2f;
		
		SingletonEntity<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow( AdminID.getNextValidID(),flipTime,
		                                                                           new InvokeTimeFinish( delegate{ finishFlipAnimation();}), flipTime);
		
		// Scales back to full width over another 0.2 s, with `finishFlipAnimation` timed for the
		// end, so a full flip takes about 0.4 s.
		CCScaleTo scaleTo = new CCScaleTo(flipTime , 1, 1);
		Singleton<CCActionManager>.Instance.AddAction(scaleTo, this.transform, false);


	}

	public void finishFlipAnimation()
	{
		_showingInfo = ! _showingInfo;
	}

}
