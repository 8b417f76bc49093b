using UnityEngine;

// The map editor's resource counter sits in the debug menu bar; clicks inside that (taller) bar are not edits of the map.
public class BattleMapEditorResourceCounter
{
    public static Rect menuBarRectExtraHeight
    {
        get { return GUIDebugMenu.menuBarRectExtraHeight; }
    }
}
