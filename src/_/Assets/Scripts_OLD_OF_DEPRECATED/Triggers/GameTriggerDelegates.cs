// The game's battle triggers: the handlers GameTrigger calls when it triggers on an entity and when it is removed.
public delegate void TryGameTrigger(BattleMapGameEntity entity);

public delegate void RemoveTrigger();
