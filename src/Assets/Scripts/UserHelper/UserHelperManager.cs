/*
 * Runs the tutorial helper state machines for the village. When a battle map scene loads, it
 * resets the list; in the village it then adds the first-chest and spell-house machines as their
 * saved flags require, and starts a repeating update every _frequency seconds. Loading a map scene
 * finishes all machines and stops the repeat. A spell house tutorial can also start later, when a
 * spell house finishes building or when mana changes. _numStateMachines mirrors
 * _stateMachines.Count and bounds the update loops, so every add or removal must refresh it.
 */
using UnityEngine;
using System.Collections.Generic;
using GarnoVik.Loading;

public class UserHelperManager : Singleton<UserHelperManager> {

	/// <summary>
	/// Seconds between update calls; it is also passed to each machine as its elapsed time.
	/// </summary>
	public float _frequency;

	private List<UserHelperStateMachine> _stateMachines;

	/// <summary>
	/// Machines found finished during an update. They are removed after the loop so the list is not
	/// changed while it is being iterated.
	/// </summary>
	private List<UserHelperStateMachine> _toRemove;

	private int _numStateMachines;

	void Start () {
		_stateMachines = new List<UserHelperStateMachine> ();
		_toRemove = new List<UserHelperStateMachine> ();
		// Both handlers below run on the same battle map event: one resets and starts the
		// machines, the other registers the mana listener.
		Singleton<SceneManager>.Instance.OnBattleMapSceneWasLoaded += startVillageStatesMachine;
        Singleton<SceneManager>.Instance.OnBattleMapSceneWasLoaded += initVillageListeners;
		Singleton<SceneManager>.Instance.OnMapSceneWasLoaded += finishBattleMapStatesMachine;

        BattleMapGameEntity.BuildingSpawnEvent += onBuildingSpawn;
	}

    private void initVillageListeners()
    {
        if (Singleton<SceneManager>.Instance.isVillage())
        {
            // A tutorial counts as seen once its save key holds any non-empty string. The mana
            // listener is added only while one of the two is still unseen.
            bool equipTut = !string.IsNullOrEmpty(SaveSys.getString("EQUIP_SPELL_FIRST_TIME", string.Empty, SaveSys.Mode.Local));
            bool rechargeTut = !string.IsNullOrEmpty(SaveSys.getString("RECHARGE_MANA_FIRST_TIME", string.Empty, SaveSys.Mode.Local));
            if (!equipTut || !rechargeTut)
            {
                Singleton<DataPersistent>.instance.getMainPlayer().getResourceM().addListener(EResource.MANA, onManaChange);
            }
        }
    }

    /// <summary>
    /// Mana changes are ignored while a scene loads; otherwise they may start the spell house
    /// tutorial.
    /// </summary>
    private void onManaChange(int currentValue, int maxValue)
    {
        if (Singleton<SceneManager>.Instance.isVillage() && !Singleton<SceneManager>.Instance.isLoadingScene())
        {
            if (checkForSpellHouseTut())
                initSpellHouseTutorial();
        }
    }

    /// <summary>
    /// Spawns during scene loading are ignored. A spell house spawned later gets a listener for the
    /// end of its upgrade.
    /// </summary>
    private void onBuildingSpawn(Building building)
    {
        if(Singleton<SceneManager>.Instance.isLoadingScene())
            return;

        if (building.getCommonModel().getTID() == TID.TID_BUILDING_SPELL_HOUSE)
        {
            building.getController().getListeners().addFinishUpgradeListener(spellHouseBuilt);
        }
    }

    /// <summary>
    /// On a successful finish, the tutorial is started and the listener is removed from the first
    /// spell house on the map.
    /// </summary>
    private void spellHouseBuilt(bool finishOk)
    {
        if(finishOk)
        {
            initSpellHouseTutorial();
            IList<Building> spellHouses = Singleton<BattleMap>.instance.getAllBuidingsByType(TID.TID_BUILDING_SPELL_HOUSE);
            spellHouses[0].getController().getListeners().removeFinishUpgradeListener(spellHouseBuilt);
        }
    }

	/// <summary>
	/// Clears every machine without calling finish. Then it either finishes (outside the village)
	/// or builds the machines and schedules update from now on.
	/// </summary>
	private void startVillageStatesMachine () {
		_stateMachines.Clear ();
		_toRemove.Clear ();
		_numStateMachines = 0;

		if (!Singleton<SceneManager>.Instance.isVillage ()) {
			finishBattleMapStatesMachine();
			return;
		}
        initStateMachines();

        InvokeRepeating("update", 0f, _frequency);
    }

