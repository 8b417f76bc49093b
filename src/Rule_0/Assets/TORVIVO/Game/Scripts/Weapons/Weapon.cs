using UnityEngine;

/// <summary>
/// Base weapon for a unit or a building: it tracks remaining shots, a cooldown measured in battle
/// time, and damage that can be restored to its starting value. Subclasses call shootAt to spend a
/// shot and restart the cooldown. They then shape the damage with the critical-hit and
/// preferred-target helpers and send a floating number to the owner's current target. The
/// constructor used decides the owner, and the owner-based helpers read that owner and its target
/// system.
/// </summary>
public abstract class Weapon {
	protected double dLastDesirabilityScore;
	public Building buildingOwner;
	public Unit unitOwner;
	public bool isUnit;
	/// <summary>
	/// Fixed per subclass; for example, WeaponSword passes 6.
	/// </summary>
	protected int type;
	protected int numShootsLeft;
	protected int maxShoots;
	protected double timeNextShootAvaliable;
	protected float rateOfFire;
	public int damage;
	protected int defaultDamage;
	protected int incDamageTimes;
	private int criticalHitProb;
	private float criticalHitMult;
	protected bool canShoot;
	protected bool showDamageFloatingNumberOnInpact;

	/// <summary>
	/// Shared by both public constructors. Because timeNextShootAvaliable starts at 0, any battle
	/// time at or after zero already counts as ready.
	/// </summary>
	private Weapon(int gunType, int numStartShoots, int maxShoots, int damage, int criticalHitProb, float criticalHitMult, bool showDamageFloatingNumberOnInpact, float rateOfFire = 0) {
		type = gunType;
		numShootsLeft = numStartShoots;
		this.maxShoots = maxShoots;
		this.damage = damage;
		this.defaultDamage = damage;
		this.criticalHitProb = criticalHitProb;
		this.criticalHitMult = criticalHitMult;
		this.rateOfFire = rateOfFire;
		timeNextShootAvaliable = 0;
		dLastDesirabilityScore = 0.0;
        this.showDamageFloatingNumberOnInpact = showDamageFloatingNumberOnInpact;
	}

	public Weapon(int gunType, int numStartShoots, int maxShoots, Unit owner, int damage, int criticalHitProb, float criticalHitMult, bool showDamageFloatingNumberOnInpact, float rateOfFire = 0):this(gunType, numStartShoots, maxShoots, damage, criticalHitProb, criticalHitMult, showDamageFloatingNumberOnInpact, rateOfFire) {
		unitOwner = owner;
		isUnit = true;
	}
	public Weapon(int gunType, int numStartShoots, int maxShoots, Building owner, int damage, int criticalHitProb, float criticalHitMult, bool showDamageFloatingNumberOnInpact, float rateOfFire = 0):this(gunType, numStartShoots, maxShoots, damage, criticalHitProb, criticalHitMult, showDamageFloatingNumberOnInpact, rateOfFire) {
		buildingOwner = owner;
		isUnit = false;
	}


	/// <summary>
	/// When numShootsLeft is already 0, nothing is decremented or dispatched, but the cooldown
	/// still restarts. The message to the owner is sent only on the shot that brings the count from
	/// 1 to 0.
	/// </summary>
	public virtual void shootAt(Vector2 pos)
	{
		if (numShootsLeft > 0) {
			numShootsLeft--;
            if (numShootsLeft == 0) {
                Singleton<MessageDispatcher>.Instance.DispatchMsg(0, unitOwner != null ? unitOwner.getID() : buildingOwner.getID(), unitOwner != null ? unitOwner.getID() : buildingOwner.getID(), MessageType.Msg_TakeHitPoints, 99999999);//gửi tin cho chết
			}
		}
        UpdateTimeWeaponIsNextAvailable();

	}
    public virtual void shootNextFrame()
    {
        canShoot = true;
    }
    public bool canShootNextFrame()
    {
        return canShoot;
    }

