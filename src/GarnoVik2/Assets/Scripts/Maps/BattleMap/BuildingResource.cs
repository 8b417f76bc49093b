/*
 * Models a building that either produces a resource over time or stores it, with its contents held
 * in a Collector. In village scenes, producing buildings (ResourcePerHour > 0) add whole units in
 * update and raise a ready signal through OnShowSignal. Selecting such a building moves its
 * contents into the main player's resources and sends a CollectResources command. Storage
 * buildings instead push their capacity into the player's maximum for their resource. In attack,
 * scout or replay scenes the collector is built from the model storage figure, and takeHitPoints
 * turns damage into stolen loot; the collector's capacity also serves as housing space.
 */
using UnityEngine;
using System;


public class BuildingResource : Building, HousingSpaceHolder
{
	// collected resource this building is holding
	[SerializeField]
	private Collector _collector;
	
	/// <summary>
	/// Fill ratio at which the ready signal appears; with capacity 500 it shows once the amount
	/// reaches 5 (5 / 500 = 0.01).
	/// </summary>
	float _pencentageToShowSignal = 0.01f; // when the percentage of the collector is >= to this, then we show the signal

	bool _showingSignal;
	/// <summary>
	/// Set only in changeInResource from the player's totals for this resource, not from this
	/// building's own collector.
	/// </summary>
	bool _maxStorageIsfull;

	bool isCollector;
	
	// looty that can be stolen
	int _lootCanBeStolen;
	/// <summary>
	/// Stolen loot is tracked as fractions, so hits smaller than one unit still add up across
	/// calls.
	/// </summary>
	float _totalAcumulativeLooty;
	float _percentageOfLooty;
	int _lootyStolen;
	float _acumulativeLooty;
	float _lootyPerHitPoint;
	int _lootyStolenLastHit;

	public delegate void CollectorFull(bool full);
	public event CollectorFull OnCollectorFull;

	public delegate void ShowSignal(bool show);
	public event ShowSignal OnShowSignal;

	public delegate void Collect(int amount);
	public event Collect OnCollect;

	public delegate void AddCapacity(int amount);
	public event AddCapacity OnAddCapacity;

	EResource _resource;

	/// <summary>
	/// Set when the player selects the building while the player's storage is full. It keeps
	/// checkSignal silent until the storage has room again or resetVars runs.
	/// </summary>
	bool _signalRemoved = false;

	float _resourcePerSec;
	/// <summary>
	/// Carries the fractional production between frames, since the collector only takes whole
	/// units.
	/// </summary>
	float resourcePerSecAccum;
	
	/// <summary>
	/// Sum of all boost calls, applied as a percentage in calculateResourcePerSecond.
	/// </summary>
	int _percentageBoost = 0;

	public event ShowSignal OnBoost;
	
	public ResourceModel resourceModel;

	/// <summary>
	/// setResourceType must run before the collector is built, because getMaxModelStorage and the
	/// listeners both read _resource.
	/// </summary>
	public override bool init (BattleMap world, BuildingModel bModel, Team team, Point cell, int level, int id)
	{       

		bool returnValue = base.init (world, bModel, team, cell, level, id);

		
		// All resource buildings , use this to reset vars in endBattle
		Singleton<SceneManager>.Instance.OnBattleMapSceneWasLoaded += resetVars;
		
		
		isCollector = bModel.ResourcePerHour > 0;
		setResourceType ();		
		
		// While a scene is loading, the listeners wait for the scene-loaded event, which also runs
		// checkResources again.
		if(Singleton<SceneManager>.Instance.isVillage())
		{
			if(Singleton<SceneManager>.Instance.isLoadingScene())
				Singleton<SceneManager>.Instance.OnBattleMapSceneWasLoaded += onBattleMapWasLoaded;
			else
				addListeners();
			
			if(Singleton<SceneManager>.Instance.isLoadingScene())
				_collector = new Collector(getMaxModelStorage());
			else
				_collector = new Collector(0);
			
			
			// A storage building adds its capacity to the player's maximum only when it is loaded,
			// not while it is being placed or created.
			if(!isCollector && 
				!battleMapEntityController.isCreating() && !battleMapEntityController.isPreCreating() && Singleton<SceneManager>.Instance.isLoadingScene())
				Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().modifyMaxValue(_resource, _collector.getMaxCapacity());
		}
		else if(Singleton<SceneManager>.Instance.isAttack() || Singleton<SceneManager>.Instance.isScout() || Singleton<SceneManager>.Instance.isReplay())
			_collector = new Collector(getMaxModelStorage());
		
		// The loot percentage must come first, because calculateLootyCanBeStolen multiplies by it.
		calculatePercentageOfLooty();
		calculateLootyCanBeStolen();
		
		if(Singleton<SceneManager>.Instance.isVillage())
			checkResources();
		
		// Army camps join their building group here, and destroy removes them again.
		if(buildingModel.TID == TID.TID_BUILDING_ARMY_CAMP)
			battleMap.getBuildingGroup(TID.TID_BUILDING_ARMY_CAMP).addBuilding(this);
		
		return returnValue;
	}
	
