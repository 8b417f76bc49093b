using System.Collections.Generic;

// Behaviour of an item that puts up the building SummonTower (level TowerLevel) for TowerDurationH hours.
// The player places it like a new building; when its time planner (keyed by the building's ID) runs out,
// the building is destroyed and the item leaves the active items.
public class ItemBehaviorCreateBuilding : IItemBehavior, TimePlanner.ITimePlannerComplete
{
    private Building _building;

    public override bool canUse()
    {
        return Singleton<SceneManager>.Instance.isVillage();
    }

    public override bool useItem()
    {
        BuildingModel buildingModel = BuildingModel.FindByName(_model.SummonTower, _model.TowerLevel);
        Building building = Singleton<BuildingManager>.Instance.createNewEntity(buildingModel) as Building;
        if (building == null)
        {
            return false;
        }
        TimePlanner planner = SingletonEntity<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(building.getID(), getDurationSec(), this);
        startTiming(building, planner);
        _lastCost = getCategoryCost();
        return true;
    }

    // On loading, the building is already on the map: only its time planner is restored.
    public override bool loadFromJson(IList<int> affectEntitiesIDs, double completeTime)
    {
        if (affectEntitiesIDs.Count == 0)
        {
            return false;
        }
        Building building = Singleton<EntityManager>.Instance.getEntityFromID(affectEntitiesIDs[0]) as Building;
        if (building == null)
        {
            return false;
        }
        TimePlanner planner = SingletonEntity<GlobalTimePlanner>.Instance.createAndRegisterTimePlanner(building.getID(), getDurationSec(), completeTime, this);
        startTiming(building, planner);
        return true;
    }

    public override TimePlanner getTimePlanner()
    {
        return _timePlanner != null ? _timePlanner : base.getTimePlanner();
    }

    // The building's ID is read each time: the server may replace it (CMDCheck).
    public override IList<int> getAffectedEntitiesID()
    {
        List<int> ids = new List<int>();
        if (_building != null)
        {
            ids.Add(_building.getID());
        }
        return ids;
    }

    public override int getCategoryCost()
    {
        return _model.CategoryCost;
    }

    public override TimePlanner.ITimePlannerComplete getClassWhenFinish()
    {
        return _onFinish;
    }

    public void onTimeComplete()
    {
        finish();
        ItemInventory itemInventory = Singleton<DataPersistent>.Instance.getMainPlayer().getItemInventory();
        if (itemInventory != null)
        {
            itemInventory.destroyItem(_item);
        }
    }

    private void startTiming(Building building, TimePlanner planner)
    {
        _timePlanner = planner;
        _onFinish = new BuildingTimeFinish(building);
        building.setTimePlanner(planner);
        _building = building;
    }

    private double getDurationSec()
    {
        return _model.TowerDurationH * 3600.0;
    }
}
