/*
 * Keeps at most one production per building ID, either of units or of a resource, and advances
 * them each frame. It raises events as productions start, change, pause, produce and finish. The
 * add methods create or extend a production and enable the component. Update skips paused
 * productions and ticks the rest; when one is due, it produces if population or mana has room and
 * otherwise pauses it. Completed productions are removed on the next Update pass, which disables
 * the component once none remain.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UnitProductionManager : Singleton<UnitProductionManager>
{
	/// <summary>
	/// Resource productions reuse this delegate with the resource TID and level 0.
	/// </summary>
	public delegate void ProduceAUnit (int buildingID, TID tid, int level, int unitID);

	public delegate void ProductionUpdated(int buildingID, Productions.Production production);
	public event ProductionUpdated OnProductionStart;
	public event ProductionUpdated OnProductionChanged;
	public event ProductionUpdated OnProductionFinish;
	public event ProductionUpdated OnProductionPaused;
	public event ProductionUpdated OnUnitPrototypeInProgressChanged;
	
	public event ProduceAUnit OnProduceAUnit;

	/// <summary>
	/// getProduction returns the first entry with a given building ID, and both add methods extend
	/// that entry rather than adding a second.
	/// </summary>
	private List<Productions.Production> productions = new List<Productions.Production> ();

	private void Awake()
	{
	}

	public void addProduction (int buildingID, int buildingLvl, int unitID, TID tid, int level, int remaininSecFirstUnit, double completeTimeFirstUnit, bool paused = false)
	{
		// If the building already has a resource production, this cast throws
		// InvalidCastException. For an existing production, only the prototype is added or counted
		// up; the level and timing arguments are used only when creating one.
		Productions.UnitProduction production = (Productions.UnitProduction)getProduction (buildingID);
		if (production == null) {
			production = new Productions.UnitProduction (buildingID, buildingLvl, unitID, tid, level, paused, remaininSecFirstUnit, completeTimeFirstUnit);
			productions.Add (production);
			if (OnProductionStart != null)
			{
				OnProductionStart(production.buildingID, production);
			}
		} else {
			production.addOrIncUnitPrototype(tid, level, unitID);
			if (OnProductionChanged != null)
			{
				OnProductionChanged(production.buildingID, production);
			}
		}
		// Update may have disabled itself after its last production; this restarts it.
		this.enabled = true;
	}

	public void addResourceProduction (int buildingID, int buildingLvl, TID buildingTID, TID resourceTID, int numResourceUnits,double completeTime,float reaminingSecFirstUnit)
	{
		// The same rule as addProduction holds: an existing unit production makes the cast throw,
		// and an existing production only gains units.
		Productions.ResourceProduction production = ((Productions.ResourceProduction)getProduction(buildingID));
		if (production == null) {
			production = new Productions.ResourceProduction(buildingID, buildingLvl, buildingTID, resourceTID, numResourceUnits, completeTime, reaminingSecFirstUnit);
			productions.Add(production);
			if (OnProductionStart != null)
			{
				OnProductionStart(production.buildingID, production);
			}
		} else {
			production.addResourceUnits(numResourceUnits);
			if (OnProductionChanged != null)
			{
				OnProductionChanged(production.buildingID, production);
			}
		}
		this.enabled = true;
	}

	private void onUnitsWereLoadedHandler() {
		startAllProductions();
	}

	public void startAllProductions() {
		// Attack and replay scenes leave every pause flag untouched.
		if(Singleton<SceneManager>.Instance.isAttackOrReplay()) {
			return;
		}
		bool manaIsFull = Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().isFull(EResource.MANA);
		bool populationIsFull = Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().isFull(EResource.POBLATION);
		for (int i = 0; i < productions.Count; ++i)
		{
			bool isBuildingUpgrading;
			Building buidingByID = Singleton<BattleMap>.Instance.getBuidingByID(productions[i].buildingID);
			if (buidingByID != null && buidingByID.getController() != null)
			{
				isBuildingUpgrading = buidingByID.getController().isUpgrading();
			}
			else
			{
				isBuildingUpgrading = false;
			}
			// && binds tighter than ||, so this reads (unit and population not full) or (resource
			// and mana not full), and never while the building upgrades. A building that can't be
			// found counts as not upgrading. Example: with population full and mana not full, unit
			// productions pause and resource productions start.
			bool shouldBeStarted = ((productions[i].isUnitProdution() && !populationIsFull || !productions[i].isUnitProdution() && !manaIsFull) && !isBuildingUpgrading);
			// Each production raises exactly one Start or Paused event.
			if (shouldBeStarted)
			{
				productions[i].setPaused(false);
				if (OnProductionStart != null)
				{
					OnProductionStart(productions[i].buildingID, productions[i]);
				}
			}
			else
			{
				productions[i].setPaused(true);
				if (OnProductionPaused != null)
				{
					OnProductionPaused(productions[i].buildingID, productions[i]);
				}
			}
		}
	}

	public void removePartOfTheProduction (int buildingID, int buildingLvl, TID tid, int level)
	{
		// Does nothing without a production for the building; a resource production makes the cast
		// throw.
		Productions.UnitProduction production = (Productions.UnitProduction)getProduction (buildingID);
		if (production != null)
		{
			production.removeOrDecUnitPrototype(tid, level);
			if (OnProductionChanged != null)
			{
				OnProductionChanged(production.buildingID, production);
			}
		}
	}

	public void removePartOfTheResouceProduction (int buildingID, int nUnits)
	{
		Productions.ResourceProduction production = (Productions.ResourceProduction)getProduction (buildingID);
		if (production != null)
		{
			production.removeResourceUnits(nUnits);
			if (OnProductionChanged != null)
			{
				OnProductionChanged(production.buildingID, production);
			}
		}
	}

	// In case a unit need to be trained before the actual time completion (a gem skip)...
	public void finishOneUnitOfTheProductionInProgress (int buildingID)
	{
		// Skips the population and mana checks that Update makes before producing.
		Productions.Production production = getProduction (buildingID);
		if (production != null) {
			if(production.isUnitProdution()) {
				produceAUnit((Productions.UnitProduction)production);
			}
			else {
				produceResource((Productions.ResourceProduction)production);
			}
		}
	}

	public void finishAndRemoveProduction (Productions.Production productionToBeRemoved)
	{
		if (productionToBeRemoved != null) {
			if(productionToBeRemoved.isUnitProdution()) {
				Productions.UnitProduction unitProduction = (Productions.UnitProduction)productionToBeRemoved;
				// Every prototype in the list is announced once with a fresh ID. Unlike
				// produceAUnit, no population is added here.
				List<UnitProfiles.UnitP> unitPs = unitProduction.getUnitPrototypes();
				for (int i = 0; i < unitPs.Count; i++)
				{
					UnitProfiles.UnitP unitP = unitPs[i];
					TID tidUnit = unitP.tid;
					int levelUnit = unitP.level;
					if (OnProduceAUnit != null)
					{
						OnProduceAUnit(productionToBeRemoved.buildingID, tidUnit, levelUnit, AdminID.getNextValidID());
					}
				}
			}
			// Resource productions raise only this event. Removal comes after it, so handlers
			// still find the production in the list.
			if (OnProductionFinish != null)
			{
				OnProductionFinish(productionToBeRemoved.buildingID, productionToBeRemoved);
			}
			productions.Remove(productionToBeRemoved);
		}
	}

	/// <summary>
	/// Only the first production with this ID is removed, after OnProductionFinish. Unlike
	/// finishAndRemoveProduction, it announces no units.
	/// </summary>
	public void removeProduction(int buildingID) {
		for (int i = 0; i < productions.Count; ++i)
		{
			if (buildingID == productions[i].buildingID)
			{
				Productions.Production productionToBeRemoved = productions[i];
				if (OnProductionFinish != null)
				{
					OnProductionFinish(productionToBeRemoved.buildingID, productionToBeRemoved);
				}
				productions.RemoveAt(i);
				break;
			}
		}
	}

	/// <summary>
	/// Used by Update, which adjusts its own counters around the shifted list.
	/// </summary>
	private void removeProductionAt(int indx) {
		Productions.Production productionToBeRemoved = productions[indx];
		if (OnProductionFinish != null)
		{
			OnProductionFinish(productionToBeRemoved.buildingID, productionToBeRemoved);
		}
		productions.RemoveAt(indx);
	}

	public Productions.Production getProduction (int buildingID)
	{
		for (int i = 0; i < productions.Count; ++i)
		{
			if (buildingID == productions[i].buildingID)
			{
				return productions[i];
			}
		}
		return null;
	}

	public IList<Productions.Production> getAllProductions ()
	{
		// Returns the live list, not a copy, so callers see every later change and can alter it.
		return productions;
	}

	public void pauseProduction (int buildingID, bool paused)
	{
		// The production must exist, or setPaused throws NullReferenceException.
		Productions.Production production = getProduction (buildingID);
		production.setPaused (paused);

		// Raised for resuming as well as pausing; handlers read isPaused to tell which.
		if (OnProductionPaused != null)
		{
			OnProductionPaused(buildingID, production);
		}
	}

	public void pauseAllProductions(bool paused) {
		for (int i = 0; i < productions.Count; ++i)
		{
			// Sets flags only; no events are raised.
			productions[i].setPaused(paused);
		}
	}

	public bool isProductionOn(int buildingID) {
		Productions.Production production = getProduction(buildingID);
		// A completed production still waiting for removal in Update counts as off.
		return production != null && !production.isCompleted();
	}

	public bool isAnyProductionOn() {
		// Also counts completed productions that have not yet been removed.
		return productions.Count > 0;
	}

	public bool isProductionPaused(int buildingID) {
		Productions.Production production = getProduction(buildingID);
		// A building with no production is reported as paused.
		return production != null ? production.isPaused() : true;
	}

	void Update ()
	{
		float dtSec = Time.deltaTime;
		// This snapshot of the count is lowered on each removal. i is not advanced after RemoveAt
		// because the next production shifts into slot i. Example: two completed productions are
		// both removed at index 0, and the component disables on the second.
		int productionsItems = this.productions.Count;
		int i = 0;
		while (i < productionsItems) {
			if (this.productions[i].isCompleted()) {
				productionsItems--;
				if(productionsItems == 0) {
					this.enabled = false;
				}
				removeProductionAt(i);
				continue;
			}

			if(this.productions[i].isPaused()) {
				i++;
				continue;
			}

			productions[i].update(dtSec);
			// A due production needs room: a unit needs its in-progress prototype's HousingSpace
			// free in population, and a resource needs mana not full.
			if (productions[i].needToProduce()) {

				bool isResourceFull = false;
				if(productions[i].isUnitProdution()) {
					Productions.UnitProduction unitProductionI = (Productions.UnitProduction)this.productions[i];
					int populationRequired = BaseModel<UnitModel>.getByTID(unitProductionI.getUnitProtoypeInProgress().tid, unitProductionI.getUnitProtoypeInProgress().level).HousingSpace;
					isResourceFull = !Singleton<Requirements>.Instance.haveEnoughEmptyResource(EResource.POBLATION, populationRequired);
				}
				else {
					isResourceFull = Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().isFull(EResource.MANA);
				}

				if (!isResourceFull) {
					if(productions[i].isUnitProdution()) {
						this.produceAUnit(i);
					}
					else {
						this.produceResource(i);
					}
					this.productions[i].setNeedToProduce(false);
				} else {
					// The due flag stays set, so the item is produced on a later frame after the
					// production is resumed.
					pauseProduction(productions[i].buildingID, true);
				}
			}
			i++;
		}
	}

	private void produceAUnit (int indxProd)
	{
		Productions.UnitProduction unitProduction = (Productions.UnitProduction)this.productions [indxProd];
		produceAUnit(unitProduction);
	}

	private void produceAUnit(Productions.UnitProduction uProd)
	{
		// These are read before the removal call, which may move the in-progress prototype to
		// another unit (see the changed check below).
		TID tidNewUnit = uProd.getPrototypeInProgressTID();
		int levelNewUnit = uProd.getPrototypeInProgressLevel();
		
		uProd.removeUnitAndUpdateTimeForNextUnit();
		int populationRequired = BaseModel<UnitModel>.getByTID(tidNewUnit, levelNewUnit).HousingSpace;
		// Adds the unit's housing space to the population value; e.g. HousingSpace 5 raises it by
		// 5.
		Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().modifyCurrentValue(EResource.POBLATION, populationRequired);
		
		if (OnProduceAUnit != null)
		{
			OnProduceAUnit(uProd.buildingID, tidNewUnit, levelNewUnit, AdminID.getNextValidID());
		}

		if (uProd.hasUnitPrototypeInProgressChanged() && OnUnitPrototypeInProgressChanged != null)
		{
			OnUnitPrototypeInProgressChanged(uProd.buildingID, uProd);
		}
	}

	private void produceResource (Productions.ResourceProduction resourceProd)
	{
		TID newResourceTID = resourceProd.resourceTID;
		// Always one unit per call; OnProduceAUnit carries the resource TID.
		resourceProd.produceResourceUnit (1);
		if (OnProduceAUnit != null)
		{
			OnProduceAUnit(resourceProd.buildingID, newResourceTID, 0, AdminID.getNextValidID()); //sending 0 as level no matter what
		}
	}
	private void produceResource (int indxProd)
	{
		Productions.ResourceProduction resourceProdution = (Productions.ResourceProduction)this.productions [indxProd];
		produceResource(resourceProdution);
	}

	/// <summary>
	/// Drops every production and every event subscriber, leaving enabled as it is.
	/// </summary>
	public void reset() {
		productions.Clear();
		OnProductionStart = null;
		OnProductionChanged = null;
		OnProductionFinish = null;
		OnUnitPrototypeInProgressChanged = null;
		OnProduceAUnit = null;
		OnProductionPaused = null;
	}
}
