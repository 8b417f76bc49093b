/*
 * Pops up the collected amount above a resource building each time it is collected. The number
 * floats 0.65 units above the building for one second and is tinted by the resource the building
 * produces. It is passed to BattleMap as a FloatingElementInfo.
 */
using UnityEngine;

public class BHUDResourceCollectNumber : BHUD {

	public override void init () {
		
		base.init();

		hide();
		setPositionInMiddleTop();
	}
		
	protected override void registerAllListeners() {
		
		BuildingResource building = (BuildingResource) _bmEntity;
		building.OnCollect += handleCollect;
	}
	
	public void handleCollect(int amount)
	{
		FloatingElementInfo elementInfo = new FloatingElementInfo();
		elementInfo.text = amount.ToString();
		elementInfo.lifeTime = 1f;
		elementInfo.posX = transform.position.x;
		elementInfo.posY = transform.position.y+0.65f;
		elementInfo.fontSize = 40;
		elementInfo.scale = 0.007f;
		EResource res = _bmEntity.getCommonModel().getResourceProduced();
		// Food gets a purple colour and gold a golden colour; any other resource leaves the colour
		// unset here.
		if(res == EResource.FOOD)
			elementInfo.color = new Color32(75, 0, 130, 255);
		else if(res == EResource.GOLD)
			elementInfo.color = new Color32(255 , 215 ,0, 255);
		Singleton<BattleMap>.Instance.addFloatingElement(elementInfo);
	}
}
