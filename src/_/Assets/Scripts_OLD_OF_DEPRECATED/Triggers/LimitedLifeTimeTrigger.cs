/*
 * Adds a two-phase timer to a trigger: it waits startDelay seconds while inactive, stays active
 * for durationActive seconds, then marks itself for removal. update expects the elapsed time of
 * each call, as GameTriggerSystem passes it each frame. For units and buildings, OnTrigger is
 * raised whenever the entity's block touches the region. Two helpers drive the sprite found under
 * a child named Range for the visual cue.
 */
using UnityEngine;

//-----------------------------------------------------------------------------
// TriggerSystem: 
//
// --Generic: can affect buildings / units on either attacker or defender team
// --Can be temporal
//-----------------------------------------------------------------------------
public class LimitedLifeTimeTrigger : GameTrigger
{
    //--------------------------------------------------------------------------
    // Data
    //--------------------------------------------------------------------------
    protected float startDelay;
    protected float durationActive;
    
    //--------------------------------------------------------------------------    
    // Methods
    //--------------------------------------------------------------------------
    public LimitedLifeTimeTrigger() : base ()
    { 
    }

    //--------------------------------------------------------------------------
    public bool init(BattleMap world, 
                                AffectToTeam affectTeam, AffectToEntities affectEntities, bool shared, TID TID, int targetPerSec, 
                                Point centerCell, 
                                float startDelay, float durationActive)
    {
        // base.init sets active to true, and the next lines overwrite it from the delay.
        base.init(world, affectTeam, affectEntities, shared, TID, targetPerSec, centerCell);

        this.startDelay = startDelay;
        // A zero or negative delay means active at once. A positive delay keeps the trigger
        // inactive until update counts it down.
        this.active = (this.startDelay <= 0);  //If no startDelay, then active                                                                                                       

        this.durationActive = durationActive;  //Long lived triggers        
        return true;
    }

    //--------------------------------------------------------------------------
    public override void update(float dt)
    {
        // With startDelay 0.5, durationActive 2 and dt 0.25, two updates end the delay and
        // activate the trigger, and eight more bring durationActive to 0 and mark it for removal.
        // The frame that ends the delay does not also count down the duration.
        if (startDelay > 0)
        {
            startDelay -= dt;

            if (startDelay <= 0)
            {
                setActive();
            }
        }
        else if (active)
        {
            // The duration counts down only while active, so a setInactive call from outside
            // pauses it.
            durationActive -= dt;
          
            if (durationActive <= 0)
            {
                setInactive();
                setToBeRemovedFromGame();
            }
        }
    }

    //--------------------------------------------------------------------------
    public void addBlinkBehavior()
    {
        GenericSpriteRendererCtrl genericSpriteRender = myTransform.Search<GenericSpriteRendererCtrl>("Range");
        customizationSys.addGenericSpriteRendererCtrl("range", genericSpriteRender);

        // Passes startDelay + durationActive + 3 as the second argument, so this must be called
        // after those fields are set. A 1 s delay with 5 s of active time gives 9.
        int blinks = 3;
        setCustommizationBlinkBy("range", startDelay + durationActive + 3f, 1f, blinks, true, 0f, 1f);
    }      
        
    //--------------------------------------------------------------------------
    protected void addTransparentBehavior( float fadeTime)
    {
        GenericSpriteRendererCtrl genericSpriteRender = myTransform.Search<GenericSpriteRendererCtrl>("Range");
        customizationSys.addGenericSpriteRendererCtrl("range", genericSpriteRender);

        // Only the fade call is guarded against a missing Range renderer.
        if (genericSpriteRender != null)
        {
            genericSpriteRender.fadeTo (fadeTime, 0);
        }       
    }

    //--------------------------------------------------------------------------
    // Do trigger if there's an intersection
    public override void tryTrigger(Building building)
    {
        // Buildings are tested from their blocking pivot cell and units from their cell, both with
        // their collision width and height.
        bool activated = isTouchingGameTrigger(building.getBlockingPivotCell(), building.cellsCollW, building.cellsCollH);

        if (activated)
        {
            onTrigger( building);
        }
    }

    //--------------------------------------------------------------------------
    // Do trigger if there's an intersection
    public override void tryTrigger(BattleMapGameEntity entity)
    {
        bool activated = isTouchingGameTrigger(entity.cell, entity.cellsCollW, entity.cellsCollH);

        if (activated)
        {
            onTrigger(entity);
        }     
    }    
}
