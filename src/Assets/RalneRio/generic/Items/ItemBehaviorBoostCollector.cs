/*
 * useItem collects the village's collector buildings whose resource appears in ActivateBuff and
 * starts a time planner now. loadFromJson rebuilds the same state from saved entity IDs and a
 * saved completion time. Both paths end in startTiming, which boosts the buildings and builds the
 * BoostCollectorTimeFinish returned by getClassWhenFinish. getAffectedEntitiesID gives the
 * building IDs that loadFromJson later reads back.
 */
using System.Collections.Generic;

// Behaviour of an item that boosts the village's collectors of the resources its ActivateBuff names by BuffValuePercentage
// for BuffDurationH hours. When its time planner (keyed by the item's ID) runs out, BoostCollectorTimeFinish takes the boost
// away and the item leaves the active items.
public class ItemBehaviorBoostCollector : IItemBehavior, TimePlanner.ITimePlannerComplete
{
    private List<BuildingResource> _buildings = new List<BuildingResource>();

    public override bool canUse()
    {
        return Singleton<SceneManager>.Instance.isVillage();
    }

    public override bool useItem()
    {
        // Cleared so that a new use does not keep buildings from an earlier one.
        _buildings.Clear();
        foreach (Building building in Singleton<BattleMap>.Instance.getAllBuidings())
        {
            BuildingResource collector = building as BuildingResource;
            // A substring test of the upper-cased ActivateBuff against the resource's ToString. A
            // buff that names several resources boosts each of them, and the resource name must
            // appear in upper case to match.
            if (collector != null && collector.isBuildingCollector() && _model.ActivateBuff.ToUpper().Contains(collector.getResource().ToString()))
            {
                _buildings.Add(collector);
            }
        }
        startTiming(SingletonEntity<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(_item.getID(), getDurationSec(), this));
        // The cost is recorded only on a fresh use, not when loading.
        _lastCost = getCategoryCost();
        return true;
    }

    public override bool loadFromJson(IList<int> affectEntitiesIDs, double completeTime)
    {
        for (int i = 0; i < affectEntitiesIDs.Count; i++)
        {
            // IDs that no longer resolve to a BuildingResource are skipped.
            BuildingResource collector = Singleton<EntityManager>.Instance.getEntityFromID(affectEntitiesIDs[i]) as BuildingResource;
            if (collector != null)
            {
                _buildings.Add(collector);
            }
        }
        startTiming(SingletonEntity<GlobalTimePlanner>.Instance.createAndRegisterTimePlanner(_item.getID(), getDurationSec(), completeTime, this));
        return true;
    }

    public override string getUseSuccessfulText()
    {
        return TextModel.findByNameAndReplaceLbs(TID.TID_MESSAGE_ITEM_BUFF_SUCCESSFUL, new KeyValuePair<string, string>("<current>", _model.BuffValuePercentage.ToString()));
    }

    public override TimePlanner getTimePlanner()
    {
        // Falls back to the base planner until startTiming has run.
        return _timePlanner != null ? _timePlanner : base.getTimePlanner();
    }

    public override IList<int> getAffectedEntitiesID()
    {
        return _buildings.ConvertAll(building => building.getID());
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
        // The boost is ended first, then the item is taken out of the main player's inventory.
        Singleton<DataPersistent>.Instance.getMainPlayer().getItemInventory().destroyItem(_item);
    }

    private void startTiming(TimePlanner planner)
    {
        _timePlanner = planner;
        _onFinish = new BoostCollectorTimeFinish(_item, _buildings);
        for (int i = 0; i < _buildings.Count; i++)
        {
            // The same list goes to BoostCollectorTimeFinish, so the buildings boosted here are
            // the ones it handles at the end.
            _buildings[i].boost(_model.BuffValuePercentage);
        }
    }

    private double getDurationSec()
    {
        // Hours to seconds; for example, 2 hours give 7200.
        return _model.BuffDurationH * 3600.0;
    }
}
