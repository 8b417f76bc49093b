/*
 * A serializable pairing of a building type with the buttons its panel shows.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class GUIBuildingButtonsINFO{
	public TID typeBuilding;
	public List<GUIBuildingButtonsManager.TYPE_BUTTON> buttons;
}
