// Kinds of big-map area (sector rules mark volcano sectors with IsVolcano); the map editor lists them.
public enum AreaType
{
    Normal,
    Volcano
}
