/*
 * Places an entity at a map cell that releases the units of a support squad one by one. create
 * builds the GameObject with its sprite and sorting order, and init schedules updates. Each update
 * spawns at most one unit once the interval has passed, taking the squad's unit items from last to
 * first, and the spawner unschedules itself after the first item is used up.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ClanFlagSpawner : BattleMapGameEntity {

    private const float SPAWN_TIME_INTERVAL = 0.2f; // seconds.

    private float coldDown;
    private IList<UnitItem> sqItem;
    private int indx;

    public static GameObject create(BattleMap world, SquadItem sq, Point cell)
    {
        
        GameObject go = new GameObject("ClanFlagSpawner");
        go.AddComponent<ClanFlagSpawner>().init(AdminID.getNextValidID(), world, sq, cell);
        SpriteRenderer rend = go.AddComponent<SpriteRenderer>();
		rend.sprite = SpriteCache<GarnoVikSpriteCache>.Instance.spriteFrameByName("support_army_lvl1", "FullAtlas/buildings_and_misc");
		rend.sortingOrder = TileUtils.calculateLayerSortingOrder(cell, Constants.BATTLE_MAP_GRID_SPACE.numCols);
        rend.sortingLayerName = "BuildingGround";

       return go;
    }

    public bool init(int ID, BattleMap world, SquadItem sq, Point cell)
    {
        this.init(ID, world);
        this.setCell(cell);
		this.updatePosFromCell(Constants.BATTLE_MAP_GRID_SPACE);

		this.scheduleUpdate();

        this.sqItem = sq.getUnitItems();
        // Walks the items from the end; a coldDown of 0 makes the first spawn happen on the first
        // update.
        this.indx = sqItem.Count - 1;
        
        this.coldDown = 0.0f;
        return true;
    }

    public override void update(float dt)
    {
        this.coldDown -= dt;
        
        if ( coldDown <= 0)
        {
            // The interval is added rather than reset, so a long frame leaves coldDown still
            // negative: with dt = 0.5 it becomes -0.3 and the next update spawns again, but never
            // more than one unit per update.
            coldDown += SPAWN_TIME_INTERVAL;
            var elemsLeft = this.sqItem[indx].getRemainingCount();
            if (elemsLeft > 0)
            {
                var id = this.sqItem[indx].getNextId();
                this.battleMap.spawnUnitInBattle(id, this.cell);
                this.sqItem[indx].spawn();
			        

                // After an item's last unit, move to the previous item; past index 0 the spawner
                // stops updating.
                if (elemsLeft == 1)
                {                    
                    if ((--indx) == -1)
                    {
                        unschedule();
                    }
                }
            }
        }
    }


}
