/*
 * Shows floating feedback when a mana storage is destroyed: a "+N" mana text to the left and a
 * mana bottle icon to the right, both above the building centre and both lasting 2 seconds. It
 * listens to the static building-destroyed event from construction until clear() is called.
 * BattleController creates one of these and clears it in its own clear().
 */
using UnityEngine;


public class BattleEffectController
{
	public BattleEffectController()
	{
		BattleMapGameEntity.BuildingDestroyedEvent += onBuildingDestroyed;

	}

	public virtual void clear()
	{
		BattleMapGameEntity.BuildingDestroyedEvent -= onBuildingDestroyed;
	}

	#region Event handlers
	private void onBuildingDestroyed(Building building)
	{	
		// The text is placed 0.3 left of the centre and the icon 0.3 right, both 0.6 above it,
		// with the icon raised a further 0.01.
		Vector2 offset = new Vector2(0.3f, 0.6f);
		if (building.buildingModel.TID == TID.TID_BUILDING_MANA_STORAGE)
		{
			FloatingElementInfo floatInfo1 = new FloatingElementInfo();
			// N is the building model's MaxManaStolen, the same amount BattleController adds to
			// the attack items.
			floatInfo1.text = "+" + building.buildingModel.MaxManaStolen;
			floatInfo1.posX = building.getCenter().x - offset.x;
			floatInfo1.posY = building.getCenter().y + offset.y;
			floatInfo1.lifeTime = 2f;
			floatInfo1.fontSize = 50;
			floatInfo1.color = new Color(0.4f, 0.6f, 1f);
			floatInfo1.scale = 0.007f;
			
			FloatingElementInfo floatInfo2 = new FloatingElementInfo();
			floatInfo2.type = FloatingElementType.IMAGE;
			floatInfo2.sprite = SpriteCache<GarnoVikSpriteCache>.Instance.getGUISprite("gui_mana_bottle_icon");
			floatInfo2.posX = building.getCenter().x + offset.x;
			floatInfo2.posY = building.getCenter().y + offset.y + 0.01f;
			floatInfo2.lifeTime = 2f;
			floatInfo2.scale = 0.75f;

			// The image is added before the text.
			Singleton<BattleMap>.Instance.addFloatingElement(floatInfo2);
			Singleton<BattleMap>.Instance.addFloatingElement(floatInfo1);
		}
	}
	#endregion
}
