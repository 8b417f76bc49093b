/*
 * Declares an empty MonoBehaviour subclass that adds no fields or behavior.
 */
using UnityEngine;

public class HeroEquipmentRoomTEST : MonoBehaviour
{

}
