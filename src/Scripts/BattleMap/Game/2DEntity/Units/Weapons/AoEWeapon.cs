/*
 * Abstract weapon for area attacks. The constructors pass a fixed TID and int.MaxValue limits to
 * Weapon, then init builds a TriggerProfile describing the region (range, footprint, shape, angle,
 * affected teams and entities) and stores the IAoEOnShoot strategy. shootAt, once the weapon is
 * ready, re-anchors the region for non-static unit weapons and sets the cone direction if needed.
 * It then lets the strategy create the actual effects and plays a visual at the shooter.
 */
using UnityEngine;

public abstract class AoEWeapon : Weapon {
	/// <summary>
	/// Shared with the strategies through aoeWeapon.profile and changed on each shot
	/// (entityLowerLeft, dir), so strategies see the values set just before onShoot.
	/// </summary>
	public GameTrigger.TriggerProfile profile;

	/// <summary>
	/// When true, the region stays at the lower-left cell given at construction.
	/// </summary>
	private bool isStatic;
	public interface IAoEOnShoot
	{
		void onShoot(AoEWeapon aoeWeapon);
	}

	private IAoEOnShoot aoeShootEffect;
	public AoEWeapon(Unit owner, int nShoots, int maxShoots, int damage, int attackRange, 
        int criticalHitProb, float criticalHitDamageMult, bool showDamageFloatingNumberOnInpact,
        float rateOfFire, GameTriggerRegion.Shape shape, float angleD, bool isStatic, 
        Point eLowerLeft, int eWidth, int eHeight, AffectToTeam affectToTeam, AffectToEntities affectToEntities, IAoEOnShoot aoeShootEffect)
        
        : base((int)TID.TID_WEAPON_SSHOOT, int.MaxValue, int.MaxValue, owner, damage, criticalHitProb, criticalHitDamageMult, showDamageFloatingNumberOnInpact, rateOfFire)
	{
        init(nShoots, maxShoots, damage, attackRange, criticalHitProb, criticalHitDamageMult, showDamageFloatingNumberOnInpact, rateOfFire, shape, angleD, isStatic, eLowerLeft, eWidth, eHeight, affectToTeam, affectToEntities, aoeShootEffect);
	}


    public AoEWeapon(Building owner, int nShoots, int maxShoots, int damage, int attackRange, 
        int criticalHitProb, float criticalHitDamageMult, bool showDamageFloatingNumberOnInpact,
        float rateOfFire, GameTriggerRegion.Shape shape, float angleD, bool isStatic, 
        Point eLowerLeft, int eWidth, int eHeight, AffectToTeam affectToTeam, AffectToEntities affectToEntities, IAoEOnShoot aoeShootEffect)

        : base((int)TID.TID_WEAPON_SSHOOT, int.MaxValue, int.MaxValue, owner, damage, criticalHitProb, criticalHitDamageMult, showDamageFloatingNumberOnInpact, rateOfFire)
    {
        init(nShoots, maxShoots, damage, attackRange, criticalHitProb, criticalHitDamageMult, showDamageFloatingNumberOnInpact, rateOfFire, shape, angleD, isStatic, eLowerLeft, eWidth, eHeight, affectToTeam, affectToEntities, aoeShootEffect);
    }

    private void init(int nShoots, int maxShoots, int damage, int attackRange, 
        int criticalHitProb, float criticalHitDamageMult, bool showDamageFloatingNumberOnInpact,
        float rateOfFire, GameTriggerRegion.Shape shape, float angleD, bool isStatic, 
        Point eLowerLeft, int eWidth, int eHeight, AffectToTeam affectToTeam, AffectToEntities affectToEntities, IAoEOnShoot aoeShootEffect)
    {
        this.isStatic = isStatic;
		this.profile = new GameTrigger.TriggerProfile();
		this.profile.affectTeam = affectToTeam;
		this.profile.affectEntities = affectToEntities;
		this.profile.shared = true;
		this.profile.TID = TID.TID_TRIGGER_AOE;
		this.profile.targetPerSec = 0;
		this.profile.startDelay = 0;
		this.profile.durationActive = 0;
		this.profile.tileRange = attackRange;
		this.profile.entityWidth = eWidth;
		this.profile.entityHeight = eHeight;
		this.profile.shape = shape;
		this.profile.angleD = angleD;
        // Only static weapons store eLowerLeft here; for non-static unit weapons shootAt sets it
        // on every shot.
        if (this.isStatic)
        {
			this.profile.entityLowerLeft = eLowerLeft;
        }

        this.aoeShootEffect = aoeShootEffect;
    }

    public override void shootAt(Vector2 pos){

        // Returns with nothing fired and no effect played while the weapon is not ready.
        if (!isReadyForNextShot())
        {
            return;
        }

        base.shootAt(pos);
        
		// Moves the region with the shooting unit.
		if(!isStatic && isUnit)
        {
			profile.entityLowerLeft = unitOwner.cell;
		}

		// Unit owners, or buildings with an empty AttackEffect, use "Pump Tower Hit";
		// short-circuiting means buildingOwner is read only when the owner is not a unit.
		string effect = (isUnit || string.IsNullOrEmpty(buildingOwner.buildingModel.AttackEffect)) ? "Pump Tower Hit" : buildingOwner.buildingModel.AttackEffect;
		float angleD = 0;

        Vector2 shooterPos;
        BattleMap battleMap;

        if (isUnit)
        {
            shooterPos = unitOwner.getCenter();
            battleMap = unitOwner.battleMap;
        }
        else
        {
            shooterPos = buildingOwner.getCenter();
            battleMap = buildingOwner.battleMap;
        }
		// Cone shots point from the shooter to pos: a target straight above gives dir (0, 1) and
		// about 90 degrees. The angle stays in (-180, 180], and the visual switches to "Cone Tower
		// Hit".
		if (profile.shape == GameTriggerRegion.Shape.Cone) {
						profile.dir = (pos - shooterPos).normalized;
						float angleRAD = Mathf.Atan2 (profile.dir.y, profile.dir.x);
						angleD = angleRAD * 57.295f;
						effect = "Cone Tower Hit";
				}


		// Runs after profile.dir and entityLowerLeft are updated, since the strategies read the
		// profile.
		this.aoeShootEffect.onShoot(this);
		// The visual plays for 0.2 at the shooter position and is sized by tileRange and angled by
		// angleD, which is 0 for non-cone shapes.
		battleMap.addEffectAndPlay (effect, 0.2f, shooterPos.x, shooterPos.y, profile.tileRange, angleD);
	}

    public override double getDesirability(double DistToTarget)
	{
		// Fixed score of 90 whatever the distance.
		return 90;
	}

	protected override void initializeFuzzyModule()
	{
	}

	public override void render()
	{
		base.render();
	}

}
