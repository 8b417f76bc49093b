// Placement of a grid in world space: origin, lower-left corner, tile size and cell counts.
public class GridSpace
{
    public TID tid;
    public float startX;
    public float startY;
    public float lowerLeftX;
    public float lowerLeftY;
    public float tileSizeX;
    public float tileSizeY;
    public int numCols;
    public int numRows;

    public GridSpace(TID tid, float startX, float startY, float lowerLeftX, float lowerLeftY, float tileSizeX, float tileSizeY, int numCols, int numRows)
    {
        this.tid = tid;
        this.startX = startX;
        this.startY = startY;
        this.lowerLeftX = lowerLeftX;
        this.lowerLeftY = lowerLeftY;
        this.tileSizeX = tileSizeX;
        this.tileSizeY = tileSizeY;
        this.numCols = numCols;
        this.numRows = numRows;
    }
}
