/*
 * World-space rectangular trigger region built from two corner points. It supports only the
 * position-and-radius touch test; the tile overload is inherited and returns false, and render
 * draws nothing.
 */
using UnityEngine;

//-----------------------------------------------------------------------------
// GameTriggerRegionRectangle: 
// --Defines the behaviour and collider nature of a game trigger
//-----------------------------------------------------------------------------
class GameTriggerRegionRectangle : GameTriggerRegion
{
    //--------------------------------------------------------------------------
    // Data
    //--------------------------------------------------------------------------
    Rectangle rect;

    //--------------------------------------------------------------------------
    // Methods
    //--------------------------------------------------------------------------
    public GameTriggerRegionRectangle(Vector2 bottomLeft, Vector2 topRight)
    {
        // Width and height are topRight minus bottomLeft, so a topRight below or left of
        // bottomLeft gives negative sizes.
        rect = new Rectangle(bottomLeft, topRight.x - bottomLeft.x, topRight.y - bottomLeft.y);        
    }

    //--------------------------------------------------------------------------
    public override bool isTouching(Vector2 pos, float EntityRadius)
    {
        // A nonzero radius turns the entity into a square of side EntityRadius centred on pos: pos
        // (4,4) with radius 2 gives a 2×2 square from (3,3). With a radius of exactly 0, only the
        // point itself is tested.
        if (EntityRadius != 0f)
        {
            Vector2 bottomLeft = new Vector2(pos.x - EntityRadius * 0.5f, pos.y - EntityRadius * 0.5f);
            Rectangle rectOther = new Rectangle(bottomLeft, EntityRadius, EntityRadius);
            return rect.Overlap(rectOther, true);
        }
        else
        {
            return rect.Contain(pos);
        }
    }

    //--------------------------------------------------------------------------
    public override void render() { }
}
