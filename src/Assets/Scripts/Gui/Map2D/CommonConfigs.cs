// Sorting orders shared by the big-map sprites.
public static class CommonConfigs
{
    // Fixed orders for sprites drawn inside one node prefab: background first, atlas art above it.
    public enum Layers
    {
        prefered_background = 0,
        prefered_atlas = 1
    }

    // Steps inside the 23 orders that TileUtils gives each big-map row, so a node's overlays stay above its art
    // and below the next row.
    public enum layer23PixelFakeSteps
    {
        towerCircle = 4,
        resty23_y1 = 16
    }
}
