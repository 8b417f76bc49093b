// Cell bounds inside a grid: x in [fromLeft, toRight), y in [fromBottom, toTop).
public class LimitSpace
{
    public int fromLeft;
    public int fromBottom;
    public int toRight;
    public int toTop;

    public LimitSpace(int fromLeft, int fromBottom, int toRight, int toTop)
    {
        this.fromLeft = fromLeft;
        this.fromBottom = fromBottom;
        this.toRight = toRight;
        this.toTop = toTop;
    }
}
