// Debug switches of the game, set in the inspector or toggled by the debug keys and menu; all off by default.
using UnityEngine;

public class DebugConstants : Singleton<DebugConstants>
{
    [Header("GUI")]
    public bool drawGUI = false;
    public bool hideGUI = false;
    public bool useNewEventSystem = false;

    [Header("Battle")]
    public bool debugMana = false;
    public bool drawTriggers = false;
    public bool drawUnitPaths = false;
    public bool drawBuildingsAttackRange = false;
    public bool drawBuildingsProjBezCurve = false;

    [Header("Tactical points")]
    public bool drawTacticalPoints = false;
    public bool drawTacticalBuildingsPoints = false;
    public bool drawTacticalBuildingsPointsWalls = false;
    public bool drawTacticalDefUnitsPoints = false;
    public bool drawTacticalAttUnitsPoints = false;
    public bool drawBuildingTacticalPointsIDs = false;
    public bool drawBuildingTacticalPointsNormIndexes = false;
    public bool drawUnitsTacticalPointsIDs = false;
    public bool drawUnitsTacticalPointsNormIndexes = false;

    // Combat combination shown by the tactical point drawing; 0 shows every one.
    public int ownerSize = 0;
    public int ownerRange = 0;
    public int targetSize = 0;
}
