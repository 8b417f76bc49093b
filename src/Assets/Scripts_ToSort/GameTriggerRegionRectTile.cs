/*
 * Represents a trigger area as a rectangular block of grid cells, given by a lower-left cell plus
 * a width and height in cells. Touch tests hand the region's block and the entity's block to
 * TileUtils.cellGroupInCellGroupEqual, and render marks the block's grid points with red debug
 * circles.
 */
using UnityEngine;

//-----------------------------------------------------------------------------
// GameTriggerRegionTileRectangle: 
// --Defines a rectangular based region using also tiles as a resolution ( int )
//-----------------------------------------------------------------------------
class GameTriggerRegionTileRectangle : GameTriggerRegion
{
    //--------------------------------------------------------------------------
    // Data
    //--------------------------------------------------------------------------    
    Point triggerLowerLeft;
    int triggerWidth; 
    int triggerHeight;

    //--------------------------------------------------------------------------
    // Methods
    //--------------------------------------------------------------------------
    public GameTriggerRegionTileRectangle(Point bottomLeft, int width, int height)
    {
        this.triggerLowerLeft = bottomLeft;
        this.triggerWidth = width;
        this.triggerHeight = height;

    }

    //--------------------------------------------------------------------------
    public override bool isTouching(Point entityLowerLeftOther, int entityW, int entityH)
    {
        // The region's block is passed first and the entity's block second, so swapping the
        // argument groups would change which block is tested against which.
        return TileUtils.cellGroupInCellGroupEqual(triggerLowerLeft.x, triggerLowerLeft.y, triggerWidth, triggerHeight, entityLowerLeftOther.x, entityLowerLeftOther.y, entityW, entityH);
    }
    
    //--------------------------------------------------------------------------
    public override void render()
    {
        Point p = triggerLowerLeft;

        // Both loops use <=, so the markers cover width+1 by height+1 points: a width of 2 and a
        // height of 1 draws 3 × 2 = 6 circles.
        for (int j = 0; j <= triggerHeight; j++)
        {
            for (int i = 0; i <= triggerWidth; i++)
            {
                Point point = p + new Point(i, j);
                DebugUtils.drawCircle(GridExtensions.gridSpaceToWorldSpace(point, Constants.BATTLE_MAP_GRID_SPACE), 0.02f, Color.red, 3, 3.0f, false, true);
            }
        }
    }

}
