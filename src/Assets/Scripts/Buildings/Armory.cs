/*
 * Building with no logic of its own beyond base init, whose result it returns unchanged.
 */
using UnityEngine;

public class Armory : Building {

    public Armory() : base() {
    }

    public override bool init(BattleMap world, BuildingModel buildingModel, Team team, Point cell, int level, int id) {
        bool initok = base.init(world, buildingModel, team, cell, level, id);       
      
        return initok;
    }
}
