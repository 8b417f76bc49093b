/*
 * Presents the squad attack item as an ICommonModel with no fields of its own. Only getTID,
 * getLevel and getUISprite return values. Every other member, getUIBigSprite included, throws
 * NotImplementedException, so callers reaching this type through ICommonModel must keep to those
 * three. The class carries no Serializable attribute.
 */
using System;
using UnityEngine;
 
/// <summary>
/// Every instance describes the same item: no member reads instance state, so the three working
/// members give identical results for any object.
/// </summary>
public class SquadItemModel : BaseModel<SquadItemModel>, ICommonModel
{
    #region ICommonModel implementation

    /// <summary>
    /// getName and getNameTID throw, so text lookups for this item cannot start from the model.
    /// </summary>
    public string getName()
    {
        throw new System.NotImplementedException();
    }

    public string getNameTID()
    {
        throw new System.NotImplementedException();
    }

    /// <summary>
    /// Fixed to TID_ATTACK_ITEM_SQUAD whatever the instance.
    /// </summary>
    public TID getTID()
    {
        return TID.TID_ATTACK_ITEM_SQUAD;
    }

    public string getDescription()
    {        
        throw new System.NotImplementedException();
    }
    
    /// <summary>
    /// Always level 0.
    /// </summary>
    public int getLevel()
    {
        return 0;
    }
    
    public int getTHLevel()
    {
        throw new System.NotImplementedException();
    }
    
    public EResource getResourceCost()
    {
        throw new System.NotImplementedException();
    }
    
    public string getResourceCostStr()
    {
        throw new System.NotImplementedException();
    }

    public EResource getResourceProduced()
    {
        throw new System.NotImplementedException();
    }

    public EResource getManaResource()
    {
        throw new System.NotImplementedException();
    }

    public string getBuildResource()
    {
        throw new System.NotImplementedException();
    }
    
    public int getResourcePerHour()
    {
        throw new System.NotImplementedException();
    }

    public int getCost()
    {
        throw new System.NotImplementedException();
    }

    public int getUpgradeCost()
    {
        throw new System.NotImplementedException();
    }
    
    public int getHitPoints()
    {
        throw new System.NotImplementedException();
    }
    
    public int getHousingSpace()
    {
        throw new System.NotImplementedException();
    }

    public string getExportNameBase()
    {
        throw new System.NotImplementedException();
    }
    
    public string getExportName()
    {
        throw new System.NotImplementedException();
    }
    
    public string getExportNameDestroyed()
    {
        throw new System.NotImplementedException();
    }
    
    public Point getBlockSize()
    {
        throw new System.NotImplementedException();
    }
    
    public Point getTotalSize()
    {
        throw new System.NotImplementedException();
    }

    public int getTotalUpgradeInSec()
    {
        throw new System.NotImplementedException();
    }

    public int getTotalUpgradeInSec(int level)
    {
        throw new System.NotImplementedException();
    }

    public int getTotalRemoveInSec()
    {
        throw new System.NotImplementedException();
    }

    public int getConstructionXP()
    {
        throw new System.NotImplementedException();
    }

    public ICommonModel getNextLevel()
    {
        throw new System.NotImplementedException();
    }

    public ICommonModel getLastLevel()
    {
        throw new System.NotImplementedException();
    }

    public int getMinRange()
    {
        throw new System.NotImplementedException();
    }

    public int getMaxRange()
    {
        throw new System.NotImplementedException();
    }

    public bool isPassable()
    {
        throw new System.NotImplementedException();
    }


    public float getAttackSpeed()
    {
        throw new System.NotImplementedException();
    }
    
    public float getDamage()
    {
        throw new System.NotImplementedException();
    }
    
    public float getDuration()
    {
        throw new System.NotImplementedException();
    }
    
    /// <summary>
    /// Throws even though getUISprite below returns a sprite; code wanting an image must call
    /// getUISprite directly.
    /// </summary>
    public Sprite getUIBigSprite()
    {
        throw new System.NotImplementedException();
    }

    #endregion

    /// <summary>
    /// Fetches one fixed frame by name from a fixed atlas path through the sprite cache, so no
    /// export name from a data row is used.
    /// </summary>
    public Sprite getUISprite()
    {
        Sprite ret;

        ret = SpriteCache<GarnoVikSpriteCache>.Instance.spriteFrameByName("support_army_lvl1","FullAtlas/buildings_and_misc");

        return ret;
    }

    public EResource getResourceCost2()
    {
        throw new NotImplementedException();
    }

    public string getBuildResource2()
    {
        throw new NotImplementedException();
    }

    public int getUpgradeCost2()
    {
        throw new NotImplementedException();
    }

    public int getCost2()
    {
        throw new NotImplementedException();
    }

}
