/*
 * Drives an orthographic camera from touches: one finger pans, two fingers pinch-zoom around their
 * midpoint, and lifting a panning finger leaves a decaying drift (inertia). The touch callbacks
 * route into calculateMovAndZoom, which writes a target position _finalPos and the camera size but
 * does not move the transform. Update then applies inertia, eases the transform toward _finalPos
 * and pulls the size back inside its bounds. Scripted moves, zooms and following run through flags
 * checked in Update, and while any of them is set, touch input is ignored. Target positions go
 * through checkLimits, which clamps to a rectangle outside the big map and to a diamond on it.
 */
using Server;
using UnityEngine;
using UnityEngine.UI;

public class TouchCameraInertiaTest : TouchDelegate
{
    private const string GRAPHIC_RAYCASTER_TAG = "GraphicRaycaster";
    public Vector2 _cameraCenterOffset;
    public float _sensibilityMovement;
    /// <summary>
    /// Lerp factor toward zero applied to the inertia each frame, so 0.7 keeps 30% of the remaining
    /// drift per frame.
    /// </summary>
    public float _inertiaSpeed = 0.7f;
    public float _inertiaTime = 0.3f;
    public float _sensibilityZoom;
    /// <summary>
    /// Absolute cap on orthographic size, recomputed in Awake. Here the min zoom names hold the
    /// larger sizes (further out) and _maxZoom the smaller one.
    /// </summary>
    public float _minMinZoom;
    public float _minZoom;
    public float _minZoomVillage;
    public float _minZoomBigMap;
    public float _maxZoom;
    public float _zoomMod;
    public float _zoomReleaseDiference;
    public float _zoomReleaseSpeed;
    private Transform _transform;
    private Camera _camera;
    private bool _moving;
    private bool _zoom;
    private float _orthographicSize;
    private int _inertiaIndex;
    /// <summary>
    /// Length of the ring buffer of recent one-finger pan steps that is averaged into the inertia
    /// on release.
    /// </summary>
    private int _inertiaMax = 5;
    private Vector3[] _inertiaValues;
    private Vector3 _inertiaVal;
    private bool _zoomEnabled = true;
    private CamLimit cameraMovLimits;
    private Vector2 _vectorZero;
    private bool _firstTick;
    private Vector3 oldTouchVector;
    private float oldTouchDistance;
    /// <summary>
    /// Time the current gesture started; movement within _timeToDetectTouch after it is filtered as
    /// finger jitter.
    /// </summary>
    private float _timeTostartToMove;
    private float _timeToDetectTouch;
    public float _timeToDetectTouchInVillage;
    public float _timeToDetectTouchInBattle;
    public float _distanceToDetechTouch;
    public float _distanceToDetechTouchInVillage;
    public float _distanceToDetechTouchInBattle;
    public float _distanceToSwipe;
    public float _distanceToSwipe2FingerInVillage;
    public float _distanceToSwipe2FingerInBattle;
    private float _distanceToSwipe2Finger;
    public float _distanceToZoomInVillage;
    public float _distanceToZoomInBattle;
    private float _distanceToZoom;
    private bool _first;
    private Vector3 _tempPosition;
    private float _tempZoom;
    /// <summary>
    /// Target position the transform eases toward in move(); touches, inertia and transitions write
    /// it, mostly through checkLimits.
    /// </summary>
    private Vector3 _finalPos;
    private Vector3 _vector3Zero;
    private bool _movingToPos;
    private float _timeStampMovement;
    private Vector3 _movementOrigin;
    private Vector3 _movementDestination;
    private float _movementTotalTime;
    private bool _zoomingToZoom;
    private float _timeStampZooming;
    private float _zoomOrigin;
    private float _zoomDestination;
    private float _zoomTotalTime;
    private bool _zoomingSpeed;
    private float _zoomSpeed;
    private bool _following;
    private Transform _followingElemnt;
    private bool _inBigMap;
    public event OrtographicSizeChanged OnOrtographicSizeChanged;