	void calculateLootyCanBeStolen()
	{
		// With a loot percentage of 0.2 and an amount of 1003, this gives floor(200.6) = 200.
		_lootCanBeStolen = Mathf.FloorToInt(_percentageOfLooty * _collector.getAmount());
	}
	
	public void resetVars()
	{
		_signalRemoved = false;
		_showingSignal = false;
	}
	
	void addListeners()
	{
		if(Singleton<SceneManager>.Instance.isVillage())
		{
			battleMapEntityController.getListeners().addSelectedListener(setSelected, 0);	
			battleMapEntityController.getListeners().addFinishUpgradeListener(updateStorage);
			
			battleMapEntityController.getListeners().addFinishLoadListener (updateStorage);
			
			Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().addListener(_resource, changeInResource);
		}
	}
	
	void onBattleMapWasLoaded()
	{
		addListeners();
		
		_signalRemoved = false;
		checkResources();
	}
	
	void setResourceType()
	{
		string r =string.Empty;
		r = buildingModel.ProducesResource;
		// ProducesResource is upper-cased before being parsed into EResource, and its
		// ResourceModel supplies the collect effect.
		_resource = ParseUtils.parseEnum<EResource>(r.ToUpper(),"");
        resourceModel = BaseModel<ResourceModel>.getByTID(ResourceManager.EResourceToTID(_resource), 1);

	}
	
	
	/// <summary>
	/// Production runs only for producing buildings in the village, and it pauses while the
	/// building is being created or upgraded.
	/// </summary>
	public override void update (float dt)
	{
		base.update(dt);
		
		if(isCollector && Singleton<SceneManager>.Instance.isVillage())
		{
			if(getController().isCreating() || getController().isUpgrading())
				return;
			
            if(!getController().isUpgrading())
            {
                if(!_collector.isFull())
                {
                    // At 3600 per hour the rate is 1 per second, so with dt = 0.016 one unit is
                    // added about every 63 frames. At most one unit is added per frame, and any
                    // excess stays in the accumulator.
                    resourcePerSecAccum += _resourcePerSec * dt;
                    if(resourcePerSecAccum >= 1f)
                    {
                        resourcePerSecAccum-=1f;

                        addToCollector(1, true);
                        // si aún no está seleccionado el edificio, enseñamos la señal en caso de ser necesario
                        if(!getController().isSelected())
                        {
                            checkSignal(_maxStorageIsfull);
                        }
                    }
                }
                else
                {
                    // A full collector keeps re-evaluating the signal, so a change in the player's
                    // storage state is still shown.
                    checkSignal(_maxStorageIsfull);
                }
            }
			
		}
	}
	
