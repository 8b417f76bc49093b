/*
 * Hides buildings from detection for the spell's lifetime. Each detectable building the trigger
 * reports is recorded and sent an undetectable message. The first one also raises hierarchy
 * navigation-grid costs in a block around it, after saving the old values. A coroutine started in
 * init waits StartDelay plus DurationActive and then sends detectable messages to every recorded
 * building. Trigger removal reruns that coroutine with no wait, runs the base teardown and writes
 * the saved costs back. enableInmediateAllBuildings sets canceled, which blocks further triggers,
 * and tears the spell down.
 */
using System.Collections.Generic;
using System.Collections;
using static Utils;
using UnityEngine;

// Makes buildings inside its area of influence undetectable until the spell ends.
public class UndetectectableBuildingSpell : Spell
{
	private List<Building> _undetecBuildings;
    /// <summary>
    /// Saved hierarchy costs for the block around the first recorded building, indexed from the
    /// border cell at offset (-1,-1).
    /// </summary>
    private Grid extraHrchCost;
    private bool canceled;
	
	public UndetectectableBuildingSpell() : base()
	{
	}
	
	public bool init(BattleMap world, SpellModel spellModel, Point centerCell)
	{
		base.init(world, spellModel, centerCell, null);

		StartCoroutine(enableBuildingsDetection(spellModel.StartDelay + spellModel.DurationActive));
		
		return true;
	}
	
	public void enableInmediateAllBuildings()
	{
		canceled = true;

        clear();
        StopCoroutine(enableBuildingsDetection(0.1f));
        StartCoroutine(enableBuildingsDetection(0.1f));
	}

    private void changeHrchCost(bool recoverPreviousTID, Building target)
    {
        Grid hrcyGrid = battleMap.map.hrchyNavGrid;
        Point pHrcy = GridExtensions.gridSpaceToGridSpace(target.cell, Constants.BATTLE_MAP_GRID_SPACE, Constants.BATTLE_MAP_HRCHY_GRID_SPACE);
        int initx = pHrcy.x;
        int inity = pHrcy.y;
        // Model width and height divided by 4 give the inner block, and the loops add one border
        // cell per side, e.g. an 8 by 12 model covers 2+2 by 3+2 = 4 by 5 cells.
        int tw = target.buildingModel.Width / 4;
        int th = target.buildingModel.Height / 4;

        if (!recoverPreviousTID)
        {
            extraHrchCost = new Grid(target.buildingModel.Width / 4 + 2, target.buildingModel.Height / 4 + 2);
        }

        for (int j = 0; j < th + 2; j++)
        {
            for (int i = 0; i < tw + 2; i++)
            {
                int currx = initx + i - 1;
                int curry = inity + j - 1;
                if (recoverPreviousTID)
                {
                    int cost = extraHrchCost.getValue(i, j);
                    hrcyGrid.setValue(currx, curry, cost);
                }
                else
                {
                    // Every visited cell's old cost is saved first; inner cells are set to 15, but
                    // border cells are raised to 15 only when their cost is 0.
                    bool limits = i == 0 || j == 0 || i == tw + 1 || j == th + 1;
                    int hrchyCost = hrcyGrid.getValue(currx, curry);
                    extraHrchCost.setValue(i, j, hrchyCost);
                    if (limits)
                    {
                        if (hrchyCost == 0)
                        {
                            hrcyGrid.setValue(currx, curry, 15);
                        }
                    }
                    else
                    {
                        hrcyGrid.setValue(currx, curry, 15);
                    }
                }
            }
        }
    }
	
	protected override void onTriggerHandler(BattleMapGameEntity mapGameEntity)
	{
        if (canceled)
            return;

		// The cast throws for any entity that is not a Building.
		Building target = (Building)mapGameEntity;
		
		if(target.isDetectable())
		{
			if (_undetecBuildings == null)
			{
				_undetecBuildings = new List<Building>(1);
                changeHrchCost(false, target);
			}
			_undetecBuildings.Add(target);
			Singleton<MessageDispatcher>.Instance.DispatchMsg (0.0f, 0, target.getID(), MessageType.Msg_MakeBuildingUndetectable, null);
		}
	}
	
	private IEnumerator enableBuildingsDetection(float waitTime)
	{
		yield return new WaitForSeconds(waitTime);
		

		if (_undetecBuildings != null)
		{
			for (int i = 0; i < _undetecBuildings.Count; i++)
			{
				Singleton<MessageDispatcher>.Instance.DispatchMsg (0.0f, 0, _undetecBuildings[i].getID(), MessageType.Msg_MakeBuildingDetectable, null);
			}
		}
	}

	public override void render () {}
	
	protected override void onRemoveTriggerHandler()
	{
		StartCoroutine(enableBuildingsDetection(0.0f));
					   
		base.onRemoveTriggerHandler();

        if (_undetecBuildings != null)
        {
            // Restores around the first recorded building, the same one whose costs were saved.
            changeHrchCost(true, _undetecBuildings[0]);
        }
	}
	
	public int getBuildingIgnoredAmount()
	{
		if(_undetecBuildings != null)
		{
			return _undetecBuildings.Count;
		}
		
		return 0;
	}
	
	public List<Building> getBuildingIgnored()
	{
		return _undetecBuildings;
	}
}
