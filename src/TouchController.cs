/*
 * Gathers each frame's screen touches into a reusable array of TouchData and passes began, moved
 * and released events to the registered TouchDelegate listeners in priority order, stopping at the
 * first listener that returns true. Listeners join through addListener, which keeps the list
 * sorted. init empties the list and lets each child delegate decide whether to rejoin. init runs
 * when a map or battle map scene finishes loading. The component is disabled while such a scene
 * loads or after the quest guy scene loads. A current and previous TouchState is kept and passed
 * to every listener, and the time of the last accepted touch is recorded.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TouchController : Singleton<TouchController>
{
	/// <summary>
	/// Compared as ints in addListener, so lower values sit earlier in the listener list and see
	/// each event first; UNITY_DEBUG_GUI at -1 comes before GUI at 0.
	/// </summary>
	public enum Priority : int
	{
		UNITY_DEBUG_GUI = -1,
		GUI,
		BUILDING,
		GRID,
		SPAWN,
		CAMERA,
		BUILDING_EDITOR,
		GRID_EDITOR,
		MAP
	};
	/// <summary>
	/// Read once in Start to size _touches; getTouch drops touches beyond this count.
	/// </summary>
	public int _maxFingers = 3;
	public TouchCameraInertiaTest _cameraObject; 
	public enum TouchState : int
	{
		NONE = 0,
		GUI,
		GUI_IN_MAP,
		CREATING_BUILDING,
		MOVING,
		ZOOMING,
		MOVING_BUILDING,
		SIZE
	};
	public TouchState _lastState; // toma el estado anterior
	public TouchState _state; // toma el estado actual
	/// <summary>
	/// Kept in ascending priority order by addListener; init empties it before the child delegates
	/// register again.
	/// </summary>
	public List<TouchDelegate> _touchDelegates;
	private List<TouchData> _inputs; // lista de los inputs de pantalla actuales
	private Vector3 _tempVector3;
	private int _numFingers;
	private int _finger;
	private bool _finishFor;

	/// <summary>
	/// Allocated once in Start and overwritten in place by getTouch; only the first _index entries
	/// are valid for the current frame, and _index is passed to delegates as the touch count.
	/// </summary>
	private TouchData[] _touches;
	private int _index;
	private float _zoomSimulation;
	private float _zoomSimulationTimer;
	private bool mouseScrollWheelEnabled = true;
	/// <summary>
	/// Reset at the start of each Update and OR-ed per touch in getTouch, so a single frame can
	/// fire began, move and release in that order.
	/// </summary>
	bool existTouchBegan = false;
	bool existTouchMove = false;
	bool existTouchRelease = false;
	/// <summary>
	/// Seconds from GlobalTimePlanner.nowSec, updated in each frame in which at least one touch is
	/// accepted.
	/// </summary>
	private double lastGameTouchTS;
	private TouchOnBigMap touchOnBigmap;
	/// <summary>
	/// The touch array is allocated here, and normal and battle map loads share the same two
	/// handlers.
	/// </summary>
	void Start()
	{
		_inputs = new List<TouchData>();
		Input.multiTouchEnabled = true;
		_touches = new TouchData[_maxFingers];
		for(int i = 0; i < _maxFingers; i++)
		{
			_touches[i] = new TouchData();
		}
		Singleton<SceneManager>.Instance.OnMapSceneStartLoading += new SceneManager.Loading(onSceneMapStartLoading);
		Singleton<SceneManager>.Instance.OnMapSceneWasLoaded += new SceneManager.Loaded(onSceneMapSceneWasLoaded);
		Singleton<SceneManager>.Instance.OnBattleMapSceneStartLoading += new SceneManager.Loading(onSceneMapStartLoading);
		Singleton<SceneManager>.Instance.OnBattleMapSceneWasLoaded += new SceneManager.Loaded(onSceneMapSceneWasLoaded);
		Singleton<SceneManager>.Instance.OnQuestGuySceneWasLoaded += new SceneManager.Loaded(onQuestGuySceneWasLoaded);
	}

	/// <summary>
	/// Each direct child's TouchDelegate.init decides whether to call addListener, so afterwards
	/// the list holds only the delegates active for the current scene, sorted by priority; every
	/// direct child is expected to carry a TouchDelegate.
	/// </summary>
	public void init()
	{
		if (_touchDelegates == null)
			_touchDelegates = new List<TouchDelegate>();
		else
			_touchDelegates.Clear();
		foreach (Transform child in transform)
		{
			child.GetComponent<TouchDelegate>().init();
		}

		if (_cameraObject != null && _cameraObject.gameObject.activeSelf)
		{
			_cameraObject.init();
		}
	}

	/// <summary>
	/// Disabling the component stops Unity from calling Update, so no touches are dispatched while
	/// the map loads.
	/// </summary>
	public void onSceneMapStartLoading(IScene oldScene, IScene newScene)
	{
		enabled = false;
	}

	private void onQuestGuySceneWasLoaded()
	{
		enabled = false;
	}

	/// <summary>
	/// The listeners are rebuilt before the component is re-enabled, so the first Update after
	/// loading dispatches to the new scene's list.
	/// </summary>
	private void onSceneMapSceneWasLoaded()
	{
		init();
		enabled = true;
	}

	/// <summary>
	/// Finds the object by name on the first call and caches the component for later calls.
	/// </summary>
	public TouchOnBigMap getTouchOnBigMap()
	{
		if (touchOnBigmap == null)
			touchOnBigmap = GameObject.Find("TouchOnBigMap").GetComponent<TouchOnBigMap>();
		return touchOnBigmap;
	}

	/// <summary>
	/// With no touches it returns early with all flags false; otherwise the dispatch order is
	/// began, then move, then release.
	/// </summary>
	void Update()
	{
		existTouchBegan = existTouchMove = existTouchRelease = false;
		if(Input.touchCount == 0)
		{
			return;
		}
		_numFingers = getTouch();
		if (0 < _numFingers)
		{
			setLastGameTouchTS(SingletonEntity<GlobalTimePlanner>.Instance.nowSec());
			if (existTouchBegan)
			{
				touchesBegan();
			}
			if (existTouchMove)
			{
				touchesMove();
			}
			if (existTouchRelease)
			{
				touchesRelease();
			}
		}
	}


	/// <summary>
	/// A touch is copied when its fingerId equals its position in Unity's list; position 0 may also
	/// hold fingerId 1. Example: fingerIds [1,2] accept position 0 and skip position 1 (2≠1),
	/// returning 1. fingerIds [0,1,2,3] with _maxFingers 3 stop once _index reaches 3. The count is
	/// also left in _index for the dispatch calls.
	/// </summary>
	int getTouch()
	{
		_index = _finger = 0;
		int touchCount = Input.touchCount;
		while (_finger < touchCount && _index < _touches.Length)
		{
			Touch currentTouch = Input.GetTouch(_finger);
			if ((_finger == 0 && currentTouch.fingerId == 1) || currentTouch.fingerId == _finger)
			{
				_touches[_index].buttonId = currentTouch.fingerId;
				_touches[_index].position = currentTouch.position;
				_touches[_index].phase = TouchData.fromPhaseUnityToPhase(currentTouch.phase);
				existTouchBegan |= (_touches[_index].phase == TouchData.TouchPhase.Began);
				existTouchMove |= (_touches[_index].phase == TouchData.TouchPhase.Moved);
				existTouchRelease |= (_touches[_index].phase == TouchData.TouchPhase.Release);
				_index++;
			}
			_finger++;
		}
		return _index;
	}

	/// <summary>
	/// Fires each dispatcher at most once, when any entry in _inputs has the matching phase, in
	/// began, move, release order.
	/// </summary>
	void Update2()
	{
		if (getTouch2()) // si la lista de inputs es mayor a 0
		{
			_numFingers = _inputs.Count;
			_finishFor = false;
			for (int i = 0; i < _numFingers && !_finishFor; i++)
			{
				if (_inputs[i].phase == TouchData.TouchPhase.Began)
				{
					touchesBegan();
					_finishFor = true;
				}
			}
			_finishFor = false;
			for (int i = 0; i < _numFingers && !_finishFor; i++)
			{
				if (_inputs[i].phase == TouchData.TouchPhase.Moved)
				{
					touchesMove();
					_finishFor = true;
				}
			}
			_finishFor = false;
			for (int i = 0; i < _numFingers && !_finishFor; i++)
			{
				if (_inputs[i].phase == TouchData.TouchPhase.Release)
				{
					touchesRelease();
					_finishFor = true;
				}
			}
		}
	}

	bool getTouch2()
	{

		_inputs.Clear();
		if (Input.touchCount == 0)
		{
			return false;
		}
		_finger = 0;
		while (_finger < Input.touchCount) // mientras no terminemos de recorrer los input de pantalla
		{
			if (_finger == 0) // si estoy preguntando por el primer touch de la lista
			{
				if (Input.GetTouch(0).fingerId == 1) // si el nombre del primer input no empieza de nuevo 0
				{
					if (Input.GetTouch(_finger).fingerId == _finger) // si el input actual tiene la id de la iteracion
					{
						_inputs.Add(new TouchData(Input.GetTouch(_finger))); // agregamos el input a la lista local
					}
				}
			}
			_finger++; // aumentamos el contador
		}
		if (Input.touchCount == _inputs.Count) //si no hubo errores al extraer los inputs
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// The first delegate, in priority order, that returns true consumes the event, and
	/// lower-priority delegates never see it.
	/// </summary>
	void touchesBegan()
	{
		for (int i = 0; i < _touchDelegates.Count; i++)
		{
			if (_touchDelegates[i].onTouchBegan(_touches, _state, _index))
			{
				return;
			}
		}
	}

	/// <summary>
	/// Uses the same first-consumer-wins rule as touchesBegan, for moves.
	/// </summary>
	void touchesMove()
	{
		for (int i = 0; i < _touchDelegates.Count; i++)
		{
			if (_touchDelegates[i].onTouchMoved(_touches, _state, _index))
			{
				return;
			}
		}
	}

	void touchesRelease()
	{
		for (int i = 0; i < _touchDelegates.Count; i++)
		{
			if (_touchDelegates[i].onTouchReleased(_touches, _state, _index))
			{
				return;
			}
		}
	}


	/// <summary>
	/// A duplicate is ignored. Scanning stops at the first listener whose priority is not lower,
	/// and the new one is inserted before it. Example: with [GUI, GRID, CAMERA], adding another
	/// GRID inserts it at index 1, ahead of the existing GRID.
	/// </summary>
	public void addListener(TouchDelegate touchDelegate)
	{
		if (_touchDelegates == null)
		{
			_touchDelegates = new List<TouchDelegate>();
		}
		if(_touchDelegates.Contains(touchDelegate))
			return;
		
		if (_touchDelegates.Count > 0)
		{
			int i = 0;
			while(i < _touchDelegates.Count && touchDelegate.getPriority() > _touchDelegates[i].getPriority())
			{
				++i;
			} 
			_touchDelegates.Insert(i, touchDelegate);
		}
		else
		{
			_touchDelegates.Add(touchDelegate);
		}
	}

	int sortListenerByPriority(TouchDelegate t1, TouchDelegate t2)
	{
		return 0;
	}

	public double getLastGameTouchTS()
	{
		return this.lastGameTouchTS;
	}

	public void setLastGameTouchTS(double lstGameTouch)
	{
		this.lastGameTouchTS = lstGameTouch;
	}

	/// <summary>
	/// Setting the same state does nothing, which keeps _lastState from being overwritten with
	/// itself. With overrideLastState false the old _lastState is kept. Example: GUI→MOVING leaves
	/// _lastState GUI, and a following setState(NONE) sets both to NONE.
	/// </summary>
	public void setState(TouchState newState, bool overrideLastState = true)
	{
		if (newState == _state)
		{
			return;
		}

		if(overrideLastState)
			_lastState = _state;
		_state = newState;

		if(_state == TouchState.NONE)
			_lastState = _state;
	}

	public TouchState getState()
	{
		return _state;
	}

	public TouchState getLastState()
	{
		return _lastState;
	}

	/// <summary>
	/// _lastState is left unchanged, so both fields are equal afterwards.
	/// </summary>
	public void returnToLastState()
	{
		_state = _lastState;
	}

	/// <summary>
	/// The left button becomes one TouchData with buttonId 0 at _touches[_index]; press, release
	/// and hold are checked in that order and return 1. The wheel returns 0 and changes the
	/// camera's target orthographic size by 0.6 per frame, smaller for forward and larger for
	/// backward, clamped by adjustToLimits. Example: size 10 scrolled forward gives 9.4 before
	/// clamping.
	/// </summary>
	int getMouse()
	{
		if (Input.GetMouseButtonDown(0))
		{
			_touches[_index++] = new TouchData(0, Input.mousePosition, TouchData.TouchPhase.Began);
			existTouchBegan = true;
			return 1;
		}
		if (Input.GetMouseButtonUp(0)) // si se suelta el boton izquierdo del mouse
		{
			_touches[_index++] = new TouchData(0, Input.mousePosition, TouchData.TouchPhase.Release); // agregamos el input a la lista de inputs
			existTouchRelease = true;
			_zoomSimulation = 0.0f;
			_zoomSimulationTimer = 0.0f;
			return 1;
		}
		if (Input.GetMouseButton(0)) // si se mantiene presiona el boton izquierdo del mouse
		{
			_touches[_index++] = new TouchData(0, Input.mousePosition, TouchData.TouchPhase.Moved); // agregamos el input a la lista de inputs
			existTouchMove = true;
			return 1;
		}
		if (mouseScrollWheelEnabled && Input.GetAxis("Mouse ScrollWheel") != 0) // si se utiliza la rueda del mouse
		{

			TouchCameraInertiaTest cam = Camera.main.GetComponent<TouchCameraInertiaTest>();
			if (_zoomSimulationTimer == 0.0f)
				_zoomSimulationTimer = Time.timeSinceLevelLoad;
			if (Time.timeSinceLevelLoad - _zoomSimulationTimer < 0.5f)
			{
				_zoomSimulation = 0.0f;
				_zoomSimulationTimer = 0.0f;
				float increment;
				if (Input.GetAxis("Mouse ScrollWheel") > 0) // forward
				{
					increment = cam.getFinalOrtographicSize() - 0.6f;
					cam.adjustToLimits();
					_zoomSimulation += 1.0f;
				}
				else // backwards
				{
					increment = cam.getFinalOrtographicSize() + 0.6f;	
					cam.adjustToLimits();
					_zoomSimulation -= 1.0f;
				}
				cam.setFinalOrtographicSize(increment, false);
				cam.adjustToLimits();
			}
			else
			{
				if (Input.GetAxis("Mouse ScrollWheel") > 0) // forward
				{
					_zoomSimulation += 1.0f;
				}
				else // backwards
				{
					_zoomSimulation -= 1.0f;
				}
			}
		}
		return 0;
	}

	/// <summary>
	/// Gates only getMouse's wheel branch; getMouse2 does not read this flag.
	/// </summary>
	public void setMouseScrollWheelEnabled(bool enabled)
	{
		mouseScrollWheelEnabled = enabled;
	}

	/// <summary>
	/// Like getMouse, but it appends to _inputs with buttonId -1, steps the size by 5.0 without
	/// adjustToLimits, and also returns true for wheel input.
	/// </summary>
	bool getMouse2()
	{
		if (Input.GetMouseButtonDown(0)) // si primimos el boton izquierdo del mouse
		{
			_inputs.Add(new TouchData(-1, Input.mousePosition, TouchData.TouchPhase.Began));  // agregamos el input a la lista de inputs
			return true;
		}
		if (Input.GetMouseButtonUp(0)) // si se suelta el boton izquierdo del mouse
		{
			_inputs.Add(new TouchData(-1, Input.mousePosition, TouchData.TouchPhase.Release));  // agregamos el input a la lista de inputs
			_zoomSimulation = 0.0f;
			_zoomSimulationTimer = 0.0f;
			return true;
		}
		if (Input.GetMouseButton(0)) // si mantenemos presionado el boton izquierdo del mouse
		{
			_inputs.Add(new TouchData(-1, Input.mousePosition, TouchData.TouchPhase.Moved));  // agregamos el input a la lista de inputs
			return true;
		}
		if (Input.GetAxis("Mouse ScrollWheel") != 0) // si se utiliza la rueda del mouse
		{
			TouchCameraInertiaTest cam = Camera.main.GetComponent<TouchCameraInertiaTest>();
			if (_zoomSimulationTimer == 0.0f)
				_zoomSimulationTimer = Time.timeSinceLevelLoad;
			if (Time.timeSinceLevelLoad - _zoomSimulationTimer < 0.5f)
			{
				_zoomSimulation = 0.0f;
				_zoomSimulationTimer = 0.0f;
				float increment;
				if (Input.GetAxis("Mouse ScrollWheel") > 0) // forward
				{
					increment = cam.getFinalOrtographicSize() - 5.0f;
					_zoomSimulation += 1.0f;
				}
				else // backwards
				{
					increment = cam.getFinalOrtographicSize() + 5.0f;	
					_zoomSimulation -= 1.0f;
				}
				cam.setFinalOrtographicSize(increment, false);
			}
			else
			{
				if (Input.GetAxis("Mouse ScrollWheel") > 0) // forward
				{
					_zoomSimulation += 1.0f;
				}
				else // backwards
				{
					_zoomSimulation -= 1.0f;
				}
			}
			return true;
		}
		return false;
	}
}