	/// <summary>
	/// This runs when an upgrade or a load finishes. For a producing building it recalculates the
	/// rate and capacity, and addToCollector(0) fires OnAddCapacity. A storage building adds the
	/// difference between the new and old capacity to the player's maximum; for example, 1500
	/// against 1000 adds 500. Setting the capacity afterwards makes a repeated call add 0.
	/// </summary>
	public virtual void updateStorage(bool ok)
	{
		if(battleMapEntityController != null)
		{
			if(battleMapEntityController.isPreCreating() || battleMapEntityController.isCreating())
				return;
		}
		int maxValue = 0;
		
		if (isCollector)
		{
			maxValue = buildingModel.ResourceMax;
			calculateResourcePerSecond();
			
			_collector.setMaxCapacity(maxValue);
			addToCollector(0);
		}
		else if(_resource == EResource.FOOD)
		{
			maxValue = buildingModel.MaxStoredFood;
			
			
			int modifyAmount = maxValue - _collector.getMaxCapacity();
			
			Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().modifyMaxValue(_resource, modifyAmount);
		}
		else if(_resource == EResource.GOLD)
		{
			maxValue = buildingModel.MaxStoredGold;
			
			int modifyAmount = maxValue - _collector.getMaxCapacity();
			
			Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().modifyMaxValue(_resource, modifyAmount);
		}
		else if(_resource == EResource.MANA)
		{
			maxValue = buildingModel.MaxMana;
			
			int modifyAmount = maxValue - _collector.getMaxCapacity();
			
			Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().modifyMaxValue(_resource, modifyAmount);
		}
		else if(_resource == EResource.POBLATION)
		{
			
			maxValue = buildingModel.HousingSpace;
			
			int modifyAmount = maxValue - _collector.getMaxCapacity();
			
			Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().modifyMaxValue(_resource, modifyAmount);
		}
		else if(_resource == EResource.STONES)
		{
			maxValue = buildingModel.MaxStoredStone;
			
			
			int modifyAmount = maxValue - _collector.getMaxCapacity();
			
			Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().modifyMaxValue(_resource, modifyAmount);
		}
		
		_collector.setMaxCapacity(maxValue);
	}
	
	/// <summary>
	/// Keeps _lootCanBeStolen at least equal to the current amount. With checkMana set, a mana
	/// building also credits the player's current mana directly.
	/// </summary>
	public void addToCollector(int amount, bool checkMana = false)
	{
		_collector.add(amount);
		

		if(_lootCanBeStolen <= _collector.getAmount())
			_lootCanBeStolen = _collector.getAmount();
		
		if (OnAddCapacity != null)
			OnAddCapacity(_collector.getAmount());

		if(_resource == EResource.MANA && checkMana)
		{
			Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().modifyCurrentValue(_resource, amount);
		}
		
	}
	
	/// <summary>
	/// A producing building always uses ResourceMax, whatever its resource. An unmatched resource
	/// gives 0.
	/// </summary>
	public int getMaxModelStorage()
	{
		if (isCollector)
			return buildingModel.ResourceMax;
		else if(_resource == EResource.FOOD)
			return buildingModel.MaxStoredFood;
		else if(_resource == EResource.GOLD)
			return buildingModel.MaxStoredGold;
		else if(_resource == EResource.MANA)
			return buildingModel.MaxMana;
		else if(_resource == EResource.POBLATION)
			return buildingModel.HousingSpace;
		else if(_resource == EResource.STONES)
			return buildingModel.MaxStoredStone;
		
		return 0;
	}
	
	public override void destroy ()
	{
		base.destroy();

		if(buildingModel.TID == TID.TID_BUILDING_ARMY_CAMP)
			battleMap.getBuildingGroup(TID.TID_BUILDING_ARMY_CAMP).removeBuilding(this);
	}
	
	public Collector getCollector()
	{
		return _collector;
	}
	
	public float getPercentajeOfLooty()
	{
		return _percentageOfLooty;
	}
	
	public int getPosibleLooty()
	{
		float amount = getCollector().getAmount();
		return Mathf.FloorToInt(_percentageOfLooty * amount);
	}
	
	public int getLootyCanBeStolen()
	{
		return _lootCanBeStolen;
	}
	
	public double getTotalAcumulativeLooty()
	{
		return _totalAcumulativeLooty;
	}
	
	public EResource getResource()
	{
		return _resource;
	}
	
	public float getResourcePerSecond()
	{
		return _resourcePerSec;
	}
	
	public void calculateResourcePerSecond()
	{
		// 3600 per hour gives 1 per second; a boost of 50 multiplies that by 1.5.
		_resourcePerSec = (float)buildingModel.ResourcePerHour / (float)(60.0f * 60.0f);
		
		if(_percentageBoost > 0)
		{
			_resourcePerSec *= (1.0f + _percentageBoost*0.01f);
		}
	}
	
	public int getResourcePerHour()
	{
		return buildingModel.ResourcePerHour;
	}
	
	/// <summary>
	/// Loot per hit point is the stealable share spread over the building's hit points; 1000 held ×
	/// 0.2 / 400 hit points = 0.5 per point.
	/// </summary>
	public void calculateLootyPerHit()
	{
		float maxXSec = 1;
		// Cuanto come una vida antes de morir el edificio
		float pc = getPercentajeOfLooty() * maxXSec;
		_lootyPerHitPoint = (getCollector().getAmount() * pc)/ buildingModel.Hitpoints;
	}
	