    private void Awake()
    {
        _transform = transform;
        _vector3Zero = Vector3.zero;
        cameraMovLimits = GameObject.Find("Limits").GetComponent<CamLimit>();
        _inertiaValues = new Vector3[_inertiaMax];
        for (int i = 0; i < _inertiaMax; i++)
        {
            _inertiaValues[i] = _vector3Zero;
        }

        _camera = GetComponent<Camera>();
        GameObject touchOnBattleMapEntity = GameObject.Find("TouchOnBattleMapEntity");

        // Size at which the visible width 2 * size * aspect equals the width of the limits
        // rectangle. For example, limits x from -10 to 30 and aspect 2 give 40 * 0.5 / 2 = 10, and
        // the view is 2 * 10 * 2 = 40 wide.
        _minMinZoom = (cameraMovLimits._limitTopRight.x - cameraMovLimits._limitBotLeft.x) * .5f / _camera.aspect;
        _minZoom = -2 + _minMinZoom;
        _minZoom = _minMinZoom;
        // A nonzero _fixMinZoom overrides the computed value here, but init later replaces
        // _minZoom with the village or big-map value.
        if (_fixMinZoom != 0)
        {
            _minZoom = _fixMinZoom;
        }

        _zoomReleaseDiference = 0;
        resetPositionAndZoom();
        Camera.main.eventMask = ~Camera.main.cullingMask; // nobody can hit the camera
    }

    public override void init()
    {
        base.init();
        if (_transform != null)
        {
            resetPositionAndZoom();
        }

        // Battle or replay scenes and village scenes use separate detection time and distance
        // thresholds for the jitter filter in calculateMovAndZoom.
        if (Singleton<SceneManager>.Instance.isAttackOrReplay())
        {
            _timeToDetectTouch = _timeToDetectTouchInBattle;
            _distanceToZoom = _distanceToZoomInBattle;
            _distanceToSwipe2Finger = _distanceToSwipe2FingerInBattle;
            _distanceToDetechTouch = _distanceToDetechTouchInBattle;
        }
        else
        {
            _timeToDetectTouch = _timeToDetectTouchInVillage;
            _distanceToZoom = _distanceToZoomInVillage;
            _distanceToSwipe2Finger = _distanceToSwipe2FingerInVillage;
            _distanceToDetechTouch = _distanceToDetechTouchInVillage;
        }

        if (Singleton<SceneManager>.Instance.isBigMapScene())
        {
            _minZoom = _minZoomBigMap;
        }
        else
        {
            _minZoom = _minZoomVillage;
        }

        // The same handler is hooked to three scene-loaded events, so after any of these loads
        // Update skips one frame and the big-map flag is refreshed.
        Singleton<SceneManager>.Instance.OnBattleMapSceneWasLoaded += onBattleMapLoaded;
        Singleton<SceneManager>.Instance.OnMapSceneWasLoaded += onBattleMapLoaded;
        Singleton<SceneManager>.Instance.OnQuestGuySceneWasLoaded += onBattleMapLoaded;
    }

    private void onBattleMapLoaded()
    {
        _firstTick = false;
        _inBigMap = Singleton<SceneManager>.Instance.isBigMapScene();
    }

    public override bool onTouchBegan(TouchData[] touch, TouchController.TouchState state, int numberTouches)
    {
        // While a building is being moved the camera ignores the touch and reports it as
        // unhandled.
        if (Singleton<TouchController>.Instance.getState() != TouchController.TouchState.MOVING_BUILDING)
        {
            return calculateMovAndZoom(touch, numberTouches);
        }

        return false;
    }
		
    public override bool onTouchMoved(TouchData[] touch, TouchController.TouchState state, int numberTouches)
    {
        if (Singleton<TouchController>.Instance.getState() != TouchController.TouchState.MOVING_BUILDING)
        {
            return calculateMovAndZoom(touch, numberTouches);
        }

        return false;
    }

    public override bool onTouchReleased(TouchData[] touch, TouchController.TouchState state, int numberTouches)
    {
        if (Singleton<TouchController>.Instance.getState() != TouchController.TouchState.MOVING_BUILDING)
        {
            return calculateMovAndZoom(touch, numberTouches);
        }

        return false;
    }

    private bool _lastRaycasterState = false;

