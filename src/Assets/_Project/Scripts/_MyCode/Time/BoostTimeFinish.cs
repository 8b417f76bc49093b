/*
 * When its timer ends, applies the negated buff percentage of the item's model to each listed
 * building, undoing the boost; a null list does nothing.
 */
using System.Collections.Generic;

public class BoostCollectorTimeFinish : TimePlanner.ITimePlannerComplete {

	private Item _item;
	private List<BuildingResource> _buildings;

	public BoostCollectorTimeFinish(Item item, List<BuildingResource> buildings) {
		_item = item;
		_buildings = buildings;
	}

	public void onTimeComplete() {
		if (_buildings == null)
		{
			return;
		}
		
		for (int i = 0; i < _buildings.Count; i++)
		{
			_buildings[i].boost(-_item.getModel().BuffValuePercentage);
		}
	}
}
