/*
 * Holds one spell row per level and exposes it through ICommonModel. Costs, times, range and icon
 * come straight from the row's fields. Hit points and damage come from a UnitModel row when Unit
 * is set. Level navigation goes through the BaseModel helpers keyed by TID, and
 * getAllSharedTriggerInfo scans every row for the Shared flag.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
 
[Serializable]
public class SpellModel : BaseModel<SpellModel>, ICommonModel, IUnitTransform
{
    public String Name;
    public TID TID;
    public String SpellNameTID;
    public String InfoTID;
    public bool ShowInResearchLab;
    public int SpellHouseLevel;
    public int LaboratoryLevel;
    /// <summary>
    /// Upgrade time in whole hours; getTotalUpgradeInSec multiplies it by 3600.
    /// </summary>
    public int UpgradeTimeH;
    public String UpgradeResource;
    public int UpgradeCost;
    public String UpgradeResource2;
    public int UpgradeCost2;
    /// <summary>
    /// Returned by getConstructionXP.
    /// </summary>
    public int UpgradeExp;
    public int UnitDamage;
    public int BuildingDamage;
    public int MinRadius;
    public int Radius;
    public String IconExportName;
    public String BigPicture;
    public String PreDeployEffect;
    public String DeployEffect;
    public int DeployEffect2Delay;
    public String DeployEffect2;
    public String HitEffect;
    public float BuffTime;
    public float DebugVisualEffectTime;
    public float StartDelay;
    public float DurationActive;
    public int TriggerTargetPerSec;
    public bool Shared;
    public AffectToTeam AffectTeam;
    public AffectToEntities AffectEntities;
    public float UnitDuration;
    public int  MaxUnits;
    /// <summary>
    /// Returned by getCost as the spell's cost.
    /// </summary>
    public int  ManaCost;
    /// <summary>
    /// UnitModel row name that getHitPoints and getDamage look up together with UnitLevel.
    /// </summary>
    public String Unit;
    public int UnitLevel;
    public int DamageIncPC;
    public int AttackSpeedIncPC;
    public int MovSpeedIncPC;
    public int DamageReducePC;
    
    #region IUnitTransform implementation
    /// <summary>
    /// Explicit implementations: a call made through an IUnitTransform reference lands on these,
    /// not on the public methods of the same names further down.
    /// </summary>
    string IUnitTransform.getUnitName()
    {
      throw new System.NotImplementedException();
    }

    int IUnitTransform.getUnitLevel()
    {
      throw new System.NotImplementedException();
    }

    float IUnitTransform.getTransfDuration()
    {
      throw new System.NotImplementedException();
    }

    int IUnitTransform.getMaxUnits()
    {
      throw new System.NotImplementedException();
    }
    #endregion

    /// <summary>
    /// Returns a new list of the rows with Shared set, in getAllExcelRows order; empty when none
    /// are.
    /// </summary>
    public static List<SpellModel> getAllSharedTriggerInfo()
    {
        List<SpellModel> spellList = new List<SpellModel>();
        List<SpellModel> allspellList = getAllExcelRows();

        for (int i = 0; i < allspellList.Count; i++)
        {
            if (allspellList[i].Shared)
            {
                spellList.Add(allspellList[i]);
            }
        }

        return spellList;
    }

    #region ICommonModel implementation
    public string getUnitName()
    {
      return Unit;
    }

    public int getUnitLevel()
    {
      return UnitLevel;
    }

    public float getTransfDuration()
    {
      return UnitDuration;
    }

    public int getMaxUnits()
    {
      return MaxUnits;
    }

    /// <summary>
    /// Fixed at 1 for every spell.
    /// </summary>
    public float getAttackSpeed()
    {
      return 1;
    }

    /// <summary>
    /// No separate big image is read; the same sprite as getUISprite is returned.
    /// </summary>
    public Sprite getUIBigSprite()
    {
      return this.getUISprite();
    }

    public string getExportNameDestroyed()
    {
      throw new System.NotImplementedException();
    }

    #endregion

    #region Unchanged ICommonModel functions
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
        // Resolves InfoTID to text in the current language, with no replacements.
        return TextModel.findByNameAndReplaceLbs(InfoTID);
    }

    public int getLevel()
    {
        return base.Level;
    }

    /// <summary>
    /// The town-hall level slot of ICommonModel is filled from LaboratoryLevel.
    /// </summary>
    public int getTHLevel()
    {
        return LaboratoryLevel;
    }

    public EResource getResourceCost()
    {
        // Upper-cases the resource name before parsing, so a sheet value in any letter case is
        // parsed in its upper-case form; a null UpgradeResource throws on ToUpper.
        return ParseUtils.parseEnum<EResource>(UpgradeResource.ToUpper());
    }

    public EResource getResourceCost2()
    {
        return ParseUtils.parseEnum<EResource>(UpgradeResource2.ToUpper());
    }

  public string getResourceCostStr()
  {
      return UpgradeResource;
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

    public string getBuildResource2()
    {
        throw new System.NotImplementedException();
    }
    
    public int getResourcePerHour()
    {
        throw new System.NotImplementedException();
    }

    public int getCost()
    {
        return ManaCost;
    }

    public int getUpgradeCost()
    {
        return UpgradeCost;
    }

    public int getUpgradeCost2()
    {
        return UpgradeCost2;
    }

    /// <summary>
    /// Returns 0 when Unit is empty or no UnitModel row matches Unit at UnitLevel; otherwise that
    /// unit's hit points.
    /// </summary>
    public int getHitPoints()
    {
        int HP = 0;

        if (!String.IsNullOrEmpty(Unit))
        {
            ICommonModel unitModel 
                = BaseModel<UnitModel>.FindByName(Unit,UnitLevel);
            if (unitModel != null)
            {
                HP = unitModel.getHitPoints();
            }
        }
        return HP;
    }

    public int getHousingSpace()
    {
        throw new System.NotImplementedException();
    }

    public string getExportNameBase()
    {
        return IconExportName;
    }

    public string getExportName()
    {
        return IconExportName;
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
        // Hours to seconds: UpgradeTimeH = 2 gives 7200.
        return UpgradeTimeH * 3600;
    }

    /// <summary>
    /// Reads the time from the row with this spell's TID at the given level, not from this row.
    /// </summary>
    public int getTotalUpgradeInSec(int level)
    {
        return getByTID(getTID(), level).getTotalUpgradeInSec();
    }

    public int getTotalRemoveInSec()
    {
        throw new System.NotImplementedException();
    }

    public int getConstructionXP()
    {
        return UpgradeExp;
    }

    /// <summary>
    /// Next and last levels are found by this spell's TID through the BaseModel helpers.
    /// </summary>
    public ICommonModel getNextLevel()
    {
        return getBMNextLevel(getTID());
    }

    public ICommonModel getLastLevel()
    {
        return getBMLastLevel(getTID());
    }

    public int getMinRange()
    {
        throw new System.NotImplementedException();
    }

    /// <summary>
    /// Radius serves as the maximum range.
    /// </summary>
    public int getMaxRange()
    {
        return Radius;
    }

    public bool isPassable()
    {
        throw new System.NotImplementedException();
    }

    /// <summary>
    /// Starts from BuildingDamage and replaces it with the Unit row's damage when Unit names a
    /// UnitModel row found at UnitLevel.
    /// </summary>
    public float getDamage()
    {
        float Damage = BuildingDamage;

        if (!String.IsNullOrEmpty(Unit))
        {
            ICommonModel unitModel 
                = BaseModel<UnitModel>.FindByName(Unit,UnitLevel);
            if (unitModel != null)
            {
                Damage = unitModel.getDamage();
            }
        }
        return Damage;
    }

    public float getDuration()
    {
        return DurationActive;
    }

    /// <summary>
    /// Looks up the GUI sprite by IconExportName through SpriteCache's singleton instance.
    /// </summary>
    public Sprite getUISprite()
    {
        Sprite ret;

            ret = SpriteCache<GarnoVikSpriteCache>.Instance.getGUISprite(getExportName());

        return ret;
    }

    #endregion

    /// <summary>
    /// Returns the raw text id, not the localized text.
    /// </summary>
    public string getNameTID()
    {
        return SpellNameTID;
    }

    public int getCost2()
    {
        throw new System.NotImplementedException();
    }

}
