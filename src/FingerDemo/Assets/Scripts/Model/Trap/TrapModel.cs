/*
 * Holds one trap row per level and exposes it through ICommonModel, IUnitTransform and
 * ICommonEffectModel. Most getters return this row's fields. The description, resource types and
 * the pick-up, placing and appear effects are read from the row that getByTID(TID) returns. The
 * export base name comes from the first level, and upgrade costs come from the next level. Sprites
 * are resolved in two steps through SpriteCache: the base export name gives the atlas file, and
 * the export name gives the frame.
 */
using System;
using UnityEngine;
 
[Serializable]
public class TrapModel : BaseModel<TrapModel>, ICommonEffectModel, ICommonModel, IUnitTransform
{
    public String Name;
    public TID TID;
    public String TrapNameTID;
    public String InfoTID;
    public String ExportNameBase;
    public String ExportName;
    public bool AvailableInShop;
    /// <summary>
    /// Build time split into days, hours, minutes and seconds; getTotalUpgradeInSec sums them.
    /// </summary>
    public int BuildTimeD;
    public int BuildTimeH;
    public int BuildTimeM;
    public int BuildTimeS;
    public String BuildResource;
    public int BuildCost;
    public String BuildResource2;
    public int BuildCost2;
    public int Damage;
    public int DamageRadius;
    public int TriggerRadius;
    public int Width;
    public int Height;
    public String Effect;
    public String Effect2;
    public String DamageEffect;
    public bool Passable;
    public bool EjectVictims;
    public int MinTriggerHousingLimit;
    public int EjectHousingLimit;
    public String ExportNameTriggered;
    public int ActionFrame;
    public String PickUpEffect;
    public String PlacingEffect;
    public String AppearEffect;
    public float Duration;
    public int SpeedMod;
    public int DamageMod;
    public bool AirTrigger;
    public bool GroundTrigger;
    public float HitDelay;
    public int HitCnt;
    public String Projectile;
    /// <summary>
    /// Returned by getTHLevel.
    /// </summary>
    public int TownHallLevel;
    public float TriggerTargetPerSec;
    /// <summary>
    /// Returned by getUnitName for IUnitTransform.
    /// </summary>
    public String   Unit;
    public int      HousingSpace;
    public int      ConstructionXP;
    
    #region ICommonModel implementation

    public string getName()
    {
        return Name;
    }

    public TID getTID()
    {
        return TID;
    }

    public string getDescription()
    {
        // The description text id comes from the getByTID(getTID()) row, not necessarily from this
        // instance's InfoTID.
        string name = getByTID(getTID()).InfoTID;
        return TextModel.findByNameAndReplaceLbs(name);
    }

    public int getLevel()
    {
        return base.Level;
    }

    public int getTHLevel()
    {
        return TownHallLevel;
    }

    /// <summary>
    /// The build resource name is upper-cased before EResource parsing; a null BuildResource throws
    /// on ToUpper.
    /// </summary>
    public EResource getResourceCost()
    {
        return ParseUtils.parseEnum<EResource>(getByTID(TID).BuildResource.ToUpper());
    }

    public EResource getResourceCost2()
    {
        return ParseUtils.parseEnum<EResource>(getByTID(TID).BuildResource2.ToUpper());
    }

  public string getResourceCostStr()
  {
        return getByTID(TID).BuildResource;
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
        return BuildResource;
    }

    public string getBuildResource2()
    {
        return BuildResource2;
    }
    
    public int getResourcePerHour()
    {
        throw new System.NotImplementedException();
    }

    public int getCost()
    {
        return BuildCost;
    }

    public int getCost2()
    {
        return BuildCost2;
    }

    /// <summary>
    /// Upgrading costs the next level's BuildCost; a trap with a single level (isUniqueLevel)
    /// reports 0.
    /// </summary>
    public int getUpgradeCost()
    {
        int value = 0;

        if (!isUniqueLevel(TID))
        {
            value = getBMNextLevel(TID).BuildCost;
        }

        return value;
    }

    /// <summary>
    /// Same rule as getUpgradeCost, using BuildCost2.
    /// </summary>
    public int getUpgradeCost2()
    {
        int value = 0;

        if (!isUniqueLevel(TID))
        {
            value = getBMNextLevel(TID).BuildCost2;
        }

        return value;
    }

    public int getHitPoints()
    {
        throw new System.NotImplementedException();
    }

    public int getHousingSpace()
    {
        return HousingSpace;
    }