    public virtual void render () { }
	public virtual double getDesirability(double DistToTarget)
	{
		return 0.0;
	}
	public double getLastDesirabilityScore() { return dLastDesirabilityScore; }
	public int getNumShootsRemaining() { return numShootsLeft; }
	public void decrementNumRounds() { if (numShootsLeft > 0) numShootsLeft--; }
	public int getWeaponType() { return type; }
	/// <summary>
	/// Ready if shootNextFrame raised the flag, or once battle time reaches the stored deadline.
	/// With rateOfFire 1.5 and a shot at second 10, it becomes ready at 11.5.
	/// </summary>
	protected virtual bool isReadyForNextShot()
	{
        return canShoot || timeNextShootAvaliable - SingletonEntity<GlobalTimePlanner>.Instance.battleNowSec() <= 0;
	}

    bool checkReadyForNextShoot(float diff)
    {
        return diff <= 0;
    }

    /// <summary>
    /// Clears the shootNextFrame flag so that any readiness after this comes from the timer.
    /// </summary>
    protected virtual void UpdateTimeWeaponIsNextAvailable ()
	{
        canShoot = false;
        timeNextShootAvaliable = SingletonEntity<GlobalTimePlanner>.Instance.battleNowSec() + rateOfFire;
	}
	public virtual bool AimAt( Vector2 target )
	{
		return true;
	}
	/// <summary>
	/// A negative num lowers the count, and the clamp keeps it within 0..maxShoots. With 3 left and
	/// a max of 5, adding 4 gives 5.
	/// </summary>
	public virtual void incrementShootsShooted( int num )
	{
		numShootsLeft += num;
		numShootsLeft = Mathf.Clamp( numShootsLeft, 0, maxShoots );
	}
	protected virtual void initializeFuzzyModule() {}
	public float getRateOfFire () { return rateOfFire; }
    public bool tryCriticalHit(ref int damage)
    {
        bool criticalHit = false;
        // A probability of 0 skips the helper, so damage is left unchanged.
        if (criticalHitProb > 0)
            criticalHit = CriticalHitHelper.tryCriticalHit(criticalHitProb, criticalHitMult, ref damage);
        return criticalHit;
	}

	protected bool tryPreferedTarget(ref int damage)
	{
		int output = 0;
		bool preferedTarget = (unitOwner != null)? unitOwner.getTargetSys().isPreferedTarget(ref output) : buildingOwner.getTargetSys().isPreferedTarget(ref output);
		if (preferedTarget)
		{
			// The target system's output is a whole-number multiplier: damage 20 with output 3
			// becomes 60.
			damage = damage * output;
		}
		return preferedTarget;
	}
    public void sendDamageFloatingNumberMSG(bool criticalHit,int damageAsValue) {
        if (showDamageFloatingNumberOnInpact) {
            BattleMapGameEntity targetEntity = unitOwner != null ? unitOwner.getTargetSys().getTarget() : buildingOwner.getTargetSys().getTarget();
            if (targetEntity != null) {
                FloatingElementInfo floatingElementInfo = new FloatingElementInfo();
                floatingElementInfo.criticalHit = criticalHit;
                floatingElementInfo.text = damageAsValue.ToString();
                // The number stays on screen for the inverse of rateOfFire: a rate of 0.5 gives a
                // lifetime of 2 seconds.
                floatingElementInfo.lifeTime = 1.0f / rateOfFire;
                Singleton<MessageDispatcher>.Instance.DispatchMsg(0, unitOwner != null ? unitOwner.getID() : buildingOwner.getID(), unitOwner != null ? unitOwner.getTargetSys().getTarget().getID() : buildingOwner.getTargetSys().getTarget().getID(), MessageType.Msg_ShowDamageFloatingNumber, floatingElementInfo);
            }
        }
    }

	public void setDamage(int newDamage){
		damage = newDamage;
	}

	public int getDefaultDamage(){
		return defaultDamage;
	}

	public int getDamage(){
		return damage;
	}

	/// <summary>
	/// Also resets incDamageTimes, which setDamage leaves unchanged.
	/// </summary>
	public void setDefaultDamage(){
		damage = defaultDamage;
		incDamageTimes = 0;
	}
}
