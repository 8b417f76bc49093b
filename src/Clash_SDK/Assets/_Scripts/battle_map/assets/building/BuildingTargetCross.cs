/*
 * Shows a pooled, pulsing cross over a targeted entity, with at most one cross per entity ID.
 * create reuses the cross still playing for that ID, or takes a new one from
 * "buildingTargetCrossPool" and records it in a static map. When the scale sequence ends, or the
 * battle ends first, the cross unsubscribes, goes back to the pool and drops its map entry.
 */
using System.Collections;
using System.Collections.Generic;
using Cocos2D;
using UnityEngine;

public class BuildingTargetCross : BaseGameEntity {
	
	public SpriteRenderer spRenderer;
	
	private bool actionsFinish;
	private static IDictionary<int, BuildingTargetCross> idToBuildingCross = new Dictionary<int, BuildingTargetCross>(20);
	private int idKey;
	
	
	CCScaleTo[] scaleTo;
	CCSequence seq;
	
	
	public static void create(BattleMapGameEntity entity) {
		
		BuildingTargetCross tmp = null;
		
		bool isStillPlaying = idToBuildingCross.TryGetValue(entity.getID(),out tmp);
		if (!isStillPlaying) {
			tmp = PoolSystem.newObject("buildingTargetCrossPool").GetComponent<BuildingTargetCross>();
			idToBuildingCross.Add(entity.getID(), tmp);
		} 
		tmp.init(entity, isStillPlaying);
	}
	
	override protected void Awake() {
		base.Awake();
		
		
		// Three shrink-and-grow pulses of 0.12 seconds per step, followed by a call to onComplete.
		scaleTo = new CCScaleTo[]{new CCScaleTo(0.12f,0.7f),
			new CCScaleTo(0.12f,1),
			new CCScaleTo(0.12f,0.7f),
			new CCScaleTo(0.12f,1),new CCScaleTo(0.12f,0.7f),
			new CCScaleTo(0.12f,1)
		};
		
 		CCCallFunc call = new CCCallFunc(onComplete);
		
		seq = new CCSequence(scaleTo[0],scaleTo[1],scaleTo[2],scaleTo[3],scaleTo[4],scaleTo[5],call);

	}
	
	public bool init(BattleMapGameEntity entity, bool isStillPlaying) {
		
		// A repeat hit only resets each scale step's duration to 0.1 seconds. Position, the
		// battle-end subscription and the running sequence stay as they are.
		if (isStillPlaying) {
			//reinitiate scale
			for (int i = 0;i < scaleTo.Length; i++)
				scaleTo[i].InitWithDuration(0.1f);
		}
		else {
			idKey = entity.getID();
			setPos(entity.getCenter());
			
			Singleton<BattleMap>.Instance.getAttackManager().getBattleController().OnEndBattle += onEndBattle;
			
			Singleton<CCActionManager>.Instance.AddAction(seq,myTransform, false);
		}
		
		actionsFinish = false;
		
		return true;
	}
	
	private void onComplete()  {
		actionsFinish = true;
		Singleton<BattleMap>.Instance.getAttackManager().getBattleController().OnEndBattle -= onEndBattle;
		
		PoolSystem.free("buildingTargetCrossPool",gameObject);
		idToBuildingCross.Remove(idKey);
	}

	private void onEndBattle(){
		if(!actionsFinish){
			// Removing the actions stops the sequence early, so its own call to onComplete never
			// fires after this one.
			Singleton<CCActionManager>.Instance.RemoveAllActionsFromTarget(spRenderer);
			Singleton<CCActionManager>.Instance.RemoveAllActionsFromTarget(myTransform);
		}
		
		onComplete();
	}
	
}
