/// <summary>
/// Writes a unit's collision footprint into the map's NavGrid. updateTIDs marks the cells it leaves
/// as passable, then its new cells as unit-occupied, in that order so overlapping cells end up
/// occupied; setTidAtCell writes any TID.
/// </summary>
public class EntityCellSystem
{
    public TID currentTid;
    private Unit owner;
    private NavGrid grid;
    public EntityCellSystem(Unit owner, TID currentTid)
    {
        this.owner = owner;
        this.grid = owner.battleMap.map.getNavGrid();
        this.currentTid = currentTid;
    }

    public void updateTIDs(Point sourceCell, Point destinationCell)
    {
        grid.setValuesAtCells(sourceCell.x, sourceCell.y, owner.cellsCollW, owner.cellsCollH, (int)TID.TID_PASSABLE);
        grid.setValuesAtCells(destinationCell.x, destinationCell.y, owner.cellsCollW, owner.cellsCollH, (int)TID.TID_UNIT);
    }

    public void setTidAtCell(Point cell, TID tid)
    {
        grid.setValuesAtCells(cell.x, cell.y, owner.cellsCollW, owner.cellsCollH, (int)tid);
    }

}
