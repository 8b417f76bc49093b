using UnityEngine;

// Attach this to one of the given game objects in the project
public class GameApplication : MonoBehaviour
{
	public static bool quitting;
	
    void Update()
    {
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			Application.Quit();
		}
    }
	
	void OnApplicationQuit()
	{
		quitting = true;
		// Ends an attack or replay battle that is still running before the application closes.
		if(SceneManager.Instance != null && SceneManager.Instance.isAttackOrReplay())
		{
			BattleMap.Instance.getAttackManager().getBattleController().endTheBattle();
		}
	}
}
