/*
 * Tracks a current amount and a capacity for each resource kind and tells per-resource listeners
 * whenever a value changes through the set and modify methods. The constructor gives every enum
 * value from GEMS up to the SIZE sentinel zero in both tables. It then raises gems, experience and
 * builders to int.MaxValue, so they are effectively uncapped. The set and modify methods update
 * the tables and finish with updateListenerFor. In a village scene the modify methods also pass
 * the new current total to BuildingManager to spread across storages. Experience changes also
 * check for a level-up and may play a gain effect.
 */
using System;
using System.Collections.Generic;


public class ResourceManager
{
	/// <summary>
	/// Listeners receive the resource's current amount and its capacity after the change.
	/// </summary>
	public delegate void ResourceListener(int currentValue, int maxValue);
	public EResource resorceOrder;
	
	/// <summary>
	/// Capacity per resource; setCurrentValue and modifyCurrentValue clamp the current amount
	/// against it.
	/// </summary>
	public Dictionary<EResource, int> _maxVal ;
	public Dictionary<EResource, int> _currentVal ;
	/// <summary>
	/// The constructor creates one list per resource, so addListener and removeListener can index
	/// without a key check.
	/// </summary>
	private Dictionary<EResource, List<ResourceListener> >_listeners;
	
	
	public ResourceManager()
	{
		int size =  8;
		_maxVal = new Dictionary<EResource, int>(size) ;
		_currentVal = new Dictionary<EResource, int>(size) ;
		_listeners =   new Dictionary<EResource, List<ResourceListener>>();
		
		// Relies on the enum values running contiguously from GEMS up to SIZE; SIZE itself gets no
		// entry.
		for( EResource resource = EResource.GEMS; resource != EResource.SIZE; resource++ )
		{
			_maxVal.Add(resource, 0);
			_currentVal.Add(resource, 0);
			
			List<ResourceListener> ltstr = new List<ResourceListener>();
		    _listeners.Add(resource, ltstr);
		}
		_maxVal[EResource.GEMS] = System.Int32.MaxValue;
		_maxVal[EResource.EXPERIENCE] = System.Int32.MaxValue;
		_maxVal[EResource.BUILDER] = System.Int32.MaxValue;
	}
	
	/// <summary>
	/// Returns false when the resource is missing from the current table, for example after
	/// dispose. For uncapped resources it is true only at exactly int.MaxValue.
	/// </summary>
	public bool isFull(EResource resource)
	{
		if( _currentVal.ContainsKey(resource) == false )
			return false;
		
		return _currentVal[resource] == _maxVal[resource];
	}

	/// <summary>
	/// Returns the live dictionary itself, so writes through it skip clamping and listener
	/// notification.
	/// </summary>
	public Dictionary<EResource, int> getAllCurrentValues()
	{
		return _currentVal;
	}

	/// <summary>
	/// Swaps in the caller's dictionary without clamping or notifying; call updateAllListeners
	/// afterwards if listeners must see the new values.
	/// </summary>
	public void setAllCurrentValues(Dictionary<EResource, int> vals)
	{
		_currentVal = vals;
	}
	
	public int getCurrentValue(EResource resource)
	{
		return _currentVal[resource];
	}
	
	/// <summary>
	/// Clamps only from above: with a capacity of 1000, a value of 1500 is stored as 1000. A
	/// negative value is stored as given.
	/// </summary>
	public void setCurrentValue(EResource res, int value)
	{
		if (value > _maxVal[res]) 
        {
            value = _maxVal[res];
        }
        _currentVal[res] = value;
        updateListenerFor(res);
	}

	/// <summary>
	/// Adds a signed delta, clamps the result to [0, max] and returns the part above max that was
	/// dropped. Example: current 900, max 1000, value 250 stores 1000 and returns 150. A result
	/// below zero becomes 0, but that shortfall is not reported.
	/// </summary>
	public int modifyCurrentValue(EResource res, int value, BattleMapGameEntity gameObject = null)
	{
        int exceed=0;
        _currentVal[res] += value;
        if (_currentVal[res] > _maxVal[res])
        {
        	exceed = _currentVal[res] - _maxVal[res];
            _currentVal[res] = _maxVal[res];
        }
        
        if (_currentVal[res] < 0)
        {
            _currentVal[res] = 0;
        }

		// Se le agrega el aumento/debilitamiento de capacidad de recursos por conquistar torres magias
		if(Singleton<SceneManager>.Instance.isVillage())
		{
			distributeResourcesAmountStorages( res);
		}

        if (res == EResource.EXPERIENCE)            // Se le checkea si a un timbre de level up
        {
			int actualPlayerLevel = Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getPlayerLevel();
        	int nextPlayerLevel;
        	int expRemaining;
        	// Converts the new experience total to a level. levelUp runs at most once per call,
        	// whenever that level is above the player's stored level.
        	PowerLevelExperienceModel.getLevelAndRemainingXP(_currentVal[res], out nextPlayerLevel, out expRemaining);
        	
			if(actualPlayerLevel < nextPlayerLevel)
            {
                Singleton<DataPersistent>.Instance.getMainPlayer().levelUp();
            }
			
            // Se le muestra la animacion de ganar XP
			if(!Singleton<SceneManager>.Instance.isLoadingScene() 
			   &&(Singleton<SceneManager>.Instance.isVillage()))
			{
				// The effect plays at the entity's center, except for walls, which get none;
				// without an entity it plays at the origin.
				if(gameObject != null)
				{
					if(gameObject.getCommonModel().getTID() != TID.TID_BUILDING_WALL)
						Singleton<BattleMap>.Instance.addEffectAndPlay("EXP Gain",0f,gameObject.getCenter().x, gameObject.getCenter().y,0,0);
				}else
				{
					Singleton<BattleMap>.Instance.addEffectAndPlay("EXP Gain",0f,0,0,0,0);
				}			
			}				
        }

        // Listeners run last, so they see the clamped value and any level-up already applied.
        updateListenerFor(res);
        return exceed;
	}
	
