/*
 * Keeps a hero item inventory and a list of per-hero records, each holding an ID, TID, level, XP
 * and optional equipment. Construction builds a 20-slot inventory around a randomly rolled Empty
 * item, which also sets HeroItemInventory's static empty item. It then adds one random item for
 * every other model. Hero records are created or updated by ID using linear searches, and lookups
 * through getHeroInfo throw when the ID is unknown.
 */
using System.Collections.Generic;
using UnityEngine;

public class HeroInfo {
    public int ID;
    public TID TID;
    public int level;
    public int curXP;   //1 digit precision..

    public HeroEquipment heroEquipment;

    public HeroInfo(int ID, TID unitTID, int level, int curXP) {
        this.ID = ID;
        this.TID = unitTID;
        this.level = level;
        this.curXP = curXP;
        // Equipment starts null, and getHeroEquipment returns null until addHeroEquipment is
        // called.
        heroEquipment = null;
    }

    public void addHeroEquipment(HeroEquipment heroEq) {
        this.heroEquipment = heroEq;
    }

    public void addXPToHero(int XP) {
        this.curXP += XP;
    }

    public void setXP(int XP) {
        this.curXP = XP;
    }

    public void levelUpHero() {
        this.level++;
    }
}

public class HeroSys {
    private HeroItemInventory heroItemInventory;
    private IList<HeroInfo> heroInfos;

    public HeroSys() {
        initInventory();
    }

    // This code is for Unit Heroes..
    public HeroInfo addHeroInfo(int ID, TID TID, int level, int curXP = 0) {
        if(this.heroInfos == null)
            this.heroInfos = new List<HeroInfo>();

        HeroInfo heroInfo = null;
        // hero id exists already..
        if(existHeroInfo(ID)) {
            // An existing record keeps its equipment; only TID, level and XP are overwritten.
            heroInfo = getHeroInfo(ID);
            heroInfo.TID = TID;
            heroInfo.level = level;
            heroInfo.curXP = curXP;

        } else {
            heroInfo = new HeroInfo(ID, TID, level, curXP);
            this.heroInfos.Add(heroInfo);
        }

        return heroInfo;
    }

    private void initInventory() {
        HeroItem emptyItem = HeroItemFactory.generateHeroItemFromModel(
            BaseModel<HeroItemModel>.findByProperty("Name", "Empty"));
        this.heroItemInventory = new HeroItemInventory(20, emptyItem);
        
        IList<HeroItemModel> itemModels = BaseModel<HeroItemModel>.getAllExcelRows();
        int cnt = 0;
        for(int i=0; i<itemModels.Count; i++) {
            // Each model is compared with the empty item's model so that the Empty model is
            // skipped. Once 20 items are in, addItem returns -1 and any further models are
            // dropped.
            if(itemModels[i] != emptyItem.heroItemModel) {
                HeroItem heroItem = HeroItemFactory.generateHeroItemFromModel(itemModels[i]);
                this.heroItemInventory.addItem(heroItem);
                cnt++;
            }
        }
    }

    public HeroItemInventory getHeroItemInventory() {
        return this.heroItemInventory;
    }

    public HeroEquipment getHeroEquipment(int heroID) {
        HeroInfo heroInfo = getHeroInfo(heroID);
        return heroInfo.heroEquipment;
    }

    public int getHeroXP(int heroID) {
        HeroInfo heroInfo = getHeroInfo(heroID);
        return heroInfo.curXP;
    }

    public void createAndAddEmptyHeroEquipment(int heroID) {
        HeroEquipment heroEquipment = new HeroEquipmentBuilder().getHeroEquipment();
        this.addEquipment(heroID, heroEquipment);
    }

    public void addEquipment(int heroID, HeroEquipment heroEquipment) {
        if(existHeroInfo(heroID)) {
            HeroInfo heroInfo = getHeroInfo(heroID);
            heroInfo.addHeroEquipment(heroEquipment);

        } else {
            // An unknown ID gets a placeholder record with TID.SIZE, level 0 and XP 0 before the
            // equipment is attached.
            HeroInfo heroInfo = addHeroInfo(heroID, TID.SIZE, 0, 0);
            heroInfo.addHeroEquipment(heroEquipment);
        }
    }

    public void addXP2Hero(int heroID, int XP) {
        // addXP2Hero, setHeroXP and levelUpHero all go through getHeroInfo, so each one throws for
        // an unknown ID instead of creating a record.
        HeroInfo heroInfo = getHeroInfo(heroID);
        heroInfo.addXPToHero(XP);
    }

    public void setHeroXP(int heroID, int XP) {
        HeroInfo heroInfo = getHeroInfo(heroID);
        heroInfo.setXP(XP);
    }

    public void levelUpHero(int heroID) {
        HeroInfo heroInfo = getHeroInfo(heroID);
        heroInfo.levelUpHero();
    }

    public IList<HeroInfo> getUnitHeroInfos() {
        return heroInfos;
    }

    public bool hasHeros() {
        // heroInfos stays null until the first addHeroInfo call, and this check handles that case.
        return ((this.heroInfos != null) && (this.heroInfos.Count > 0));
    }

    /// <summary>
    /// Clears the heroInfos.. NOTE this doesn't affect the inventory..
    /// </summary>
    public void clear() {
        if(this.heroInfos != null) {
            this.heroInfos.Clear();
        }
    }

    private bool existHeroInfo(int heroID) {
        if(this.heroInfos == null)
            return false;

        for(int i=0; i<this.heroInfos.Count; i++) {
            HeroInfo unitHeroInfo = this.heroInfos[i];
            if(unitHeroInfo.ID == heroID) {
                return true;
            }
        }

        return false;
    }

    //NOTE: NEEDS TO BE PUBLIC IN ORDER TO ACCESS IT FROM THE EDITOR..
    public HeroInfo getHeroInfo(int heroID) {
        // Before any hero is added heroInfos is null, so this loop throws NullReferenceException
        // rather than the UnityException below.
        for(int i=0; i<this.heroInfos.Count; i++) {
            HeroInfo unitHeroInfo = this.heroInfos[i];
            if(unitHeroInfo.ID == heroID) {
                return unitHeroInfo;
            }
        }

        throw new UnityException("Invalid or not found HEROID");
    }
}
