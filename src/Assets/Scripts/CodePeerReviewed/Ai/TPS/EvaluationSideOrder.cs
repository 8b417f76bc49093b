/// <summary>
/// Holds, for each of the eight Side values, a fixed order of all eight sides. Each order starts
/// with that side, then its nearest neighbours, and ends with the opposite side. Every array lists
/// each side exactly once. Edge sides first take their two adjoining corners, then the two
/// perpendicular edges, then the two far corners. Corner sides first take their two adjoining
/// edges, then the two corners sharing one of those edges, then the two far edges.
/// </summary>
public static class EvaluationSideOrder
{
    /// <summary>
    /// From bottom, the corners touching the bottom edge come before left and right, and top, the
    /// opposite edge, comes last.
    /// </summary>
    public static readonly Side[] bottomSideOrder =
    {
        Side.bottom_side,
        Side.bottom_left_side,
        Side.bottom_right_side,
        Side.left_side,
        Side.right_side,
        Side.top_left_side,
        Side.top_right_side,
        Side.top_side,
    };


    /// <summary>
    /// Mirrors the bottom order turned onto the left edge, ending with right_side, the opposite
    /// edge.
    /// </summary>
    public static readonly Side[] leftSideOrder =
    {
        Side.left_side,
        Side.bottom_left_side,
        Side.top_left_side,
        Side.top_side,
        Side.bottom_side,
        Side.top_right_side,
        Side.bottom_right_side,
        Side.right_side,
    };

    public static readonly Side[] rightSideOrder =
    {
        Side.right_side,
        Side.bottom_right_side,
        Side.top_right_side,
        Side.top_side,
        Side.bottom_side,
        Side.top_left_side,
        Side.bottom_left_side,
        Side.left_side,
    };

    public static readonly Side[] topSideOrder =
    {
        Side.top_side,
        Side.top_left_side,
        Side.top_right_side,
        Side.left_side,
        Side.right_side,
        Side.bottom_left_side,
        Side.bottom_right_side,
        Side.bottom_side,
    };


    /// <summary>
    /// From the bottom-left corner, top_left and bottom_right come next, as each shares an edge
    /// with it, and top_right, the opposite corner, comes last.
    /// </summary>
    public static readonly Side[] bottomLeftOrder =
    {
        Side.bottom_left_side,
        Side.bottom_side,
        Side.left_side,
        Side.top_left_side,
        Side.bottom_right_side,
        Side.top_side,
        Side.right_side,
        Side.top_right_side,
    };

    public static readonly Side[] bottomRightOrder =
    {
        Side.bottom_right_side,
        Side.right_side,
        Side.bottom_side,
        Side.bottom_left_side,
        Side.top_right_side,
        Side.left_side,
        Side.top_side,
        Side.top_left_side,
    };

    public static readonly Side[] topRightOrder =
    {
        Side.top_right_side,
        Side.right_side,
        Side.top_side,
        Side.top_left_side,
        Side.bottom_right_side,
        Side.left_side,
        Side.bottom_side,
        Side.bottom_left_side,
    };

    /// <summary>
    /// Same pattern for the top-left corner: left and top first, then top_right and bottom_left,
    /// with bottom_right last.
    /// </summary>
    public static readonly Side[] topLeftOrder =
    {
        Side.top_left_side,
        Side.left_side,
        Side.top_side,
        Side.top_right_side,
        Side.bottom_left_side,
        Side.right_side,
        Side.bottom_side,
        Side.bottom_right_side,
    };
}
