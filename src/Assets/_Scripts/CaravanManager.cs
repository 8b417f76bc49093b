/*
 * Keeps a fixed grid of parking slots for caravans on the battle map, and creates, places,
 * collects and removes the caravans in them. The constructor lays out all slots once.
 * createCaravan takes the first free slot, instantiates the caravan prefab, registers it and
 * animates it into place, and the public add methods then initialise it as a treasure, resource or
 * support-army caravan. Clicks are hit-tested against occupied slots and routed by the cart
 * model's TID to a collect method, which grants the contents and calls removeCaravan with the
 * caravan's slot index once it is emptied. _numElements counts live caravans and moves in step
 * with slot occupancy.
 */
using UnityEngine;
using System.Collections.Generic;
using GarnoVik.Game;

[System.Serializable]
public class CaravanManager
{
	private Vector3 _pointA;
	private Vector3 _pointB;
	private int _caravansPerLine;
    private int _numRows;
    private int _numElements;
    /// <summary>
    /// Slots are kept in fill order: row by row, and within a row from the centre outwards, so
    /// getFreeSlot's first-free scan places new caravans in the middle first.
    /// </summary>
    private List<CaravanSlot> _listCaravansSlots;

    public float _caravanTimeMoving;
    public float _caravanDelay;
    public float _caravanTimeFadeOut;

	private Transform _caravanContainer;
	private Vector3 _normal;

	private Vector2 _rangeRandomMoving;
	private Vector2 _rangeRandomDelay;
	/// <summary>
	/// Index of the slot hit by the latest clickInAnyCaravan call, used by openChest; it stays -1
	/// until a slot has been hit.
	/// </summary>
	private int _lastSlotClicked = -1;
	private bool _storageFull;


	public CaravanManager (int caravansPerLine, int numRows, float caravanTimeMoving, float caravanTimeFadeOut)
	{
		_caravansPerLine = caravansPerLine;
        _numRows = numRows;
        _caravanTimeMoving = caravanTimeMoving;
        _caravanTimeFadeOut = caravanTimeFadeOut;

		// Ranges for Random.Range in createCaravan: travel time between 1.5 and 2, and start delay
		// between 0 and 1, both passed to setTimes.
		_rangeRandomMoving = new Vector2 (1.5f, 2.0f);
		_rangeRandomDelay = new Vector2 (0.0f, 1.0f);

		// Every caravan is parented to this container, and onGameClose empties it;
		// BattleMap.Instance must exist before construction.
		_caravanContainer = BattleMap.Instance.transform.Find ("SwapActive/Pools/CaravansPool");

		_pointB = new Vector3 (30.94f, 7.93f, 0.0f);
		_pointA = new Vector3 (36.59f, 11.51f, 0.0f);

		// The slot layout depends on the two endpoints just set, so it must run after them.
		createAllCaravanSlots ();
	}

	private void createAllCaravanSlots()
	{
        _listCaravansSlots = new List<CaravanSlot>();

		// Step between neighbouring slots along the row; for caravansPerLine = 5 the slots sit at
		// _pointA plus 0 to 4 steps, so no slot lands exactly on _pointB.
		Vector3 distanceBetweenCaravan = (_pointB - _pointA) / _caravansPerLine;

		// Rotating 180 degrees about Y turns (x, y, 0) into (-x, y, 0), giving the offset from one
		// row to the next; createCaravan also uses it to pick each caravan's entry point.
		_normal = Quaternion.Euler (0.0f, -180.0f, 0.0f) * distanceBetweenCaravan;

        Vector3 pos;
        int halfCaravansPerLine = _caravansPerLine / 2;
		for (int j = 0; j < _numRows; j++) 
		{
			for (int i = 0; i < _caravansPerLine; i++) 
			{
				// Even i steps right of the centre and odd i steps left, giving a centre-out
				// order; with caravansPerLine = 5 and half = 2, i = 0..4 maps to steps 2, 1, 3, 0,
				// 4, which covers each step once.
				if ((i % 2) == 0)
                {
                    pos = _pointA + (halfCaravansPerLine + (int)((i + 1) * 0.5f)) * distanceBetweenCaravan + (j * _normal);
                }
                else
                {
                    pos = _pointA + (halfCaravansPerLine - (int)((i + 1) * 0.5f)) * distanceBetweenCaravan + (j * _normal);
                }
                // Slots start empty; only setCaravan marks them occupied.
                _listCaravansSlots.Add(new CaravanSlot(pos, false, null));
            }

        }
    }

