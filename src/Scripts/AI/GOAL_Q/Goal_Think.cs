/*
 * Acts as a unit's top-level brain: arbitrate scores every goal evaluator and lets the winner
 * install one subgoal through the add methods below. The evaluator set is built once in the
 * constructor from the scene type and team action, and each evaluator gets a random factor between
 * 0.5 and 1.5. Every add method swaps in its goal only when the current subgoal is of another
 * type, so repeated arbitration does not restart a running goal. process never finishes this goal;
 * it only drops to inactive when a subgoal ends, so the next call reactivates it.
 */
using UnityEngine;
using System.Collections.Generic;





//--------------------------------------------------------------------------
public class GoalThink : GoalComposite
{
	private List<GoalEvaluator> Evaluators;
	private bool active;
	private GoalBuildingDetection goalBuildingDetectionCached;

	public GoalThink(Unit pUnit) : base( pUnit, GoalType.goal_think)
	{
		active=true;
		initEvaluators();
		goalBuildingDetectionCached = new GoalBuildingDetection(pUnit);
	}
	////////////////
	public override void terminate()
	{
	}
	////////////////////////
	void initEvaluators()
	{
		// The two random factors are drawn once per unit and shared by the evaluators in the same
		// branch, so behaviour varies between units but stays fixed for one unit.
		float min = .5f;
		float max = 1.5f;
		float rand1 = Random.Range(min, max);
		float rand2 = Random.Range(min, max);
		Evaluators=new List<GoalEvaluator>();
		TeamAction teamAction=owner.getTeamAction();
		SceneManager sceneManager = Singleton<SceneManager>.Instance;
		
		
		// Village, scout and the main player's big map get peaceful evaluators, while attack and
		// replay scenes get combat ones; any other scene leaves the list empty.
		if(sceneManager.isVillage()||sceneManager.isScout()||( sceneManager.isBigMapScene() && sceneManager.isMainPlayerBattleMapSceneCached()))
		{
			if(teamAction== TeamAction.attack)
			{
				Evaluators.Add(new MoveInsideArmyCampGoalEvaluator(rand2));
				Evaluators.Add(new MoveToArmyCampGoalEvaluator(rand2));
			}
			else if(teamAction == TeamAction.defense)
			{
				if(owner.unitModel.TID == TID.TID_WORKER)
				{
					Evaluators.Add(new WorkingOnEntityGoalEvaluator(rand2));
				}
				else
				{
					Evaluators.Add(new WaitGoalEvaluator(0)); // stay there and do not do anything 				
				}
			}
		}
		else if(sceneManager.isAttackOrReplay())
		{
			if(teamAction == TeamAction.attack)
			{
				Evaluators.Add(new BuildingDetectionGoalEvaluator(rand1));
				Evaluators.Add(new AffectedByTriggerGoalEvaluator(rand1));
			}
			else if(teamAction == TeamAction.defense)
			{
				Evaluators.Add(new MoveToHouseBuildingGoalEvaluator(rand2));	
				Evaluators.Add(new WaitGoalEvaluator(rand1));
			}
			// Attack and end-battle evaluators are added for both teams in attack scenes.
			Evaluators.Add(new AttackTargetGoalEvaluator(rand2));		
			Evaluators.Add(new EndBattleGoalEvaluator(rand2));
		}
	}
	//-----------------------------------------------------------------------------
	public void addGoalEvaluator(GoalEvaluator ge)
	{
		Evaluators.Add(ge);
	}

	//--------------------------------------------------------------------------
	public override void activate()
	{
		status=GoalResults.active;
	}

