/*
 * The constructor starts a coroutine on the scene manager that only waits for the given delay and
 * then finishes.
 */
using UnityEngine;
using System.Collections;

namespace GarnoVik.Tests
{
	public class RecallBigMapMoveTest
	{
		const int moveId = 321321;
		public RecallBigMapMoveTest (float delay = 0)
		{
			Singleton<SceneManager>.Instance.StartCoroutine (execute (delay));
		}
		
		IEnumerator execute (float delay)
		{
			yield return new WaitForSeconds (delay);
		}
	}
}
