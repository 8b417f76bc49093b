/*
 * Declares a GUIElement subclass that adds no members of its own.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using C5;

public class GUIHeroItemInventoryDialog : GUIElement
{
}
