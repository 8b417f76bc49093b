/*
 * Describes one item row and turns it into display text, colours and the unit or building that the
 * item spawns. Localized strings come from TextModel. Spawned models are looked up in UnitModel
 * and BuildingModel by the SummonUnit or SummonTower name plus a level field. The static helpers
 * work across all rows: colorByQuality maps a quality string to a Color, and isBuildingFromItem
 * checks whether a building TID can come from any item that creates buildings.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class ItemModel : BaseModel<ItemModel>
{

	/// <summary>
	/// These are the quality names that colorByQuality matches; any other string falls back to
	/// white.
	/// </summary>
	public const String NORMAL = "Normal";
	public const String RARE 	= "Rare";
	public const String EPIC 	= "Epic";
	public const String LEGENDARY = "Legendary";
		
	public string Name;
	public TID TID;
	public string ItemName;
	public string ItemDescription;
	public string Behavior;
	public string CardTypeImage;
	public string InCardImage;
	public string ItemCategory;
	public int CategoryCost;
	public string Type;
	public bool Valid;
	public bool HasInfo;
	public string SummonUnit;
	public int UnitLevel;
	public int UnitCount;
	public string SummonTower;
	public int TowerLevel;
	public int TowerDurationH;
	public string ActivateBuff;
	public int BuffValuePercentage;
	public int BuffDurationH;
	public int PlayerLevelRequired;
	
	public bool ContainsItem;


	/*******Not EXCEL DATA BELOW********/

	public String getName()
	{
		return TextModel.findByNameAndReplaceLbs(ItemName);
	}
	
	public String getDescription()
	{
		String desc = string.Empty;
		// Unit-summon items use a template whose <count>, <current> and <level> placeholders are
		// filled from UnitCount, the localized name of the SummonUnit model at UnitLevel, and
		// UnitLevel; with UnitCount 3 and UnitLevel 2, "3" and "2" go into the text.
		if (ItemDescription == TID.TID_ITEM_UNITS_DESC.ToString())
		{
			KeyValuePair<String, String> countReplace = new KeyValuePair<String,String>("<count>",UnitCount.ToString());
			String unitNameTID = TextModel.findByNameAndReplaceLbs(UnitModel.FindByName(SummonUnit, UnitLevel).getNameTID());
			KeyValuePair<String, String> unitReplace = new KeyValuePair<String,String>("<current>", unitNameTID);
			KeyValuePair<String, String> levelReplace = new KeyValuePair<String,String>("<level>", UnitLevel.ToString());
			desc = TextModel.findByNameAndReplaceLbs(ItemDescription, countReplace, unitReplace, levelReplace);
		}else
		{
			// Any other description key is localized with no placeholder replacement.
			desc = TextModel.findByNameAndReplaceLbs(ItemDescription);
		}
		return desc;
	}
	
	public static Color colorByQuality(String quality)
	{
		switch (quality)
		{
			case NORMAL:
				return Color.white;
			case RARE:
				return new Color(0f,0.67f,1f);
			case EPIC:
				return new Color(0.85f, 0.36f, 1f);
			case LEGENDARY:
				return new Color(0.92f, 0.61f, 0.25f);
		}	
		// This is reached for null, unmatched or differently cased quality strings, because the
		// switch compares strings exactly.
		return Color.white;
	}
	
	public static bool isBuildingFromItem(TID tid)
	{
		foreach (ItemModel imod in ItemModel.FindAllByProperty("Behavior", "CreateBuilding"))
		{
			// Each item is checked against its level-1 building, so only the building's TID
			// matters and the item's TowerLevel plays no part.
			if (BuildingModel.FindByName(imod.SummonTower, 1).TID == tid)
			{
				return true;
			}	
		}
		return false;
	}
	
	
	public ICommonModel getModelItemSpawn()
	{
		ICommonModel model = null;
		// A unit name wins when both a unit and a tower name are set; when neither is set, null is
		// returned.
		if (!String.IsNullOrEmpty(SummonUnit))
		{
			model = UnitModel.FindByName(SummonUnit, UnitLevel);
		}else if (!String.IsNullOrEmpty(SummonTower))
		{
			model = BuildingModel.FindByName(SummonTower, TowerLevel);
		}
		return model;
	}

	public bool isChestOrBox()
	{
		return this.TID == TID.TID_ITEM_CHEST_UNITS || this.TID == TID.TID_ITEM_CHEST_BUILDINGS;
	}
}
