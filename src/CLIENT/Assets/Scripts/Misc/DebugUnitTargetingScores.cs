/*
 * Keeps named scores per unit in a nested dictionary, adding or overwriting one score per call and
 * emptying everything on request. Awake destroys the component's own game object.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class DebugUnitTargetingScores : Singleton<DebugUnitTargetingScores>
{
	private IDictionary<Unit, Dictionary<string, float>> scores = new Dictionary<Unit, Dictionary<string, float>>();

	private int SCREEN_PX = (int)(Screen.width * 0.8f);
    private int SCREEN_PY = (int)(Screen.height * 0.1f);

	private void Awake ()
    {
        Destroy(gameObject);
	}
	
	public void clearScores()
	{
		scores.Clear ();
	}
	
	/// <summary>
	/// Writing the same unit and name twice keeps only the latest score; a unit seen for the first
	/// time gets a new inner dictionary holding this one entry.
	/// </summary>
	public void addScores(Unit u, string scoreName, float score)
	{
		if(scores.ContainsKey(u))
		{
			if (scores[u].ContainsKey(scoreName))
            {
				scores[u][scoreName] = score;
			}
            else
            {
                scores[u].Add(scoreName, score);
            }
		}
        else
        {
			Dictionary<string, float> scoreDict = new Dictionary<string, float>() { { scoreName, score } };
			scores.Add(u, scoreDict);
		}
	}
}
