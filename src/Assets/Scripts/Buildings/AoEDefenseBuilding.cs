/*
 * Sets up an area-damage defense building: initDefense reads range, attack speed, damage and cone
 * angle from the building model. It builds a slowing weapon for TID_BUILDING_ANCIENT_ICE_TOWER and
 * a unit-transform weapon for any other type, aimed at ground enemies. The weapon is then wrapped
 * in the building's weapon system.
 */
using UnityEngine;
using CommandPattern;

public class AoEDefenseBuilding : DefenseBuilding {
   
    public AoEDefenseBuilding() : base() {
    }

    public override bool init(BattleMap world, BuildingModel buildingInfo, Team team, Point cell, int level, int id) {
        bool initok = base.init(world, buildingInfo, team, cell, level, id);
        return initok;
    }

    public override void initDefense() {
        base.initDefense();
        int range = this.buildingModel.AttackRange;
        float attackSpeed = this.buildingModel.AttackSpeed;
        int damage = this.buildingModel.Damage;
        GameTriggerRegion.Shape shape = GameTriggerRegion.Shape.Circular;
        // A positive cone angle turns the trigger area from a circle into a cone; zero or a
        // negative angle keeps it circular.
        if (buildingModel.ConeAngleD > 0) {
            shape = GameTriggerRegion.Shape.Cone;
        }
        
        Weapon weapon = null;



        TID type = buildingModel.TID;

        
        if(type == TID.TID_BUILDING_ANCIENT_ICE_TOWER)
        {
                // The interval is the reciprocal of AttackSpeed, e.g. a speed of 2 gives 0.5.
                weapon = new AoDamageAndSlowWeapon(this, int.MaxValue, int.MaxValue, damage, range, 0, 0, false, 1 / attackSpeed, shape, buildingModel.ConeAngleD, true, getBlockingPivotCell(), this.cellsCollW, this.cellsCollH, AffectToTeam.EnemyTeam, AffectToEntities.Ground);
        }
        else
        {
            weapon = new AoUnitTransformWeapon (this, int.MaxValue, int.MaxValue, damage, range, 0, 0, false, 1 / attackSpeed, shape, buildingModel.ConeAngleD, true, getBlockingPivotCell(), this.cellsCollW, this.cellsCollH, AffectToTeam.EnemyTeam, AffectToEntities.Ground);
        }
        base.weaponSys = new DefenseBuildingWeaponSystem(this, 0, 1, 0, weapon);
    }
}
