/*
 * After waiting the given delay in a coroutine started by the constructor, asks the big-map move
 * controller to cancel the move with the fixed ID.
 */
using UnityEngine;
using System.Collections;

namespace GarnoVik.Tests
{
	public class CancelBigMapMoveTest
	{
		const int moveId = 321321;
		public CancelBigMapMoveTest (float delay = 0)
		{
			Singleton<SceneManager>.Instance.StartCoroutine (execute (delay));
		}
		
		IEnumerator execute (float delay)
		{
			yield return new WaitForSeconds (delay);
			
			Debug.Log (this + ". Cancel recalled");
			
			Singleton<BigMap>.Instance.getMoveController().cancelMove (moveId);
		}
	}
}