    /// <summary>
    /// Every level shares the first level's base name, which getUISprite uses to find the atlas.
    /// </summary>
    public string getExportNameBase()
    {
        return getBMFirstLevel(getTID()).ExportNameBase;
    }

    public string getExportName()
    {
        return ExportName;
    }

    /// <summary>
    /// Block and total size are both Width by Height.
    /// </summary>
    public Point getBlockSize()
    {
        return new Point(Width, Height);
    }

    public Point getTotalSize()
    {
        return new Point(Width, Height);
    }

    /// <summary>
    /// Reads the build time of this TID's row at the given level.
    /// </summary>
    public int getTotalUpgradeInSec(int level)
    {
        TrapModel t = getByTID(TID, level);
        return t.getTotalUpgradeInSec();
    }

    public int getTotalUpgradeInSec()
    {
        // Example: D=1, H=2, M=3, S=4 gives 86400 + 7200 + 180 + 4 = 93784 seconds.
        return (BuildTimeD * 24 * 60 * 60) + (BuildTimeH * 60 * 60) + (BuildTimeM * 60) + (BuildTimeS);
    }

    public int getTotalRemoveInSec()
    {
        throw new System.NotImplementedException();
    }

    public int getConstructionXP()
    {
        return ConstructionXP;
    }

    public ICommonModel getNextLevel()
    {
        return getBMNextLevel(TID);
    }

    public ICommonModel getLastLevel()
    {
        return getBMLastLevel(TID);
    }

    public int getMinRange()
    {
        return 0;
    }

    /// <summary>
    /// Range comes from TriggerRadius, while the minimum is fixed at 0.
    /// </summary>
    public int getMaxRange()
    {
        return TriggerRadius;
    }

    public bool isPassable()
    {
        return Passable;
    }

    public float getDamage()
    {
        return Damage;
    }

    public float getDuration()
    {
        return Duration;
    }

    /// <summary>
    /// The destroyed look of a trap is its triggered export name.
    /// </summary>
    public string getExportNameDestroyed()
    {
        return ExportNameTriggered;
    }

    /// <summary>
    /// spriteInfo on the first level's base name yields the atlas fileName, and the frame named by
    /// this level's ExportName is taken from it.
    /// </summary>
    public Sprite getUISprite()
    {
        Sprite ret;

        SpriteInfo spritesInfo = SpriteCache<GarnoVikSpriteCache>.Instance.spriteInfo(getExportNameBase());
        {
            ret = SpriteCache<GarnoVikSpriteCache>.Instance.spriteFrameByName(getExportName(), spritesInfo.fileName);
        }

        return ret;
    }

    #endregion

    #region IUnitTransform implementation

    public string getUnitName()
    {
        return Unit;
    }

    /// <summary>
    /// Fixed at 1 whatever the trap level.
    /// </summary>
    public int getUnitLevel()
    {
        return 1;
    }

    /// <summary>
    /// Transformation duration and max units reuse Duration and HitCnt.
    /// </summary>
    public float getTransfDuration()
    {
        return Duration;
    }

    public int getMaxUnits()
    {
        return HitCnt;
    }

    #endregion
    
    #region IEffectModel implementation

    public string getAttackEffect()
    {
        throw new System.NotImplementedException();
    }

    public string getHitEffect()
    {
        throw new System.NotImplementedException();
    }

    public string getDieEffect()
    {
        throw new System.NotImplementedException();
    }

    /// <summary>
    /// Pick-up, placing and appear effects read the getByTID(TID) row rather than this instance's
    /// fields.
    /// </summary>
    public string getPickUpEffect()
    {
        return getByTID(TID).PickUpEffect;
    }

    public string getPlacingEffect()
    {
        return getByTID(TID).PlacingEffect;
    }

    public string getAppearEffect()
    {
        return getByTID(TID).AppearEffect;
    }

    public string getDestroyEffect()
    {
        throw new System.NotImplementedException();
    }

    public string getTravelingEffect()
    {
        throw new System.NotImplementedException();
    }
    
    public float getAttackSpeed()
    {
        throw new System.NotImplementedException();
    }

    /// <summary>
    /// Reuses the two-step getUISprite result.
    /// </summary>
    public Sprite getUIBigSprite()
    {
        return this.getUISprite();
    }

#endregion

    /// <summary>
    /// Returns the raw text id, not localized text.
    /// </summary>
    public string getNameTID()
    {
        return TrapNameTID;
    }
}
