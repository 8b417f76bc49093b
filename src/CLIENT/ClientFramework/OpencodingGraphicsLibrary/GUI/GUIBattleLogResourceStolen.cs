using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// NOT USED ANYMORE.
/// Design gui.
/// GUIElement attached to GUIBattleLogResourceStolen.
/// </summary>
public class GUIBattleLogResourceStolen : MonoBehaviour
{
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
