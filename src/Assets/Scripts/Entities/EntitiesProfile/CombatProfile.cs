/// <summary>
/// Holds three combat stats (hitpoints, attack speed percentage and damage), all zero by default,
/// with + and - operators that work field by field. Both operators write into the left operand and
/// return that same object, so a + b changes a. Callers that must keep a value should sum into a
/// fresh profile.
/// </summary>
public class CombatProfile {
    public int hitpoints;
    public int attackSpeedPercentage;
    public int damage;

    public CombatProfile() {
        this.hitpoints = 0;
        this.attackSpeedPercentage = 0;
        this.damage = 0;
    }

    public CombatProfile(int hitpoints, int attackSpeed, int damage) {
        this.hitpoints = hitpoints;
        this.attackSpeedPercentage = attackSpeed;
        this.damage = damage;
    }

    public static CombatProfile operator +(CombatProfile left, CombatProfile right) {
        left.hitpoints += right.hitpoints;
        left.attackSpeedPercentage += right.attackSpeedPercentage;
        left.damage += right.damage;
        return left;
    }

    public static CombatProfile operator -(CombatProfile left, CombatProfile right) {
        left.hitpoints -= right.hitpoints;
        left.attackSpeedPercentage -= right.attackSpeedPercentage;
        left.damage -= right.damage;
        return left;  
    }

}
