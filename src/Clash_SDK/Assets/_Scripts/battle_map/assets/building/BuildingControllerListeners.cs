/*
 * Holds one list of callbacks per event of a building controller: can-build, selection, placement,
 * upgrade start and finish, load finish, and removal start and finish. Each list is created on its
 * first add. An execute call on a list that was never created returns at once, or returns true.
 * The can-build and selected lists can veto: a run stops at the first callback that returns false.
 * Most lists run from last to first, so the most recently appended callback goes first, while
 * selected listeners run first to last. The delayed variants re-check the controller through a
 * System.Threading.Timer, whose callback runs on a thread-pool thread.
 */
using System.Collections.Generic;

public class BuildingControllerListeners : IListener
{
    public delegate bool CanBuildListener(bool var);

    public delegate void BuildingLeftInARightPosition();

    public delegate bool SelectedListener(bool var);

    public delegate void StartUpgradeListener();

    public delegate void FinishUpgradeListener(bool finishOk);

    public delegate void FinishLoadListener(bool finishOk);
       
    public delegate void StartRemoveListener();

    public delegate void FinishRemoveListener();

    /// <summary>
    /// The controller whose canBuild and isSelected values the delayed checks read.
    /// </summary>
    private BattleMapEntityController _battleMapEntityController;
    private List<CanBuildListener> _canBuildListeners;
    private List<BuildingLeftInARightPosition> _buildingLeftInARightPosition;
    private List<SelectedListener> _selectedListeners;
    private List<StartUpgradeListener> _startUpgradeListeners;
    private List<FinishUpgradeListener> _finishUpgradeListeners;
    private List<FinishLoadListener> _finishLoadListener;
	private List<StartRemoveListener> _startRemoveListeners;
	private List<FinishRemoveListener> _finishRemoveListeners;

	public BuildingControllerListeners(BattleMapEntityController buildingController)
    {
        _battleMapEntityController = buildingController;
    }

    public void addCanBuildListener(CanBuildListener newListener, int priority=1)
    {
        // A missing or empty list is rebuilt, and the new listener goes at index 0 whatever
        // priority was passed.
        if (_canBuildListeners == null || (_canBuildListeners != null && _canBuildListeners.Count==0))
        {
            _canBuildListeners = new List<CanBuildListener>();
            priority = 0;
            _canBuildListeners.Add(newListener);
            return;
        }
        // A priority past the end is pulled back to Count-1, which inserts before the current last
        // element, while a priority equal to Count appends. Example: with 3 listeners, priority 5
        // inserts at index 2.
        if (priority > _canBuildListeners.Count)
        {
            priority = _canBuildListeners.Count-1;
        }
        _canBuildListeners.Insert(priority, newListener);

    }

    public void removeCanBuildListener(CanBuildListener listener)
    {
        if (_canBuildListeners == null)
            return;
        _canBuildListeners.Remove(listener);
    }

    public bool executeCanBuildListeners(bool canBuild)
    {
        if (_canBuildListeners == null)
            return true;
        // Runs from the highest index down and returns false at the first listener that refuses,
        // skipping the rest.
        for (int i = _canBuildListeners.Count-1; i >= 0; i--)
        {
            if (!_canBuildListeners[i](canBuild))
            {
                return false;
            }
        }
        return true;
    }

    public void executeCanBuildListenerInXSeconds(bool canBuild, float time)
    {
        // The timer fires once after 1000 ms, since period -1 means no repeat. When it fires, the
        // callback reads canBuild again from the controller.
        new System.Threading.Timer((object obj) =>
       {
           executeCBL();
       }, null, 1000, -1);
        
    }
    private void executeCBL()
    {
        executeCanBuildListeners(_battleMapEntityController.canBuild());
    }

    public void addSelectedListener(SelectedListener newListener, int priority = 1)
    {
        // As with the can-build list, the first listener on a missing or empty list goes at index
        // 0. After that, priority is passed to Insert as given.
        if (_selectedListeners == null || _selectedListeners.Count == 0)
        {
            _selectedListeners = new List<SelectedListener>();
            priority = 0;
        }
        _selectedListeners.Insert(priority, newListener);
    }

    public void removeSelectedListener(SelectedListener listener)
    {
        if (_selectedListeners == null)
            return;
        _selectedListeners.Remove(listener);
    }

    public bool executeSelectedListeners(bool selected)
    {
        if (_selectedListeners == null)
            return true;
        // Unlike the other lists, this one runs front to back and stops at the first listener
        // returning false.
        for (int i = 0; i < _selectedListeners.Count; i++)
        {
            if (!_selectedListeners[i](selected))
            {
                return false;
            }
        }
        return true;
    }

    public void executeSelectedListenerInXSeconds(bool selected, float time)
    {
        // Selection is set on the controller at once. The listeners run 1000 ms later against
        // whatever isSelected reports at that moment.
        _battleMapEntityController.setSelected(selected, 0);
        new System.Threading.Timer((object obj) =>
        {
            executeSL();
        }, null, 1000, -1);
    }

