/*
 * Spawns units while fingers hold inside a rectangular area. It keeps per-finger arrays indexed by
 * the touch buttonId, so every buttonId must be below _maxFingers. A press inside the area enables
 * Update and arms a delay of _timeToBeginSpawn; Update counts it down by battleDt. At the first
 * expiry beginSpawn spawns a unit, and after that one unit is spawned every _frequencySpawnUnit.
 * Releasing before repeat spawning starts spawns a single unit, unless a pan disabled the area.
 */
using GarnoVik.Game;
using GarnoVik.Common.Extensions;
using UnityEngine;
using GarnoVik.Common;
using GarnoVik.Common.Pathfinding.map.entity.mask;
using GarnoVik.Common.Pathfinding.map.grid.pathfinders;
using GarnoVik.Common.Pathfinding.map.entity;

public class TouchOnUnitSpawnArea : TouchDelegate
{
    public Vector2 _sizeTrigger;


    public Transform _botLeft;
    public Transform _topRight;
    public int _maxFingers;

    public float _sensibilityMovement;
    public float _sensibilityZoom;

    public float _timeToBeginSpawn = 1;
    public float _frequencySpawnUnit = 0.1f;

    private bool _enable = false;
    private GameTriggerRegionRectangle _spawnArea;

    private int _finger = 0;
    private int _fingerNoUsed = 0;
    
    private float[] _timeStamps = null;
    
    private bool _anySpawning = false;
    private bool[] _spawning = null;
    private bool[] _touching = null;
    private Vector3[] _touchPosition = null;


    public TouchOnUnitSpawnArea() : base()
    {

    }

    private void Start()
    {
        // The corner markers are turned into the region and then destroyed, so Start must run
        // before any touch arrives.
        _spawnArea = new GameTriggerRegionRectangle(_botLeft.position, _topRight.position);
        GameObject.Destroy(_botLeft.gameObject);
        GameObject.Destroy(_topRight.gameObject);

        _touchPosition = new Vector3[_maxFingers];
        _timeStamps = new float[_maxFingers];
        _spawning = new bool[_maxFingers];
        _touching = new bool[_maxFingers];
    }

    public override void init()
    {
        base.init();
        finishAllSpawn();
    }

    public override bool onTouchBegan(TouchData[] touch, TouchController.TouchState state, int numberTouches)
    {
        for (_finger = 0; _finger < numberTouches; _finger++)
        {
            if (touch[_finger].phase != TouchData.TouchPhase.Began)
                continue;
            _touching[touch[_finger].buttonId] = true;
            _touchPosition[touch[_finger].buttonId] = UnityEngine.Camera.main.ScreenToWorldPoint(touch[_finger].position);
            // A touch outside the area is still tracked but gets no timer, so it never spawns.
            if(_spawnArea.isTouching(_touchPosition[touch[_finger].buttonId], 0) == true)
            {
                setEnable(true);
                _timeStamps[touch[_finger].buttonId] = _timeToBeginSpawn;
            }
        }
        

        // True only once repeat spawning has started, not at the moment of the press.
        return _anySpawning;
    }
    public override bool onTouchMoved(TouchData[] touch, TouchController.TouchState state, int numberTouches)
    {
        for (_finger = 0; _finger < _maxFingers; _finger++)
        {
            // Slots from numberTouches upward are marked as no longer touching.
            if (_finger >= numberTouches)
            {
                _touching[_finger] = false;
            }
        }

        for (_finger = 0; _finger < numberTouches; _finger++)
        {
            if (touch[_finger].phase != TouchData.TouchPhase.Moved)
                continue;
            _touchPosition[touch[_finger].buttonId] = UnityEngine.Camera.main.ScreenToWorldPoint(touch[_finger].position);
            _touching[touch[_finger].buttonId] = true;

            // A pan before any finger started repeat spawning cancels that finger's pending spawn.
            if (!_anySpawning && TouchController.Instance.getState() == TouchController.TouchState.MOVING)
            {
                finishSpawn(_finger, true);
            }
            else
            {
                _touchPosition[touch[_finger].buttonId] = UnityEngine.Camera.main.ScreenToWorldPoint(touch[_finger].position);
                _touching[touch[_finger].buttonId] = true;
            }
        }
        return _anySpawning;
    }
    public override bool onTouchReleased(TouchData[] touch, TouchController.TouchState state, int numberTouches)
    {
        if(TouchController.Instance.getState() == TouchController.TouchState.MOVING)
        {
            // Disabling here makes finishSpawn cancel below, so a pan that ends does not spawn a
            // tap unit.
            _enable = false;
        }
        bool anySpawnRegistered = false;
        for (_finger = 0; _finger < numberTouches; _finger++)
        {
            if (touch[_finger].phase != TouchData.TouchPhase.Release)
                continue;
            // If still enabled and the finger had not started repeat spawning, finishSpawn spawns
            // one unit for the tap.
            anySpawnRegistered |= finishSpawn(touch[_finger].buttonId, !_enable);
            // Cleared only after finishSpawn, because spawnUnit's checkContinueSpawning would
            // otherwise cancel the tap spawn.
            _touching[touch[_finger].buttonId] = false;
            
        }
        
        // True if other fingers are still spawning or if this release ended a finger's repeat
        // spawning.
        return _anySpawning || anySpawnRegistered;
    }


