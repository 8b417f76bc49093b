/// <summary>
/// A WeaponSystem owned by a Unit, passing all its arguments unchanged to the base.
/// </summary>
public class UnitWeaponSystem : WeaponSystem
{
    public UnitWeaponSystem(Unit owner, double reactionTime, double aimAccuracy, double aimPersistance, Weapon defaultWeapon)
        : base(owner, reactionTime, aimAccuracy, aimPersistance, defaultWeapon)
    {
    }
}
