/*
 * The weapons are kept keyed by their weapon type, and one of them is current. takeAimAndShoot
 * reads the target from the owner's targeting system, aims at the target's center and fires only
 * when AimAt returns true. shootAt fires without aiming. The reaction, accuracy and persistence
 * values are only stored here.
 */
using System.Collections.Generic;
using UnityEngine;

// Holds an entity's weapons and fires the current one at its target.
public abstract class WeaponSystem
{
    protected BattleMapGameEntity owner;
    /// <summary>
    /// One weapon per type: adding a second weapon of the same type replaces the first.
    /// </summary>
    protected IDictionary<int, Weapon> weaponMap = new Dictionary<int, Weapon>();
    protected Weapon currentWeapon;
    protected double reactionTime;
    protected double aimAccuracy;
    protected double aimPersistance;

    public WeaponSystem(BattleMapGameEntity owner, double reactionTime, double aimAccuracy, double aimPersistance, Weapon defaultWeapon)
    {
        this.owner = owner;
        this.reactionTime = reactionTime;
        this.aimAccuracy = aimAccuracy;
        this.aimPersistance = aimPersistance;
        // A null default weapon is not stored, which leaves currentWeapon null; render checks for
        // this.
        addWeapon(defaultWeapon);
        currentWeapon = defaultWeapon;
    }

    public void addWeapon(Weapon weapon)
    {
        if (weapon != null)
        {
            weaponMap[weapon.getWeaponType()] = weapon;
        }
    }

    public Weapon getCurrentWeapon()
    {
        return currentWeapon;
    }

    /// <summary>
    /// An unknown type leaves the current weapon as it is.
    /// </summary>
    public void changeWeapon(int type)
    {
        Weapon weapon;
        if (weaponMap.TryGetValue(type, out weapon))
        {
            currentWeapon = weapon;
        }
    }

    public void shootAt(Vector2 pos)
    {
        currentWeapon.shootAt(pos);
    }

    public void takeAimAndShoot()
    {
        TargetingSystem targSys = owner.getTargetSys();
        // With no targeting system, or no target in it, nothing is aimed or fired.
        if (targSys == null || !targSys.isTargetPresent())
        {
            return;
        }

        Vector2 aimPos = targSys.getTarget().getCenter();
        if (currentWeapon.AimAt(aimPos))
        {
            shootAt(aimPos);
        }
    }

    public void render()
    {
        if (currentWeapon != null)
        {
            currentWeapon.render();
        }
    }
}