	public int getMaxValue(EResource resource)
	{
		return _maxVal[resource];
	}

	public Dictionary<EResource, int> getAllMaxValues()
	{
		return _maxVal;
	}

	public void setAllMaxValues(Dictionary<EResource, int> vals)
	{
		_maxVal = vals;
	}
	
	/// <summary>
	/// Sets the capacity without re-clamping the current amount, so current can stay above max
	/// until the next set or modify.
	/// </summary>
	public void setMaxValue(EResource res, int value)
	{
		_maxVal[res] = value;
		updateListenerFor(res);
	}
	
	
	/// <summary>
	/// Adds a signed delta to the capacity and leaves the current amount unchanged. In a village it
	/// then redistributes that amount across storages.
	/// </summary>
	public void modifyMaxValue(EResource res, int value)
	{
		_maxVal[res]+=value;

		if (Singleton<SceneManager>.Instance.isVillage())
		{
			distributeResourcesAmountStorages(res);
		}

		updateListenerFor(res);	  
	}

	public int gemsForResource(EResource resource, int amount)
	{
		return GlobalsModel.getGemsForResource( amount );
	}
	
	public int gemsForTime(float time)
	{
		return GlobalsModel.getGemsForTime(time);
	}	
	
	public void addListener(EResource resource, ResourceListener listener)
	{
		
		if ( _listeners[resource].Contains (listener) == false) 
		{
			_listeners[resource].Add (listener);
	    }
    }

	/// <summary>
	/// Walks the list backwards, so a listener that removes itself during its callback does not
	/// shift entries not yet visited.
	/// </summary>
	public void updateListenerFor(EResource resource)
	{
		if ( _listeners.ContainsKey(resource) == false )
			return;

		for (int i = _listeners[resource].Count - 1; i >= 0; i-- )
		{
			_listeners[resource][i](_currentVal[resource], _maxVal[resource] );
		}
	}

	public void updateAllListeners()
	{
		for (EResource resource = EResource.GEMS; resource != EResource.SIZE; resource++ )
		{
			updateListenerFor(resource);
		}
	}
	
	/// <summary>
	/// Compares Target and Method instead of delegate equality and removes only the last matching
	/// entry.
	/// </summary>
	public void removeListener(EResource resource, ResourceListener listener)
	{
		for ( int i = _listeners[resource].Count - 1; i >= 0; i--) 
		{
			if(_listeners[resource][i].Target == listener.Target && _listeners[resource][i].Method == listener.Method)
			{
				_listeners[resource].RemoveAt(i);
				return;
			}
		}
	}
	
	/// <summary>
	/// Only gems, gold and food have names; every other resource yields String.Empty.
	/// </summary>
	public static string EresourceToString(EResource res)
	{
		switch (res) 
		{
		case EResource.GEMS:			
			return "gems";
		case EResource.GOLD:
			return "gold";
		case EResource.FOOD:
			return "food";
		default:
			return String.Empty;
		}
	}
	
	/// <summary>
	/// Maps five resources to their item TIDs; any other resource yields TID_NONE.
	/// </summary>
	public static TID EResourceToTID(EResource res)
	{
		switch (res) 
		{
		case EResource.GEMS:			
			return TID.TID_GEMS;
		case EResource.GOLD:
			return TID.TID_GOLD;
		case EResource.FOOD:
			return TID.TID_FOOD;
		case EResource.MANA:
			return TID.TID_MANA;			
		case EResource.STONES:
			return TID.TID_STONES;
		default:
			return TID.TID_NONE;
		}
	}
	
	/// <summary>
	/// Distributes the resources amoung storages.
	/// It may Go back and forth the limit or not
	/// </summary>
	public void distributeResourcesAmountStorages(EResource resource)
	{
		Singleton<BuildingManager>.Instance.distributeResourcesAmoungStorages( resource, _currentVal[resource] );
	}
	
	private void resetListeners()
	{
		for( EResource resource = EResource.GEMS; resource != EResource.SIZE; resource++ )
			_listeners[resource].Clear();
	}
	
	/// <summary>
	/// Restores the capacities to their constructor state, without touching current amounts and
	/// without notifying listeners.
	/// </summary>
	public void resetMaxResourcesOnly()
	{
		for( EResource resource = EResource.GEMS; resource != EResource.SIZE; resource++ )
			_maxVal[resource] = 0;
		
		_maxVal[EResource.GEMS] = System.Int32.MaxValue;
		_maxVal[EResource.BUILDER] = System.Int32.MaxValue;
		_maxVal[EResource.EXPERIENCE] = System.Int32.MaxValue;
	}

	/// <summary>
	/// Empties all three tables. Afterwards getCurrentValue, setCurrentValue and addListener throw
	/// KeyNotFoundException, while isFull and updateListenerFor just return.
	/// </summary>
	public void dispose()
	{
		_maxVal.Clear();
		_currentVal.Clear();
		_listeners.Clear();
	}
}
