/*
 * Casts a spell at the point where a tap is released, unless the camera panned during the touch. A
 * press records the world position and clears the pan flag; each move updates the position and
 * sets the flag when the controller is in MOVING. The release converts the last position to
 * BATTLE_MAP_GRID_SPACE and asks BattleMap to spawn the spell there. No handler consumes the
 * touch.
 */
using GarnoVik.Game;
using GarnoVik.Common.Extensions;
using GarnoVik.Common;
using UnityEngine;
using GarnoVik.Common.Pathfinding.map.entity.mask;
using GarnoVik.Common.Pathfinding.map.grid.pathfinders;

public class TouchOnSpells : TouchDelegate
{
    private Vector3 _touchWorldPos;
    private bool _cameraMoved = false;
    public TouchOnSpells()
        : base()
    {

    }

    private void Start()
    {
        _touchWorldPos = Vector3.zero;
    }


    public override bool onTouchBegan(TouchData[] touch, TouchController.TouchState state, int numberTouches)
    {
        _touchWorldPos = UnityEngine.Camera.main.ScreenToWorldPoint(touch[0].position);

        setCameraMoved(false);
        return false;
    }

    public override bool onTouchMoved(TouchData[] touch, TouchController.TouchState state, int numberTouches)
    {
        _touchWorldPos = UnityEngine.Camera.main.ScreenToWorldPoint(touch[0].position);
        // Reads the controller's current state rather than the state parameter.
        if (TouchController.Instance.getState() == TouchController.TouchState.MOVING)
        {
            setCameraMoved(true);
        }
        return false;
    }

    public override bool onTouchReleased(TouchData[] touch, TouchController.TouchState state, int numberTouches)
    {
        // Once a pan is detected, the flag stays set until the next press, so the touch never
        // casts.
        if (!cameraMoved())
        {
            castSpell();
        }
        return false;
    }

    public void castSpell()
    {
        Point _touchClickGridPos = GridExtensions.worldSpaceToGridSpace(_touchWorldPos, Constants.BATTLE_MAP_GRID_SPACE);
        BattleMap.Instance.tryToSpawnSpell(_touchClickGridPos);
    }

    public void setCameraMoved(bool moved)
    {
        _cameraMoved = moved;
    }
    public bool cameraMoved()
    {
        return _cameraMoved;
    }
}
