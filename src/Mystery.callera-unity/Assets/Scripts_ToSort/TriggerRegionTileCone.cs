/*
 * Narrows the circular tile region to a cone. A cell block must first pass the inherited range
 * test and then lie within half of coneAngleD degrees of dir, measured from the world-space centre
 * of the origin block. The centre and the two edge directions are computed once in the
 * constructor, which also draws the edges as debug lines at that moment. render scans the same
 * window as the circle but marks only cells that pass the full cone test.
 */
using UnityEngine;

//-----------------------------------------------------------------------------
// TriggerRegionTileCone: 
// --Defines the behaviour and collider nature of a game trigger
// --Cone shaped ones ( i.e., radius based ). i.e. area of spells 
//-----------------------------------------------------------------------------
public class TriggerRegionTileCone : GameTriggerRegionTileCircle
{ 
    private Vector2 dir;
    private float coneAngleD;
    private Vector2 center;

    private Vector2 leftSideDebug;
    private Vector2 rightSideDebug;

    public TriggerRegionTileCone(Point lowerLeft, int width, int height, int tileRange, Vector2 dir, float coneAngleD) : 
                            base(lowerLeft, width, height, tileRange)
    {
        this.dir = dir;
        this.coneAngleD = coneAngleD;

        // Integer halves put the centre on a cell: a 3×3 origin at (10,4) is centred on the world
        // position of cell (11,5).
        this.center = GridExtensions.gridSpaceToWorldSpace((lowerLeft + new Point(width / 2, height / 2)), Constants.BATTLE_MAP_GRID_SPACE);

        // The edge directions are dir rotated about the z axis by minus and plus half the cone
        // angle, in degrees. They are used only for the debug lines below.
        this.leftSideDebug = (Vector2) (Quaternion.Euler(0, 0, -(coneAngleD/2) ) * dir);
        this.rightSideDebug = (Vector2)(Quaternion.Euler(0, 0, coneAngleD/2) * dir);

        DebugUtils.drawLine(center, center + (leftSideDebug*5), Color.red, 1f, true, false);
        DebugUtils.drawLine(center , center + (rightSideDebug*5), Color.yellow, 1f, true, false);
    }

    //--------------------------------------------------------------------------
    public override bool isTouching (Point centerOther, int cellsWidth, int cellsHeight)
    {
        // The range test runs first, so the angle is computed only for blocks already in range.
        bool isInRange = base.isTouching(centerOther, cellsWidth, cellsHeight);

        if ( isInRange )
        {
            // Moves the tested point to the middle of the other block by integer halves, so a 2×2
            // block at (5,5) is measured from (6,6).
            centerOther.x += (cellsWidth / 2);
            centerOther.y += (cellsHeight / 2);

            Vector2 posOther = GridExtensions.gridSpaceToWorldSpace( centerOther, Constants.BATTLE_MAP_GRID_SPACE);
                       
            Vector2 dirOther = posOther - center;
            // Vector2.Angle gives an unsigned angle from 0 to 180 degrees, so the test is
            // symmetric: with coneAngleD 60, any direction within 30 degrees of dir on either side
            // passes.
            float angleD = Vector2.Angle(dir, dirOther);

            isInRange = angleD <= (coneAngleD / 2);           
        }
        return isInRange;
    }
     
    //--------------------------------------------------------------------------
    public override void render()
    {
        Point p = new Point(-tileRange * 2, -tileRange * 2);

        for (int j = 0; j < tileRange * 4; j++)
        {
            for (int i = 0; i < tileRange * 4; i++)
            {
                Point point = p + new Point(i, j) + lowerLeft;
                if (isTouching( point, 1,1))
                {
                    DebugUtils.drawCircle(GridExtensions.gridSpaceToWorldSpace(point, Constants.BATTLE_MAP_GRID_SPACE), 0.02f, Color.magenta, 3, 1f, true, false);
                }
            }
        }
    }
}
