/*
 * After an optional delay, shortens the big-map move with the fixed ID, records when the boost
 * happened and counts it, then writes the changed info back to the move controller. The
 * constructor starts the coroutine on the scene manager, so creating an instance is enough to run
 * it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Cocos2D;

namespace GarnoVik.Tests
{
	public class BoostBigMapMoveTest
	{
		const int moveId = 321321;
		public BoostBigMapMoveTest (float delay = 0)
		{
			Singleton<SceneManager>.Instance.StartCoroutine (execute (delay));
		}
		
		IEnumerator execute (float delay)
		{
			yield return new WaitForSeconds (delay);
			
			Debug.Log (this + ". Move boosted");
			
			BigMapMoveInfo moveInfo = Singleton<BigMap>.Instance.getMoveController().getMoveInfo(moveId);
			
			if (moveInfo == null) {
				
				// Without a matching move there is nothing to boost, so the coroutine ends
				// quietly.
				yield break;
				
			}
			
			moveInfo.applyBoostNextFrame = false;
			
			moveInfo.boostsTimeStamps = moveInfo.boostsTimeStamps ?? new List<double>();
			
			moveInfo.boostsTimeStamps.Add (GlobalTimePlanner.Instance.nowSec ());
			
			// save old move duration
			float oldDuration = moveInfo.durationMove;
			float newDuration = moveInfo.durationMove * GlobalsModel.FindByName("BIG_MAP_MOVE_BOOST", 1).FloatValue;
			
			// set the new moveDuration and calculate the new completeTime
			moveInfo.durationMove = newDuration;
			// Completion moves earlier by exactly the time cut; if the configured factor were 0.5,
			// a duration of 100 becomes 50 and completeTime drops by 50.
			moveInfo.completeTime -= (oldDuration - newDuration);
			
			moveInfo.boostTimes++;
			
			// update cached move UI info for boost
			int indx = Singleton<BigMap>.Instance.getMoveController().indxOfMoveInfo (moveInfo.moveID);
			
			if (indx != -1) {
				
				Singleton<BigMap>.Instance.getMoveController().updateMoveAt (indx, moveInfo);
				
			}
		}
	}
}