    public void setRayCasterObjectsActive(bool active)
    {
        // The last requested state is cached, so repeated calls with the same value skip the tag
        // search. Because the cache starts false, a first call with false does nothing.
        if (active != _lastRaycasterState)
        {
            _lastRaycasterState = active;
            GameObject[] objects = GameObject.FindGameObjectsWithTag(GRAPHIC_RAYCASTER_TAG);
            if (objects != null)
            {
                GraphicRaycaster raycasterComponent;
                for (int i = 0; i < objects.Length; i++)
                {
                    raycasterComponent = objects[i].GetComponent<GraphicRaycaster>();
                    if (raycasterComponent != null)
                    {
                        raycasterComponent.enabled = active;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns false except in the one-finger detection window, where it returns _moving.
    /// oldTouchPositions encodes the gesture: only slot 0 set means a pan, both set means a pinch,
    /// and both null means idle.
    /// </summary>
    public bool calculateMovAndZoom(TouchData[] touch, int numberTouches)
    {
        // Touches are dropped entirely while a scripted zoom, move or follow owns the camera.
        if (_zoomingSpeed || _zoomingToZoom || _movingToPos || _following)
        {
            return false;
        }

        if (numberTouches == 0)
        {
            resetVars();
        }
        else if (numberTouches == 1)
        {
            // A new pan baseline starts on a fresh touch, when no pan is in progress, or when a
            // pinch just dropped to one finger, so the pan does not jump from a stale position.
            if (touch[0].phase == TouchData.TouchPhase.Began || oldTouchPositions[0] == null || oldTouchPositions[1] != null)
            {
                for (int i = 0; i < _inertiaMax; i++)
                {
                    _inertiaValues[i] = _vector3Zero;
                }

                oldTouchPositions[0] = touch[0].position;
                oldTouchPositions[1] = null;
                _inertiaVal = _vector3Zero;
                _timeTostartToMove = Time.timeSinceLevelLoad;
                _finalPos = CSTransform.getPosition(_transform);
            }
            else if (touch[0].phase == TouchData.TouchPhase.Release)
            {
                // Lifting the finger returns the touch controller to its previous state, except
                // while a building is being created.
                if (Singleton<TouchController>.Instance.getState() != TouchController.TouchState.CREATING_BUILDING)
                {
                    Singleton<TouchController>.Instance.returnToLastState();
                }

                for (int i = 0; i < _inertiaMax; i++)
                {
                    _inertiaVal += _inertiaValues[i];
                    _inertiaValues[i] = _vector3Zero;
                }

                // The buffer is always divided by its full length, including zero slots. A short
                // flick that filled two slots with (1,1,0) yields (0.4,0.4,0).
                _inertiaVal /= _inertiaMax;

                resetVars();
            }
            else
            {
                Vector3 posActual = touch[0].position;
                // Converts the pixel delta to world units, since the screen height spans 2 *
                // orthographicSize. With size 5 and a 1000 px screen, 100 px of finger travel
                // gives 100 * 5 / 1000 * 2 = 1 world unit. The sign is reversed so that the map
                // follows the finger.
                Vector3 diff = (oldTouchPositions[0].Value - posActual) * _orthographicSize / _camera.pixelHeight * 2.0f;
                diff = _transform.TransformDirection(diff.x, diff.y, 0);
                bool change = false;
                if (!_moving)
                {
                    // delay interno para que detecte bien el mov por el tema de los dedos
                    if (Time.timeSinceLevelLoad - _timeTostartToMove < _timeToDetectTouch)
                    {
                        // Inside the window, small drift is ignored. The first larger step rebases
                        // the start point and marks the gesture as moving without shifting the
                        // camera yet.
                        if (diff.magnitude < _distanceToDetechTouch)
                        {
                            return _moving;
                        }

                        oldTouchPositions[0] = posActual;
                        _moving = true;
                        return _moving;
                    }
                    // delay externo para el dedo
                    if (!_first)
                    {
                        // After the window expires without movement, the first moved frame only
                        // rebases the start point, so the camera does not jump by the distance
                        // covered during the window.
                        _first = true;
                        oldTouchPositions[0] = posActual;
                        return _moving;
                    }

                    // Steps below _sensibilityMovement leave the baseline unchanged, so they
                    // accumulate until a later frame crosses the threshold.
                    change = diff.magnitude >= _sensibilityMovement;
                }
                else
                {
                    change = diff.magnitude >= _sensibilityMovement;
                }

                if (change)
                {
                    _moving = true;
                    _finalPos = checkLimits(_finalPos + diff);
                    Singleton<TouchController>.Instance.setState(TouchController.TouchState.MOVING, true);
                    oldTouchPositions[0] = posActual;
                }

                // Every step is stored in the inertia ring, including steps below the threshold
                // that did not move the camera, and the index wraps to 0 at _inertiaMax.
                _inertiaValues[_inertiaIndex++] = diff;
                if (_inertiaIndex == _inertiaMax)
                {
                    _inertiaIndex = 0;
                }
            }
        }
        else if (numberTouches == 2)
        {
            // Only when both fingers lift does the pinch end. Any inertia is cleared, so a pinch
            // never leaves a drift.
            if (touch[0].phase == TouchData.TouchPhase.Release && touch[1].phase == TouchData.TouchPhase.Release)
            {
                if (Singleton<TouchController>.Instance.getState() != TouchController.TouchState.CREATING_BUILDING)
                {
                    Singleton<TouchController>.Instance.returnToLastState();
                }

                _inertiaVal = _vector3Zero;
                for (int i = 0; i < _inertiaMax; i++)
                {
                    _inertiaValues[i] = _vector3Zero;
                }

                resetVars();
            }
            else
            {
                // primero el 2do para q no salte el detect del movimiento
                if (oldTouchPositions[1] == null || touch[0].phase == TouchData.TouchPhase.Began || touch[1].phase == TouchData.TouchPhase.Began)
                {
                    // Entering a pinch, or a second finger landing, sets both baselines and the
                    // scaled finger distance, clears inertia and restarts the detection window.
                    oldTouchPositions[0] = touch[0].position;
                    oldTouchPositions[1] = touch[1].position;
                    oldTouchVector = oldTouchPositions[0].Value - oldTouchPositions[1].Value;
                    oldTouchDistance = oldTouchVector.magnitude * _zoomMod;

                    _timeTostartToMove = Time.timeSinceLevelLoad;
                    for (int i = 0; i < _inertiaMax; i++)
                    {
                        _inertiaValues[i] = _vector3Zero;
                    }

                    _inertiaVal = _vector3Zero;
                    _timeTostartToMove = Time.timeSinceLevelLoad;
                    _moving = false;
                }
                else
                {
                    // This holds the full pixel size, not the centre. Subtracting it from the sum
                    // of two touch points gives twice the midpoint's offset from the screen
                    // centre.
                    Vector3 screenCenter = new Vector3(_camera.pixelWidth, _camera.pixelHeight);
                    Vector3[] touchPositions = new Vector3[2] {
                        touch[0].position,
                        touch[1].position,
                    };

                    Vector3 currentTouch = touchPositions[0] - touchPositions[1];
                    float currentTouchDistance = currentTouch.magnitude * _zoomMod;
                    _tempPosition = _transform.position;
                    _tempZoom = _camera.orthographicSize;
                    // World offset of the old finger midpoint from the view centre at the current
                    // size. Adding it, resizing, then subtracting the new midpoint offset at the
                    // new size keeps the world point under the fingers fixed while zooming.
                    Vector3 diff = _transform.TransformDirection(((((oldTouchPositions[0] + oldTouchPositions[1]) - screenCenter) * _camera.orthographicSize) / screenCenter.y).Value);
                    Vector3 diffZoom = _transform.TransformDirection(diff.x, diff.y, 0);
                    // Ratio of old to new finger distance: spreading from 200 to 250 px gives 0.8,
                    // so size 5 becomes 4 (closer in); pinching together gives a ratio above 1.
                    float zoom = oldTouchDistance / currentTouchDistance;
                    _finalPos += diff;
                    setFinalOrtographicSize(_camera.orthographicSize * zoom);

                    // Recomputed after setFinalOrtographicSize, so it uses the new size and the
                    // current midpoint.
                    diff = ((touchPositions[0] + touchPositions[1] - screenCenter) * _camera.orthographicSize) / screenCenter.y;
                    diffZoom -= diff;
                    _finalPos = checkLimits(_finalPos - diff);
                    // si esta en delay y el zoom es menor a la distancia final y si el mov es menor a la x, mantener los datos
                    if (!_moving)
                    {
                        // Within the detection window, a pinch whose relative size change stays
                        // within _distanceToZoom is undone. Position and size revert to the values
                        // saved before this frame.
                        if (Time.timeSinceLevelLoad - _timeTostartToMove < _timeToDetectTouch)
                        {
                            if (diffZoom.magnitude <= _distanceToSwipe2Finger && Mathf.Abs(1 - zoom) <= _distanceToZoom ||
                                Mathf.Abs(1 - zoom) <= _distanceToZoom)
                            {
                                _moving = false;
                                _finalPos = _tempPosition;
                                setFinalOrtographicSize(_tempZoom);
                            }
                            else
                            {
                                // A larger change only rebases and marks the gesture as moving.
                                // This frame's result is still reverted, so the first detected
                                // frame does not jump.
                                oldTouchPositions[0] = touchPositions[0];
                                oldTouchPositions[1] = touchPositions[1];
                                oldTouchVector = currentTouch;
                                oldTouchDistance = currentTouchDistance;
                                _moving = true;
                                _finalPos = _tempPosition;
                                setFinalOrtographicSize(_tempZoom);
                            }
                        }
                        else
                        {
                            // Once the window has passed, the first pinch frame is treated the
                            // same way: rebase, revert, and start moving from the next frame.
                            oldTouchPositions[0] = touchPositions[0];
                            oldTouchPositions[1] = touchPositions[1];
                            oldTouchVector = currentTouch;
                            oldTouchDistance = currentTouchDistance;
                            _finalPos = _tempPosition;
                            setFinalOrtographicSize(_tempZoom);
                            _moving = true;
                        }
                    }

                    if (_moving)
                    {
                        // While moving, every frame rebases on the current fingers, so each frame
                        // applies only the change since the last one.
                        Singleton<TouchController>.Instance.setState(TouchController.TouchState.MOVING, true);
                        oldTouchPositions[0] = touchPositions[0];
                        oldTouchPositions[1] = touchPositions[1];
                        oldTouchVector = currentTouch;
                        oldTouchDistance = currentTouchDistance;
                    }
                    else
                    {
                        // si no se movio, no guarda ni la posicion ni el zoom
                        _finalPos = _tempPosition;
                        // Restores the size directly, without the clamps or the size-changed
                        // event.
                        _camera.orthographicSize = _tempZoom;
                    }
                }
            }
        }
        else
        {
            resetVars();
        }

        return false;
    }

    private void Update()
    {
        // The first Update after creation or a scene load is skipped, leaving one frame before the
        // camera reacts.
        if (!_firstTick)
        {
            _firstTick = true;
            return;
        }

        if (_following)
        {
            followingElement();
        }

        if (_zoomingSpeed)
        {
            zoomingSpeed();
        }

        if (_zoomingToZoom)
        {
            zoomingToZoom();
        }

        if (_movingToPos)
        {
            movingToPos();
        }

        // Scripted steps run first and write _finalPos. Inertia then adds to it, move eases toward
        // it, and zoomStandard corrects the size.
        inertia();
        move();
        zoomStandard();
    }

    private void movingToPos()
    {
        _timeStampMovement += Time.deltaTime;
        // Linear interpolation from the saved origin; Lerp clamps t at 1, so the destination is
        // reached once the elapsed time passes _movementTotalTime.
        _finalPos = Vector3.Lerp(_movementOrigin, _movementDestination, _timeStampMovement / _movementTotalTime);
        if (Mathf.Abs(_finalPos.x - _movementDestination.x) <= 0.01f && Mathf.Abs(_finalPos.y - _movementDestination.y) <= 0.01f)
        {
            finishTransitionMoveToPos();
        }
    }

    private void zoomingToZoom()
    {
        _timeStampZooming += Time.deltaTime;
        float currentZooming = Mathf.Lerp(_zoomOrigin, _zoomDestination, _timeStampZooming / _zoomTotalTime);
        // Forced sizes skip the min/max zoom clamp but still respect _minMinZoom. The position is
        // then re-clamped, since the allowed area depends on the size.
        setFinalOrtographicSize(currentZooming, true);
        _finalPos = checkLimits(_finalPos);

        if (Mathf.Abs(currentZooming - _zoomDestination) <= 0.01f)
        {
            finishTransitionZoomingToZoom();
        }
    }

    private void zoomingSpeed()
    {
        _timeStampZooming += Time.deltaTime;
        // Size changes by _zoomSpeed per second until _zoomTotalTime has elapsed, with no target
        // size.
        float currentZooming = getFinalOrtographicSize() + _zoomSpeed * Time.deltaTime;
        setFinalOrtographicSize(currentZooming, true);
        _finalPos = checkLimits(_finalPos);

        if (_timeStampZooming >= _zoomTotalTime)
        {
            finishTransitionZoomingSpeed();
        }
    }

    private void followingElement()
    {
        if (!_movingToPos && _inBigMap)
        {
            // On the big map, the camera snaps to the followed element each frame once the initial
            // move-in transition has finished.
            moveCameraToPosition(_followingElemnt.position);
        }
    }

    private void move()
    {
        if ((_finalPos - _transform.position).sqrMagnitude >= 0.001f)
        {
            // Moves half the remaining distance each frame, so a 4-unit gap becomes 2, then 1, and
            // snapping stops below a squared distance of 0.001.
            _transform.position = Vector3.Lerp(_transform.position, _finalPos, 0.5f);
        }
    }

    private void inertia()
    {
        // Inertia applies only while both x and y are nonzero. Each frame it shrinks by
        // _inertiaSpeed before being added to the target, so (1,1) with 0.7 adds (0.3,0.3), then
        // (0.09,0.09), and it is cleared below 0.01.
        if (_inertiaVal.x != 0 && _inertiaVal.y != 0)
        {
            _inertiaVal = Vector3.Lerp(_inertiaVal, _vector3Zero, _inertiaSpeed);
            _finalPos = checkLimits(_finalPos + _inertiaVal);
            if (_inertiaVal.magnitude < 0.01)
            {
                _inertiaVal = _vector3Zero;
            }
        }
    }

    public void zoomStandard()
    {
        // Runs only with no fingers down. It eases the size 5% of the way per frame toward the
        // bound it lies outside, and setFinalOrtographicSize clamps the result.
        if (_zoomEnabled && Input.touchCount == 0)
        {
            if (_orthographicSize < _maxZoom + _zoomReleaseDiference)
            {
                float zoomCurr = Mathf.Lerp(_orthographicSize, _maxZoom + _zoomReleaseDiference, 0.05f);
                setFinalOrtographicSize(zoomCurr);
            }

            if (_orthographicSize > _minZoom - _zoomReleaseDiference * 3)
            {
                float zoomCurr = Mathf.Lerp(_orthographicSize, _minZoom - _zoomReleaseDiference * 3, 0.05f);
                setFinalOrtographicSize(zoomCurr);
            }
        }
    }

    private void resetVars()
    {
        _moving = false;
        // Dropping the target to the current position cancels any pending pan, and the cached size
        // is refreshed from the camera.
        _finalPos = _transform.position;
        if (oldTouchPositions[0] != null)
        {
            oldTouchPositions[0] = null;
        }

        if (oldTouchPositions[1] != null)
        {
            oldTouchPositions[1] = null;
        }

        _first = false;
        _orthographicSize = _camera.orthographicSize;
    }

    public void stopFollow()
    {
        _following = false;
        _movingToPos = false;
        _followingElemnt = null;
    }

    public void setFollow(Transform elemntToFollow, float timeTransition = 0.2f)
    {
        // A null element stops following. On the big map, a new element starts a move-in
        // transition, after which followingElement keeps the camera on it.
        if (elemntToFollow != null)
        {
            _following = true;
            _followingElemnt = elemntToFollow;
            if (_inBigMap)
            {
                transitionMoveToPosIn(_followingElemnt.position, timeTransition);
            }
        }
        else
        {
            stopFollow();
        }
    }

    public void moveCameraToPosition(Vector3 position, bool ignoreLimits = false)
    {
        // Both branches set the transform and target together, so move() has nothing to ease.
        if (ignoreLimits)
        {
            _transform.position = position;
            _finalPos = _transform.position;
        }
        else
        {
            _transform.position = checkLimits(position);
            _finalPos = _transform.position;
        }
    }

    public void transitionMoveToPosIn(Vector3 finalPos, float time, float delay = 0)
    {
        // The origin is the current target, not the transform position. A positive delay defers
        // the start to a GlobalTimePlanner callback that sets the flag.
        _movementTotalTime = time;
        _movementDestination = finalPos;
        _movementOrigin = _finalPos;
        _timeStampMovement = 0;
        if (delay <= 0)
        {
            _movingToPos = true;
        }
        else
        {
            SingletonEntity<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), delay, new InvokeTimeFinish(moveToPosInDelayed), 1);
        }
    }

    private void moveToPosInDelayed()
    {
        _movingToPos = true;
    }

    private void finishTransitionMoveToPos()
    {
        _finalPos = _movementDestination;
        _movingToPos = false;
    }

    public void transitionZoomingToZoom(float finalZoom, float time, float delay = 0)
    {
        _zoomingSpeed = false;
        // Starting a scripted zoom cancels a speed zoom and disables user zoom. Neither finish
        // method re-enables it, so a caller must call enableZoom afterwards.
        setZoomEnabled(false);
        _zoomTotalTime = time;
        _zoomDestination = finalZoom;
        _zoomOrigin = getFinalOrtographicSize();
        _timeStampZooming = 0;
        if (delay <= 0)
        {
            _zoomingToZoom = true;
        }
        else
        {
            SingletonEntity<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), delay, new InvokeTimeFinish(zoomingToZoomDelayed), 1);
        }
    }

    private void zoomingToZoomDelayed()
    {
        _zoomingToZoom = true;
    }

    private void finishTransitionZoomingToZoom()
    {
        _zoomingToZoom = false;
    }

    public void transitionZoomingSpeed(float speed, float time, float delay = 0)
    {
        // The two scripted zoom modes exclude each other; this one cancels a pending
        // zoom-to-target.
        _zoomingToZoom = false;
        setZoomEnabled(false);
        _zoomOrigin = getFinalOrtographicSize();
        _zoomTotalTime = time;
        _zoomSpeed = speed;
        _timeStampZooming = 0;
        if (delay <= 0)
        {
            _zoomingSpeed = true;
        }
        else
        {
            SingletonEntity<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), delay, new InvokeTimeFinish(zoomingSpeedDelayed), 1);
        }
    }

    private void zoomingSpeedDelayed()
    {
        _zoomingSpeed = true;
    }

    private void finishTransitionZoomingSpeed()
    {
        _zoomingSpeed = false;
    }

    public void setFinalPos(Vector3 finalPos)
    {
        _finalPos = checkLimits(finalPos);
    }

    public void adjustToLimits()
    {
        _finalPos = checkLimits(_finalPos);
    }

    private Vector3 checkLimits(Vector3 position)
    {
        if (Singleton<SceneManager>.Instance.isBigMapScene())
        {
            return checkLimitsBigMapLimits(position);
        }

        return checkBattleMapLimits(position);
    }

    private Vector3 checkBattleMapLimits(Vector3 position)
    {
        float limit = 0;
        // Keeps the view's half-width (size * aspect) and half-height (size) inside the limits.
        // With a left limit of 0, size 5 and aspect 1.6, x cannot go below 8.
        limit = cameraMovLimits._limitBotLeft.x + _orthographicSize * _camera.aspect;
        if (position.x < limit)
        {
            position.x = limit;
        }
        else
        {
            limit = cameraMovLimits._limitTopRight.x - _orthographicSize * _camera.aspect;
            if (position.x > limit)
            {
                position.x = limit;
            }
        }

        limit = cameraMovLimits._limitBotLeft.y + _orthographicSize;
        if (position.y <= limit)
        {
            position.y = limit;
        }
        else
        {
            limit = cameraMovLimits._limitTopRight.y - _orthographicSize;
            if (position.y >= limit)
            {
                position.y = limit;
            }
        }

        return position;
    }

    private Vector3 checkLimitsBigMapLimits(Vector3 position)
    {
        // The big-map area is a diamond whose corners are converted from grid space; topLimit and
        // bottomLimit are the top and bottom corners.
        Point bottomLeftSpace = new Point(Constants.BIG_MAP_LIMIT_SPACE.fromLeft, Constants.BIG_MAP_LIMIT_SPACE.fromBottom);
        Point topRightSpace = new Point(Constants.BIG_MAP_LIMIT_SPACE.toRight, Constants.BIG_MAP_LIMIT_SPACE.toTop);

        Vector2 rightLimit = GridExtensions.gridSpaceToWorldSpace(topRightSpace, Constants.BIG_MAP_GRID_SPACE);
        Vector2 leftLimit = GridExtensions.gridSpaceToWorldSpace(bottomLeftSpace, Constants.BIG_MAP_GRID_SPACE);
        Vector2 topLimit = GridExtensions.gridSpaceToWorldSpace(new Point(bottomLeftSpace.x, topRightSpace.y), Constants.BIG_MAP_GRID_SPACE);
        Vector2 bottomLimit = GridExtensions.gridSpaceToWorldSpace(new Point(topRightSpace.x, bottomLeftSpace.y), Constants.BIG_MAP_GRID_SPACE);

        //check Y values
        if (position.y < bottomLimit.y)
        {
            position.y = bottomLimit.y;
        }

        if (position.y > topLimit.y)
        {
            position.y = topLimit.y;
        }


        // First clamp to the diamond's bounding box, then pull x in from whichever diamond edge
        // the point lies outside.
        if (position.x < leftLimit.x)
        {
            position.x = leftLimit.x;
        }

        if (position.x > rightLimit.x)
        {
            position.x = rightLimit.x;
        }

        //check X values
        float xValue = Geometry.getXGivenYOfTheLineAB(position.y, bottomLimit, leftLimit);
        // The x on the bottom-left edge at this y, clamped to not fall left of the left corner.
        // The method returns after the first edge that moves the point.
        xValue = xValue < leftLimit.x ? leftLimit.x : xValue;
        if (position.x < xValue)
        {
            position.x = xValue;
            return position;
        }

        // Top-left edge.
        xValue = Geometry.getXGivenYOfTheLineAB(position.y, topLimit, leftLimit);
        xValue = xValue < leftLimit.x ? leftLimit.x : xValue;
        if (position.x < xValue)
        {
            position.x = xValue;
            return position;
        }

        // Bottom-right edge, clamped to not pass the right corner.
        xValue = Geometry.getXGivenYOfTheLineAB(position.y, bottomLimit, rightLimit);
        xValue = xValue > rightLimit.x ? rightLimit.x : xValue;
        if (position.x > xValue)
        {
            position.x = xValue;
            return position;
        }

        // Top-right edge.
        xValue = Geometry.getXGivenYOfTheLineAB(position.y, rightLimit, topLimit);
        xValue = xValue > rightLimit.x ? rightLimit.x : xValue;
        if (position.x > xValue)
        {
            position.x = xValue;
            return position;
        }

        return position;
    }

    public void resetPositionAndZoom()
    {
    }

    public void setCenterPos()
    {
        if (Singleton<SceneManager>.Instance.isVillage())
        {
            // Sets both target and transform, so the camera jumps to the map centre without
            // easing.
            _finalPos = cameraMovLimits.getMapCenter();
        }
        else
        {
            _finalPos = cameraMovLimits.getMapCenter();
        }

        _transform.position = _finalPos;
    }

    public void setCenterAux()
    {
        // Shifts only the target, so the camera eases by the configured offset.
        _finalPos = _finalPos + (Vector3)_cameraCenterOffset;
    }

    public float getMaxZoom()
    {
        return _maxZoom;
    }

    public float getMinZoom()
    {
        return _minZoom;
    }

    /// <summary>
    /// Returns the camera's current size, not a pending target.
    /// </summary>
    public float getFinalOrtographicSize()
    {
        return _camera.orthographicSize;
    }

    public void setFinalOrtographicSize(float ortographic, bool force = false)
    {
        // Without force, the size is clamped between _maxZoom (smallest) and _minZoom (largest).
        // The _minMinZoom cap below applies even when forced or when zoom is disabled.
        if (_zoomEnabled || force)
        {
            _camera.orthographicSize = ortographic;
            if (!force && _camera.orthographicSize > _minZoom)
            {
                _camera.orthographicSize = _minZoom;
            }

            if (!force && _camera.orthographicSize < _maxZoom)
            {
                _camera.orthographicSize = _maxZoom;
            }
        }

        if (_camera.orthographicSize > _minMinZoom)
        {
            _camera.orthographicSize = _minMinZoom;
        }

        _orthographicSize = _camera.orthographicSize;
        // Listeners receive the size after all clamping.
        if (OnOrtographicSizeChanged != null)
        {
            OnOrtographicSizeChanged(_orthographicSize);
        }
    }

    public Vector3 getFinishPos()
    {
        return _transform.position;
    }

    public void setZoom(float zoomValue)
    {
        // Sets the size with no clamping and no size-changed event.
        GetComponent<Camera>().orthographicSize = zoomValue;
        _orthographicSize = _camera.orthographicSize;
    }

    public void setZoomEnabled(bool enabled)
    {
        _zoomEnabled = enabled;
    }

    public void enableZoom()
    {
        setZoomEnabled(true);
    }

    public bool isFollowing()
    {
        return _following;
    }

    public Transform getFollowingElement()
    {
        return _followingElemnt;
    }

    [Header("Fix Zoom")]
    public float _fixMinZoom = 0;
    /// <summary>
    /// Last touch positions per finger slot; null marks an unused slot and is the state checked at
    /// the start of each gesture branch.
    /// </summary>
    [Header("Limits")]
    private Vector3?[] oldTouchPositions = new Vector3?[2];

    public delegate void OrtographicSizeChanged(float ortographic);
}
