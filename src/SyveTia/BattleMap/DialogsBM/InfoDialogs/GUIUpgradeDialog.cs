/*
 * Fills the building upgrade dialog for one battle-map entity: a header with the target level, a
 * footer with upgrade time, cost, resource icon and construction XP, and a horizontal list of what
 * the upgrade unlocks. updateData sends town halls, barracks and spell houses to builders that
 * create one list item per newly unlocked building, spell or unit and then lay the list out; any
 * other type hides that panel. The resource and level checks in updateBot tint the cost text and
 * the button and set the flags that clickInUpgradeButton reads. hide destroys the list items, so
 * each opening starts from an empty list.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Collections.Generic;

public class GUIUpgradeDialog : GUIInfoDialog
{
	private Image _nextLevelBuildingImage;
	private Image _imageUpgradeButton;
	private Image _imageUpgradeButtonResource;

	private TextMeshProUGUI _costUpgradeButton;
	private TextMeshProUGUI _timeTextToUpgrade;
	private TextMeshProUGUI _expAmount;
	private GameObject _upgradeTownHall;

	/// <summary>
	/// Set when the resource check, the level check or both fail; cleared at the start of each
	/// updateBot pass.
	/// </summary>
	private bool _buttonBlock = false;
	/// <summary>
	/// Set only when the level check fails; together with _buttonBlock it makes the button show a
	/// town hall requirement message instead of upgrading.
	/// </summary>
	private bool _noLevel = false;

	//--------------------------------------------------
	protected override void Awake()
	{
		base.Awake();

		_costUpgradeButton = transform.Find("Dialog/Footer/Button/Text").GetComponent<TextMeshProUGUI>();

		_imageUpgradeButton = transform.Find("Dialog/Footer/Button").GetComponent<Image>();
		_imageUpgradeButtonResource = transform.Find("Dialog/Footer/Button/Image").GetComponent<Image>();

		_timeTextToUpgrade = transform.Find("Dialog/Footer/TimeText").GetComponent<TextMeshProUGUI>();
		_expAmount = transform.Find("Dialog/Footer/Experience/ExpAmount").GetComponent<TextMeshProUGUI>();
		_upgradeTownHall = transform.Find("Dialog/Content/Bot/Others/UpgradeTownHall").gameObject;

		_isUpgrade = true;
	}

	//--------------------------------------------------
	public override void updateData(BattleMapGameEntity entity)
	{
		base.updateData(entity);

		if (_headerText != null)
		{
			_headerText.text = "Upgrade to level " + entity.getCommonModel().getNextLevel().getLevel() + "?";
		}
		updateDataByBuilding(entity);
	}

	//--------------------------------------------------

	public override void updateBot(BattleMapGameEntity entity)
	{
		base.updateBot(entity);

		// While the controller reports it is creating, the current level is used; otherwise level
		// + 1, so a level 3 building shows the total time for level 4.
		int nextLevel = entity.getController().isCreating() ? entity.getCommonModel().getLevel() : entity.getCommonModel().getLevel() + 1;
		float timeToUpgrade = entity.getCommonModel().getTotalUpgradeInSec(nextLevel);

		_timeTextToUpgrade.text = TimeUtils.getTimeString(timeToUpgrade, false, 2);

		Sprite resourceIcon = ResourceModel.getResourceIcon(_bmEntity.getCommonModel().getResourceCost());
		_imageUpgradeButtonResource.sprite = resourceIcon;
		_costUpgradeButton.text = string.Empty + _bmEntity.getCommonModel().getUpgradeCost();

		// Both flags are cleared first because blockResource and blockLevel only OR into
		// _buttonBlock, so a block from an earlier pass would otherwise stay set.
		_buttonBlock = false;
		_noLevel = false;
		if (!correctResource())
		{
			blockResource(true);
		}
		else
		{
			blockResource(false);
		}

		// A missing town hall level greys the button image, while a resource shortage reds the
		// cost text, so both can show at once.
		if (!correctLevel())
		{
			_noLevel = true;
			blockLevel(true);
		}
		else
		{
			blockLevel(false);
		}

		_expAmount.text = entity.getCommonModel().getNextLevel().getConstructionXP().ToString();

	}

	//--------------------------------------------------
	private void updateDataByBuilding(BattleMapGameEntity enity)
	{
		// The three builders switch the unlock panel on themselves; every other type only switches
		// it off.
		switch (enity.getCommonModel().getTID())
		{
			case TID.TID_BUILDING_TOWN_HALL:
				updateDataTownHall();
				break;
			case TID.TID_BUILDING_BARRACK:
				updateDataBarrack();
				break;
			case TID.TID_BUILDING_SPELL_HOUSE:
				updateDataSpellHouse();
				break;
				default:
				_upgradeTownHall.SetActive(false);
				break;
		}
	}

	//--------------------------------------------------
	private void updateDataBarrack()
	{
		newUnitUnlocked();
		reorderList();
	}

	//--------------------------------------------------
	private void updateDataSpellHouse()
	{
		newSpellUnlocked();
		reorderList();
	}

	//--------------------------------------------------
	private void updateDataTownHall()
	{
		newBuildingUnlocked();
		reorderList();
	}



	//--------------------------------------------------
	private void newBuildingUnlocked()
	{
		UIList listBuildings = transform.Find("Dialog/Content/Bot/Others/UpgradeTownHall/Scroll/List").GetComponent<UIList>();
		_upgradeTownHall.SetActive(true);

		string pathResource = "gui/Dialogs/UpgradeDialog/NewItemAtUpgrade";

		GUINewItemAtUpgrade prefabItem = Resources.Load<GameObject>(pathResource).GetComponent<GUINewItemAtUpgrade>();


		GUINewItemAtUpgrade newItem;
		int nextTownHallLevel = Singleton<BuildingManager>.Instance.getMainBaseLevel() + 1;
		int max;

		TID lastId = TID.TID_NONE;

		foreach (BuildingModel model in BaseModel<BuildingModel>.getAllExcelRowsFirstLevel())
		{
			// Rows sharing a TID are handled once only when they come one after another in the row
			// order.
			if (lastId == model.TID)
				continue;
			lastId = model.TID;

			// The town hall itself and any TID whose name contains "pve" in any letter case are
			// never listed.
			if (lastId == TID.TID_BUILDING_TOWN_HALL || lastId.ToString().ToLower().Contains("pve"))
				continue;

			// Counts the allowed copies at town hall levels nextTownHallLevel + 1 and
			// nextTownHallLevel and lists the building when the count grows, e.g. with main base
			// level 4 it compares levels 6 and 5.
			max = _requirement.getMaxAmountOfBuildingByTownHallLevel(model, nextTownHallLevel + 1);
			max -= _requirement.getMaxAmountOfBuildingByTownHallLevel(model, nextTownHallLevel);
			if (max > 0)
			{
				newItem = GameObject.Instantiate(prefabItem.gameObject).GetComponent<GUINewItemAtUpgrade>();
				newItem.transform.SetParent(listBuildings.transform);
				newItem.transform.localScale = Vector3.one;
				newItem.name = model.Name;
			}
		}
		reorderList();
	}


	//--------------------------------------------------
	private void newSpellUnlocked()
	{
		_upgradeTownHall.SetActive(true);

		UIList listBuildings = transform.Find("Dialog/Content/Bot/Others/UpgradeTownHall/Scroll/List").GetComponent<UIList>();

		string pathResource = "gui/Dialogs/UpgradeDialog/NewItemAtUpgrade";

		GUINewItemAtUpgrade prefabItem = Resources.Load<GameObject>(pathResource).GetComponent<GUINewItemAtUpgrade>();


		GUINewItemAtUpgrade newItem;
		int nextSpellHouseLevel = _bmEntity.getCommonModel().getLevel() + 1;
		bool hadIt;
		TID id;

		foreach (SpellModel model in BaseModel<SpellModel>.getAllExcelRowsFirstLevel())
		{
			id = model.TID;
			// A spell is listed when it cannot be built at the current spell house level but can
			// at the next, e.g. at level 2 it needs false for 2 and true for 3.
			hadIt = !_requirement.canBuildSpell(id, nextSpellHouseLevel - 1);
			hadIt = hadIt && _requirement.canBuildSpell(id, nextSpellHouseLevel);
			if (hadIt)
			{
				newItem = GameObject.Instantiate(prefabItem.gameObject).GetComponent<GUINewItemAtUpgrade>();
				newItem.transform.SetParent(listBuildings.transform);
				newItem.transform.localScale = Vector3.one;
				newItem.name = model.Name;
			}
		}
	}

	//--------------------------------------------------
	private void newUnitUnlocked()
	{
		_upgradeTownHall.SetActive(true);

		UIList listBuildings = transform.Find("Dialog/Content/Bot/Others/UpgradeTownHall/Scroll/List").GetComponent<UIList>();

		string pathResource = "gui/Dialogs/UpgradeDialog/NewItemAtUpgrade";

		GUINewItemAtUpgrade prefabItem = Resources.Load<GameObject>(pathResource).GetComponent<GUINewItemAtUpgrade>();


		GUINewItemAtUpgrade newItem;
		int nextBarrackLevel = _bmEntity.getCommonModel().getLevel() + 1;
		bool hadIt;
		TID id;

		foreach (UnitModel model in BaseModel<UnitModel>.getAllExcelRowsFirstLevel())
		{
			if (model.UnitType != "Attack")
				continue;
			

			id = model.TID;
			// The same test as for spells, asking about one unit at the current barrack level and
			// at the next; only UnitType "Attack" reaches it.
			hadIt = !_requirement.canBuildUnit(id, 1, nextBarrackLevel - 1);
			hadIt = hadIt && _requirement.canBuildUnit(id, 1, nextBarrackLevel);
			if (hadIt)
			{
				newItem = GameObject.Instantiate(prefabItem.gameObject).GetComponent<GUINewItemAtUpgrade>();
				newItem.transform.SetParent(listBuildings.transform);
				newItem.transform.localScale = Vector3.one;
				newItem.name = model.Name;
			}
		}

	}
	//--------------------------------------------------
	public void reorderList()
	{
		// Lays out the items, fits the list to them, scrolls back to the start, and switches
		// scrolling off when the list is narrower than the scroll view.
		UIList listItems = transform.Find("Dialog/Content/Bot/Others/UpgradeTownHall/Scroll/List").GetComponent<UIList>();
		listItems.Reposition(true);
		listItems.resize(0f, 0f);
		ScrollRect scroll = transform.Find("Dialog/Content/Bot/Others/UpgradeTownHall/Scroll").GetComponent<ScrollRect>();
		scroll.normalizedPosition = Vector2.zero;
		if (listItems.GetComponent<RectTransform>().sizeDelta.x < scroll.GetComponent<RectTransform>().sizeDelta.x)
			scroll.enabled = false;
		else
			scroll.enabled = true;
	}

	//--------------------------------------------------

	private bool correctResource()
	{
		return _requirement.haveEnoughResource(_bmEntity.getCommonModel().getResourceCost(),_bmEntity.getCommonModel().getUpgradeCost());
	}

	//--------------------------------------------------
	private void blockResource(bool block)
	{
		_buttonBlock = _buttonBlock || block;
		if (block)
			_costUpgradeButton.color = Color.red;
		else
			_costUpgradeButton.color = Color.white;
	}
	

	//--------------------------------------------------
	private bool correctLevel()
	{
		return _requirement.haveEnoughBuildingLevel(_bmEntity.getCommonModel(),
			TID.TID_BUILDING_TOWN_HALL);
	}

	//--------------------------------------------------
	private void blockLevel(bool block)
	{
		_buttonBlock = _buttonBlock || block;
		if (block)
			_imageUpgradeButton.color = Color.grey;
		else
			_imageUpgradeButton.color = Color.white;
	}

	//--------------------------------------------------
	public void clickInUpgradeButton()
	{
		// Only a failed level check stops the button here; a resource shortage alone sets
		// _buttonBlock but still goes on to hide and upgradeBuilding. The message puts the town
		// hall level required for level + 1 in place of "<level>".
		if (_buttonBlock && _noLevel)
		{
			int level = _requirement.getTownHallLevelRequired(_bmEntity.getCommonModel().getTID(),
				_bmEntity.getCommonModel().getLevel() + 1);

			KeyValuePair<string, string> levelKey = new KeyValuePair<string, string>("<level>", level.ToString());
			string message = TextModel.findByNameAndReplaceLbs(TID.TID_UPGRADE_TOWN_HALL_TO_LEVEL, levelKey);

			Singleton<BothGUIManager>.Instance.showMessage(message, Color.red);
			return;
		}

		hide();
		_GUIManager.upgradeBuilding(true);

	}

	//--------------------------------------------------
	private void clear()
	{
		UIList listBuildings = transform.Find("Dialog/Content/Bot/Others/UpgradeTownHall/Scroll/List").GetComponent<UIList>();
		foreach (Transform trans in listBuildings.transform)
		{
			// Every list child is destroyed so the items made by the next updateData do not add to
			// the old ones.
			Destroy(trans.gameObject);
		}
	}

	public override void hide()
	{
		clear();
		base.hide();
	}
}
