/*
 * Limited-lifetime trigger whose init builds a circular tile region around centerCell, taken as a
 * 1×1 block, with the spell's radius, and starts the blink cue. Unlike the base class it draws no
 * debug region. Its unit overload of tryTrigger raises no OnTrigger, while the inherited building
 * overload still does.
 */
using UnityEngine;

//-----------------------------------------------------------------------------
// HealTrigger: 
// --Affects to Defenders && Attackers
// --Can be temporal
//-----------------------------------------------------------------------------
public class HealTrigger : LimitedLifeTimeTrigger
{

    //--------------------------------------------------------------------------
    // Methods
    //--------------------------------------------------------------------------
    public HealTrigger() : base()
    {      
    }
    //--------------------------------------------------------------------------
    public bool init(BattleMap world, SpellModel spellModel, Point centerCell)
    {

        addCircularTileRegion(centerCell, 1, 1, spellModel.Radius);

        addBlinkBehavior();
        return true;
    }

    //--------------------------------------------------------------------------
    public override void render()
    {
    }
    //--------------------------------------------------------------------------
    public override void tryTrigger(BattleMapGameEntity entity)
    {

        if (isTouchingGameTrigger(entity.cell, entity.cellsCollW, entity.cellsCollH))
        {
        }
    }
}
