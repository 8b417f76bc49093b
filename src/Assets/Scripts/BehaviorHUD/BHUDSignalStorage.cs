/*
 * Shows a "storage full" signal over a resource building while its resource is full and the
 * building is not selected. setFull is driven by the building's OnCollectorFull event and decides
 * visibility from the selection state. Selecting the building hides the signal. Deselecting it
 * asks the resource manager whether the building's resource is full. An upgrade start hides the
 * signal, and an upgrade finish is handled like a deselection unless the building is still
 * selected.
 */
using UnityEngine;
using UnityEngine.UI;

public class BHUDSignalStorage : BHUD {
	
	public Color _defaultColor = Color.white;
	
	public override void init () {
		
		base.init();
		
		hide();
		setPositionInMiddleTop();
		
		// The public default colour, set in the inspector, is applied to the Image once at init.
		GetComponent<Image>().color = _defaultColor;
	}
	
	public override void setPositionInMiddleTop () {
		
		base.setPositionInMiddleTop ();
		Vector2 currentDelta = GetComponent<RectTransform>().sizeDelta;
		
		GetComponent<RectTransform>().sizeDelta = currentDelta;
	}
	
	
	// Called from the interface
	protected override void registerAllListeners() {
		
		BuildingResource resource = (BuildingResource) _bmEntity;
		resource.OnCollectorFull += setFull;
		
		IListener listeners = _bmEntity.getListenersInterface();
		listeners.addSelectedListener(setSelected, 1);
		listeners.addStartUpgradeListener(new BuildingControllerListeners.StartUpgradeListener(startUpgrade));
		listeners.addFinishUpgradeListener(new BuildingControllerListeners.FinishUpgradeListener(finishUpgrade));
	}
	
	protected void removeAllListeners()
	{
		BuildingResource resource = (BuildingResource) _bmEntity;
		resource.OnCollectorFull -= setFull;
		
		IListener listeners = _bmEntity.getListenersInterface();
		listeners.removeSelectedListener(setSelected);
		listeners.removeStartUpgradeListener(new BuildingControllerListeners.StartUpgradeListener(startUpgrade));
		listeners.removeFinishUpgradeListener(new BuildingControllerListeners.FinishUpgradeListener(finishUpgrade));
			
	}
	
	public void startUpgrade()
	{
		if(isActiveAndEnabled)
			hide();
	}
	
	public void finishUpgrade(bool ok)
	{
		if(!_bmEntity.getController().isSelected())
		{
			setSelected(false);
		}
	}
	
	public bool setSelected(bool selected)
	{
		if(selected)
		{
			setShow(false);
		}
		else 
		{ 
			// While the building is upgrading or being created, deselection leaves the signal
			// hidden and skips the fullness check.
			if(_bmEntity.getController().isUpgrading() || _bmEntity.getController().isCreating())
				return true;
			
			// Only a full resource shows the signal here; when it is not full, the signal stays
			// hidden from the earlier selection.
			if(Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().isFull(((BuildingResource)_bmEntity).getResource()))
			{
				setFull(true);
			}
		}
		return true;
	}
	
	public void setFull(bool full)
	{
		// The signal shows only when full is true and the building is not selected; for example,
		// full while selected hides it.
		if(full && !_bmEntity.getController().isSelected())
		{
			setShow(true);
		}
		else
		{
			setShow(false);
		}
	}
	
	public void setShow(bool showGraphic)
	{
		if(showGraphic)
		{
			// Calling show is skipped when the signal is already visible.
			if(!isVisible()) show();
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
}