	public void calculatePercentageOfLooty()
	{
		_percentageOfLooty = isCollector ? GlobalsModel.getLootPercentageCollector() : GlobalsModel.getLootPercentageStorage();
	}
	
	public int getLootyStolen()
	{
		return _lootyStolen;
	}
	
	public int getStolenLastHit()
	{
		return _lootyStolenLastHit;
	}
	
	public double getLootyPerHit()
	{
		return _lootyPerHitPoint;
	}
	
	/// <summary>
	/// The rate is computed lazily on the first hit, and again on later hits while it stays zero,
	/// for example while the collector is empty.
	/// </summary>
	protected override void takeHitPoints(int val)
	{
		if(_lootyPerHitPoint == 0f)
		{
			calculateLootyPerHit();
			calculateLootyCanBeStolen();
		}
		
		// Damage is clamped to the remaining hit points, so a killing blow steals no more than the
		// building had left.
		if(val > hitPoints)
			val = hitPoints;
		
		if(_lootyPerHitPoint != 0f)
		{
			_acumulativeLooty+=val*_lootyPerHitPoint;
			_totalAcumulativeLooty+=val*_lootyPerHitPoint;
			
			// Only whole units are taken, and the remainder carries over; at 0.5 per point, a
			// 3-point hit accumulates 1.5, takes 1 and keeps 0.5.
			if(_acumulativeLooty >= 1.0f)
			{
				int takeMore = Mathf.FloorToInt(_acumulativeLooty);
				
				getCollector().take(takeMore);
				
				if (OnAddCapacity != null)
					OnAddCapacity(0);
				
				_acumulativeLooty-=takeMore;
				_lootyStolen+=takeMore;
				_lootyStolenLastHit = takeMore;
			}
		}
		
		base.takeHitPoints(val);
	}
	
	/// <summary>
	/// Fires OnCollectorFull on every call that gets past the guard. The signal shows when the
	/// player's storage is full or the fill ratio reaches the threshold, and hides otherwise.
	/// _showingSignal limits OnShowSignal to changes of state.
	/// </summary>
	public void checkSignal(bool generalIsFull)
	{
		if(_signalRemoved || battleMapEntityController.isUpgrading())
			return;
		
		if(OnCollectorFull != null)
			OnCollectorFull(generalIsFull);
		
		if(generalIsFull)
		{	
			if(!_showingSignal) // if there is no signal, then we add it
			{
				_showingSignal = true;
				if(OnShowSignal != null)
					OnShowSignal(_showingSignal);
			}
			
		}else if(_collector.getMaxCapacity() > 0 &&
		         (((float)(_collector.getAmount()) / (float)(_collector.getMaxCapacity())) >= _pencentageToShowSignal))
		{
			if(!_showingSignal)
			{
				if(OnShowSignal != null)
					OnShowSignal(true);
				
				_showingSignal = true;
			}
		}else if(_showingSignal)
		{
			if(OnShowSignal != null)
				OnShowSignal(false);
			
			_showingSignal = false;
		}
	}
	
	/// <summary>
	/// Returns false only when selecting a producing building consumed its signal; every other path
	/// returns true.
	/// </summary>
	public bool setSelected(bool selected)
	{
		if(isCollector)
		{	
			// if we select the building
			if (selected)
			{
				// if we are showing the signal, then we can take the resource
				if(_showingSignal)
				{
					_showingSignal = false;
					
					// to avoid erase the signal that it was deactivated be player, we make it done
					if(_maxStorageIsfull)
						_signalRemoved = true;
					
					// avoid collect if we are pre-creating the building
					if (!getController().isPreCreating())
					{
						if(OnShowSignal != null)
							OnShowSignal(false); // apagamos la señal
						
						collectResource();
					}
					
					return false;
				}
				
			}else
			{
				if(_signalRemoved) // avoid restore the signal
					return true;
				
				checkSignal(_maxStorageIsfull);
				
			}
		}else
		{
			// For a storage building, selecting hides the signal, and deselecting shows it again
			// only when the collector is full.
			if(selected && _showingSignal)
			{
				
				if(OnShowSignal != null)
					OnShowSignal(false);
				
				_showingSignal = false;
				
				
				
			}else if(!selected)
			{
				if(_collector.isFull() && !_showingSignal)
				{
					if(OnShowSignal != null)
						OnShowSignal(true);
					
					_showingSignal = true;
				}
			}
			
			
		}
		
		return true;
	}
	
