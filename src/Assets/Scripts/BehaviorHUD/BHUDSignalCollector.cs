/*
 * Shows the collect signal on a resource building whenever the building raises OnShowSignal,
 * tinting it red when the collector is full and white otherwise. Subscriptions are removed before
 * they are added, so registering again never attaches a handler twice. After a battle map load, a
 * signal that is active but faded to zero alpha is made fully opaque again.
 */
using UnityEngine;
using UnityEngine.UI;


public class BHUDSignalCollector : BHUD {
	
	public override void init () {
		
		base.init();
		
		setPositionInMiddleTop();
		
		hide();
	}
		
	protected override void registerAllListeners() {
		
		BuildingResource building = (BuildingResource) _bmEntity;
		building.OnShowSignal -= setShow;
		building.OnShowSignal += setShow;
		building.OnCollectorFull -= collectorFull;		
		building.OnCollectorFull += collectorFull;
		
		Singleton<SceneManager>.Instance.OnBattleMapSceneWasLoaded -= OnBattleMapLoaded;
		Singleton<SceneManager>.Instance.OnBattleMapSceneWasLoaded += OnBattleMapLoaded;
	}
	
	private void OnBattleMapLoaded()
	{
		CanvasGroup canvasGroup = GetComponent<CanvasGroup>();
		// The alpha is restored only for an active object whose CanvasGroup exists and is faded to
		// zero or below.
		if(gameObject.activeSelf && canvasGroup != null && canvasGroup.alpha <= 0)
		{
			// La aparecemos
			canvasGroup.alpha = 1;
		}
	}
	
	public void setShow(bool showSignal)
	{
		if(showSignal)
		{
			show();
		}
		else 
		{
			hide();
		}
	}
	
	public void collectorFull(bool full)
	{
		if(full)
		{
			setColor(Color.red);
		}
		else				
		{
			setColor(Color.white);
		}
	}
	
	private void setColor(Color color)
	{
		Image image = GetComponent<Image>();
		if(image.color != color) //To avoid unnecesary render updates.
			image.color = color;
	}
	
	protected override void OnDestroy()
	{
		if(GarnoVik.Loading.StartGameFlow.reLoading || GameApplication.quitting)
		return;
		
		base.OnDestroy();
		
		// The collector-full, show and scene-load handlers are all detached, so the building and
		// scene manager no longer call into this object.
		BuildingResource building = (BuildingResource) _bmEntity;
		building.OnCollectorFull -= collectorFull;
		building.OnShowSignal -= setShow;	
		
		Singleton<SceneManager>.Instance.OnBattleMapSceneWasLoaded -= OnBattleMapLoaded;
	}
}
