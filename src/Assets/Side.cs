// Summary:
//     side of bounding box
public enum Side : short
{
    // Summary:
    //     left side
    left_side = 0x2,
    //
    // Summary:
    //     right side
    right_side = 0x4,
    //
    // Summary:
    //     top side
    top_side = 0x8,
    //
    // Summary:
    //     bottom side
    bottom_side = 0x10,
    //
    // Summary:
    //     bottom left side
    bottom_left_side = 0x20,
    //
    // Summary:
    //     bottom right side
    bottom_right_side = 0x40,
    //
    // Summary:
    //     top right side
    top_right_side = 0x80,
    //
    // Summary:
    //     top left side
    top_left_side = 0x100,
    //
    // Summary:
    //     all sides
    all_sides = left_side | right_side | top_side | bottom_side | bottom_left_side | bottom_right_side | top_right_side | top_left_side
}