    private void executeSL()
    {
        executeSelectedListeners(_battleMapEntityController.isSelected());
    }

    /// <summary>
    /// Upgrade, load and remove listeners are appended, so their order comes only from the reverse
    /// walk when they run.
    /// </summary>
    public void addStartUpgradeListener(StartUpgradeListener newListener)
    {
        if (_startUpgradeListeners == null)
        {
            _startUpgradeListeners = new List<StartUpgradeListener>();
        }
        _startUpgradeListeners.Add(newListener);

    }

    public void removeStartUpgradeListener(StartUpgradeListener listener)
    {
        if (_startUpgradeListeners == null)
            return;
        _startUpgradeListeners.Remove(listener);
    }

    public void executeStartUpgradeListener()
    {
        if (_startUpgradeListeners == null)
            return;
        for (int i = _startUpgradeListeners.Count - 1; i >= 0; i--)
        {
            _startUpgradeListeners[i]();
        }
    }


    public void addFinishUpgradeListener(FinishUpgradeListener newListener)
    {
        if (_finishUpgradeListeners == null)
        {
            _finishUpgradeListeners = new List<FinishUpgradeListener>();
        }
        _finishUpgradeListeners.Add(newListener);

    }

    public void removeFinishUpgradeListener(FinishUpgradeListener listener)
    {
        if (_finishUpgradeListeners == null)
            return;
        _finishUpgradeListeners.Remove(listener);
    }

    public void executeFinishUpgradeListener(bool finishOk)
    {
        if (_finishUpgradeListeners == null)
            return;
        for (int i = _finishUpgradeListeners.Count - 1; i >= 0; i--)
        {
            // Checking the index on every step lets a listener remove entries from this list while
            // it is being walked.
            if (i < _finishUpgradeListeners.Count)
           _finishUpgradeListeners[i](finishOk);
        }
    }

    public void addFinishLoadListener(FinishLoadListener newListener)
    {
        if (_finishLoadListener == null)
        {
            _finishLoadListener = new List<FinishLoadListener>();
        }
        _finishLoadListener.Add(newListener);

    }

    public void removeFinishLoadListener(FinishLoadListener listener)
    {
        if (_finishLoadListener == null)
            return;
        _finishLoadListener.Remove(listener);
    }

    public void executeFinishLoadListener(bool finishOk)
    {
        if (_finishLoadListener == null)
            return;
        for (int i = _finishLoadListener.Count-1; i >=0; i--)
        {
            _finishLoadListener[i](finishOk);
        }
    }



    public void addBuildingLeftInARightPositionListener(BuildingLeftInARightPosition newListener, int priority = 1)
    {
        if (_buildingLeftInARightPosition == null || _buildingLeftInARightPosition.Count == 0)
        {
            _buildingLeftInARightPosition = new List<BuildingLeftInARightPosition>();
            priority = 0;
        }
        _buildingLeftInARightPosition.Insert(priority, newListener);
    }

    public void removeBuildingLeftInARightPositionListener(BuildingLeftInARightPosition listener)
    {
        if (_buildingLeftInARightPosition == null)
            return;
        _buildingLeftInARightPosition.Remove(listener);
    }

    public bool executeBuildingLeftInARightPositionListeners()
    {
        if (_buildingLeftInARightPosition == null)
            return true;
        // Every listener runs and the result is always true, so nothing here can veto.
        for (int i = _buildingLeftInARightPosition.Count-1; i >=0; i--)
        {
            _buildingLeftInARightPosition[i]();

        }
        return true;
    }

	//StartRemoveListener
	public void addStartRemoveListener(StartRemoveListener newListener){
		if (_startRemoveListeners == null)
			_startRemoveListeners = new List<StartRemoveListener>();
		
		_startRemoveListeners.Add(newListener);
		
	}
	
	//FinishRemoveListener
	public void addFinishRemoveListener(FinishRemoveListener listener){
		if(_finishRemoveListeners == null)
			_finishRemoveListeners = new List<FinishRemoveListener>();
		
		_finishRemoveListeners.Add(listener);
	}
	
	
	public void executeStartRemoveListener(){
		
		if(_startRemoveListeners == null)
			return;
		
		// Removal listeners run newest first, like the upgrade and load lists.
		for(int i = _startRemoveListeners.Count-1; i>=0;i--)
			_startRemoveListeners[i]();
	}
	
	public void executeFinishRemoveListener(){
		
		if(_finishRemoveListeners != null){
			for(int i = _finishRemoveListeners.Count-1; i>=0;i--)
				_finishRemoveListeners[i]();
		}
	}

	public void removeStartRemoveListener(StartRemoveListener listener){
		if(_startRemoveListeners != null)
			_startRemoveListeners.Remove(listener);
	}

	public void removeFinishRemoveListener(FinishRemoveListener listener){
		if(_finishRemoveListeners != null)
			_finishRemoveListeners.Remove(listener);
	}
}
