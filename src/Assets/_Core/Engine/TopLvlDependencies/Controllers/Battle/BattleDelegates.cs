// Events of BattleController about the course of the battle; Battle is also any parameterless callback.
public delegate void Battle();
public delegate void VictoryChanged(bool victory);
public delegate void CurStarsEqualTotal();
public delegate void AllBuildingsDestroyed();
public delegate void AllUnitSpawedDied();