	public void addCaravanTreasure(CartModel model, TID chestTID, int treasureLvl)
	{
		// A fresh ID is taken for new caravans; a null return means every slot is taken, and the
		// caravan is dropped after the log line.
		Caravan carv = createCaravan (AdminID.getNextValidID());
		if (carv != null) 
		{
			// Expiry is an absolute time: the current planner time in seconds plus the cart
			// model's lifetime.
			double timeToDestroy = SingletonEntity<GlobalTimePlanner>.Instance.nowSec()+ model.getLifeTimeSec ();
			carv.initTreasureCaravan (model, chestTID, treasureLvl, timeToDestroy, carv.getID());
		} 
		else 
		{
			Debug.Log ("All slot occupies");
		}
	}
		
	public void addCaravanResource(CartModel model, Dictionary<EResource, int> loot)
	{
		Caravan carv = createCaravan (AdminID.getNextValidID());
		if (carv != null) 
		{
			double timeToDestroy = SingletonEntity<GlobalTimePlanner>.Instance.nowSec() + model.getLifeTimeSec ();
			carv.initResourceCaravan (model, loot, timeToDestroy, carv.getID());
		} 
		else 
		{
			Debug.Log ("All slot occupies");
		}
	}

	/// <summary>
	/// These overloads rebuild a caravan with an ID and completion time supplied by the caller
	/// instead of generating them; they return null when no slot is free, so callers must check the
	/// result.
	/// </summary>
	public Caravan addCaravan(CartModel model, Dictionary<EResource, int> loot, int ID, double completedTime)
	{
		Caravan carv = createCaravan (ID);
		if (carv != null)
        {
            carv.initResourceCaravan(model, loot, completedTime, ID);
        }
        return carv;
	}

	public Caravan addCaravan(CartModel model, TID chestTID, int chestLvl, int ID, double completedTime)
	{
		Caravan carv = createCaravan (ID);
		if (carv != null)
		{
			carv.initTreasureCaravan (model, chestTID, chestLvl, completedTime, ID);
		}
        return carv;
    }

    public Caravan addCaravan(CartModel model, int ID, UnitProfiles uph, double completedTime, string playerName)
	{
		Caravan carv = createCaravan (ID);
		if (carv != null)
		{
			carv.initSupportArmyCaravan (model, uph, completedTime, playerName, ID);
		}
        return carv;
    }

	/// <summary>
	/// index is a slot index, and the slot must hold a caravan, since that caravan is unregistered
	/// and destroyed without a null check; the slot keeps its caravan reference but counts as free
	/// again.
	/// </summary>
	public void removeCaravan(int index)
	{
		_listCaravansSlots [index].occupy = false;
		EntityManager.Instance.removeEntity (_listCaravansSlots [index].caravan);
		_listCaravansSlots [index].caravan.destroy ();
		_numElements--;
    }
	
	/// <summary>
	/// Returns null with no side effects when no slot is free; otherwise the caravan is built,
	/// registered and given its slot before the caller initialises its contents.
	/// </summary>
	private Caravan createCaravan(int caravanID)
	{
		Caravan carv = null;
		int freeSlot = getFreeSlot ();
		if (freeSlot != -1)
		{
			CaravanSlot caravanSlot = _listCaravansSlots [freeSlot];

			string nameAsset = "items/caravan/Caravan";
			// The prefab is loaded only to reach its GameObject; the instance created on the next
			// line is what gets used.
			carv = Resources.Load<GameObject> (nameAsset).GetComponent<Caravan> ();
			carv = GameObject.Instantiate (carv.gameObject).GetComponent<Caravan> ();
            // The slot index goes into init; the collect methods later hand caravan.getPos() back
            // to removeCaravan as that index.
            carv.init(freeSlot, BattleMap.Instance, caravanID);
            carv.transform.SetParent (_caravanContainer);
			EntityManager.Instance.registerEntity(carv);
			caravanSlot.setCaravan (carv);

			//Set random moving and delay times
			float timeMoving = Random.Range (_rangeRandomMoving.x, _rangeRandomMoving.y);
			float timeDelay = Random.Range (_rangeRandomDelay.x, _rangeRandomDelay.y);
			caravanSlot.caravan.setTimes (timeMoving, timeDelay);
			// The caravan starts 4.5 row offsets away along _normal and moves onto its slot.
			caravanSlot.caravan.moveTo (caravanSlot.position + _normal * 4.5f, caravanSlot.position);
			++_numElements;
		}
		return carv;
	}

	/// <summary>
	/// Linear scan in slot order; it returns -1 when every slot is occupied or the list is empty,
	/// as after onGameClose.
	/// </summary>
	private int getFreeSlot()
	{
		for (int i = 0; i < _listCaravansSlots.Count; i++)
		{
			if (!_listCaravansSlots [i].occupy) 
			{
				return i;
			}
		}
		return -1;
	}
    
