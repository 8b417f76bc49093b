// Events of BattleController that the battle GUI counters listen to (siblings of StarsChanged).
public delegate void HeroXPChanged(int heroXP);
public delegate void CurPercentageDestroyedChanged(float newPercentage);
public delegate void TimeChanged(int sec);
public delegate void TreasureCollected(TID tid, int level);
public delegate void NumTreasuresChanged(ChestModel chestModel, int nTreasures);
public delegate void CurResourceChanged(EResource resource, int amount);
public delegate void TotalResourceChanged(EResource resource, int max);
