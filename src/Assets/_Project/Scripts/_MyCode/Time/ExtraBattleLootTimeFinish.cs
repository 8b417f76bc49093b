/*
 * When its timer ends, destroys the item in the main player's inventory; a null item or a missing
 * inventory skips this.
 */
using UnityEngine;

public class ExtraBattleLootTimeFinish : TimePlanner.ITimePlannerComplete {

	private Item _item;

	public ExtraBattleLootTimeFinish(Item item) {
		_item = item;
	}

	public void onTimeComplete() {
		if(_item == null) {
			return;
		}
		ItemInventory itemInventory = Singleton<DataPersistent>.Instance.getMainPlayer().getItemInventory();
		if (itemInventory != null)
		{
			itemInventory.destroyItem(_item);
		}
	}
}
