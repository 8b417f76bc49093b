/*
 * Declares a MonoBehaviour component that adds no fields or behaviour.
 */
using UnityEngine;

public class GUIPossibleDrops : MonoBehaviour {
}
