/*
 * Shows a signal on the research lab when the lab is idle and could research something. It is
 * hidden while the lab is selected or being upgraded. registerAllListeners subscribes to
 * selection, upgrade start and finish, gold and food changes, the lab's research events and battle
 * map loads. Most of these end in checkIfShow, which decides visibility from the lab's state.
 * removeAllListeners mirrors those subscriptions and runs from OnDestroy, except during a reload
 * or quit.
 */
using UnityEngine;
using UnityEngine.UI;	


public class BHUDResearchSignal : BHUD {
	
	public Color _defaultColor = Color.white;
	
	public override void init () {
		
		base.init();
		
		// The signal starts hidden; it appears only once an event leads checkIfShow to show it.
		hide();
		setPositionInMiddleTop();
		
		GetComponent<Image>().color = _defaultColor;
	}
	
	public override void setPositionInMiddleTop () {
		
		base.setPositionInMiddleTop ();
	}
	
	
	// Called from the interface
	protected override void registerAllListeners() {
		
		ResearchLab library = (ResearchLab) _bmEntity;
		
		IListener listeners = _bmEntity.getListenersInterface();
		listeners.addSelectedListener(setSelected, 1);
		listeners.addStartUpgradeListener(new BuildingControllerListeners.StartUpgradeListener(startUpgrade));
		listeners.addFinishUpgradeListener(new BuildingControllerListeners.FinishUpgradeListener(finishUpgrade));
		
		// A change in gold or food can make a research affordable or unaffordable, so either one
		// triggers a re-check.
		Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().addListener(EResource.GOLD, new ResourceManager.ResourceListener(changeInResource));
		Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().addListener(EResource.FOOD, new ResourceManager.ResourceListener(changeInResource));
		
		library.OnResearchStart += onResearchStart;
		library.OnResearchPause += onResearchPause;
		library.OnResearchFinish += onResearchFinish;
		
		Singleton<SceneManager>.Instance.OnBattleMapSceneWasLoaded += onBattleMapSceneWasLoaded;
	}
	
	protected void removeAllListeners()
	{
		ResearchLab library = (ResearchLab) _bmEntity;
	
		IListener listeners = _bmEntity.getListenersInterface();
		listeners.removeSelectedListener(setSelected);
		listeners.removeStartUpgradeListener(new BuildingControllerListeners.StartUpgradeListener(startUpgrade));
		listeners.removeFinishUpgradeListener(new BuildingControllerListeners.FinishUpgradeListener(finishUpgrade));
		
		Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().removeListener(EResource.GOLD, new ResourceManager.ResourceListener(changeInResource));
		Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().removeListener(EResource.FOOD, new ResourceManager.ResourceListener(changeInResource));
		
		library.OnResearchStart -= onResearchStart;
		library.OnResearchPause -= onResearchPause;
		library.OnResearchFinish -= onResearchFinish;
		
		Singleton<SceneManager>.Instance.OnBattleMapSceneWasLoaded -= onBattleMapSceneWasLoaded;
	}
	
	void onBattleMapSceneWasLoaded()
	{
		// The check runs only when the loaded scene is the village.
		if(Singleton<SceneManager>.Instance.isVillage())
		{
			checkIfShow();
		}
	}
	
	
	public void setShow(bool showGraphic)
	{
		if(showGraphic)
		{
			show();
		} else {
			hide();
		}
	}
	
	protected override void OnDestroy()
	{
		if(GarnoVik.Loading.StartGameFlow.reLoading || GameApplication.quitting)
		return;
		
		base.OnDestroy();
		removeAllListeners();
	}
	
	public void startUpgrade()
	{
		// The upgrade start hides the signal only while this component is active and enabled.
		if(isActiveAndEnabled)
			hide();
	}
	
	public void finishUpgrade(bool ok)
	{
		// Once the upgrade ends, visibility is re-evaluated as if the building had been
		// deselected, unless it is still selected.
		if(!_bmEntity.getController().isSelected())
		{
			setSelected(false);
		}
	}
	
	/// <summary>
	/// Always returns true; selecting hides the signal, and deselecting hands the decision to
	/// checkIfShow.
	/// </summary>
	public bool setSelected(bool selected)
	{
		if(selected)
		{
			setShow(false);
		}
		else 
		{ 
			checkIfShow();
		}
		return true;
	}
	
	private void changeInResource(int currentValue, int maxValue)
	{
		checkIfShow();
	}
	
	public void onResearchStart(TID tid, TimePlanner time)
	{
		// This handler only logs and does not change visibility.
		Debug.Log("onResearchStart");
	}
	
		
	public void onResearchPause(bool full)
	{
		checkIfShow();
	}
	
	public void onResearchFinish()
	{
		checkIfShow();
	}
	
	public void checkIfShow()
	{
		ResearchLab library = (ResearchLab)_bmEntity;
		
		// An upgrade in progress always hides the signal, whatever the research state.
		if(library.getController().isUpgrading())
		{
			hide();
			return;
		}
		
		bool isSelected = _bmEntity.getController().isSelected();
		// When the lab is selected, checkIfShow returns without changing visibility; the selection
		// handler has already hidden the signal.
		if(isSelected) return;
		
		// While research is running, visibility is left as it is; only an idle lab is evaluated.
		if(!library.isResearchingOn())
		{
			if(library.canResearchSomething())
			{
				// Calling show is skipped when the signal is already visible.
				if(!isVisible()) show();
			}
			else
			{
				hide();
			}
		}
	}
}
