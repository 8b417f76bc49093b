// What a team does in a battle; the game names the defending side in several ways.
public enum TeamAction
{
    attack,
    defender,
    defense = defender,
    Defend = defender
}
