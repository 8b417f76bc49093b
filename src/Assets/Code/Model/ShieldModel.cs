/*
 * Holds a shield offer row and presents it as an ICommonModel: its identity comes from Name,
 * InfoName and TID, together with a gem price, export names and a duration in seconds.
 */
using System;

using UnityEngine;

[Serializable]
public class ShieldModel : BaseModel<ShieldModel>, ICommonModel
{
		
	
	// from .txt
	public string Name;
	public TID TID;
	public string InfoName;
	public int TimeH;
	public int Gems;
	public string ExportName;
	public string IconExportName;
	public int CooldownS;
	public bool ShowInShop;
	
	
	#region ICommonModel implementation
	public string getName ()
	{
		return Name;
	}
	
	public string getNameTID ()
	{
		// The name TID comes from the InfoName column.
		return InfoName;
	}	
	
	public TID getTID ()
	{
		return TID;
	}
	
	public string getDescription ()
	{
		// Every shield shares the same description text; global:: names the TID type instead of
		// this class's TID field.
		return TextModel.findByNameAndReplaceLbs(global::TID.TID_SHOP_SHIELD_TEXT);
	}
		
	public int getLevel ()
	{
		throw new NotImplementedException ();
	}
	
	public int getTHLevel ()
	{
		throw new NotImplementedException ();
	}
	
	public EResource getResourceCost ()
	{
		// Shields are always priced in gems, which matches getCost returning the Gems column.
		return EResource.GEMS;
	}
	
	public string getResourceCostStr ()
	{
		throw new NotImplementedException ();
	}
	
	public EResource getResourceProduced ()
	{
		throw new NotImplementedException ();
	}		
	public EResource getManaResource ()
	{
		throw new NotImplementedException ();
	}	
	public string getBuildResource ()
	{
		throw new NotImplementedException ();
	}
	
	public int getResourcePerHour ()
	{
		throw new NotImplementedException ();
	}
	
	public int getCost ()
	{
		return Gems;
	}
	
	public int getUpgradeCost ()
	{
		throw new NotImplementedException ();
	}
	
	public int getHitPoints ()
	{
		throw new NotImplementedException ();
	}
	
	public int getHousingSpace ()
	{
		throw new NotImplementedException ();
	}
	
	public string getExportNameBase ()
	{
		// The base export name is the icon export, while getExportName returns ExportName.
		return IconExportName;
	}
	
	public string getExportName ()
	{
		return ExportName;
	}
	
	public string getExportNameDestroyed ()
	{
		throw new NotImplementedException ();
	}
	
	public Point getBlockSize ()
	{
		throw new NotImplementedException ();
	}
	
	public Point getTotalSize ()
	{
		throw new NotImplementedException ();
	}
	
	public int getTotalUpgradeInSec ()
	{
		throw new NotImplementedException ();
	}
	
	public int getTotalUpgradeInSec (int level)
	{
		throw new NotImplementedException ();
	}
	
	public int getTotalRemoveInSec ()
	{
		throw new NotImplementedException ();
	}
	
	public int getConstructionXP ()
	{
		throw new NotImplementedException ();
	}
	
	public ICommonModel getNextLevel ()
	{
		throw new NotImplementedException ();
	}
	
	public ICommonModel getLastLevel ()
	{
		throw new NotImplementedException ();
	}
	
	public int getMinRange ()
	{
		throw new NotImplementedException ();
	}
	
	public int getMaxRange ()
	{
		throw new NotImplementedException ();
	}
	
	public bool isPassable ()
	{
		throw new NotImplementedException ();
	}
	
	public float getAttackSpeed ()
	{
		throw new NotImplementedException ();
	}
	
	public float getDamage ()
	{
		throw new NotImplementedException ();
	}
	
	public float getDuration ()
	{
		// Converts hours to seconds, so a TimeH of 8 gives 28800; the int product is widened to
		// float.
		return TimeH*3600;
	}
	
	public Sprite getUIBigSprite ()
	{
		throw new NotImplementedException ();
	}
	
	public Sprite getUISprite ()
	{
		throw new NotImplementedException ();
	}
	
	public EResource getResourceCost2 ()
	{
		throw new NotImplementedException ();
	}
	
	public string getBuildResource2 ()
	{
		throw new NotImplementedException ();
	}
	
	public int getUpgradeCost2 ()
	{
		throw new NotImplementedException ();
	}
	
	public int getCost2 ()
	{
		throw new NotImplementedException ();
	}
	#endregion
	
}
