/*
 * Declares a MonoBehaviour with no state, whose constructor has an empty body.
 */
using UnityEngine;

public class OldGUIDefenseArmyDialogButton : MonoBehaviour {

	public OldGUIDefenseArmyDialogButton () {
	}
}
