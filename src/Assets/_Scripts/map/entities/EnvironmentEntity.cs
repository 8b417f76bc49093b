/*
 * Manages an environment object on the battle map whose footprint is split into four quadrants,
 * each of which may or may not block cells. init places the object from its EnvironmentModel and
 * cell and marks it alive. setEntityState supplies the piece's edge or corner state, which
 * needToBlockArea reads. calculateOffsetPivotToCell supplies the offset that getBlockingPivotCell
 * adds to the cell. getBlockArea turns a quadrant into a lower-left cell and a size.
 */
using UnityEngine;
using SimpleJSON;

public class EnvironmentEntity : BattleMapGameEntity
{
    /// <summary>
    /// Supplies Width, Height, block size and TID. Every method below dereferences it, so init must
    /// run first.
    /// </summary>
    public EnvironmentModel envModel;
    /// <summary>
    /// Says which edges or corners of a larger arrangement this piece forms; needToBlockArea
    /// decides the blocked quadrants from it.
    /// </summary>
    public EntityProcessor.EntityState entityState;

    /// <summary>
    /// Set only by calculateOffsetPivotToCell, so getBlockingPivotCell depends on that call having
    /// run.
    /// </summary>
    private Point _offsetFromPivotCell;

    /// <summary>
    /// Centres the block inside the footprint using integer halves. For example, Width 8 and block
    /// size x of 2 give setX = 4 - 1 = 3.
    /// </summary>
    public void calculateOffsetPivotToCell()
    {
        int setX = (envModel.Width / 2) - (envModel.getBlockSize().x / 2);
        int setY = (envModel.Height / 2) - (envModel.getBlockSize().y / 2);
        _offsetFromPivotCell = new Point(setX, setY);
    }

    public Point getBlockingPivotCell()
    {
        return cell + _offsetFromPivotCell;
    }

    /// <summary>
    /// A quadrant blocks when the state names an edge bordering it or one of the listed corners.
    /// For example, Top_Left_Corner blocks BottomLeft, TopLeft and TopRight but not BottomRight,
    /// while Left blocks only the two left quadrants.
    /// </summary>
    public bool needToBlockArea(EnvEntityArea area)
    {
        bool blockIt = false;

        switch (area)
        {
            case EnvEntityArea.BottomLeft:
                blockIt = entityState == EntityProcessor.EntityState.Bottom
                    || entityState == EntityProcessor.EntityState.Left
                    || entityState == EntityProcessor.EntityState.Top_Left_Corner
                    || entityState == EntityProcessor.EntityState.Bottom_Left_Corner
                    || entityState == EntityProcessor.EntityState.Bottom_Left_Diagonal_Corner
                    || entityState == EntityProcessor.EntityState.Bottom_Left_Point_Corner
                    || entityState == EntityProcessor.EntityState.Bottom_Right_Corner;
                break;
            case EnvEntityArea.TopLeft:
                blockIt = entityState == EntityProcessor.EntityState.Top
                    || entityState == EntityProcessor.EntityState.Left
                    || entityState == EntityProcessor.EntityState.Bottom_Left_Corner
                    || entityState == EntityProcessor.EntityState.Top_Left_Corner
                    || entityState == EntityProcessor.EntityState.Top_Left_Diagonal_Corner
                    || entityState == EntityProcessor.EntityState.Top_Left_Point_Corner
                    || entityState == EntityProcessor.EntityState.Top_Right_Corner;
                break;
            case EnvEntityArea.BottomRight:
                blockIt = entityState == EntityProcessor.EntityState.Bottom
                    || entityState == EntityProcessor.EntityState.Right
                    || entityState == EntityProcessor.EntityState.Top_Right_Corner
                    || entityState == EntityProcessor.EntityState.Bottom_Right_Corner
                    || entityState == EntityProcessor.EntityState.Bottom_Right_Diagonal_Corner
                    || entityState == EntityProcessor.EntityState.Bottom_Right_Point_Corner
                    || entityState == EntityProcessor.EntityState.Bottom_Left_Corner;
                break;
            case EnvEntityArea.TopRight:
                blockIt = entityState == EntityProcessor.EntityState.Top
                    || entityState == EntityProcessor.EntityState.Right
                    || entityState == EntityProcessor.EntityState.Bottom_Right_Corner
                    || entityState == EntityProcessor.EntityState.Top_Right_Corner
                    || entityState == EntityProcessor.EntityState.Top_Right_Diagonal_Corner
                    || entityState == EntityProcessor.EntityState.Top_Right_Point_Corner
                    || entityState == EntityProcessor.EntityState.Top_Left_Corner;
                break;
        }

        // Check for special cases where it will always be true
        blockIt |= (envModel.TID == TID.TID_ENV_WATER
            || entityState == EntityProcessor.EntityState.None
            || entityState == EntityProcessor.EntityState.Top_Bottom
            || entityState == EntityProcessor.EntityState.Left_Right
            || entityState == EntityProcessor.EntityState.Top_U
            || entityState == EntityProcessor.EntityState.Bottom_U
            || entityState == EntityProcessor.EntityState.Left_U
            || entityState == EntityProcessor.EntityState.Right_U);

        // Water, None, Top_Bottom, Left_Right and the four U states are OR-ed in after the switch,
        // so they block every quadrant. An area of Size matches no case and depends on them alone.
        return blockIt;
    }

