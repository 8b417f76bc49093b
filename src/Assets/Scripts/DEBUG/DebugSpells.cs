/*
 * Inspector-set debug data: current and max mana, plus a list of spell types and levels; marking
 * the info class serializable lets Unity edit that list.
 */
using UnityEngine;
using System.Collections.Generic;

public class DebugSpells : Singleton<DebugSpells> {
  public int currentMana;
  public int maxMana;
  public List<DebugSpellsInfo> spells;
}

[System.Serializable]
public class DebugSpellsInfo {
  public TID spellType;
  public int spellLevel;
}
