/*
 * Base class for trigger entities on the battle map. Each trigger holds one GameTriggerRegion that
 * decides which cells it touches, filter fields that say which team and entity kinds it affects,
 * and a pair of flags for active and removed. Subclasses pick a region with one of the
 * add…TileRegion methods, implement update and tryTrigger, and raise OnTrigger through onTrigger
 * when an entity touches the region. setToBeRemovedFromGame only marks the trigger; the owning
 * system reads isToBeRemoved, drops it and destroys its object. Touch queries return false until a
 * region is set.
 */
using System;
using UnityEngine;

//-----------------------------------------------------------------------------
// TriggerSystem: 
//
// --Generic: can affect buildings / units on either attacker or defender team
// --Can be temporal
//-----------------------------------------------------------------------------
public abstract class GameTrigger : BattleMapGameEntity
{
    /// <summary>
    /// Holds the settings for one trigger. shape tells which group of region fields applies:
    /// tileRange for a circle, the entity rectangle for a rect, and dir with angleD for a cone.
    /// </summary>
    public struct TriggerProfile
    {
        public AffectToTeam affectTeam;
        public AffectToEntities affectEntities;
        public bool shared;
        public TID TID;
        public int targetPerSec;

        public float startDelay;
        public float durationActive;

        //Circle
        public int tileRange;

        //Rectangle
        public Point entityLowerLeft;
        public int entityWidth, entityHeight;

        //Cone
        public Vector2 dir;
        public float angleD;

        //Shape
        public GameTriggerRegion.Shape shape;

        public TriggerProfile( AffectToTeam affectTeam, AffectToEntities affectEntities, bool shared, TID TID, int targetPerSec, 
                               float startDelay, float durationActive, 
                               int tileRange, 
                               Point entityLowerLeft, int entityWidth, int entityHeight,
                               Vector2 dir, float angleD,
                               GameTriggerRegion.Shape shape)
        {
            this.affectTeam = affectTeam;
            this.affectEntities = affectEntities;
            this.shared = shared;
            this.TID = TID;
            this.targetPerSec = targetPerSec;

            this.startDelay = startDelay;
            this.durationActive = durationActive;

            this.tileRange = tileRange;

            this.entityLowerLeft = entityLowerLeft;
            this.entityWidth = entityWidth;
            this.entityHeight = entityHeight;

            this.dir = dir;
            this.angleD = angleD;

            this.shape = shape;
        }
    }

    /// <summary>
    /// OnTrigger is raised through onTrigger. OnRemoveTrigger is raised from
    /// setToBeRemovedFromGame, which then clears both events.
    /// </summary>
    public event TryGameTrigger OnTrigger;
    public event RemoveTrigger OnRemoveTrigger; 

    //--------------------------------------------------------------------------
    // Data
    //--------------------------------------------------------------------------
    protected GameTriggerRegion regionOfInfluence; 
    /// <summary>
    /// This flag only goes one way: nothing in this class clears it once setToBeRemovedFromGame
    /// sets it.
    /// </summary>
    protected bool removeFromGame;    
    /// <summary>
    /// The active flag gates isValidTriggerForEntity, and the trigger system skips inactive
    /// triggers when trying units and buildings.
    /// </summary>
    protected bool active;

    public AffectToTeam affectTeam;
    public AffectToEntities affectEntities;
    /// <summary>
    /// shared, TID and targetPerSec are not read here. The trigger system passes them, with the
    /// trigger's ID, to each entity's isReadyForGameTriggerUpdate before trying this trigger on it.
    /// </summary>
    public bool shared;
    public TID TID;
    public int targetPerSec;

    public Action triggerBehaviour;

    //--------------------------------------------------------------------------
    // Methods
    //--------------------------------------------------------------------------

    //--------------------------------------------------------------------------
    public virtual bool init(BattleMap world, 
                             AffectToTeam affectTeam, AffectToEntities affectEntities, bool shared, TID TID, int targetPerSec, 
                             Point centerCell)
    {
        // Takes a fresh ID from AdminID and passes it with the world to the inherited entity init
        // before the filters are copied.
        init(AdminID.getNextValidID(), world);
        this.centerCell = centerCell;

        this.affectTeam = affectTeam;
        this.affectEntities = affectEntities;
        this.shared = shared;
        this.TID = TID;
        this.targetPerSec = targetPerSec;  

        // The trigger starts active. LimitedLifeTimeTrigger.init overwrites this right afterwards
        // from its start delay.
        active = true;
        return true; 
    }

    //--------------------------------------------------------------------------
    public TID getTID()
    {
        return this.TID;
    }

