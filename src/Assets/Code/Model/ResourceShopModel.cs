/*
 * Holds a resource shop row and presents it as an ICommonModel, answering the identity accessors
 * from its Name, TIDName and TID columns.
 */
using System;

using UnityEngine;

[Serializable]
public class ResourceShopModel : BaseModel<ResourceShopModel>, ICommonModel
{
		
	
	// from .txt
	public string Name;
	public TID TID;
	public string TIDName;
	public string Resource;
	public int CapacityPercentage;
	public string IconSWF;
	public string IconExportName;
	
	
	
	
	#region ICommonModel implementation
	public string getName ()
	{
		return Name;
	}
	
	public string getNameTID ()
	{
		// The name TID is the TIDName column, not the TID enum value.
		return TIDName;
	}	
	
	public TID getTID ()
	{
		return TID;
	}
	
	public string getDescription ()
	{
		throw new NotImplementedException ();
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
		throw new NotImplementedException ();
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
		throw new NotImplementedException ();
	}
	
	public string getExportName ()
	{
		throw new NotImplementedException ();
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
		throw new NotImplementedException ();
	}
	
	public Sprite getUIBigSprite ()
	{
		throw new NotImplementedException ();
	}
	
	public Sprite getUISprite ()
	{
		throw new NotImplementedException ();
	}
	
	public int getCost2 ()
	{
		throw new NotImplementedException ();
	}
	#endregion
}
