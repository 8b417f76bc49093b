/*
 * Declares an empty MonoBehaviour with no fields or behaviour.
 */
using UnityEngine;
using UnityEngine.UI;
using C5;

public class GUIItemsHeroStats : MonoBehaviour
{
}
