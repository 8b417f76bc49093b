/*
 * Assigns worker units to map entities and tracks workers walking home. sentBuilderToWork reuses a
 * homebound worker or spawns a new one, records the assignment and takes one BUILDER from the main
 * player. stopBuilderFromWork releases the assignment, sends the worker home and returns one
 * BUILDER. Workers are told of changes through MessageDispatcher messages.
 */
using System.Collections.Generic;
using UnityEngine;

public class WorkersManager
{
	private IDictionary<Unit, BattleMapGameEntity> workerAsignedToEntity;
	private IList<Unit> workersGoingHome;

	private bool isVillage;

	public WorkersManager(bool village)
	{
		workerAsignedToEntity = new Dictionary<Unit, BattleMapGameEntity>();
		workersGoingHome = new List<Unit>();
		isVillage = village;
	}

    /// <summary>
    /// Outside the village this always answers true. In the village, a BUILDER count of zero or
    /// less means none are free.
    /// </summary>
    public bool hasFreeBuilder()
	{
        bool hasFreeWorkerBuilder = true;
        if(isVillage) {
            int nWorkers = Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().getCurrentValue(EResource.BUILDER);
            hasFreeWorkerBuilder = nWorkers > 0;
        }
        return hasFreeWorkerBuilder;
	}

	public void sentBuilderToWork(BattleMapGameEntity entity)
	{
		Unit worker = null;
		if (workersGoingHome.Count > 0)
		{
			int lastWorkerIndx = workersGoingHome.Count - 1;
			worker = workersGoingHome[lastWorkerIndx];
			workersGoingHome.RemoveAt(lastWorkerIndx);
			Singleton<MessageDispatcher>.Instance.DispatchMsg(0, 0, worker.getID(), MessageType.Msg_WorkOnEntity, entity, true, true);
		}
		else
		{
			// Create worker in Town Hall
			Point tempCellCords = new Point();
			if(Singleton<SceneManager>.Instance.isLoadingScene()) {
				// While a scene loads, the worker appears beside the target itself; otherwise it
				// appears beside the first town hall, which must exist. The offset is half the
				// footprint height in integer division, e.g. cellsCollH 3 gives one cell.
				tempCellCords = entity.getCenterCell() - new Point(0, entity.cellsCollH / 2);
			}
			else {
				Building townHall = entity.battleMap.getAllBuidingsByType(TID.TID_BUILDING_TOWN_HALL)[0];
				tempCellCords = townHall.getCenterCell() - new Point(0, townHall.cellsCollH / 2);
			}
			worker = entity.battleMap.createAndAddUnitToTeam(BaseModel<UnitModel>.getByTID(TID.TID_WORKER, 1), tempCellCords, entity.battleMap.getDefenderTeam(), AdminID.getNextValidID());
		}
		// Dictionary.Add throws if this worker already has an assignment.
		workerAsignedToEntity.Add(worker, entity);
		Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().modifyCurrentValue(EResource.BUILDER, -1);
	}

	public BattleMapGameEntity getEntityOfWorker(Unit worker)
	{
		// Throws KeyNotFoundException for a worker with no assignment.
		return workerAsignedToEntity[worker];
	}

	public void entityMoved(BattleMapGameEntity entity)
	{
		// Every assigned worker is told, not only those working on this entity.
		foreach (Unit worker in workerAsignedToEntity.Keys)
		{
			Singleton<MessageDispatcher>.Instance.DispatchMsg(0, 0, worker.getID(), MessageType.Msg_EntityMoved, entity, true, true);
		}
	}

	public void stopBuilderFromWork(BattleMapGameEntity entity)
	{
		foreach (Unit worker in workerAsignedToEntity.Keys)
		{
			if (workerAsignedToEntity[worker].getID() == entity.getID())
			{
				workerAsignedToEntity.Remove(worker);
				workersGoingHome.Add(worker);
				Singleton<MessageDispatcher>.Instance.DispatchMsg(0, 0, worker.getID(), MessageType.Msg_EntityFinish, null, true, true);
                // Removing a key invalidates the enumerator, so the loop has to stop right after
                // the removal.
                break;
            }
        }
        // One BUILDER comes back even when no worker matched.
        Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().modifyCurrentValue(EResource.BUILDER, 1);
    }

	public void workerReachedHome(Unit worker)
	{
		workersGoingHome.Remove(worker);
	}

	/// <summary>
	/// Considers buildings being created or upgraded and environment entities being removed, and
	/// returns the one with the earliest completion time, or null if there is none. On a tie the
	/// first one found is kept, with buildings checked before environment entities.
	/// </summary>
	public BattleMapGameEntity getEntityWithMinCompleteTime() {
		BattleMap battleMap = Singleton<BattleMap>.Instance;
		IList<Building> buildings = battleMap.getAllBuidings();
		IList<EnvironmentEntity> trees = battleMap.getEnvEntities();

		double minCompleteTimeSec = double.MaxValue;
		BattleMapGameEntity minEntity = null;
		for (int i = 0; i < buildings.Count; ++i) {
			Building currentBuilding = buildings[i];
			if (currentBuilding.getController().isCreating() || currentBuilding.getController().isUpgrading()) {
				double currentlCompleteTimeSec = currentBuilding.getController().getBarHelper().getCompletedTimeSec();
				if (currentlCompleteTimeSec < minCompleteTimeSec) {
					minCompleteTimeSec = currentlCompleteTimeSec;
					minEntity = currentBuilding;
				}
			}
		}

		for (int i = 0; i < trees.Count; ++i) {
			EnvironmentEntity currentEnvEntityController = trees[i];
			if (currentEnvEntityController.getController().isRemoving()) {
				double currentlCompleteTimeSec = currentEnvEntityController.getController().getBarHelper().getCompletedTimeSec();
				if (currentlCompleteTimeSec < minCompleteTimeSec) {
					minCompleteTimeSec = currentlCompleteTimeSec;
					minEntity = currentEnvEntityController;
				}					
			}
		}
		return minEntity;
	}
}
