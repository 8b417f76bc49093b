// Which team and which kind of entity a trigger or area weapon affects.
public enum AffectToTeam
{
    None,
    Attacker,
    Defender,
    EnemyTeam
}

public enum AffectToEntities
{
    Unit,
    Building,
    UnitAndBuilding,
    Ground
}
