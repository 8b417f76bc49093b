using UnityEngine;
using System.Collections.Generic;
using System;

//================================================================
//
//  Class: UnitModel
//  A class representing the model for unit data
//
//================================================================
[System.Serializable]
public partial class UnitModel : BaseModel<UnitModel>, ICommonEffectModel, ICommonModel, IUnitTransform {
    //--------
    // Classes
    //--------
    public class UnitTypeStr {
        public const string Attack = "Attack";
        public const string Defense = "Defense";
        public const string Monster = "Monster";
        public const string Spell = "Spell";
    }

    public const string PREFERED_TARGET_BUILDING = "Building";

    //------------------
    // Member Attributes
    //------------------
    public string Name;         // Name
    public TID TID;             // Unique numeric identifier used to identify the model.
    public string CharacterNameTID;// Character Name TID
    public string InfoTID; //TID to info text
    public string SWF;
    public string UnitType;     // Unit type flag
    public int HousingSpace;     // Housing space required by the unit
    public int BuildingUnlockLevel; // Building level needed to unlock this unit
    public int ResearchLabLevel;   // Research lab level of the unit
    public float Speed;          // Movement speed of the unit
    public int Hitpoints;        // Unit's hit points
    public int TrainingTime;     // Training time
    public string TrainingResource; // Resource needed for training
    public int TrainingCost;     // How much it cost
    public int UpgradeTimeH;     // Upgrade time in hours
    public string UpgradeResource; // Resource needed for upgrade
    public int UpgradeCost;      // How much it cost
    public string UpgradeResource2; // 2nd Resource needed for upgrade
    public int UpgradeCost2;     // 2nd How much it cost
    public int UpgradeExp;
    public int AggroRange;       // Aggro range enables for attacking
    public int AttackRange;      // Range at which will units stop moving and start to attack.
    public float AttackSpeed;      // Cooldown between attacks
    public int Damage;           // How much damage unit deals to opponents
    public int DamageRadius;
    public bool SelfAsAoeCenter;
    public string MeleeCombatRange;
    public int PreferedTargetDamageMod;
    public string ExportNameBase;
    public string IconExportName;     // Export name for accesing GUI sprite.
    public string BigPicture; // Exportname for big picture of the unit
    public string Projectile;    // Projectile export name
    public string PreferedTargetBuildingClass;
    public string PreferedTargetBuildingClassDamage;
    public string DeployEffect;
    public string AttackEffect;
    public string HitEffect;
    public bool IsFlying;
    public bool AirTargets;
    public bool GroundTargets;
    public int AttackCount;
    public string DieEffect;
    public int Width;
    public int Height;
    public float Red;
    public float Green;
    public float Blue;
    public int MapRepresentation;
    public int DieDamage;
    public int DieDamageRadius;
    public float DieDamageDelay;
    public bool CanDonate;
    //-----------------
    // Member Functions
    //-----------------

    public static void OnLoadComplete() {
        UnitModel unitW = new UnitModel();
        unitW.Name = "Worker";
        unitW.Level = 1;
        unitW.TID = TID.TID_WORKER;
        unitW.ExportNameBase = "units_projectiles_carts";        
        // UnitType and MeleeCombatRange are set to empty strings so that string checks such as
        // showInResearchLab see empty text instead of null.
        unitW.UnitType = string.Empty;
        // Only Worker and Flag Carrier set colour, size and speed. The other three keep the type
        // defaults of zero.
        unitW.Red = 1;
        unitW.Width = 1;
        unitW.Height = 1;
        unitW.Green = 0;
        unitW.Blue = 1;
        unitW.Speed = 1f;
        unitW.MeleeCombatRange = string.Empty;
        unitW.MapRepresentation = 1;
        List<UnitModel> listCW = new List<UnitModel>(1);
        listCW.Add(unitW);
        cacheSeqLevels["Name"].Add(unitW.Name, listCW);
       
        
        UnitModel unitV = new UnitModel();
        unitV.Name = "Villager";
        unitV.UnitType = string.Empty;
        unitV.Level = 1;
        unitV.TID = TID.TID_VILLAGER;
        unitV.MeleeCombatRange = string.Empty;
        unitV.ExportNameBase = "units_projectiles_carts";
        List<UnitModel> listCV = new List<UnitModel>(1);
        listCV.Add(unitV);
        cacheSeqLevels["Name"].Add(unitV.Name, listCV);

        UnitModel unitS = new UnitModel();
        unitS.Name = "Scout";
        unitS.UnitType = string.Empty;
        unitS.TID = TID.TID_SCOUTER;
        unitS.ExportNameBase = "units_projectiles_carts";
        unitS.MapRepresentation = 1;
        unitS.Level = 1;  
        unitS.MeleeCombatRange = string.Empty;
        List<UnitModel> listS = new List<UnitModel>(1);
        listS.Add(unitS);
        cacheSeqLevels["Name"].Add(unitS.Name, listS);

        UnitModel unitD = new UnitModel();
        unitD.Name = "Donkey";
        unitD.UnitType = string.Empty;
        unitD.TID = TID.TID_DONKEY;
        unitD.ExportNameBase = "units_projectiles_carts";
        unitD.MapRepresentation = 1;
        unitD.Level = 1;
        unitD.MeleeCombatRange = string.Empty;
        List<UnitModel> listD = new List<UnitModel>(1);
        listD.Add(unitD);
        cacheSeqLevels["Name"].Add(unitD.Name, listD);

        UnitModel unitFC = new UnitModel();
        unitFC.Name = "Flag Carrier";
        unitFC.Level = 1;
        unitFC.TID = TID.TID_FLAG_CARRIER;
        unitFC.ExportNameBase = "units_projectiles_carts";
        unitFC.UnitType = string.Empty;
        unitFC.Red = 1;
        unitFC.Width = 1;
        unitFC.Height = 1;
        unitFC.Green = 0;
        unitFC.Blue = 1;
        unitFC.Speed = 1f;
        unitFC.MeleeCombatRange = string.Empty;
        unitFC.MapRepresentation = 1;
        List<UnitModel> listFC = new List<UnitModel>(1);
        listFC.Add(unitFC);
        cacheSeqLevels["Name"].Add(unitFC.Name, listFC);
    }

