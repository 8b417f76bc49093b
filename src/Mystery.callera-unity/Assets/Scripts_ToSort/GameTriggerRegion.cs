using UnityEngine;

//-----------------------------------------------------------------------------
// GameTriggerRegion: 
// --Defines the behaviour and collider nature of a game trigger
// --GameTriggers are Game Entities ( as opposed to simple controllers )
//-----------------------------------------------------------------------------
public class GameTriggerRegion 
{

    /// <summary>
    /// Tells which region group of a TriggerProfile applies: circle, cone or rectangle.
    /// </summary>
    public enum Shape { Circular, Cone, Rect }

    //--------------------------------------------------------------------------
    // Methods
    //--------------------------------------------------------------------------
    public GameTriggerRegion() { } 

    //--------------------------------------------------------------------------
    public virtual bool isTouching(Vector2 EntityPos, float EntityRadius)
    {
        // The base region never touches. A subclass that overrides only the cell overload returns
        // false for this one.
        return false;
    }

    //--------------------------------------------------------------------------
    public virtual bool isTouching(Point centerOther, int cellsWidth, int cellsHeightt)
    {
        // Same default for the cell-based test; tile regions override this overload.
        return false;
    }

    //--------------------------------------------------------------------------
    public virtual void render() { }
    
}
