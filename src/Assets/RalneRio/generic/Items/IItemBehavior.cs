/*
 * Base item behavior whose virtual members supply do-nothing defaults: useItem and canUse return
 * false, the text getters return empty strings, loadFromJson and checkCostActiveItem return true,
 * and no entities are affected. Subclasses override only what they need. init must run first,
 * because getLastCategoryCost reads _model.
 */
using UnityEngine;
using System.Collections.Generic;


public class IItemBehavior
{    

    protected Item _item;
    protected ItemModel _model;
    protected bool _used;
    protected bool _toDestroy;
    protected int _lastCost;


    /* TIME PLANNERS */
    protected TimePlanner _timePlanner;
    protected TimePlanner.ITimePlannerComplete _onFinish;

    public IItemBehavior()
    {
       
    }
    
    public virtual void init (Item item, ItemModel model) {
        _item = item;
        _model = model;
    }
    
    public virtual bool useItem() {
        return false;
    }

    public virtual bool canUse() {
        return false;
    }

    public virtual string getUseSuccessfulText()
    {
        return string.Empty;
    }

    public virtual string getCannotUseText()
    {
        return string.Empty;
    }

    public void setUse(bool use)
    {
        _used = use;
    }

    public bool isSetToDestroy()
    {
        return _toDestroy;
    }

    /// <summary>
    /// Builds a planner that ends BuffDurationH hours after the global clock's current second. For
    /// example, BuffDurationH 2 gives a duration of 7200 s and an end of nowSec() + 7200.
    /// </summary>
    public virtual TimePlanner getTimePlanner()
    {
        return new TimePlanner(_item.getID(), SingletonEntity<GlobalTimePlanner>.Instance.nowSec() + _item._model.BuffDurationH * 3600, (_item._model.BuffDurationH * 3600), null, 1);
    }

    public virtual IList<int> getAffectedEntitiesID()
    {
        return new List<int>();
    }

    public virtual bool loadFromJson(IList<int> affectEntitiesIDs, double completeTime)
    {
        return true;
    }

    public virtual bool checkCostActiveItem()
    {
        return true;
    }

    public virtual int getCategoryCost()
    {
        return 0;
    }

    public virtual void finish()
    {
        if (_onFinish != null)
            _onFinish.onTimeComplete();
    }

    /// <summary>
    /// A zero _lastCost falls back to the model's CategoryCost, so _lastCost 0 with CategoryCost 50
    /// gives 50.
    /// </summary>
    public int getLastCategoryCost()
    {
        if (_lastCost == 0)
            return _model.CategoryCost;
        else
            return _lastCost;
    }

    public virtual TimePlanner.ITimePlannerComplete getClassWhenFinish()
    {
        return null;
    }
}