    public void openChest()
	{
		// Acts on the slot of the latest hit; removeCaravan needs that slot to still hold a
		// caravan.
		if (_lastSlotClicked != -1)
		{
			removeCaravan(_lastSlotClicked);
		}
	}

    public bool clickInAnyCaravan(Vector3 clickPosition, float distanceToDetectSqr)
	{
        bool clickInSlot = false;

		// The loop ends at the first occupied slot within range, so overlapping slots resolve to
		// the lower index.
		for(int i = 0; i < _listCaravansSlots.Count && !clickInSlot; ++i)
        {
			clickInSlot = _listCaravansSlots [i].clickInSlot(clickPosition, distanceToDetectSqr);
			if (clickInSlot) 
			{
				// A hit always counts and updates _lastSlotClicked, but collection runs only when
				// the caravan allows clicks.
				if (_listCaravansSlots [i].caravan.canClick ()) 
				{
					clickInCaravan (_listCaravansSlots [i].caravan);
				}

				_lastSlotClicked = i;
            }
        }
        return clickInSlot;
    }

	public void clickInCaravan(Caravan caravan)
	{
		// Cart TIDs not listed here are ignored.
		switch (caravan._model.TID)
		{
		case TID.TID_CHEST_UNITS_KART:
		case TID.TID_CHEST_BUILDING_KART:
			collectTreasureCaravan (caravan);
			break;
		case TID.TID_RESOURCE_KART:
			collectResourceCaravan (caravan);
			break;
		case TID.TID_SUPPORT_ARMY_KART:
			collectSupportArmyCaravan(caravan);
			break;
		}
	}

	private void collectTreasureCaravan(Caravan caravan)
	{
		// When the inventory is full, nothing is granted and the caravan stays; a red message is
		// shown instead.
		bool inventoryFull = DataPersistent.Instance.getMainPlayer().getItemInventory ().isFull ();
		if (inventoryFull == false) 
		{
            TID chestTID = caravan.getTreasure();
            int chestLvl = caravan.getTreasureLevel();
            ChestModel model = ChestModel.getByTID(chestTID, chestLvl);
            TID itemTID = model.ItemAssociated;
            BattleMap.Instance.createItemAndAddInventory(caravan.getID(), caravan.getID(), itemTID, chestLvl, true);
			Client.sendCmd (CMD.CollectCaravan, caravan, caravan.getID ().ToString ());
			removeCaravan(caravan.getPos());
			
			BattleMap.Instance.addEffectAndPlay ("CollectCaravanTreasure");
		} 
		else 
		{
			string message = TextModel.findByNameAndReplaceLbs(TID.TID_ITEM_INVENTORY_INVENTORY_FULL);
			BothGUIManager.Instance.showMessage(message, Color.red);
		}
	}

    private void collectSupportArmyCaravan(Caravan caravan) 
    {
        //Check collecting
        UnitProfiles unitProfiles = caravan.getSquadRepresentation().getSupportArmy();

        // instantiateUnit reports 0 on success, and -1 or -2 for the two failures shown as
        // messages; any other value ends the method with no message and no collection.
        int collectOutcome = DataPersistent.Instance.getMainPlayer().getSupportSys().instantiateUnit(unitProfiles);
        switch(collectOutcome)
        {
            case -1:
                {
                    string message = TextModel.findByNameAndReplaceLbs(TID.TID_COLLECT_SUPPORT_ARMY_BUILDING_FAIL);
                    BothGUIManager.Instance.showMessage(message, Color.red);
                }
                break;
            case -2:
                {
                    string message = TextModel.findByNameAndReplaceLbs(TID.TID_COLLECT_SUPPORT_ARMY_HOUSING_FAIL);
                    BothGUIManager.Instance.showMessage(message, Color.red);
                }
                break;
        }
            
        if (collectOutcome == 0)
        {
            Client.sendCmd(CMD.CollectCaravan, caravan, caravan.getID().ToString());
            BattleMap.Instance.addEffectAndPlay("CollectCaravanTreasure");

            // The old squad object is destroyed at once; if units are left, a new representation
            // is built from the same profiles.
            GameObject.DestroyImmediate(caravan.getSquadRepresentation().gameObject);
          
            // The count is read after instantiateUnit, so it reflects what that call left in the
            // profiles; at zero the caravan is removed, otherwise it stays with the rest.
            if (unitProfiles.getUnitCount() == 0)
            {
                removeCaravan(caravan.getPos());
            }       
            else
            {
                Vector2 from = caravan.getSquadRepresentation().getFrom();
                Vector2 to = caravan.getSquadRepresentation().getTo();
                caravan.createSquadRepresentation(unitProfiles, from, to, false);
            }
        }
    }

