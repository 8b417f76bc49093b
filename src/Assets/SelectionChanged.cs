/// <summary>
/// Callback signature taking one bool, isSelectionInEquipment, and returning nothing.
/// </summary>
public delegate void SelectionChanged(bool isSelectionInEquipment);
