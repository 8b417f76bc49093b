/*
 * Chooses an owner unit's target from the units its sensor memory currently sees, and answers
 * questions about that target. update scores each eligible visible unit by how close it is
 * relative to the squared aggro range plus how few times it has been approached. It re-targets on
 * every score at least as high as the best so far. entityDetected decides whether a newly detected
 * entity replaces the current target, favouring units over buildings. isPreferedTarget caches the
 * building-class check for the last building target. Reachability is read from and written to the
 * owner's UnitSensorMemory.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

//-----------------------------------------------------------------------------
// Targeting system: keep an eye on static & moving entities, always saving who is the closest & available one
//-----------------------------------------------------------------------------
public class UnitTargetingSystem : TargetingSystem
{
    /// <summary>
    /// Outcomes reported by entityDetected. Only NO_CHANGE, TARGET_SELECTED,
    /// CHANGED_ATTACKING_BUILDING_TO_GO_TO_UNIT and CHANGED_GO_TO_BUILDING_TO_GO_TO_UNIT are
    /// returned here.
    /// </summary>
    public enum DetectionResults
    {
        NO_CHANGE,
        CHANGED_ATTACKING_UNIT_TO_GO_TO_BUILDING,
        CHANGED_ATTACKING_BUILDING_TO_GO_TO_UNIT,
        CHANGED_GO_TO_UNIT_TO_GO_TO_BUILDING,
        CHANGED_GO_TO_BUILDING_TO_GO_TO_UNIT,
        TARGET_SELECTED
    }

    private Unit owner;
    private UnitSensorMemory sensorMem;

    /// <summary>
    /// Set through setTargetABuildingBeforeIfNot and never cleared in this class.
    /// </summary>
    private bool targetedABuildingBefore;
    /// <summary>
    /// prefTargetCache and isPrefTarget remember the last building checked by isPreferedTarget and
    /// its answer, matched by entity ID.
    /// </summary>
    private Building prefTargetCache;
    private bool isPrefTarget;
   
    //--------------------------------------------------------------------------
    public UnitTargetingSystem(Unit owner)
    {
        this.owner = owner;
        // The explicit cast requires the owner's sensor memory to be a UnitSensorMemory; any other
        // type throws at construction.
        this.sensorMem = (UnitSensorMemory)owner.getSensorMem();
    }

    //--------------------------------------------------------------------------          
    override public void update()
    {
        if (!active)
        {
            return;
        }

        //How many entities are within FOV ?
        int numWatchedEntities = owner.getSensorMem().getUnitsFieldOfViewCount();
        // With nothing in view, the current target is kept unchanged.
        if (numWatchedEntities == 0)
        {
            return;
        }

        int distance; //Used for key point calculation
        IList<Unit> targetDatabase = owner.getSensorMem().getUnitsInFieldOfView();
        bool isAnyUnitReachable = sensorMem.isAnyUnitInMyFildOfViewReachable();

        //--(1)--Loop into the target database, check which is the closes & not-dead entity, select it
        float keyPointValue = 0;
        float keyPointDistance;
        float distFactorWeight;
        float attackFactorWeight;

        float keyPointAttack;

        // Distances are compared squared, so the range is squared too: AggroRange 5 gives 25 + 20
        // = 45.
        float aggroDistance = (owner.unitModel.AggroRange * owner.unitModel.AggroRange) + 20; //+ 20 cause they seem to take more than they should
        // Because the best score starts at 0, a unit whose total score falls below 0 is never
        // chosen.
        float bestKeyPointValue = 0;

        //To attack buildings
        bool goingToAttackState = owner.getTeamAction() == TeamAction.attack;
        Grid hrchyGrid = null;
        Grid grid = null;
        bool isSeeingThroughAWall = false;
        bool hrchyTargetIsSet = false;
        Point hrchyTarget = new Point();

        if (goingToAttackState)
        {
            hrchyTarget = this.owner.cell.gridSpaceToGridSpace(Constants.BATTLE_MAP_GRID_SPACE, Constants.BATTLE_MAP_HRCHY_GRID_SPACE);
            hrchyGrid = owner.battleMap.map.hrchyNavGrid;
            grid = owner.battleMap.map.navGrid;
            // When attacking, the owner's cell is mapped to the hierarchical grid. If that node is
            // TID_PATHFIND_CONN_CELLS_SET, wall rays use the fine navigation grid; otherwise they
            // use the hierarchical grid.
            hrchyTargetIsSet = hrchyGrid.nodes[hrchyTarget.y, hrchyTarget.x] == TID.TID_PATHFIND_CONN_CELLS_SET;
        }
 

        for (int i = 0; i < numWatchedEntities; ++i)
        {
            if (targetDatabase[i].isDead() || targetDatabase[i].isSleeping() || targetDatabase[i].isJumping() || targetDatabase[i].isDisabled() )
            {
                continue;
            }

            if (goingToAttackState)
            {
                if (hrchyTargetIsSet)
                {
                    isSeeingThroughAWall = TileUtils.rayCast(grid, owner.cell, targetDatabase[i].cell, TID.TID_BUILDING_WALL);
                }
                else
                {
                    Point targetHrchy = targetDatabase[i].cell.gridSpaceToGridSpace(Constants.BATTLE_MAP_GRID_SPACE, Constants.BATTLE_MAP_HRCHY_GRID_SPACE);
                    isSeeingThroughAWall = TileUtils.rayCast(hrchyGrid, hrchyTarget, targetHrchy, TID.TID_BUILDING_WALL);
                }
            }

            // A candidate is skipped if its wall ray hit TID_BUILDING_WALL, or if some visible
            // unit is reachable and this one is not. When no unit is reachable, reachability
            // filters nothing.
            if (isSeeingThroughAWall || (isAnyUnitReachable && !sensorMem.isEntityReachable(targetDatabase[i])))
            {
                continue;
            }

            distance = owner.getCenterCell().distSq(targetDatabase[i].getCenterCell());

			// For squared distance 9 with aggroDistance 45 this gives 1 - 9/45 = 0.8. A unit
			// approached once adds 1 - 1/3 ≈ 0.67, for a total of about 1.47.
			keyPointDistance = ( 1f - (float)distance / aggroDistance);

			int num = sensorMem.getAprouchTimes(targetDatabase[i].getID());
			keyPointAttack = 1f - (float)num / 3f;
			// Three or more approaches clamp the attack part to 0, leaving only the distance part.
			keyPointAttack = keyPointAttack < 0 ? 0f : keyPointAttack;

            //influence of distance factor & attack factor
			distFactorWeight = keyPointDistance*1f;
			attackFactorWeight = keyPointAttack*1f;

            keyPointValue = distFactorWeight + attackFactorWeight;

            // With >=, the later unit in the list wins a tie, and setTarget may run several times
            // in one pass; the last call leaves the best-scoring unit.
            if (keyPointValue >= bestKeyPointValue)
            {
                //Set player to target
                setTarget( targetDatabase[i] );
                bestKeyPointValue = keyPointValue;
            }
        }

    }

    //--------------------------------------------------------------------------
    override public bool isTargetAttackable()
    {
        // All three conditions must hold, and a null target fails before the sensor memory is
        // asked.
        return (target != null) &&
            target.state != BattleMapGameEntity.Status.disabled &&
            owner.getSensorMem().isEntityAttacable ( target );
    }

    //--------------------------------------------------------------------------
    public void setTargetUnreachable()
    {
        sensorMem.setEntityUnReachable(target);
    }

    //--------------------------------------------------------------------------
    public bool isTargetReachable()
    {
        return sensorMem.isEntityReachable(target);
    }

    //--------------------------------------------------------------------------
    public override bool isPreferedTarget( ref int preferedTargetDamageMod )
    {   
        bool isPref = false;

        // Only building targets are checked. For any other target this returns false and leaves
        // preferedTargetDamageMod unchanged.
        if (targetingABuilding)
        {
            // On a cache hit the modifier is written even when the cached answer is false. On a
            // miss it is written only when the building is preferred.
            if (prefTargetCache != null && prefTargetCache.getID() == target.getID())
            {
                preferedTargetDamageMod = owner.unitModel.PreferedTargetDamageMod;
                isPref = isPrefTarget;
            }
            else
            {
    
                // The cast requires target to be a Building whenever targetingABuilding is set.
                prefTargetCache = (Building)target;
                isPref = owner.unitModel.isPreferedTarget(prefTargetCache.buildingModel.BuildingClass);  
                isPrefTarget = isPref;

                if (isPref)
                {
                    preferedTargetDamageMod = owner.unitModel.PreferedTargetDamageMod;
                }
            }
            
        }

        return isPref;
    }

    //--------------------------------------------------------------------------
    public bool isAnyUnitTargetReachable()
    {
        return sensorMem.isAnyUnitReachable();
    }

    //--------------------------------------------------------------------------
    public DetectionResults entityDetected(BattleMapGameEntity entityDetected)
    {
        // With no current target, the detected entity is assigned directly, building or unit,
        // without going through setTarget.
        if (!isTargetPresent())
        {
            target = entityDetected;
            return DetectionResults.TARGET_SELECTED;
        }

        DetectionResults res = DetectionResults.NO_CHANGE;
        bool isBuildingDetected = entityDetected.getCommonModel().getTID().isAnyBuilding();

        if (isTargetPresent())
        {
            bool isTargettedEntityABuilding = target.getCommonModel().getTID().isAnyBuilding();

            // While a target exists, a detected unit replaces a building target whether the owner
            // is attacking it or still moving to it. A detected building never replaces anything,
            // and a unit target is never replaced.
            if(owner.isAttacking())
            {
                //He's attacking
                if ( isTargettedEntityABuilding )
                {
                    if (isBuildingDetected)  
                    {
                        //So do nothing
                    }
                    else
                    {
                        //Switch from, being target to being detected
                        setTarget( entityDetected );
                        res = DetectionResults.CHANGED_ATTACKING_BUILDING_TO_GO_TO_UNIT;
                    }                   
                }
                else if (isBuildingDetected)
                {
                    return res;
                }
            }              
            else if (isTargettedEntityABuilding)
            {           
                //He's going to attack a building
                if (isBuildingDetected) 
                {
                   //So do nothing
                }
                else
                {
                    setTarget( entityDetected );
                    res = DetectionResults.CHANGED_GO_TO_BUILDING_TO_GO_TO_UNIT;
                }
            }            
            else if (isBuildingDetected)
            {
                return res;
            }        
        }      

        return res;
    }

    /// <summary>
    /// Returns whether a building was targeted before. On a call that returns false it records
    /// targetedNow, so passing false leaves the flag unset and the next call returns false again.
    /// </summary>
    public bool setTargetABuildingBeforeIfNot( bool targetedNow = true)
    {
        if (!targetedABuildingBefore)
        {
            targetedABuildingBefore = targetedNow;
            return false;
        }
        return true;
    }
    
}
