/*
 * Abstract base for projectiles: init stores the shot data (shooter, target, damage, radius,
 * timing), and impact is handed to a pluggable IProjImpactBehaviour. Subclasses call base.init
 * first, then set duration and call setAlive, advance elapsed in update, and call setImpacted when
 * done. setImpacted marks the entity dead, runs the impact behaviour, plays the shooter's hit
 * effect and raises onProjectileDied, in that order. Sprite sorting follows the grid cell, and
 * createImpactTriggerProfile builds an area region around impactCell for AOE hits.
 */
using UnityEngine;
using GarnoVik.MemStream;

public abstract class Projectile : BattleMapGameEntity, ITMemoryStream{
    public ProjectileModel projModel;

	public BattleMapGameEntity shooter;
	/// <summary>
	/// Taken from the shooter's current target when the shot fires; single-target impact behaviours
	/// send their message to this entity, not to targetPos.
	/// </summary>
	public BattleMapGameEntity entityTarget;
	public Vector2 targetPos;
	public BattleMap world;
		
	public Vector2 origin;
	 
	public SpriteRenderer spRenderer;

	public int damageInflicted;
	public int damageRadius;
	public bool bImpacted;
	/// <summary>
	/// Set only when damageRadius is positive; createImpactTriggerProfile anchors the area region
	/// here.
	/// </summary>
	public Point impactCell;
	public float duration;
	public float elapsed;
	public bool showDamageFloatingNumberOnInpact;
	public bool criticalHit;
	public float ownerRateOfFire;
	public IProjImpactBehaviour impactBehaviour;
	/// <summary>
	/// Cell seen on the last sorting update; subclasses compare it with cell each frame to detect a
	/// cell change.
	/// </summary>
	protected Point prevCell;

	protected Projectile () {

	}

    protected override void Awake()
    {
        base.Awake();
        spRenderer = GetComponent<SpriteRenderer>();
    }

    public virtual bool init(BattleMap world, BattleMapGameEntity shooter, Vector2 origin, Vector2 targetPos, Vector2 heading
		, int damage, int damageRadius
		, ProjectileModel projectileInfo, bool showDamageFloatingNumberOnInpact, bool criticalHit, IProjImpactBehaviour impBehaviour)
	{
		this.targetPos = targetPos;
		this.bImpacted = false;
		this.world = world; 
		this.damageInflicted = damage;
		this.damageRadius = damageRadius;
		
		this.boundingRadius = projectileInfo.Radius;
		this.origin = origin;
		this.shooter = shooter;
		// If the shooter has no target, this stays null, and the single-target behaviours then
		// skip their message.
		this.entityTarget = shooter.getTargetSys().getTarget();
        this.showDamageFloatingNumberOnInpact = showDamageFloatingNumberOnInpact;
		this.criticalHit = criticalHit;
		// Snapshot of the shooter's current weapon rate at fire time.
		this.ownerRateOfFire = shooter.getWeaponSys().getCurrentWeapon().getRateOfFire();
        this.projModel = projectileInfo;
		this.impactBehaviour = impBehaviour;
		
		this.elapsed = 0;
		Vector2 direction = targetPos - origin;
		// A target to the left gives -1 and mirrors the horizontal launch offset; x equal to 0
		// counts as rightward.
		int dirSign = direction.x < 0 ? -1 : 1;
		
		
		// With StartOffset 10 and StartHeight 20, a leftward shot moves the origin by (-10, 20);
		// subclasses read this shifted origin after base.init returns.
		this.origin += new Vector2(projectileInfo.StartOffset * dirSign, projectileInfo.StartHeight);

		setPos(this.origin);
		updateCellFromPos(Constants.BATTLE_MAP_GRID_SPACE);
		// Seeding prevCell with the spawn cell means the first cell change in update is measured
		// from the launch point.
		prevCell = cell;
		
		// For radius 0 the field is left as it was.
		if(this.damageRadius > 0){
			this.impactCell = targetPos.worldSpaceToGridSpace(Constants.BATTLE_MAP_GRID_SPACE);
		}

        useTopLayer(projModel.UseTopLayer);

		BattleMapGameEntity.onProjectileSpawn(this);
		return true; 
	}

	public override void render()
	{  
		base.render(); 
	}
		
	public override Vector2 getCenter()
    {
		return position;
    }
    public bool hasImpacted()
    {
		return bImpacted;
    }
    /// <summary>
    /// The impacted argument is not read. setDead runs before the impact behaviour, which then
    /// reads this projectile's damage, radius, shooter and target fields.
    /// </summary>
    public void setImpacted(bool impacted)
    {
        setDead();
        impactBehaviour.impact(this);
        Singleton<BattleMap>.Instance.addEffectAndPlay(shooter.getCommonEffectModel().getHitEffect());
        BattleMapGameEntity.onProjectileDied(this);
    }
	protected void updateSortingOrder(){
		// The sorting order is TileUtils' value for the current cell plus 1000, so it changes only
		// when the cell changes.
		spRenderer.sortingOrder = TileUtils.calculateLayerSortingOrder(cell, 160) + 1000;
	}

    protected void useTopLayer(bool useTopLayer)
    {
        // true keeps the "Default" layer; false switches the sprite to "BuildingGround".
        spRenderer.sortingLayerName = "Default";

        if (useTopLayer == false)
        {
            spRenderer.sortingLayerName = "BuildingGround";
        }
    }
    public GameTrigger.TriggerProfile createImpactTriggerProfile()
    {
        GameTrigger.TriggerProfile profile = new GameTrigger.TriggerProfile();

        // Attacking shooters affect the Attacker team's units only; any other team action affects
        // the Defender team's units and buildings.
        if (shooter.getTeamAction() == TeamAction.attack)
        {
            profile.affectTeam = AffectToTeam.Attacker;
            profile.affectEntities = AffectToEntities.Unit;
        }else{
            profile.affectTeam = AffectToTeam.Defender;
            profile.affectEntities = AffectToEntities.UnitAndBuilding;
        } 
        profile.shared = true;
        profile.TID = TID.TID_TRIGGER_AOE;
        profile.targetPerSec = 0;
        profile.startDelay = 0;
        profile.durationActive = 0;

        // Circular region at impactCell with a 2x2 minimum footprint and a range of damageRadius
        // tiles.
        profile.entityLowerLeft = impactCell;
        profile.entityWidth = 2; //min target width = 2
        profile.entityHeight = 2; //min target height = 2
        profile.tileRange = damageRadius;
        profile.shape = GameTriggerRegion.Shape.Circular;
        
        return profile;
    }
        
    protected void setupDirection(Vector2 toTarget)
	{
		myTransform.setRotationZ(toTarget);
	} 

    public override ICommonEffectModel getCommonEffectModel()
    {
        return projModel;
    }
    public virtual void SaveState(TMemoryStream memStream){

    }
    public virtual void RestoreState(TMemoryStream memStream){

    }
    public virtual void AssertState(TMemoryStream memStream){
        
    }

    /// <summary>
    /// Strategy run once per projectile from setImpacted; it reads damage, radius, shooter and
    /// target from the projectile passed in.
    /// </summary>
    public interface IProjImpactBehaviour{
        void impact(Projectile projectile);
    }
}
