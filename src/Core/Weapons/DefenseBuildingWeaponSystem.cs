/// <summary>
/// A WeaponSystem owned by a DefenseBuilding; it adds nothing and passes every argument to the
/// base.
/// </summary>
public class DefenseBuildingWeaponSystem : WeaponSystem
{
    public DefenseBuildingWeaponSystem(DefenseBuilding owner, double reactionTime, double aimAccuracy, double aimPersistance, Weapon defaultWeapon)
        : base(owner, reactionTime, aimAccuracy, aimPersistance, defaultWeapon)
    {
    }
}