    public void beginSpawn(int finger)
    {
        _spawning[finger] = true;

        _anySpawning = true;
        spawnUnit(finger);
    }

    public void finishAllSpawn()
    {
        for (int i = 0; i < _maxFingers; i++)
        {
            finishSpawn(i, true);
        }
        setEnable(false);
    }

    /// <summary>
    /// Returns whether the finger was repeat spawning; the null check covers calls made before
    /// Start.
    /// </summary>
    public bool finishSpawn(int finger, bool cancel = false)
    {
        if (_spawning == null)
        {
            return false;
        }

        if (cancel == false && _spawning[finger] == false)
        {
            spawnUnit(finger, cancel);
        }
        bool wasSpawning = _spawning[finger];
        _spawning[finger] = false;
        _timeStamps[finger] = 0;

        checkAnySpawning();
        return wasSpawning;
    }


    private bool canSpawn(int finger)
    {
        if(_spawnArea.isTouching(_touchPosition[finger], 0) == true)
        {
            return true;
        }
        return false;
    }
    /// <summary>
    /// A lifted finger ends its spawning without spawning.
    /// </summary>
    private bool checkContinueSpawning(int finger)
    {
        if(_touching[finger] == false)
        {
            finishSpawn(finger, true);
            return false;
        }
        return true;
    }

    /// <summary>
    /// The timer rearms even when the finger is outside the area, so spawning resumes if it slides
    /// back in.
    /// </summary>
    public void spawnUnit(int finger, bool cancel = false)
    {
        if(!checkContinueSpawning(finger))
        {
            return;
        }
        
        if (canSpawn(finger))
        {
            Point pivot = GridExtensions.worldSpaceToGridSpace(_touchPosition[finger], Constants.BATTLE_MAP_GRID_SPACE);

            BattleMap.Instance.tryToSpawnUnit(pivot);
        }
        if (!cancel)
        {
            _timeStamps[finger] = _frequencySpawnUnit;
        }
        
    }

    void Update()
    {
        if (!_enable)
            return;

        _fingerNoUsed = 0;
        for (_finger = 0; _finger < _maxFingers; _finger++)
        {
            if (_timeStamps[_finger] > 0)
            {
                // Counts down in battle time. For example, with the defaults of 1 and 0.1, a held
                // finger waits one second and then spawns about every tenth of a second.
                _timeStamps[_finger] -= SingletonEntity<GlobalTimePlanner>.Instance.battleDt;
                if (_spawning[_finger] == false)
                {
                    if (_timeStamps[_finger] <= 0)
                    {
                        beginSpawn(_finger);
                    }
                }
                else
                {
                    if (_timeStamps[_finger] <= 0)
                    {
                        // Reset to 0 before spawnUnit rearms it with _frequencySpawnUnit.
                        _timeStamps[_finger] = 0;
                        spawnUnit(_finger);
                    }
                }
            }
            else
            {
                _fingerNoUsed++;
            }

            // Only true once every slot is idle, which turns Update off until the next press
            // inside the area.
            if (_fingerNoUsed >= _maxFingers)
            {
                setEnable(false);
            }
        }
    }

    public void setEnable(bool enable)
    {
        _enable = enable;
        // Clears _anySpawning but leaves the per-finger _spawning flags untouched.
        if (_enable == false)
        {
            _anySpawning = false;
        }
    }

    public void checkAnySpawning()
    {
        _anySpawning = false;
        // Stops at the first finger that is still spawning.
        for (int i = 0; i < _maxFingers && !_anySpawning; i++)
        {
            _anySpawning |= _spawning[i];
        }
    }

}