	//----------------------------- Process --------------------------------------
	public override GoalResults process()
	{
		activateIfInactive();
		GoalResults subGoalResult = processSubgoals();

		// A finished subgoal sets status to inactive rather than completed or failed, so
		// activateIfInactive on the next call resets it to active and the brain keeps running.
		if (subGoalResult == GoalResults.completed || subGoalResult == GoalResults.failed)
		{
			status = GoalResults.inactive;
		}
		return status;
	}
	//--------------------------- Arbitrate --------------------------------------
	//this method iterates through each goal option to determine which one has
	//the highest desirability.
	//It then replaces the current goal with the most desirable
	//------------------------------------------------------------------------
	public void arbitrate()
	{
		// best starts at 0 and the test is >=, so a score of 0 can still win, and on a tie the
		// later evaluator wins; for example, scores 0.4, 0.7, 0.7 pick the third. If every score
		// is negative, no evaluator is chosen and the assert fires.
		double best = 0;
		GoalEvaluator mostDesirable = null;

		if(Evaluators == null)
		{
			return;
		}
		
		//iterate through all the evaluators to see which produces the highest score
		for (int i = 0; i < Evaluators.Count; i++)
		{
			double desirability = Evaluators[i].calculateDesirability(owner);
			if (desirability >= best)
			{
				best = desirability;
				mostDesirable = Evaluators[i];
			}
		}

		DebugUtils.Assert(!(mostDesirable == null), "<Goal_Think::Arbitrate>: no evaluator selected");
		mostDesirable.setGoal(owner);
	}
	//////////////////
	public bool notPresent(GoalType goalType)
	{
		// Only the single front subgoal is checked; with none present, every type counts as
		// absent.
		if(subGoal!= null)
		{
			return !(subGoal.getType() == goalType);
		}
		else
		{
			return true;
		}
	}
	////////////////////
	public void addGoalMoveToPosition(Vector2 pos)
	{
		if(notPresent(GoalType.goal_move_to_position))
		{
			removeAllSubgoals();
			addSubgoal(new GoalMoveToPosition( owner, pos ));
		}
	}
	////////////////////
	public void addGoalMoveToHouseBuilding(Building houseBuilding)
	{
		if(notPresent(GoalType.goal_move_to_house_building))
		{
			removeAllSubgoals();
			addSubgoal(new GoalMoveToHouseBuilding( owner, (HouseBuilding)houseBuilding ));
		}
	}
	///////////////////
	public void addGoalMoveToArmyCamp()
	{
		if(notPresent(GoalType.goal_move_to_army_camp)) 
		{
			removeAllSubgoals();
			addSubgoal(new GoalMoveToArmyCamp(owner));
		}
	}
	////////////////////
	public void addGoalWorkOnEntity()
	{
		if(notPresent(GoalType.goal_work_on_entity))
		{
			removeAllSubgoals();
			addSubgoal(new GoalWorkOnEntity(owner));
		}
	}
	///////////////////
	public void addGoalMoveInsideArmyCamp()
	{
		if(notPresent (GoalType.goal_move_inside_army_camp)) 
		{
			removeAllSubgoals();
			addSubgoal(new GoalMoveInsideArmyCamp(owner));
		}
	}
	////////////////////
	public void addGoalGetItem(ObjectEnumerations ItemType)
	{
	}
	/////////////
	public void addGoalAttackTarget()
	{
		if(notPresent( GoalType.goal_attack_target)) 
		{
			removeAllSubgoals();
			// Attack goals come from a pool and are reinitialised for this owner rather than
			// constructed.
			GoalAttackTarget gat = PoolSystem.GAttackTargetPool.newObject();
			gat.init(owner);
			addSubgoal(gat);
		}
	}
	////////////
	public void addGoalAffectedByMoveToAreaTrigger()
	{
		if(notPresent(GoalType.goal_affected_by_move_to_area_spell))
		{
			removeAllSubgoals();
			addSubgoal(new GoalAffectedByMoveToAreaSpell(owner, owner.getSpellSys().getCurSpell()));
		}
	}
	/////////////
	public void addGoalAffectedByTrigger()
	{
		if(notPresent(GoalType.goal_affected_by_spell))
		{
			removeAllSubgoals();
			addSubgoal(new GoalAffectedBySpell(owner));
		}
	}
	///////////
	public void addGoalDetectBuilding()
	{
		if(notPresent(GoalType.goal_detect_building))
		{
			removeAllSubgoals();
			// One detection goal instance, made in the constructor, is reset with init and reused
			// each time it is added.
			goalBuildingDetectionCached.init();
			addSubgoal(goalBuildingDetectionCached);
		}
	}
	////////////
	public bool isGoalPresentDebug(GoalType goalT)
	{
		return !notPresent(goalT);
	}
	//////////////
	public void addGoalWait(float time=float.MaxValue)
	{
		if(notPresent(GoalType.goal_wait))
		{
			removeAllSubgoals();
			addSubgoal(PoolSystem.GoalWaitPool.newObject().init(owner, time));	
		}
	}
	/////////////
	public void addGoalEndBattle()
	{
		if(notPresent(GoalType.goal_end_battle))
		{
			removeAllSubgoals();
			addSubgoal(new GoalEndBattle(owner));
		}
	}
	////////
	public void queueGoalMoveToPosition(Vector2 pos)
	{
		// Assigns subGoal directly, without removing the current one or checking its type.
		subGoal = new GoalMoveToPosition(owner, pos);
	}
	///////
	public void addGoalMoveToCell(Point cell)
	{
		if(notPresent(GoalType.goal_move_to_cell))
		{
			removeAllSubgoals();
			// Unlike the other add methods, this assigns subGoal directly instead of using
			// addSubgoal.
			subGoal = new GoalMoveToCell(owner , cell);
		}
	}
	//-------------------------- RenderEvaluations -------------------------------
	public void renderEvaluations(int left,int top)
	{
		for (int i = 0; i < Evaluators.Count; i++)
		{
			Evaluators[i].renderInfo(new Vector2(left, top), owner);
			// Each evaluator's info is drawn 75 units to the right of the previous one; for
			// example, left 10 gives 10, 85, 160.
			left+=75;
		}
	}
	/////////////////
	public override void render()
	{
		if (subGoal != null) 
			subGoal.render();
		
	}
	//--------------------------------------------------------------------------
	public bool isBrainActive()
	{
		return active; 
	}
}