    /// <summary>
    /// Treats cell as the footprint's lower-left cell and gives each quadrant half the width and
    /// height. For example, cell (10,20) with Width 8 and Height 6 yields size (4,3), and TopRight
    /// starts at (14,23). With area Size, only size is written.
    /// </summary>
    public void getBlockArea(EnvEntityArea area, ref Point lowerLeft, ref Point size)
    {
        int leftMostCellX = cell.x;
        int bottomMostCellY = cell.y;

        int theWidth = envModel.Width;
        int theHeight = envModel.Height;

        int halfWidth = theWidth / 2;
        int halfHeight = theHeight / 2;

        int originalX = leftMostCellX;
        int originalY = bottomMostCellY;

        size.set(halfWidth, halfHeight);

        switch (area)
        {
            case EnvEntityArea.BottomLeft:
                lowerLeft.set(originalX, originalY);
                break;
            case EnvEntityArea.TopLeft:
                lowerLeft.set(originalX, originalY + halfHeight);
                break;
            case EnvEntityArea.BottomRight:
                lowerLeft.set(originalX + halfWidth, originalY);
                break;
            case EnvEntityArea.TopRight:
                lowerLeft.set(originalX + halfWidth, originalY + halfHeight);
                break;
        }
    }

    /// <summary>
    /// setCell runs before updatePosFromCell and updateCenter, which work from the stored cell.
    /// Bounds take both the Env and plain sizes from the model.
    /// </summary>
    public virtual bool init(BattleMap world, EnvironmentModel envModel, Team team, Point cell, int id)
    {
        init(id, world);
        setBounds(envModel.EnvWidth, envModel.EnvHeight, envModel.Width, envModel.Height);
        this.envModel = envModel;
       
        setCell(cell);
		updatePosFromCell(Constants.BATTLE_MAP_GRID_SPACE);
		updateCenter();
		// A quarter of the larger side in world units. Width 8 and Height 6 give 8 ×
		// BATTLE_MAP_TILE_SIZE_X × 0.25, which is two tile widths.
		boundingRadius = Mathf.Max(envModel.Width, envModel.Height) * Constants.BATTLE_MAP_TILE_SIZE_X * 0.25f;
        
        state = Status.alive;

		return true;
    }

    public void setEntityState(EntityProcessor.EntityState entityState)
    {
        this.entityState = entityState;
    }

    public override Vector2 getCenter()
    {
        return center;
    }

    /// <summary>
    /// Both model getters return envModel, so the same object serves as common model and effect
    /// model.
    /// </summary>
    public override ICommonModel getCommonModel()
    {
        return envModel;
    }

    public override ICommonEffectModel getCommonEffectModel()
    {
        return envModel;
    }

    /// <summary>
    /// Quadrants map to 0–3. Size equals 4, the quadrant count, and is not an area.
    /// </summary>
    public enum EnvEntityArea
    {
        BottomLeft = 0, BottomRight, TopLeft, TopRight, Size
    }
	
}
