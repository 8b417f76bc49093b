/*
 * Builds the shop catalogue as a Hashtable that maps each category name to a list of
 * IShopElementData. Building, trap and shield rows are loaded at Awake; resource and billing rows
 * are loaded the first time an empty category is opened while no Treasure entry exists. Opening
 * the shop recounts how many more of each building can still be built and shows those counts as
 * badges. Item clicks are routed by element type: building placement, gem purchases confirmed
 * through a dialog, or an in-app purchase that finishes in purchaseFinish.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;
using GarnoVik.Game;
using PelriTor.IAP;
using TMPro;

public class GUIShop : GUIElement
{
	/// <summary>
	/// Rebuilt on every updateNumberBuildingNotBuilt call: maps category name to the number of
	/// buildings still buildable in it. updateShopButton reads it.
	/// </summary>
	private Hashtable _amountNotBuiltPerCategory = new Hashtable();
	
	//[Category - list[buildingData]]
	private Hashtable _shopItemsPerCategory;
	private Requirements _requirements;
	private BuildingManager _buildingManager;
	private GUIShopDialog _shopDialog;
	private Sprite[] _resourceSprite;
	private GUIShopButton _guiShopButton;
	/// <summary>
	/// Treasure and Shield hold purchasable items rather than buildings, so
	/// updateNumberBuildingNotBuilt skips both when counting.
	/// </summary>
	private string _treasureCategory = "Treasure"; //use the category treasure for billing and resources
	private string _shieldCategory = "Shield";
	
	public TID _tidClicked;
	public int _gemsToBuild;
	public bool _canBuildAll;
	public HashSet<TID> _buildingsCanBuild;

	//Resource data
	private ShopResourceData _shopResourceData;
	/// <summary>
	/// Gem price of the pending resource or shield purchase. Both confirmation flows share it, and
	/// it is read when the player accepts.
	/// </summary>
	private int _resourceGems;
	/// <summary>
	/// Shield model from the last shield click; acceptButtonShieldSpendingGems reads its duration
	/// and TID.
	/// </summary>
	private ICommonModel _lastCommonModel;

	public IAPHandler _iapHandler;

	protected override void Awake()
	{
		base.Awake ();
		// Expects a sibling named GUIShopDialog; without it Find returns null and the GetComponent
		// call throws.
		_shopDialog = transform.parent.Find("GUIShopDialog").GetComponent<GUIShopDialog>();
		_requirements = Singleton<Requirements>.Instance;
		_buildingManager = Singleton<BuildingManager>.Instance;
		// The shop button is optional; when it is absent, updateShopButton does nothing.
		GameObject tmp = GameObject.Find("ShopButton");
		if(tmp != null)
		{
			_guiShopButton = tmp.GetComponent<GUIShopButton>();
		}
		
		// Must run before loadShieldCategory, because it creates the Hashtable that the shield
		// list is added to.
		loadBuildingsCategories();
		loadShieldCategory();
		
		_GUIManager.setGUIShop(this);
		loadSpritesResources();
		_canBuildAll = true;
		_buildingsCanBuild = new HashSet<TID>();

		Singleton<vg_IAPManagers>.instance.Init();
	}

	private void debug()
	{
		Singleton<vg_IAPManagers>.instance.InitializePurchasing(true);
	}

	/// <summary>
	/// Fills the icon cache by walking the enum from GEMS up to, but not including, POBLATION.
	/// getResourceSprite indexes this array with the enum's integer value.
	/// </summary>
	private void loadSpritesResources()
	{
		_resourceSprite = new Sprite[8];
		int i = 0;
		for(EResource res = EResource.GEMS; res != EResource.POBLATION; res = res + 1)
		{
			_resourceSprite[i++] = ResourceModel.getResourceIcon(res);
		}
	}

	/// <summary>
	/// Replaces the whole category table, so calling it after Awake also drops the Shield and
	/// Treasure lists. Wall, and the defense and support army buildings, are remapped to Defense;
	/// mana storage is remapped to Army.
	/// </summary>
	public void loadBuildingsCategories()
	{
		_shopItemsPerCategory = new Hashtable();

		List<IShopElementData> shopList;
		string catWall = "Wall";
		string catDefense = "Defense";
		string catArmy = "Army";
		string buildingClass;
		IList<BuildingModel> buildingList = BaseModel<BuildingModel>.getAllExcelRowsFirstLevel();
		for(int i = 0; i < buildingList.Count; i++)
		{
			BuildingModel bd = buildingList[i];
			if(!bd.AvailableInShop)
				continue;
			buildingClass = bd.BuildingClass;
			if(buildingClass == catWall)
			{
				buildingClass = catDefense;
			}
			//ManaStorage shoul be showed as an army building, specially becase it needs to be showed in the first category
			if(bd.TID == TID.TID_BUILDING_MANA_STORAGE)
			{
				buildingClass = catArmy;
			}
			if(bd.TID == TID.TID_BUILDING_DEFENSE_ARMY || bd.TID == TID.TID_BUILDING_SUPPORT_ARMY)
			{
				buildingClass = catDefense;
			}
			// Only these three classes become shop categories; a building with any other class is
			// left out of the shop.
			if(buildingClass == catDefense || buildingClass == catArmy || buildingClass == "Resource")
			{
				if(!_shopItemsPerCategory.ContainsKey(buildingClass))
				{
					shopList = new List<IShopElementData>();
					shopList.Add(new ShopBuildingData(bd));
					_shopItemsPerCategory.Add(buildingClass, shopList);
				}
				else
				{
					shopList = (List<IShopElementData>)_shopItemsPerCategory[buildingClass];
					shopList.Add(new ShopBuildingData(bd));
				}
			}
		}		

		// Traps are appended after all buildings, so they follow them in the Defense list.
		IList<TrapModel> trapList = BaseModel<TrapModel>.getAllExcelRowsFirstLevel();
		for(int i = 0; i < trapList.Count; i++)
		{
			if(!trapList[i].AvailableInShop)
				continue;
			if(!_shopItemsPerCategory.ContainsKey(catDefense))
			{
				shopList = new List<IShopElementData>();
				shopList.Add(new ShopBuildingData(trapList[i]));
				_shopItemsPerCategory.Add(catDefense, shopList);
			}
			else
			{
				shopList = (List<IShopElementData>)_shopItemsPerCategory[catDefense];
				shopList.Add(new ShopBuildingData(trapList[i]));
			}
		}
	}
	
	/// <summary>
	/// Uses Hashtable.Add, which throws if Treasure already exists; clickInShopButton only calls it
	/// when that key is absent.
	/// </summary>
	public void loadResourceCategory()
	{
		List<IShopElementData> resourceList = new List<IShopElementData>();
		foreach(ResourceShopModel rm in BaseModel<ResourceShopModel>.getAllExcelRows())
		{
			resourceList.Add(new ShopResourceData(rm));
		}
		_shopItemsPerCategory.Add(_treasureCategory, resourceList);
	}

	/// <summary>
	/// Merges into Treasure when loadResourceCategory has already created it. Each product is
	/// paired with the store product whose ID equals the row's Name.
	/// </summary>
	public void loadBillingCategory()
	{
		List<IShopElementData> billingList = new List<IShopElementData>();
		foreach(BillingShopModel bsm in BaseModel<BillingShopModel>.getAllExcelRows())
		{
			billingList.Add(new ShopBillingProductData(bsm, _iapHandler.getProductByID(bsm.Name)));
		}

		if(_shopItemsPerCategory.ContainsKey(_treasureCategory))
		{
			List<IShopElementData> tmp = (List<IShopElementData>)_shopItemsPerCategory[_treasureCategory];
			tmp.AddRange(billingList);
		}
		else
		{
			_shopItemsPerCategory.Add(_treasureCategory, billingList);
		}
	}

	/// <summary>
	/// Shields marked hidden are skipped, and the Shield category is added even when the list ends
	/// up empty.
	/// </summary>
	public void loadShieldCategory()
	{
		List<IShopElementData> shieldList = new List<IShopElementData>();
		foreach(ShieldModel sm in BaseModel<ShieldModel>.getAllExcelRows())
		{
			if(sm.ShowInShop)
				shieldList.Add(new ShopShieldData(sm));
		}
		_shopItemsPerCategory.Add(_shieldCategory, shieldList);
	}
	
	/// <summary>
	/// For every building category, sums max minus built per item; for example, a limit of 3 with 1
	/// built adds 2. Badges are found by a path built from the key, so Defense resolves to
	/// Dialog/Categories/DefenseCategory/NotificationBadge. A zero total hides both the badge and
	/// the number.
	/// </summary>
	public void updateNumberBuildingNotBuilt()
	{
		_amountNotBuiltPerCategory = new Hashtable();
		int total;
		foreach (DictionaryEntry pair in _shopItemsPerCategory)
		{
			if((pair.Key as string).CompareTo(_treasureCategory) == 0 || (pair.Key as string).CompareTo(_shieldCategory) == 0)
				continue;
			List<IShopElementData> list = (List<IShopElementData>)pair.Value;
			total = 0;
			for(int i = 0; i < list.Count; i++)
			{
				int amount = getCurrentAmount(list[i].getTID());
				int maxAmount = getMaxAmount(list[i].getCommonModel());
				total += maxAmount - amount;
			}
			
			_amountNotBuiltPerCategory.Add(pair.Key, total);
			GameObject badge = transform.Find("Dialog/Categories/" + pair.Key + "Category/NotificationBadge").gameObject;
			TextMeshProUGUI  badgeText = transform.Find("Dialog/Categories/" + pair.Key + "Category/NotificationNumber").GetComponent<TextMeshProUGUI >();
			if(total > 0)
			{
				badge.SetActive(true);
				badgeText.gameObject.SetActive(true);
				badgeText.text = total.ToString();
			}
			else
			{
				badge.SetActive(false);
				badgeText.gameObject.SetActive(false);
			}
		}
		
		// The shop button shows the sum over all the categories just counted.
		updateShopButton();
	}
	
	public void updateShopButton()
	{
		if(_guiShopButton != null)
		{
			int total = 0;
			foreach(DictionaryEntry pair in _amountNotBuiltPerCategory)
			{
				total += (int)pair.Value;
			}
			_guiShopButton.updateData(total);
		}
	}
	
	/*** OVERRIDE ***/
	
	//Add show method to manage show all other popUp
	public override void show(bool addToPopUpOpen = true)
	{
		// Badges are refreshed before each opening so they reflect buildings placed since the last
		// visit. The argument is ignored, and true is always passed on.
		updateNumberBuildingNotBuilt();
		base.show(true);
	}
	
	/// <summary>
	/// Closes the item dialog as well as this category menu; called after a completed action.
	/// </summary>
	public void hideAll()
	{
		_shopDialog.hide();
		hide();
	}
	
	public override void hide()
	{
		// Tells GUIManager the shop is closing before the base class hides this element.
		Singleton<GUIManager>.Instance.hideShop();
		base.hide();
	}
	
	/*** EVENTS ***/
	
	
	public void clickInShopButton(GameObject button)
	{
		// Buttons are named after their category plus the suffix Category; for example,
		// ArmyCategory becomes Army.
		string name = button.name.Replace("Category", string.Empty);
		clickInShopButton(name, true);
	}

	public void clickInShopButton(string category, bool fromShop = false)
	{
		string name = category;
		// Hashtable returns null for a missing key, so Treasure reads as null until it is first
		// loaded.
		List<IShopElementData> list = _shopItemsPerCategory[name] as List<IShopElementData>;
		// Resource and billing items are loaded lazily the first time an empty or missing category
		// is opened while Treasure is absent. The list is then read again.
		if((list == null || list.Count == 0) && !_shopItemsPerCategory.ContainsKey(_treasureCategory))
		{
			loadResourceCategory();
			loadBillingCategory();
			list = (List<IShopElementData>)_shopItemsPerCategory[name];
		}
		_shopDialog.updateData(list, name, fromShop);
		_shopDialog.show();
		// Hides only the category menu; the item dialog just opened stays visible.
		hide();
	}
	
	public void clickInShopElement(GUIShopElement elemnt, IShopElementData shopElement, bool block)
	{
		// When _canBuildAll is false, only items whose TID is in _buildingsCanBuild respond. The
		// element's runtime type picks the handler, and an element of none of the four types does
		// nothing.
		if(!_canBuildAll && !_buildingsCanBuild.Contains(shopElement.getTID()))
			return;
		if(elemnt is GUIShopBuildingElement)
		{
			clickInBuilding(shopElement.getCommonModel(), block);
		}
		else if(elemnt is GUIShopResourceElement)
		{
			clickInResource(shopElement.getCommonModel());
		}
		else if(elemnt is GUIShopShieldElement)
		{
			clickInShield(shopElement.getCommonModel());
		}
		else if(elemnt is GUIShopBillingElement)
		{
			clickInBilling(shopElement);
		}
	}
	
	/// <summary>
	/// An unblocked building closes the shop and starts placement. A blocked one only shows why:
	/// first the town hall level needed to unlock it. Otherwise it shows the next town hall level
	/// that allows another copy, where 0 means no level allows more and the maximum is reached.
	/// </summary>
	private void clickInBuilding(ICommonModel commonModel, bool block)
	{
		if(!block)
		{
			hideAll();
			Singleton<GUIManager>.Instance.createBuilding(commonModel);
		}
		else if(!_requirements.haveEnoughBuildingLevel(commonModel, TID.TID_BUILDING_TOWN_HALL))
		{
			int level = commonModel.getTHLevel();
			KeyValuePair<string, string> level1 = new KeyValuePair<string, string>("<level>", level.ToString());
			string message = TextModel.findByNameAndReplaceLbs(TID.TID_UPGRADE_TOWN_HALL_TO_LEVEL_TO_UNLOCK, level1);
			Singleton<BothGUIManager>.Instance.showMessage(message, Color.red);
		}
		else
		{
			int buildingsMoreLevel = _requirements.getNextTownHallLevelforBuildMore(commonModel);
			if(buildingsMoreLevel == 0)
			{
				string message = TextModel.findByNameAndReplaceLbs(TID.TID_YOU_HAVE_MAXIMUM_NUMBER_BUILDING);
				Singleton<BothGUIManager>.Instance.showMessage(message, Color.red);
			}
			else
			{
				KeyValuePair<string, string> buildingLevel = new KeyValuePair<string, string>("<level>", buildingsMoreLevel.ToString());
				string message = TextModel.findByNameAndReplaceLbs(TID.TID_UPGRADE_TOWN_HALL_TO_LEVEL_TO_BUILD_MORE, buildingLevel);
				Singleton<BothGUIManager>.Instance.showMessage(message, Color.red);
			}
		}
	}
	
	public void clickInResource(ICommonModel commonModel)
	{
		//Check gems
		ResourceShopModel rsModel = BaseModel<ResourceShopModel>.getByTID(commonModel.getTID());
		// Stored in fields because the accept callback runs later and takes no arguments.
		_shopResourceData = new ShopResourceData(rsModel);
		// Same call that GUIShopResourceElement uses for its displayed price, so the shown and
		// charged gem amounts match.
		_resourceGems = GlobalsModel.getGemsForResource(_shopResourceData.getReward(), false);
		
		//Show confirmation pop up
		GUIConfirmationDialogInfo info = new GUIConfirmationDialogInfo();
		info.headerText = TID.TID_TEXT_CONFIRMATION_BUY_RESOURCE_HEADER;
		KeyValuePair<string,string> tmpHeader = new KeyValuePair<string, string>("<resource>", _shopResourceData.getResourceReward().ToString());
		info.headerParameters.Add(tmpHeader);
		info.mainText = TID.TID_TEXT_CONFIRMATION_BUY_RESOURCE;
		KeyValuePair<string,string> tmpMain1 = new KeyValuePair<string, string>("<count>", _shopResourceData.getReward().ToString());
		KeyValuePair<string,string> tmpMain2 = new KeyValuePair<string, string>("<resource>", _shopResourceData.getResourceReward().ToString());
		info.mainTextParameters.Add(tmpMain1);
		info.mainTextParameters.Add(tmpMain2);
		info.oneButton = true;
		// Both callbacks read the fields set above, and a later resource or shield click
		// overwrites them.
		info.acceptMethod = acceptButtonResourceSpendingGems;
		info.buttonAmountMethod = getGemsRewardResource;
		
		Singleton<BothGUIManager>.Instance.showConfirmationDialog(info);
	}
	
	private int getGemsRewardResource()
	{
		return _resourceGems;
	}
	
	private void acceptButtonResourceSpendingGems()
	{
		// When spendGems returns false, nothing is granted and the shop stays open.
		if(Singleton<GUIManager>.Instance.spendGems(_resourceGems))
		{
			KeyValuePair<string,string> tmp3 = new KeyValuePair<string, string>("<current>", _shopResourceData.getReward().ToString());
			KeyValuePair<string,string> tmp4 = new KeyValuePair<string, string>("<resource>", _shopResourceData.getResourceReward().ToString());
			string message = TextModel.findByNameAndReplaceLbs(TID.TID_MESSAGE_ADD_RESOURCE, tmp3, tmp4);
			Singleton<BothGUIManager>.Instance.showMessage(message, Color.white);
			int amount = _shopResourceData.getReward();
			ResourceManager rm = DataPersistent.Instance.getMainPlayer().getResourceM();
			// The resource is credited locally first; then the server is sent the resource TID as
			// an integer and the amount.
			rm.modifyCurrentValue(_shopResourceData.getResourceReward(), amount);
			TID tidRes = ResourceManager.EResourceToTID(_shopResourceData.getResourceReward());

			Client.sendCmd(CMD.BuyResources, this, ((int)tidRes).ToString(), amount.ToString());
			hideAll();
		}
	}
	
	public void clickInShield(ICommonModel commonModel)
	{
		GUIConfirmationDialogInfo info = new GUIConfirmationDialogInfo();
		info.headerText = TID.TID_BUY_SHIELD_TEXT_HEADER;
		info.mainText = TID.TID_BUY_SHIELD_TEXT_HEADER;
		KeyValuePair<string,string> tmp3 = new KeyValuePair<string, string>("<current>", commonModel.getCost().ToString());
		info.mainTextParameters.Add(tmp3);
		info.oneButton = true;
		info.acceptMethod = acceptButtonShieldSpendingGems;
		info.buttonAmountMethod = commonModel.getCost;
		
		Singleton<BothGUIManager>.Instance.showConfirmationDialog(info);
		
		// Stored for acceptButtonShieldSpendingGems, which reads the price and the shield's
		// duration and TID.
		_resourceGems = commonModel.getCost();
		_lastCommonModel = commonModel;
	}
	
	public void acceptButtonShieldSpendingGems()
	{
		if(Singleton<GUIManager>.Instance.spendGems(_resourceGems))
		{
			double endTimeShield = DataPersistent.Instance.getMainPlayer().getPlayerInfo().getShieldCT();
			double timeLeft = SingletonEntity<GlobalTimePlanner>.Instance.remainingTimeSec(endTimeShield);
			timeLeft = timeLeft < 0 ? 0 : timeLeft;
			// A new shield extends any time still left. With 600 s remaining and a 3600 s shield,
			// the end becomes now + 4200. An expired shield gives a negative remainder that is
			// clamped to 0, so the end is now + 3600.
			double newTime = SingletonEntity<GlobalTimePlanner>.Instance.nowSec() + timeLeft + _lastCommonModel.getDuration();
			DataPersistent.Instance.getMainPlayer().getPlayerInfo().setShieldCT(newTime);
			Point tmpPoint = DataPersistent.Instance.getMainPlayer().getPlayerInfo().getMapCell();
			
			//Synchronize time with server
			JSONNode node = JSONNode.Parse("{}").AsObject;
			node["i"] = DataPersistent.Instance.getMainPlayer().getPlayerInfo().getPlayerID();
			node["m"]["x"]	= tmpPoint.x.ToString();
			node["m"]["y"]	= tmpPoint.y.ToString();
			node["n"]["sct"] = newTime.ToString();
			Client.emitCmd(CMD.NodeUpdate, node.ToString());
			
			//Show message for feedback and show time left
			string time = TimeUtils.getTimeString(_lastCommonModel.getDuration(), false, 1);
			KeyValuePair<string,string> tmpParam = new KeyValuePair<string, string>("<current>", time);
			string message = TextModel.findByNameAndReplaceLbs(TID.TID_MESSAGE_ADD_SHIELD, tmpParam);
			Singleton<BothGUIManager>.Instance.showMessage(message, Color.white);
			
			//Finish shop sessions		

			Client.sendCmd(CMD.BuyShield, TIDExtensions.ToStringAsInt(_lastCommonModel.getTID()));
			hideAll();
		}
	}

	public void clickInBilling(IShopElementData shopElement)
	{
		// Set before the store purchase starts, and cleared in purchaseFinish on both success and
		// failure.
		Client.setWaitForReloalIfPauseLimitExceed(true);

		BillingShopModel model = BaseModel<BillingShopModel>.getByTID(shopElement.getTID());

		// The billing row's Name is the store product ID; purchaseFinish uses that ID to find the
		// row again.
		string id = model.Name;


		vg_IAPManagers.GetInstance().BuyProduct(id);
	}

	public void purchaseFinish(bool sucessful, vg_IAPManagers.IAPProduct product)
	{
		//Add to the user account
		if(sucessful)
		{
			// Finds the billing row by the store product ID to get the diamonds to credit as gems,
			// then reports the amount to the server.
			int amount = BaseModel<BillingShopModel>.FindByName(product.productID).Diamonds;
			DataPersistent.Instance.getMainPlayer().getResourceM().modifyCurrentValue(EResource.GEMS, amount);
			Client.sendCmd(CMD.AddResource, "0", "0", amount.ToString());
			string message = TextModel.findByNameAndReplaceLbs(TID.TID_PURCHASE_SUCCESSFUL);
			Singleton<BothGUIManager>.Instance.showMessage(message, Color.white);
			hideAll();
		}
		else
		{
			string message = TextModel.findByNameAndReplaceLbs(TID.TID_PURCHASE_ERROR);
			Singleton<BothGUIManager>.Instance.showMessage(message, Color.red);
		}



		Client.setWaitForReloalIfPauseLimitExceed(false);
	}
	
	/*** GET & SET ***/
	
	public bool checkResource(EResource resource, int amount)
	{
		// These getters are thin wrappers over Requirements and BuildingManager, so shop elements
		// can query state through GUIShop.
		return _requirements.haveEnoughResource(resource, amount);
	}
	
	public bool checkAmount(ICommonModel commonModel)
	{
		return _requirements.haveEnoughBuildingAmount(commonModel);
	}
	
	public bool checkLevel(ICommonModel commonModel)
	{
		return _requirements.haveEnoughBuildingLevel(commonModel, TID.TID_BUILDING_TOWN_HALL);
	}
	
	public int getCurrentAmount(TID tid)
	{
		return _buildingManager.getAmountBuilt(tid);
	}
	
	public int getMaxAmount(ICommonModel commonModel)
	{
		return _requirements.getMaxAmountOfBuilding(commonModel);
	}
	
	public Sprite getResourceSprite(EResource resource)
	{
		return _resourceSprite[(int)resource];
	}
	
	public int getGemsToBuild()
	{
		return _gemsToBuild;
	}
	
	public void canBuildAll(bool canBuild)
	{
		_canBuildAll = canBuild;
	}
	
	/// <summary>
	/// Adding a TID already present, or removing one that is absent, leaves the set unchanged.
	/// </summary>
	public void modifyBuildingCanBuild(bool canBuild, TID tidBuilding)
	{
		if(canBuild)
		{
			if(!_buildingsCanBuild.Contains(tidBuilding))
			{
				_buildingsCanBuild.Add(tidBuilding);
			}
		}
		else
		{
			if(_buildingsCanBuild.Contains(tidBuilding))
			{
				_buildingsCanBuild.Remove(tidBuilding);
			}
		}
	}
}