    private void initStateMachines()
    {
        // The first chest helper is created on each village load until CHEST_COLLECTED is saved as
        // 1.
        if (!SaveSys.getString("CHEST_COLLECTED", "0", SaveSys.Mode.Local).Equals("1"))
        {
            UHFirstChest firstChestTutorial = new UHFirstChest();
            addStateMachines(firstChestTutorial);
        }

        if(checkForSpellHouseTut())
        {
            initSpellHouseTutorial();
        }
    }

    /// <summary>
    /// True when the map has a spell house and either the equip tutorial is unseen, or the recharge
    /// tutorial is unseen and there is empty capacity for at least one mana.
    /// </summary>
    private bool checkForSpellHouseTut()
    {
        IList<Building> spellHouses = Singleton<BattleMap>.instance.getAllBuidingsByType(TID.TID_BUILDING_SPELL_HOUSE);
        if (spellHouses != null && spellHouses.Count > 0)
        {
            bool equipTut = !string.IsNullOrEmpty(SaveSys.getString("EQUIP_SPELL_FIRST_TIME", string.Empty, SaveSys.Mode.Local));
            bool rechargeTut = !string.IsNullOrEmpty(SaveSys.getString("RECHARGE_MANA_FIRST_TIME", string.Empty, SaveSys.Mode.Local));

            bool haveBlackBars = Singleton<Requirements>.Instance.haveEnoughEmptyResource(EResource.MANA, 1);

            if (!equipTut || (!rechargeTut && haveBlackBars))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Rechecks the condition and adds a spell house machine only if none of that type is already
    /// running, so repeated triggers do not stack.
    /// </summary>
    private void initSpellHouseTutorial()
    {
        if (checkForSpellHouseTut() && !existStateMachine(System.Type.GetType("UHSpellHouseTut")))
        {
            UHSpellHouseTut spellHouseTutorial = new UHSpellHouseTut();
            addStateMachines(spellHouseTutorial);
        }
    }

	/// <summary>
	/// Calls finish on each machine before clearing, so their arrows and hands are stopped;
	/// CancelInvoke ends the repeating update.
	/// </summary>
	private void finishBattleMapStatesMachine(){
		if (_stateMachines != null) {
			for (int i = 0; i < _numStateMachines; i++) {
				_stateMachines [i].finish ();
			}
			_stateMachines.Clear ();
			_toRemove.Clear ();
			_numStateMachines = 0;
			CancelInvoke ("update");
		}
	}

	/// <summary>
	/// Scheduled by name through InvokeRepeating, so renaming this method stops the helpers.
	/// </summary>
	private void update () {

        if (Singleton<SceneManager>.Instance.isLoadingScene())
            return;

		for (int i = 0; i < _numStateMachines; i++) {
			_stateMachines [i].update (_frequency);
			if(_stateMachines[i].isFinish())
				_toRemove.Add(_stateMachines[i]);
		}

		// Each pass removes the head of _toRemove from _stateMachines, so after Count passes the
		// finished machines and the pending list are both cleared; _numStateMachines is then
		// refreshed.
		if (_toRemove.Count > 0) {
			for (int i = _toRemove.Count, j = 0; j < i; j++) {
				_stateMachines.Remove(_toRemove[0]);
				_toRemove.RemoveAt(0);
			}

			_numStateMachines = _stateMachines.Count;
		}
	}

	/// <summary>
	/// Adds and initialises the machine; refreshing the count lets the next update step it.
	/// </summary>
	public void addStateMachines(UserHelperStateMachine stateMachine)
	{
		_stateMachines.Add(stateMachine);
		stateMachine.init();
		_numStateMachines = _stateMachines.Count;
	}

    private bool existStateMachine(System.Type type)
    {
        for (int i = 0; i < _stateMachines.Count; i++)
        {
            if (_stateMachines[i].GetType() == type)
                return true;
        }
        return false;
    }

	/// <summary>
	/// Subscriptions are left in place during reload or quit; otherwise the repeat and the event
	/// handlers are removed.
	/// </summary>
	private void OnDestroy()
	{
        if (StartGameFlow.reLoading || GameApplication.quitting)
            return;

        CancelInvoke();
		Singleton<SceneManager>.Instance.OnBattleMapSceneWasLoaded -= startVillageStatesMachine;
		Singleton<SceneManager>.Instance.OnMapSceneWasLoaded -= finishBattleMapStatesMachine;
        BattleMapGameEntity.BuildingSpawnEvent -= onBuildingSpawn;
    }

}