	public void collectResource()
	{
		
		// to take resources, max storage can't be full
		if(!_maxStorageIsfull)
		{
			// takeAll empties the collector, and modifyCurrentValue returns how much the player
			// actually accepted. If 300 is taken and 250 is accepted, OnCollect receives 50.
			int resourceAmount = _collector.takeAll();
			
			int earnedResources = Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().modifyCurrentValue(_resource, resourceAmount);
			
			int remainder = resourceAmount - earnedResources;
			
			if(OnCollect != null)
				OnCollect(remainder);
			
			setCurrentAmount(earnedResources);
			
			// The server is told which building was collected by its id.
			GarnoVik.Game.Client.sendCmd(GarnoVik.Game.CMD.CollectResources, new string[]{getID().ToString()});
			
			battleMap.addEffectAndPlay(resourceModel.CollectEffect);
				
		}else {
			
			
			// hide signal event in resource building
			if(OnShowSignal != null)
				OnShowSignal(false);
			
			_showingSignal = false;
			
			// show the message, to tell the player is max resource full
			if(Singleton<GUIManager>.Instance!=null){
				// Shown only while a GUIManager instance exists; the message text comes from
				// TextModel.
				string message  = TextModel.findByNameAndReplaceLbs(TID.TID_TEXT_STORAGE_FULL);
				Singleton<BothGUIManager>.Instance.showMessage(message, Color.red);
			}
			
		}
	}
	
	/// <summary>
	/// Fires OnAddCapacity with the new amount and raises _lootCanBeStolen when the amount exceeds
	/// it.
	/// </summary>
	public void setCurrentAmount(int amount)
	{
		_collector.setAmount(amount);
		
		
		if(_lootCanBeStolen <= _collector.getAmount())
			_lootCanBeStolen = _collector.getAmount();
		
		if (OnAddCapacity != null)
			OnAddCapacity(amount);
		
	}
	
	public void checkResources()
	{		
		int currentResource = Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().getCurrentValue(_resource);
		int maxResource = Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().getMaxValue(_resource);
		
		
		// When the player has no maximum for this resource, nothing is updated.
		if(maxResource>0){
			changeInResource(currentResource, maxResource);
		}
	}

	private void changeInResource(int currentResource, int maxResource)
	{
		// The player's storage counts as full only when it has a positive maximum and the current
		// value has reached it. Dropping below that allows a removed signal to appear again.
		_maxStorageIsfull = ((currentResource >= maxResource) && (maxResource > 0));
		
		if(!_maxStorageIsfull)
			_signalRemoved = false;
		
		// avoid show signal when the building is on upgrade mode
		if(!battleMapEntityController.isUpgrading()){
			checkSignal(_maxStorageIsfull);
		}
	}
	
	
	public bool isBuildingCollector()
	{
		return isCollector;
	}
	
	void OnDestroy()
	{
		// Unsubscribing is skipped during a game reload or application quit.
		if (GarnoVik.Loading.StartGameFlow.reLoading || GameApplication.quitting)
			return;
		
		Singleton<SceneManager>.Instance.OnBattleMapSceneWasLoaded -= resetVars;
		Singleton<SceneManager>.Instance.OnBattleMapSceneWasLoaded -= onBattleMapWasLoaded;
		
		Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().removeListener(_resource, changeInResource);
		
	}

	/// <summary>
	/// Boosts add up, so a negative value takes a boost away. OnBoost receives true only for a
	/// positive value, and only then is the BoostBuilding command sent.
	/// </summary>
	public void boost(int boost)
	{
		_percentageBoost += boost;
		
		bool apply = boost>0;
		if(OnBoost != null)
			OnBoost(boost>0);

		calculateResourcePerSecond();
		
		if (apply)
		{
			GarnoVik.Game.Client.sendCmd(GarnoVik.Game.CMD.BoostBuilding, new string[]{getID().ToString()});
		}
	}
	
	/// <summary>
	/// Housing space uses the collector's capacity, so a camp can hold troops up to its remaining
	/// room.
	/// </summary>
	public bool canHoldHousingSpace (int hs)
	{
        Debug.Log("ID: " + getID());
		return getCollector ().canAdd (hs);
	}
	
	public void addHousingSpace (int hs)
	{
		addToCollector (hs);
	}
	
	public int getHousingSpaceAvaliable ()
    {
		return getCollector ().getRemaining ();
	}
}