    //--------------------------------------------------------------------------
    //Explode this trigger the next frame
    public void setToBeRemovedFromGame()
    {
        // Clearing active makes the system's try passes skip this trigger until its update loop
        // finds removeFromGame set and removes it.
        active = false;
        removeFromGame = true;

        if (OnRemoveTrigger != null)
        {
            OnRemoveTrigger();
        }        

        // Subscribers are dropped after the notification, so a later onTrigger call raises nothing
        // and this trigger no longer holds the handlers.
        OnRemoveTrigger = null;
        OnTrigger = null;
        
    }

    //--------------------------------------------------------------------------    
    public void setInactive()
    {
        active = false;
    }

    //--------------------------------------------------------------------------
    public void setActive()
    {
        active = true;
    }

    //--------------------------------------------------------------------------
    public virtual void tryTrigger(Building entity)
    {
        //override this

    }

    //--------------------------------------------------------------------------
    public abstract void tryTrigger(BattleMapGameEntity entity);
	//--------------------------------------------------------------------------
    public bool isToBeRemoved()
    {
        return removeFromGame;
    }

    //--------------------------------------------------------------------------
    public bool isActive()
    {
        return active;
    }

    //--------------------------------------------------------------------------
    public void addCircularTileRegion(Point eLowerLeft, int eWidth, int eHeight, int tileRange)
    {
        // Each add…Region call replaces any earlier region, so a trigger holds one region at a
        // time.
        regionOfInfluence = new GameTriggerRegionTileCircle(eLowerLeft, eWidth, eHeight, tileRange);
    }

    //--------------------------------------------------------------------------
    public void addConeTileRegion(Point eLowerLeft, int eWidth, int eHeight, int tileRange, Vector2 dir, float angleD)
    {
        // A cone region draws its edge debug lines as soon as it is constructed here.
        regionOfInfluence = new TriggerRegionTileCone(eLowerLeft, eWidth, eHeight, tileRange, dir, angleD);
    }

    //--------------------------------------------------------------------------
    public void addRectTileRegion(Point entityLowerLeft, int eWidth, int eHeight, int tileRange)
    {
        //Enlarge the entity cell based on the trigger range
        entityLowerLeft.x -= tileRange;
        // The origin moves tileRange cells down and to the left. A 2×2 entity at (10,10) with
        // tileRange 1 becomes a region at (9,9) whose width and height are 2 + 2 - 1 = 3.
        entityLowerLeft.y -= tileRange;
        int triggerWidth = eWidth + 2 * tileRange - 1;
        int triggerHeight = eHeight + 2 * tileRange - 1;
        regionOfInfluence = new GameTriggerRegionTileRectangle(entityLowerLeft, triggerWidth, triggerHeight);
    }

    //--------------------------------------------------------------------------
    public bool isTouchingGameTrigger(Point entityCell, int cellsWith, int cellsHeight)
    {
        // Returns false when no add…Region method has been called, so a trigger with no region
        // touches nothing.
        if (regionOfInfluence != null)
        {
            return regionOfInfluence.isTouching(entityCell, cellsWith, cellsHeight);
        }
        return false;
    }

    public bool isTouchingGameTrigger(Vector2 EntityPos, float EntityRadius)
    {
        if (regionOfInfluence != null)
        {
            // The tile-based regions do not override this world-space overload and so return false
            // here; GameTriggerRegionRectangle does override it.
            return regionOfInfluence.isTouching(EntityPos, EntityRadius);
        }
        return false;
    }


    //--------------------------------------------------------------------------
    public override void render()
    {
        if (regionOfInfluence != null)
        {
            regionOfInfluence.render();
        }
    }

    //--------------------------------------------------------------------------
    public virtual bool isValidTriggerForEntity(BattleMapGameEntity entity)
    {
        // Passes only when the trigger is active and the region touches the entity's cell block of
        // collision width by height.
        return (isActive() && isTouchingGameTrigger(entity.cell, entity.cellsCollW, entity.cellsCollH));
    }

    //--------------------------------------------------------------------------
    public virtual void triggerAgain(int entityID)
    {
        // The default only logs a warning; subclasses that support re-triggering override it.
        Debug.LogWarning( "Override GameTrigger::TriggerAgain()");
    }

    //--------------------------------------------------------------------------
    public abstract void update(float dt);

    //--------------------------------------------------------------------------
    protected void onTrigger(BattleMapGameEntity entity)
    {
        // The null check allows calls with no subscribers, including after removal has cleared the
        // event.
        if (OnTrigger != null)
        {
            OnTrigger (entity);
        }
    }
       
}
