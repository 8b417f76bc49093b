// Categories of active items; SIZE is their count. The names are ItemModel.ItemCategory in capitals.
public enum EItemCategory
{
    UNITS,
    BUILDINGS,
    SIZE,
}
