/*
 * Defines shared read interfaces for placeable game objects, and the building row that implements
 * them. ICommonModel covers names, costs, sizes, times, ranges and sprites, and ICommonEffectModel
 * covers effect names, so callers can handle buildings and EnvironmentModel rows through one type.
 * A BuildingModel is one row for a TID and level, and it reaches other levels of the same TID
 * through getByTID. It reads upgrade costs from the next level and takes its description and most
 * effects from the level-1 row. Build times are stored in four columns and combined into seconds
 * on request.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Common read surface over different model types; each implementation answers these calls from its
/// own columns.
/// </summary>
public interface ICommonModel
{
    string getName();

    string getNameTID();

    string getDescription();

    int getHitPoints();

    int getHousingSpace();

    EResource getResourceProduced();

    int getResourcePerHour();

    string getResourceCostStr();

    TID getTID();

    int getLevel();

    int getTHLevel();

    int getCost();

    int getCost2();

    string getExportNameBase();
    string getExportName();

    Point getTotalSize();
    Point getBlockSize();

    EResource getResourceCost2();

    string getBuildResource2();

    int getUpgradeCost2();

    EResource getResourceCost();

    int getUpgradeCost();

    string getBuildResource();

    int getTotalUpgradeInSec();

    int getTotalUpgradeInSec(int level);

    int getTotalRemoveInSec();

    int getConstructionXP();

    int getMinRange();

    int getMaxRange();

    bool isPassable();

    string getExportNameDestroyed();

    float getDamage();
    float getDuration();

    Sprite getUISprite();

    float getAttackSpeed();

    Sprite getUIBigSprite();

	/// <summary>
	/// These return the neighbouring or final level as ICommonModel, so callers can walk levels
	/// without knowing the concrete model.
	/// </summary>
	ICommonModel getNextLevel();
	ICommonModel getLastLevel();
}

/// <summary>
/// Effect names a model supplies for attacking, hitting, dying, pick-up, placing, appearing,
/// destruction and travelling.
/// </summary>
public interface ICommonEffectModel
{
    string getAttackEffect();
    string getHitEffect();
    string getDieEffect();
    string getPickUpEffect();
    string getPlacingEffect();
    string getAppearEffect();
    string getDestroyEffect();
    string getTravelingEffect();
}

[System.Serializable]
public class BuildingModel : BaseModel<BuildingModel>, ICommonEffectModel, ICommonModel
{
    public string Name;
    public TID TID;
    public string BuildingNameTID;
    public string InfoTID;
    public string BuildingClass;
    public bool AvailableInShop;
    public string ExportName;
    /// <summary>
    /// Build time is split into day, hour, minute and second columns, and getTotalUpgradeInSec adds
    /// them into one count.
    /// </summary>
    public int BuildTimeD;
    public int BuildTimeH;
    public int BuildTimeM;
    public int BuildTimeS;
    public string BuildResource;
    public int BuildCost;
    public string BuildResource2;
    public int BuildCost2;
    public int TownHallLevel;
    /// <summary>
    /// Width and Height feed getTotalSize, while BuildingW and BuildingH feed getBlockSize, so the
    /// two sizes can differ.
    /// </summary>
    public int Width;
    public int Height;
    public int MaxStoredGold;
    public int MaxStoredFood;
    public int MaxStoredStone;
    public int HousingSpace;
    public string ProducesResource;
    public int ResourcePerHour;
    public int ResourceMax;
    public int UnitProduction;
    public int Hitpoints;
    public int RegenTime;
    public int AttackRange;
    public float AttackSpeed;
    public int Damage;
    public string DestroyEffect;
    public string AttackEffect;
    public string HitEffect;
    public string Projectile;
    public string ExportNameDamaged;
    public int BuildingW;
    public int BuildingH;
    public string ExportNameBase;
    public int MinAttackRange;
    public int DamageRadius;
    public string PickUpEffect;
    public string PlacingEffect;
    public int ConstructionXP;
    public bool Locked;
    public int MaxMana;
    public int MaxManaStolen;
    public int ManaTrainingTime;
    public int ManaTrainingCost;
    public string ManaResource;
    public bool ImmuneToSpells;
    public string ChestStolen;
    public int ChestStolenLvl;
    public float ConeAngleD;
    /// <summary>
    /// getLevelToUnlockEquipByPos reads the NumSpells value of each level row.
    /// </summary>
    public int NumSpells;
    public float IceTime;
    public int IceSpeedInc;
    public int IceAttackSpeedInc;
    public string DefaultUnit;

    public BuildingModel()
    {
    }

    public BuildingModel getBMNextLevel()
    {
        // The next level is found from this instance's Level field, so the result depends on which
        // level row this object is.
        BuildingModel model = BuildingModel.getByTID(this.TID, this.Level + 1);
        return model;
    }

    public BuildingModel getBMFirstLevel()
    {
        BuildingModel model = BuildingModel.getByTID(this.TID, 1);
        return model;
    }

    public BuildingModel getBMLastLevel()
    {
        BuildingModel model = BuildingModel.getByTID(this.TID, BuildingModel.getLevelCount(this.TID) - 1);
        return model;
    }

    public int getLevelToUnlockEquipByPos(int index)
    {
        // Scans every level row of this TID in list order and returns the 1-based position of the
        // first row whose NumSpells covers slot index. That position equals the level when rows
        // are listed by level. With NumSpells 0, 1, 1, 2 across four rows, index 0 needs 1 and
        // returns 2, index 1 needs 2 and returns 4, and index 2 returns -1.
        IList<BuildingModel> allLevelsByTid = BuildingModel.getAllLevelsByTID((object)this.TID);
        int index1 = 0;
        for (int count = allLevelsByTid.Count; index1 < count; ++index1)
        {
            if (allLevelsByTid[index1].NumSpells >= index + 1)
                return index1 + 1;
        }
        return -1;
    }

    public string getName()
    {
        return this.Name;
    }

    public TID getTID()
    {
        return this.TID;
    }

    public int getLevel()
    {
        return this.Level;
    }

    public int getTHLevel()
    {
        return this.TownHallLevel;
    }

    public string getDescription()
    {
        // The description always comes from the level-1 row's InfoTID, and an empty replacement
        // array is passed to TextModel.
        string infoTid = BuildingModel.getByTID(this.getTID(), 1).InfoTID;
        KeyValuePair<string, string>[] keyValuePairArray = new KeyValuePair<string, string>[0];
        return TextModel.findByNameAndReplaceLbs(infoTid, keyValuePairArray);
    }
    
    public EResource getResourceProduced()
    {
        // The column is upper-cased before parsing so it lines up with upper-case EResource names
        // such as GOLD and NONE. A null ProducesResource throws on ToUpper. getManaResource,
        // getResourceCost and getResourceCost2 follow the same pattern.
        EResource resource = ParseUtils.parseEnum<EResource>(this.ProducesResource.ToUpper(), string.Empty);
        return resource;
    }

    public EResource getManaResource()
    {
        EResource resource = ParseUtils.parseEnum<EResource>(this.ManaResource.ToUpper(), string.Empty);
        return resource;
    }

    public string getBuildResource()
    {
        return this.BuildResource;
    }

    public string getBuildResource2()
    {
        return this.BuildResource2;
    }

    public int getResourcePerHour()
    {
        return this.ResourcePerHour;
    }

    public int getHitPoints()
    {
        return this.Hitpoints;
    }

    public int getHousingSpace()
    {
        return this.HousingSpace;
    }

    public Point getBlockSize()
    {
        return new Point(this.BuildingW, this.BuildingH);
    }

    public Point getTotalSize()
    {
        return new Point(this.Width, this.Height);
    }

    public EResource getResourceCost()
    {
        EResource resource = ParseUtils.parseEnum<EResource>(this.BuildResource.ToUpper(), string.Empty);
        return resource;
    }

    public EResource getResourceCost2()
    {
        EResource resource = ParseUtils.parseEnum<EResource>(this.BuildResource2.ToUpper(), string.Empty);
        return resource;
    }

    public string getResourceCostStr()
    {
        return this.BuildResource;
    }

    public int getCost()
    {
        return this.BuildCost;
    }

    public int getCost2()
    {
        return this.BuildCost2;
    }

    public int getUpgradeCost()
    {
        int num = 0;
        // When isUniqueLevel holds for this TID, the cost stays 0. Otherwise it is the next
        // level's BuildCost, which is the price of the upgrade rather than of this level.
        if (!BaseModel<BuildingModel>.isUniqueLevel(this.TID))
			num = getBMNextLevel(this.TID).BuildCost;
        return num;
    }

    public int getUpgradeCost2()
    {
        int num = 0;
        // Same rule as getUpgradeCost, applied to the second build cost.
        if (!BaseModel<BuildingModel>.isUniqueLevel(this.TID))
			num = getBMNextLevel(this.TID).BuildCost2;
        return num;
    }

    public string getExportNameBase()
    {
        // Every building uses this one fixed sheet key and ignores the ExportNameBase column;
        // getUISprite depends on it.
        return "buildings_and_misc";
    }

    public string getExportName()
    {
        return this.ExportName;
    }

    public int getTotalUpgradeInSec(int level)
    {
        // Looks up the row for the given level of this TID and reads that row's own build time, so
        // any level's time can be asked from any level's row.
        BuildingModel byTid = BuildingModel.getByTID(this.TID, level);
        int totalUpgradeInSec = byTid.getTotalUpgradeInSec();
        return totalUpgradeInSec;
    }

    public int getTotalUpgradeInSec()
    {
        // Example: 1 day, 2 hours, 3 minutes and 4 seconds gives 86400 + 7200 + 180 + 4 = 93784.
        // The sum uses int arithmetic.
        return this.BuildTimeD * 86400 + this.BuildTimeH * 3600 + this.BuildTimeM * 60 + this.BuildTimeS;
    }

    public int getConstructionXP()
    {
        return this.ConstructionXP;
    }

    public int getTotalRemoveInSec()
    {
        throw new NotImplementedException();
    }

    public ICommonModel getNextLevel()
    {
		return getBMNextLevel(this.TID);
    }

    public ICommonModel getLastLevel()
    {
		return getBMLastLevel(this.TID);
    }

    public int getMinRange()
    {
        return this.MinAttackRange;
    }

    public int getMaxRange()
    {
        return this.AttackRange;
    }

    public bool isPassable()
    {
        return false;
    }

    public float getDamage()
    {
        // The int Damage column is widened to float to fit the interface.
        return this.Damage;
    }

    public float getDuration()
    {
        throw new NotImplementedException();
    }

    public Sprite getUISprite()
    {
        Sprite sprite;
        // This is a two-step lookup: the sheet key resolves to sprite info, and that info's
        // fileName then selects the frame named by ExportName.
        SpriteInfo spriteInfo = SpriteCache<GarnoVikSpriteCache>.Instance.spriteInfo(this.getExportNameBase());
        sprite = SpriteCache<GarnoVikSpriteCache>.Instance.spriteFrameByName(this.getExportName(), spriteInfo.fileName);
        return sprite;
    }

    public float getAttackSpeed()
    {
        return this.AttackSpeed;
    }

    public Sprite getUIBigSprite()
    {
        // No separate large sprite exists, so the regular UI sprite is reused.
        return this.getUISprite();
    }

    public string getExportNameDestroyed()
    {
        // The interface's destroyed name is mapped onto the ExportNameDamaged column.
        return this.ExportNameDamaged;
    }

    public string getNameTID()
    {
        return this.BuildingNameTID;
    }

    public string getAttackEffect()
    {
        // Effects are read from the level-1 row, so all levels of a TID share the first level's
        // effect columns. The other effect getters here do the same.
        return BuildingModel.getByTID(this.TID, 1).AttackEffect;
    }

    public string getHitEffect()
    {
        return BuildingModel.getByTID(this.TID, 1).HitEffect;
    }

    public string getDieEffect()
    {
        throw new NotImplementedException();
    }

    public string getPickUpEffect()
    {
        return BuildingModel.getByTID(this.TID, 1).PickUpEffect;
    }

    public string getPlacingEffect()
    {
        return BuildingModel.getByTID(this.TID, 1).PlacingEffect;
    }

    public string getAppearEffect()
    {
        throw new NotImplementedException();
    }

    public string getDestroyEffect()
    {
        return BuildingModel.getByTID(this.TID, 1).DestroyEffect;
    }

    public string getTravelingEffect()
    {
        throw new NotImplementedException();
    }
}
