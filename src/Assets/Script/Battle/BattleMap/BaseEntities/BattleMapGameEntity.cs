using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class BattleMapGameEntity : MapGameEntity
{
    // Handler of all events that this entities has to notify to another classes
    static public event UnitDelegate UnitPreSpawnEvent;
    static public event UnitDelegate UnitPostSpawnEvent;
    static public event UnitDelegate UnitDiedEvent;
    static public event BuildingDelegate BuildingDestroyedEvent;
    static public event BuildingDelegate BuildingTakeHitPointsEvent;
    static public event BuildingDelegate BuildingSpawnEvent;
    static public event SpellDelegate SpellSpawnEvent;
    static public event ProjectileDelegate ProjectileSpawnEvent;
    static public event ProjectileDelegate ProjectileDied;

    //Functions that invoke the determined event passing by what to do.
    static public void onUnitDied(Unit unit) { if (UnitDiedEvent != null) UnitDiedEvent(unit); }
    static public void onProjectileDied(Projectile proj) { if (ProjectileDied != null) ProjectileDied(proj); }
    static public void onProjectileSpawn(Projectile proj) { if (ProjectileSpawnEvent != null) ProjectileSpawnEvent(proj); }
    static public void onBuildingDestroyed(Building building) { if (BuildingDestroyedEvent != null) BuildingDestroyedEvent(building); }
    static public void onBuildingTakeHitPoints(Building building) { if (BuildingTakeHitPointsEvent != null) BuildingTakeHitPointsEvent(building); }
    static public void onBuildingSpawn(Building building) { if (BuildingSpawnEvent != null) BuildingSpawnEvent(building); }
    static public void onUnitPreSpawn(Unit unit) { if (UnitPreSpawnEvent != null) UnitPreSpawnEvent(unit); }
    static public void onUnitPostSpawn(Unit unit) { if (UnitPostSpawnEvent != null) UnitPostSpawnEvent(unit); }
    static public void onSpellSpawn(Spell spell) { if (SpellSpawnEvent != null) SpellSpawnEvent(spell); }

    //Event to notify that some customization element should change.
    public event CustomizationChanged OnCustomizationChanged;
    public event CustomizationColorChanged OnCustomizationColorChanged;
    public event CustomizationTintByColor OnCustomizationTintByColor;
    public event CustomizationBlinkBy OnCustomizationBlinkBy;
    public event RemoveAllActions OnRemoveAllActions;

    public enum Status
    {
        alive,
        sleep,
        controlledByDefArmy,
        defArmyDestroyed,
        attack,
        dead,
        spawn,
        jump,
        destroyed,
        disabled,
        trapTriggered
    };

    public Status state;

    // Each trigger TID of each mapGameEntity has a regulator, so each trigger can activate it's behavior
    // separately
    protected IDictionary<int,Regulator> unSharedTriggerRegulators;
    protected IDictionary<TID, Regulator> sharedTriggerRegulators;
    


    // customization system for the entities
    protected CustomizationSystem customizationSys;       
    
    /// <summary> This is part of the method type of attack, the aircraft is still flying when 
    /// the projectile hits the enemy </summary>
    private bool  bTag;
	private float floatingTextStarPosY;
	
    protected Team team;
	
	public CustomizationSystem customSys { get { return customizationSys; } }

    protected int hitPoints;

	protected HPBar hpBar;

    public BattleMap battleMap;
    protected BattleMapEntityController battleMapEntityController;

    // Create a customization sys for the map entity.
    protected override void Awake()
    {
        base.Awake();
        customizationSys = new CustomizationSystem(this);        
    }
	
    public bool init(int ID, BattleMap world)
    {
        init(ID);
        this.battleMap = world;
        this.boundingRadius = 0;
        this.scale = new Vector2(1,1);
        bTag = false;
        battleMapEntityController = GetComponent<BattleMapEntityController>();
        return true;

    }

    // Creates all triggers that entity is able to create
    // grabbing the info from the data model
    // Shared triggers has the same regulator among ALL entities having that shared trigger
    protected void initTriggers(bool imDefender, bool isBuilding)
    {
        sharedTriggerRegulators = new Dictionary<TID, Regulator>();
        unSharedTriggerRegulators = new Dictionary<int, Regulator>();
        // Grabbing only spell triggers
        var allSharedTriggersSpells = SpellModel.getAllSharedTriggerInfo();

        for (int i = 0; i < allSharedTriggersSpells.Count; i++)
        {
            // verification if the shared trigger if created by buildings and if the team its defender
            bool condDefBuilding = isBuilding && imDefender && allSharedTriggersSpells[i].AffectTeam == AffectToTeam.Defender
                                    && allSharedTriggersSpells[i].AffectEntities == AffectToEntities.Building;

            // verification if the shared trigger if created by units and if the team its defender
            bool condDefUnit    = !isBuilding && imDefender && allSharedTriggersSpells[i].AffectTeam == AffectToTeam.Defender
                                    && allSharedTriggersSpells[i].AffectEntities == AffectToEntities.Unit;

            bool condDef = condDefBuilding || condDefUnit || (imDefender && allSharedTriggersSpells[i].AffectTeam == AffectToTeam.Defender
                && allSharedTriggersSpells[i].AffectEntities == AffectToEntities.UnitAndBuilding);


            bool condAtt        = !imDefender && allSharedTriggersSpells[i].AffectTeam == AffectToTeam.Attacker
                                    && allSharedTriggersSpells[i].AffectEntities == AffectToEntities.Unit;

            if ((condDef || condAtt) && !sharedTriggerRegulators.ContainsKey(allSharedTriggersSpells[i].TID))
            {
                sharedTriggerRegulators.Add(allSharedTriggersSpells[i].TID,
                        new Regulator(allSharedTriggersSpells[i].TriggerTargetPerSec, true));
            }

        }

        // Grabbing only the trap triggers
        var allSharedTriggersTraps = BaseModel<TrapModel>.getAllExcelRows();
        //for now traps have only AffectToEntities.Unit
        for (int i = 0; i < allSharedTriggersTraps.Count; i++)
        {
            // Add the check if the effect of the trap should be created by
            // A defender or an attacker
            bool cond = !isBuilding && !imDefender;
            if (cond && !sharedTriggerRegulators.ContainsKey(allSharedTriggersTraps[i].TID))
            {
                sharedTriggerRegulators.Add(allSharedTriggersTraps[i].TID,
                       new Regulator(allSharedTriggersTraps[i].TriggerTargetPerSec, true));
            }

        }


        // in this cases is because there is no table for these triggers so the models 
        // have the necessary variables
        sharedTriggerRegulators.Add(TID.TID_TRIGGER_WALL_DESTROYED, new Regulator(1.0f, true));
        sharedTriggerRegulators.Add(TID.TID_TRIGGER_AOE, new Regulator(0, true));
    }
	
	// setting the HPBar for defender/attacker
	public virtual void setHPBar()
	{
		hpBar = myTransform.Search<HPBar>("HPBar");
		floatingTextStarPosY = hpBar.transform.getPosition().y + 0.2f;
        restoreHealthToMaximum();
	}

	// setting the HPBar for defender/attacker
	public virtual void restoreHealthToMaximum()
	{
		hitPoints = getTotalHitPoints();
		hpBar.reset();
	}

	// setting the HPBar for defender/attacker
	public virtual void hideHpBar()
	{
		hpBar.hide();
	}

    //bool functions
    public bool isTagged() { return bTag; }

    //setters
    public void setTag(bool tag) { bTag = tag; }

    //Hit Points state        
    protected virtual void addHitPoints(int val)
    {
        int totalHitPoints = getTotalHitPoints();
        if (hitPoints < totalHitPoints)
        {
            hitPoints = val + hitPoints > totalHitPoints ? totalHitPoints : hitPoints + val;
            
            hpBar.setValue((int)(((float)hitPoints / (float)totalHitPoints) * 100));
            hpBar.show();
        }
    }
    protected virtual void takeHitPoints(int val)
    {
        hitPoints -= val;
        
        hpBar.setValue((int)(((float)hitPoints / (float)getTotalHitPoints()) * 100));
        if (hitPoints > 0)
        {
            hpBar.show();
        }
        else
        {
            hpBar.hide();
        }
    }
    public void setHitPoints(int val) 
    {
        hitPoints = val;
        
        hpBar.setValue((int)(((float)hitPoints / (float)getTotalHitPoints()) * 100));
        hpBar.hide();
    }

    // return true  if it is time for update using the trigger of TID 
    // and the cd
    public bool isReadyForGameTriggerUpdate(int triggerID, bool shared, TID TID, int targetPerSec)
    {
        if (shared)
        {
            return sharedTriggerRegulators[TID].isReady();
        }
        else
        {
            Regulator regulatorUnSharedTrigger;
            // Grabbing the regulator for the trigger with system id of "triggerId"
            if (unSharedTriggerRegulators.TryGetValue(triggerID, out regulatorUnSharedTrigger))
            {
                return regulatorUnSharedTrigger.isReady();
            }
            else // if the gameTrigger not exits then it is created at this point
            {
                // Creating a new trigger with regulator per sec in "target"
                regulatorUnSharedTrigger = new Regulator(targetPerSec, false);
                unSharedTriggerRegulators.Add(triggerID, regulatorUnSharedTrigger);
                // always return ready because its a new created gameTrigger
                return regulatorUnSharedTrigger.isReady();
            }
        }

    }

	public override bool handleMessage(Telegram msg)
	{
		switch (msg.msg)
		{
			case MessageType.Msg_ShowDamageFloatingNumber:
				FloatingElementInfo floatInfo = (FloatingElementInfo)msg.extraInfo;
				floatInfo.posX = getCenter().x;
				floatInfo.posY = getCenter().y + floatingTextStarPosY;
				
				battleMap.addFloatingElement(floatInfo);
				return true;
		}

		return false;
	}
	
	//getters    
    public virtual int getHitPoints() { return hitPoints; }
    public int getTotalHitPoints() { return getCommonModel().getHitPoints(); }
    public Team getTeam(){ return team; }

    public bool isDead() { return state == Status.dead; }
    public bool isDisabled() { return state == Status.disabled; }
    public bool isAlive() { return state == Status.alive; }
    public bool isTriggered() { return state == Status.trapTriggered; }
    public bool isDestroyed() { return state == Status.destroyed; }
    public bool isSpawning() { return state == Status.spawn; }
    public bool isAttacking() { return state == Status.attack; }
    public bool isSleeping() { return state == Status.sleep; }
    public bool isJumping() { return state == Status.jump; }
    public bool isControlledByDefArmyState() { return state == Status.controlledByDefArmy; }

    public void setSpawning() { state = Status.spawn; }
    public void setSleep() { state = Status.sleep; }
    public void setControlledByDefArmy() { state = Status.controlledByDefArmy; }
    public void setAttacking() { state = Status.attack; }
    public void setDead() { state = Status.dead; }
    public void setDisabled() { state = Status.disabled; }
	public void setAlive() { state = Status.alive; }
    public TeamAction getTeamAction() { return team.action; }

    public virtual void finalize() {}

    public override void render() { base.render(); }

   
    public BattleMapEntityController getController() { return battleMapEntityController; }
    public void setController(BattleMapEntityController c) { battleMapEntityController = c; }
    public IListener getListenersInterface() { return battleMapEntityController.getListeners(); }
    public virtual TargetingSystem getTargetSys() { throw new UnityException("Need to override this method"); }
    public virtual WeaponSystem getWeaponSys() { throw new UnityException("Need to override this method"); }
    public virtual SensorMemory getSensorMem() { throw new UnityException("Need to override this method"); }
    public virtual ICommonModel getCommonModel() { throw new UnityException("Need to override this method  getCommonModel"); }
    public virtual ICommonEffectModel getCommonEffectModel() { throw new UnityException("Need to override this method  getCommonModel"); }
    public virtual void entityLevelUp() { throw new UnityException("Need to override this method entityLevelUp"); }

    public void setCustomization(string name, bool show)
    {
        //Event that notify that a specific customization element has changed.
        OnCustomizationChanged(name, show);
    }

    public void setCustommizationColor(string name, Color color)
    {
        //Event that notify that a specific customization element color has changed.
        OnCustomizationColorChanged(name, color);
    }

    public void setCustommizationTintByColor(string name, float sec, Color startColor, Color endColor)
    {
        //Event that notify that a specific customization element tint color has changed.
        OnCustomizationTintByColor(name, sec, startColor, endColor);
    }

    public void setCustommizationBlinkBy(string name, float startDelay, float blinkTime, int nTimes, bool isVisible = true, float minAlpha = 0, float maxAlpha = 1)
    {
        //Event that notify that a specific customization element should blink.
        OnCustomizationBlinkBy(name, startDelay, blinkTime, nTimes, isVisible, minAlpha, maxAlpha);
    }

    public void removeAllActionsOfTarget(string name)
    {
        //Event that notify that all actions of a specific customization element should be removed.
        OnRemoveAllActions(name);
    }

    protected void sendDamageFloatingNumberMSG(bool criticalHit, int damageAsValue, int ownerID, int targetID)
	{
		FloatingElementInfo floatingElementInfo = new FloatingElementInfo();
		floatingElementInfo.criticalHit = criticalHit;
		floatingElementInfo.text = damageAsValue.ToString();
		Singleton<MessageDispatcher>.Instance.DispatchMsg(0, ownerID, targetID, MessageType.Msg_ShowDamageFloatingNumber, floatingElementInfo);
	}

    public static BattleMapGameEntity findAtCell(Point cell, int collW, int collH)
    {
        IList<BattleMapGameEntity> allEnt = getAllEntities();
        for (int i = 0; i < allEnt.Count; i++)
        {
            Point otherCell = allEnt[i].cell;
            int otherCollW = allEnt[i].getWidth() - 1;
            int otherCollH = allEnt[i].getHeight() - 1;
            if (TileUtils.cellGroupInCellGroupEqual(cell.x, cell.y, collW, collH, otherCell.x, otherCell.y, otherCollW, otherCollH))
            {
                return allEnt[i];
            }
        }
        return null;
    }

    public static bool isEntityAtCell(Point cell, int collW, int collH)
    {
        return findAtCell(cell, collW, collH) != null;
    }

    public static IList<BattleMapGameEntity> getAllEntities()
    {
        List<BattleMapGameEntity> allEntities = new List<BattleMapGameEntity>();
        IEnumerable<BattleMapGameEntity> builds = 
            Singleton<BattleMap>.Instance.getAllBuidings().AsEnumerable().Cast<BattleMapGameEntity>();
        IEnumerable<BattleMapGameEntity> envs = 
            Singleton<BattleMap>.Instance.getEnvEntities().AsEnumerable().Cast<BattleMapGameEntity>();
        IEnumerable<BattleMapGameEntity> traps = 
            Singleton<BattleMap>.Instance.getAllTraps().AsEnumerable().Cast<BattleMapGameEntity>();
        
        allEntities.AddRange(builds);
        allEntities.AddRange(envs);
        allEntities.AddRange(traps);
        return allEntities;
    }

    public virtual void destroy()
    {
        
    }
    public Point calculateAndGetCollisionPivot()
    {
        int x = width / 2 - cellsCollW / 2;
        int y = height / 2 - cellsCollH / 2;
        return cell + new Point(x, y);
    }

    public virtual void resetRegulators()
    {
        // Reset also the unShared because they are indented to only activate
        // when shooted because they are mostly DOT STATE models
        if (unSharedTriggerRegulators != null)
        {
            foreach (var item in unSharedTriggerRegulators.Values)
            {
                item.reset();
            }
        }
        
    }

    // This method clear all delegates to memory leaks becaused when a new battleMap
    // is created it throws an exception that said that there were several items in the list
    public static void resetListeners()
    {
        UnitPreSpawnEvent = null;
        UnitPostSpawnEvent = null;
        UnitDiedEvent = null;
        BuildingDestroyedEvent = null;
        BuildingTakeHitPointsEvent = null;
        BuildingSpawnEvent = null;
        SpellSpawnEvent = null;
        ProjectileSpawnEvent = null;
        ProjectileDied = null;
    }
}
