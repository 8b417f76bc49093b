/*
 * A resource counter that stays hidden until the battle map has a spell house. After the base load
 * handling, each battle-map load sets visibility from the spell house count. The static
 * building-spawn event watches for a spell house and listens for its upgrade to finish. That
 * finish shows the counter, re-registers on the first spell house, and stops watching spawns.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ManaResourceCounter : ResourceCounter
{
	override protected void Awake()
    {
        base.Awake();
        BattleMapGameEntity.BuildingSpawnEvent += onBuildingSpawn;
    }

	override protected void sceneloaded()
	{
		base.sceneloaded();

		IList<Building> buildings = Singleton<BattleMap>.Instance.getAllBuidingsByType(TID.TID_BUILDING_SPELL_HOUSE);
		// Hidden whenever no spell house exists on the battle map.
		this.gameObject.SetActive(buildings.Count > 0);
	}

	void onBuildingSpawn(Building building)
    {
        if (building.getCommonModel().getTID() == TID.TID_BUILDING_SPELL_HOUSE)
        {
			building.getController().getListeners().addFinishUpgradeListener(onFinishBuildSpellHouse);
        }
    }

    void onFinishBuildSpellHouse(bool finishOk)
    {
        // finishOk is ignored, so any finish shows the counter.
        if (!this.gameObject.activeSelf)
        {
            this.gameObject.SetActive(true);
        }
        Building spellHouse = Singleton<BattleMap>.Instance.getAllBuidingsByType(TID.TID_BUILDING_SPELL_HOUSE)[0];
        spellHouse.getController().getListeners().addFinishUpgradeListener(onFinishBuildSpellHouse);

        BattleMapGameEntity.BuildingSpawnEvent -= onBuildingSpawn;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        // Drops the static spawn subscription so a destroyed counter receives no more spawn calls.
        BattleMapGameEntity.BuildingSpawnEvent -= onBuildingSpawn;
    }
}
