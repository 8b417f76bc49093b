/*
 * Grid-placed map entity that keeps its cell, footprint size, bounding radius and scale in step
 * with its world position. updateCellFromPos and updatePosFromCell convert between cell and
 * position through a GridSpace, and the second also moves the transform. updateCenter derives the
 * centre point and centre cell from the current cell, position and footprint, so it must run again
 * after either of those changes.
 */
using UnityEngine;

public class MapGameEntity : BaseGameEntity
{
	public Point cell;
	public Point centerCell;
	

	public int width;
	public int height;

	public int cellsCollW;
	public int cellsCollH;
	
	protected float boundingRadius;

	protected Vector2 scale;
	protected Vector2 center;

	public MapGameEntity() {}

	protected void setBounds(int cWidth, int cHeight, int width, int height)
	{ 
		cellsCollW = cWidth;
		cellsCollH = cHeight;
		this.width = width;
		this.height = height;
	}

	/// <summary>
	/// Copies x and y into the existing cell field rather than replacing it; the int overload does
	/// the same.
	/// </summary>
	public virtual void setCell(Point newCell)
	{
		this.cell.x = newCell.x;
		this.cell.y = newCell.y;
	}

	public void setCell(int x, int y)
	{
		this.cell.x = x;
		this.cell.y = y;
	}

	public Point getCell()
	{
		return (this.cell);
	}

	public void updateCellFromPos(GridSpace gridSpace)
	{
		GridExtensions.updateCell(position, ref cell, gridSpace);
	}

	/// <summary>
	/// Position is recomputed from the cell first and then pushed to the transform, so the rendered
	/// object follows the grid cell.
	/// </summary>
	public void updatePosFromCell(GridSpace gridSpace)
	{
		GridExtensions.updatePos(ref this.position, this.cell, gridSpace);
		CSTransform.setPosition(this.myTransform, this.position);
	}

	public bool isAtCell(Point cellOther)
	{
		return this.cell == cellOther;
	}

	public float getBoundingRadius() { return (this.boundingRadius); }
	public void setBoundingRadius(float r) {this.boundingRadius = r; }

	public Vector2 getScale()
	{
		return scale;
	}
	
	/// <summary>
	/// Rescales the bounding radius by the ratio of the new and old largest scale components. For
	/// example, radius 2 at scale (1,1) becomes 6 after setScale((2,3)).
	/// </summary>
	public void setScale(Vector2 val)
	{
		boundingRadius *= Mathf.Max(val.x, val.y)  / Mathf.Max(scale.x, scale.y);
		scale = val;
	}
	
	/// <summary>
	/// Same rule with a uniform scale: radius 2 at scale (1,2) becomes 3 after setScale(3).
	/// </summary>
	public void setScale(float val)
	{
		boundingRadius *= val / Mathf.Max(scale.x, scale.y);
		scale = new Vector2(val, val);
		
	}

	public virtual Vector2 getCenter() {
		throw new UnityException("This method should be abstract MapGameEntity::getCenter()");
	}

	public virtual Point getCenterCell()
	{
		return (centerCell);
	}

	/// <summary>
	/// width / 2 and height / 2 are integer divisions, so a footprint of 5 by 3 gives a centre cell
	/// offset of (2,1).
	/// </summary>
	public void updateCenter()
	{
		int width = getWidth();
		int height = getHeight();
			
        Vector2 toCenter = TileUtils.convertCellInUnitDist(new Point(width / 2, 0));
		center = getPos() + toCenter - new Vector2(0.1375f, 0f);

		centerCell = cell + new Point(width / 2, height / 2);
	}

	public int getWidth() { return width; }

	public int getHeight() { return height; }

    public override void render() 
    {
        base.render();
    }
}