	private void collectResourceCaravan(Caravan caravan)
	{
        ResourceManager resourceManager = DataPersistent.Instance.getMainPlayer().getResourceM();
		Dictionary<EResource, int> newResource = new Dictionary<EResource, int> ();
		Dictionary<EResource, int> pointsCollected = new Dictionary<EResource, int> ();
		pointsCollected.Add (EResource.GOLD, 0);
		pointsCollected.Add (EResource.FOOD, 0);
        pointsCollected.Add(EResource.GEMS, 0);

        if (GameInfo.Instance.playingTutorial)
        {
            GameObject.Find("TutorialDirector").GetComponent<TutorialDirector>().setCaravanLoot(caravan.getLoots());
        }

        bool wasFull = false;
		foreach(KeyValuePair<EResource, int> pair in caravan.getLoots())
		{
			// finalVal is the amount left in the caravan; it stays the full amount when that
			// storage is already full.
			int finalVal = pair.Value;
            if (!resourceManager.isFull(pair.Key))
            {
				// The return value is taken as the part storage could not absorb: with 500 gold in
				// the loot and room for 300, finalVal is 200 and 300 is collected.
				finalVal = resourceManager.modifyCurrentValue(pair.Key, pair.Value);
			} 
            
            // The effect and per-resource bookkeeping happen only when some amount was actually
            // taken.
            if(finalVal != pair.Value)
            {
                caravan.collectResource(pair.Key, pair.Value - finalVal);
                ResourceModel model = ResourceModel.getByTID(ResourceManager.EResourceToTID(pair.Key), 1);
				BattleMap.Instance.addEffectAndPlay(model.CollectEffect);
				pointsCollected[pair.Key] = pair.Value - finalVal;
            }
            
            if (finalVal > 0)
            {
                //No se ha podido elimianr por completo la unidad con si que la anadimos
                newResource.Add(pair.Key, finalVal);
                // The storage-full message is shown at most once per collect, however many
                // resources overflow.
                if (!wasFull)
                {
                    wasFull = true;
                    string message = TextModel.findByNameAndReplaceLbs(TID.TID_TEXT_STORAGE_FULL);
                    BothGUIManager.Instance.showMessage(message, Color.red);
                }
            }
        }
        // Loot is replaced by the remainders only, so resources collected in full, or with a zero
        // amount, drop out.
        caravan.setLoots(newResource);
        // Only an emptied caravan is removed and reported; one with leftovers stays for a later
        // click.
        if(newResource.Count <= 0)
        {
            //Caravana vacia
            removeCaravan(caravan.getPos());
            Client.sendCmd (CMD.CollectCaravan, caravan, caravan.getID ().ToString ());
        }
        caravan.collectFinished();
    }

	public int getNumCaravans()
    {
        return _numElements; 
	}

	/// <summary>
	/// Destroys every child of the container and empties the slot list; since slots are only built
	/// in the constructor, this instance cannot create caravans afterwards.
	/// </summary>
	public void onGameClose()
    {
		if (_caravanContainer != null) {
			foreach (Transform child in _caravanContainer) {
				MonoBehaviour.Destroy (child.gameObject);
			}
			_listCaravansSlots.Clear ();
		}
	}

	/// <summary>
	/// Returns the live list, not a copy, so changes made by callers alter slot state here.
	/// </summary>
	public List<CaravanSlot> getCaravanSlots()
	{
		return _listCaravansSlots;
	}

	public List<Caravan> getCaravans()
	{
		List<Caravan> listCaravans = new List<Caravan> ();
		// Walks backwards, so the result lists caravans in reverse slot order.
		for (int i = _listCaravansSlots.Count - 1; i >= 0; --i)
		{
			if (_listCaravansSlots [i].occupy) 
			{
				listCaravans.Add (_listCaravansSlots [i].caravan);
			}
		}
		return listCaravans;
	}
}

/// <summary>
/// One parking place: a fixed world position plus the caravan in it, with occupy tracking whether
/// the slot counts as taken.
/// </summary>
[System.Serializable]
public class CaravanSlot
{
	public Vector3 position;
	public bool occupy;
	public Caravan caravan;

	public CaravanSlot(Vector3 WorldPosition, bool isOccupy, Caravan caravanElement)
	{
		position = WorldPosition;
		occupy = isOccupy;
		caravan = caravanElement;
    }

	/// <summary>
	/// occupy follows the argument: any caravan marks the slot taken, and null frees it.
	/// </summary>
	public void setCaravan(Caravan newCaravan)
	{
		caravan = newCaravan;
		if (caravan != null) {
			occupy = true;
		} else {
			occupy = false;
		}
	}

	public bool clickInSlot(Vector3 pos, float distanceSqr)
	{
		// Compares squared distances to avoid a square root, so distanceSqr must already be
		// squared; empty slots never register a hit.
		return occupy && (pos - position).sqrMagnitude <= distanceSqr;
	}
}