    /**
     * Wethher the given building class is the prefreed target of this unit.
     */
    public bool isPreferedTarget(string targetName) {
        // "Building" makes every target preferred. Any other value must equal targetName exactly.
        return PreferedTargetBuildingClassDamage.Equals(PREFERED_TARGET_BUILDING) || targetName.Equals(PreferedTargetBuildingClassDamage);
    }

    public bool showInResearchLab() {
        // Only Attack and Defense units appear in the research lab. Monster, Spell and empty types
        // are excluded.
        return (!string.IsNullOrEmpty(UnitType) && (UnitType.Equals(UnitTypeStr.Attack) || UnitType.Equals(UnitTypeStr.Defense)));
    }

    /*
    * Gets the unit info name
    */
    public string getName() {
        return Name;
    }

    /**
 * Gets the unit TID
 */
    public TID getTID() {
        return TID;
    }

	/**
	 * Gets unit description
	 */
	public string getDescription(){
        return TextModel.findByNameAndReplaceLbs(InfoTID);
    }

    /**
     * Gets unit Level
     */
    public int getLevel() {
        return this.Level;
    }

    /**
     * Gets unit THLevel
     */
    public int getTHLevel() {
        return ResearchLabLevel;
    }

    /**
     * Gets resource cost
     */
    public EResource getResourceCost() {
        // The name is uppercased before parsing, so the enum names must be uppercase to match.
        return ParseUtils.parseEnum<EResource>(UpgradeResource.ToUpper(), string.Empty);
    }

    /**
    * Gets resource cost
    */
    public EResource getResourceCost2() {
        return ParseUtils.parseEnum<EResource>(UpgradeResource2.ToUpper(), string.Empty);
    }

    public string getResourceCostStr() {
        return this.UpgradeResource;
    }

    /**
     * Gets upgrade cost
     */
    public int getUpgradeCost() {
        return UpgradeCost;
    }

    /**
    * Gets upgrade cost
    */
    public int getUpgradeCost2() {
        return UpgradeCost2;
    }


    /**
     * Gets the unit hitpoints
     */
    public int getHitPoints() {
        return Hitpoints;
    }

    public int getHousingSpace() {
        return HousingSpace;
    }

    // Units produce no resource.
    public EResource getResourceProduced() {
        return EResource.NONE;
    }

    public int getResourcePerHour() {
        return 0;
    }

    /*
     * Gets the icon export name for the unit
     */
    public string getExportNameBase() {
        // Returns IconExportName, not ExportNameBase. getUISprite relies on this to fetch the GUI
        // sprite.
        return IconExportName;
    }

    /**
     * Gets the time necessary to upgrade to a higher level
     */
    public int getTotalUpgradeInSec() {
        // Converts hours to seconds. For example, an UpgradeTimeH of 2 gives 7200.
        return UpgradeTimeH * 60 * 60;
    }


    /**
   * Gets the time necessary to upgrade to a higher level
   */
    public int getTotalUpgradeInSec(int level) {
        // Uses the model for the given level of the same TID and ignores this instance's own
        // UpgradeTimeH.
        UnitModel basicStructureModel = getByTID(getTID(), level);
        return basicStructureModel.getTotalUpgradeInSec();
    }

    /*
     * Gets the experience points gained for the upgrade
     */
    public int getConstructionXP() {
        return UpgradeExp;
    }

    /**
     * Gets next level model for the unit
     */
    public ICommonModel getNextLevel() {
        return getBMNextLevel(TID);
    }

    /**
     * gets last level model for the unit
     */
    public ICommonModel getLastLevel() {
        return getBMLastLevel(TID);
    }

    /*
     * Gets the maximal range for the unit
     */
    public int getMaxRange() {
        return AttackRange;
    }

    public float getDamage() {
        return Damage;
    }

    public Sprite getUISprite() {
        return SpriteCache<GarnoVikSpriteCache>.Instance.getGUISprite(getExportNameBase());
    }

    public float getAttackSpeed() {
        return AttackSpeed;
    }

    public Sprite getUIBigSprite() {
        Sprite sp = GarnoVikSpriteCache.Instance.spriteByName(BigPicture); 
        return sp;
    }

    public string getAttackEffect() {
        // Effects come from the model found by TID, not from this instance's fields.
        return BaseModel<UnitModel>.getByTID(this.TID).AttackEffect;
    }

    public string getHitEffect() {
        return BaseModel<UnitModel>.getByTID(this.TID).HitEffect;
    }

    public string getDieEffect() {
        return BaseModel<UnitModel>.getByTID(this.TID).DieEffect;
    }

    public string getNameTID() {
        return CharacterNameTID;
    }

    public bool isUnitFromSpell() {
        // Dog and Chicken count as units spawned by a spell.
        return TID == TID.TID_DOG || TID == TID.TID_CHICKEN;
    }


    #region IUnitTransform implementation

    public string getUnitName() {
        return Name;
    }

    public int getUnitLevel() {
        return Level;
    }

    #endregion
}
