/*
 * Bundles one item's id, the stats it gives the hero, the stats it gives units, its model, and a
 * seen flag that defaults to true. The id is set only through the constructor.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;

public class HeroItem {
    public int id;
    // HERO COMBAT PROFILE..
    public HeroCombatProfile heroProfile;

    // UNIT COMBAT PROFILE..
    public CombatProfile unitProfile;
    
    // HERO ITEM MODEL..
    public HeroItemModel heroItemModel;

    // visualization purposes..
    public bool seen;

	public HeroItem(int id, HeroCombatProfile heroProfile, CombatProfile unitProfile,
                    HeroItemModel heroItemModel, bool seen = true) {
        setID(id);
        this.heroProfile = heroProfile;
        this.unitProfile = unitProfile;
        this.heroItemModel = heroItemModel;
        this.seen = seen;
	}

    private void setID(int val) {
        this.id = val;
    }
}
