/*
 * Inspector-set debug squads (unit type, level, count and experience) plus a food option; Awake
 * starts the hidden foodCounter at initalFood, so every load begins from the configured food.
 */
using UnityEngine;
using System.Collections.Generic;

public class DebugSquads : Singleton<DebugSquads> {

  public bool useFoodSquad = false;
  public int initalFood = 0;
  [HideInInspector]
  public int foodCounter = 0;
  public List<DebugSquadsInfo> squads;

  void Awake() {
    foodCounter = initalFood;
  }
}

[System.Serializable]
public class DebugSquadsInfo {
   public TID unitType;
   public int unitsLevel;
   public int numUnits;
   public int curXP;
}
