/// <summary>
/// Extends CombatProfile with critical-hit probability, ability and special-effect level, and
/// redefines + and - over all six fields. Like the base operators, these modify and return the left
/// operand. C# picks the operator from the static types, so a HeroCombatProfile held in a
/// CombatProfile variable is combined with the base operator, and its three extra fields are left
/// unchanged.
/// </summary>
public class HeroCombatProfile : CombatProfile {
    public int criticalHitProbPercent;
	public int ability;
    public int specialEffectLevel;

    public HeroCombatProfile() {
        this.ability = 0;
        this.specialEffectLevel = 0;
    }

	public HeroCombatProfile(int hitpoints, int attackSpeedPercentage, int damage, int criticalHitProbPercent, int ability, int specialEffectLevel) :
        base(hitpoints, attackSpeedPercentage, damage) {
        this.criticalHitProbPercent = criticalHitProbPercent;
        this.ability = ability;
        this.specialEffectLevel = specialEffectLevel;
	}

    public static HeroCombatProfile operator +(HeroCombatProfile left, HeroCombatProfile right) {
        left.hitpoints += right.hitpoints;
        left.attackSpeedPercentage += right.attackSpeedPercentage;
        left.damage += right.damage;
        left.criticalHitProbPercent += right.criticalHitProbPercent;
        left.ability += right.ability;
        left.specialEffectLevel += right.specialEffectLevel;
        return left;
    }

    public static HeroCombatProfile operator -(HeroCombatProfile left, HeroCombatProfile right) {
        left.hitpoints -= right.hitpoints;
        left.attackSpeedPercentage -= right.attackSpeedPercentage;
        left.damage -= right.damage;
        left.criticalHitProbPercent -= right.criticalHitProbPercent;
        left.ability -= right.ability;
        left.specialEffectLevel -= right.specialEffectLevel;
        return left;
    }
}
