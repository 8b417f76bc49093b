/*
 * Describes a rectangular area around a battle-map entity, given by lower-left and top-right
 * corners and an entrance cell and built through create. It also has helpers that locate the scene
 * object named OutSide in grid or world space.
 */
using UnityEngine;

public class EntityLocalArea {

    public Point lowerLeft;
    public Point entranceCell;
    public Point topRight;


    protected EntityLocalArea()
    {
    }

    public static EntityLocalArea create(BattleMapGameEntity entity)
    {
        EntityLocalArea obj = new EntityLocalArea();
        obj.init(entity);

        return obj;
    }

    public static Point getOutsideCell() 
    {   
        return ((Vector2)GameObject.Find("OutSide").transform.position).worldSpaceToGridSpace(Constants.BATTLE_MAP_GRID_SPACE);
    }

    public static Vector2 getOutsidePos()
    {
        return GameObject.Find("OutSide").transform.position;
    }

    private void init(BattleMapGameEntity entity)
    {
        if (entity == null)
        {

            // Without an entity, a fixed box from (0,0) to (5,5) with its entrance at the origin
            // is used.
            lowerLeft = new Point(0, 0);
            topRight = new Point(5, 5);
            entranceCell = new Point(0, 0);
        }
        else
        {

            lowerLeft = entity.cell;
            // Only the lower-left is moved up two rows, while the top-right is cell plus size:
            // cell (10,4) at 3 by 3 gives (10,6) to (13,7).
            lowerLeft.y += 2;
            topRight = entity.cell + new Point(entity.width, entity.height);
            entranceCell = entity.getCenterCell();
            // The center cell is passed by ref, so the nav grid adjusts it in place for the
            // entity's collision width and height.
            entity.battleMap.map.navGrid.fixCellGivenPos(ref entranceCell, entity.cellsCollW, entity.cellsCollH);
        }

    }
}
