/*
 * Describes a radius-based trigger area as an origin block of cells (lower-left, width, height)
 * plus a range in tiles. Both the touch test and the debug drawing call
 * TileUtils.insideRangeEllipse with a less-or-equal comparison, so the area's exact shape is
 * whatever that helper gives for the range. The cone region derives from this class and reuses its
 * protected fields.
 */
using UnityEngine;

//-----------------------------------------------------------------------------
// GameTriggerRegionTileCircle: 
// --Defines the behaviour and collider nature of a game trigger
// --Circle or Cone shaped ones ( i.e., radius based ). i.e. area of spells 
//-----------------------------------------------------------------------------
public class GameTriggerRegionTileCircle : GameTriggerRegion
{
    //--------------------------------------------------------------------------
    // Data
    //--------------------------------------------------------------------------    
    protected Point lowerLeft;
    protected int width; 
    protected int height;
    /// <summary>
    /// The range in tiles is passed to the ellipse test, and render also sizes its scan window from
    /// it.
    /// </summary>
    protected int tileRange;

    //--------------------------------------------------------------------------
    // Methods
    //--------------------------------------------------------------------------
    public GameTriggerRegionTileCircle(Point lowerLeft, int width, int height, int tileRange)
    {
        this.lowerLeft = lowerLeft;
        this.width = width;
        this.height = height;

        this.tileRange = tileRange;
    }

    //--------------------------------------------------------------------------
    public override bool isTouching(Point centerOther, int cellsWidth, int cellsHeight )
    {
        return TileUtils.insideRangeEllipse(lowerLeft, width, height, centerOther, cellsWidth, cellsHeight, tileRange, Comparation.lessOrEqual);    
    }

    //--------------------------------------------------------------------------
    public override void render()
    {
        // The scan window starts 2×tileRange cells below and to the left of lowerLeft and spans
        // 4×tileRange cells per side. With tileRange 3 it covers offsets -6 to +5 on each axis,
        // 144 cells in all.
        Point p = new Point(-tileRange*2, -tileRange*2);       

        for (int j = 0; j < tileRange * 4; j++)
        {
            for (int i = 0; i < tileRange * 4; i++)
            {
                Point point = p + new Point(i, j) + lowerLeft;
                // Each scanned cell is tested as a 1×1 block with the same call isTouching makes,
                // so only cells inside the region get a red marker.
                if (TileUtils.insideRangeEllipse(lowerLeft, width, height, point, 1, 1, tileRange, Comparation.lessOrEqual))
                {
                    DebugUtils.drawCircle(GridExtensions.gridSpaceToWorldSpace(point, Constants.BATTLE_MAP_GRID_SPACE), 0.02f, Color.red, 3, 5.0f, false, true);
                }
                
            }
        }
    }
}
