/*
 * Describes an environment object that can be cleared for a cost. It implements ICommonModel and
 * ICommonEffectModel so shared UI and placement code can treat it like a building. Clearing is
 * described by ClearResource, ClearCost and a D/H/M/S clear time, and the footprint by two
 * separate size pairs. getUISprite resolves the sprite from the row's ExportNameBase and
 * ExportName.
 */
using UnityEngine;
using System;

[System.Serializable]
public class EnvironmentModel : BaseModel<EnvironmentModel>, ICommonEffectModel, ICommonModel
{
    public string Name;
    public TID TID;
    public string EnvironmentNameTID;
    public string VolcanoExportName;
    public string ExportName;
    public string ExportNameBase;
    public int ClearTimeSeconds;
    public int Width;
    public int Height;
    public int EnvWidth;
    public int EnvHeight;
    public float Red;
    public float Green;
    public float Blue;
    public float Alpha;
    public bool Passable;
    public bool Interactuable;
    public string ClearResource;
    public int ClearCost;
    public int ClearTimeD;
    public int ClearTimeH;
    public int ClearTimeM;
    public int ClearTimeS;
    public int RespawnWeight;
    public int TownHallLevel;
    public bool DynamicSprite;
    public bool DynamicBlocking;
    public bool HasGround;
    public bool CountAsObstacle;
    public string PickUpEffect;

    public EnvironmentModel()
    {
    }

    public int getTotalRemoveInMS()
    {
        // Builds on getTotalRemoveInSec, so the one second taken off there carries through; 89
        // seconds becomes 89000. In unchecked int arithmetic, totals over 2,147,483 seconds wrap
        // here.
        return this.getTotalRemoveInSec() * 1000;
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
        throw new NotImplementedException();
    }

    public EResource getResourceCost()
    {
        // BuildingModel passes string.Empty as the second argument to parseEnum, but this passes
        // GOLD's name instead. The column is upper-cased first, and a null ClearResource throws on
        // ToUpper.
        EResource resource = ParseUtils.parseEnum<EResource>(this.ClearResource.ToUpper(), EResource.GOLD.ToString());
        return resource;
    }

    public string getResourceCostStr()
    {
        return this.ClearResource;
    }

    public int getCost()
    {
        return this.ClearCost;
    }

    public int getCost2()
    {
        throw new NotImplementedException();
    }

    public string getExportNameBase()
    {
        return ExportNameBase;
    }

    public string getExportName()
    {
        return this.ExportName;
    }

    public Point getBlockSize()
    {
        // getBlockSize reads EnvWidth and EnvHeight, while getTotalSize reads Width and Height, so
        // the two sizes can differ.
        return new Point(this.EnvWidth, this.EnvHeight);
    }

    public Point getTotalSize()
    {
        return new Point(this.Width, this.Height);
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

    public string getBuildResource()
    {
        throw new NotImplementedException();
    }

    public int getUpgradeCost()
    {
        throw new NotImplementedException();
    }

    public int getTotalUpgradeInSec()
    {
        throw new NotImplementedException();
    }

    public int getTotalRemoveInSec()
    {
        // Combines the four clear-time columns into seconds and subtracts one. For example, 1
        // minute 30 seconds gives 60 + 30 - 1 = 89, and all-zero columns give -1.
        return this.ClearTimeD * 86400 + this.ClearTimeH * 3600 + this.ClearTimeM * 60 + this.ClearTimeS - 1;
    }

    public int getConstructionXP()
    {
        throw new NotImplementedException();
    }

    public ICommonModel getNextLevel()
    {
        throw new NotImplementedException();
    }

    public ICommonModel getLastLevel()
    {
        // Returns this row itself as its last level, without any lookup.
        return this;
    }

    public int getTotalUpgradeInSec( int level)
    {
        throw new NotImplementedException();
    }

    public int getMinRange()
    {
        throw new NotImplementedException();
    }

    public int getMaxRange()
    {
        throw new NotImplementedException();
    }

    public bool isPassable()
    {
        // Passability comes from the row's Passable column, whereas BuildingModel always returns
        // false.
        return this.Passable;
    }

    public string getExportNameDestroyed()
    {
        throw new NotImplementedException();
    }

    public float getDamage()
    {
        throw new NotImplementedException();
    }

    public float getDuration()
    {
        throw new NotImplementedException();
    }

    public Sprite getUISprite()
    {
        Sprite sprite;
        SpriteInfo spriteInfo = SpriteCache<GarnoVikSpriteCache>.Instance.spriteInfo(getExportNameBase());
        // Same two-step lookup as BuildingModel.getUISprite, but the sheet key comes from this
        // row's ExportNameBase instead of a fixed string.
        sprite = SpriteCache<GarnoVikSpriteCache>.Instance.spriteFrameByName(getExportName(), spriteInfo.fileName);
        return sprite;
    }

    public float getAttackSpeed()
    {
        throw new NotImplementedException();
    }

    public Sprite getUIBigSprite()
    {
        return this.getUISprite();
    }

    public string getAttackEffect()
    {
        throw new NotImplementedException();
    }

    public string getHitEffect()
    {
        throw new NotImplementedException();
    }

    public string getDieEffect()
    {
        throw new NotImplementedException();
    }

    public string getPickUpEffect()
    {
        // Reads the level-1 row of this TID, so every level shares that row's pick-up effect.
        return EnvironmentModel.getByTID(this.TID, 1).PickUpEffect;
    }

    public string getPlacingEffect()
    {
        throw new NotImplementedException();
    }

    public string getAppearEffect()
    {
        throw new NotImplementedException();
    }

    public string getDestroyEffect()
    {
        throw new NotImplementedException();
    }

    public string getTravelingEffect()
    {
        throw new NotImplementedException();
    }
    
    public string getNameTID()
    {
        return EnvironmentNameTID;
    }

    // Obstacles have no description, hit points, housing or production.
    public string getDescription()
    {
        return string.Empty;
    }

    public int getHitPoints()
    {
        return 0;
    }

    public int getHousingSpace()
    {
        return 0;
    }

    public EResource getResourceProduced()
    {
        return EResource.NONE;
    }

    public int getResourcePerHour()
    {
        return 0;
    }
}
