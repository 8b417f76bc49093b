/*
 * Groups the removal bar, its background and its time text. Selecting binds all three to the
 * entity and listens for the end of removal. That event calls setupWith(null, false), which hides
 * and unregisters each part, drops the finish listener while the stored entity is still set, and
 * then clears the entity.
 */
using UnityEngine;

public class BHUDRemoveBarParent : BHUD
{
	public BHUDRemoveBar _upgradeBar;
	public BHUDRemoveBarBG _upgradeBarBG;
	public BHUDRemoveBarTimeText _upgradeBarTimeText;
	
	private BattleMapGameEntity _battleMapEntity;
	
	public override void init()
	{
		base.init ();
	}
	
	public void setupWith(BattleMapGameEntity battleMapEntity, bool selected = false)
	{
		if (selected)
		{
			_battleMapEntity 		= battleMapEntity;
			
			_upgradeBar.setBuildingAndRegisterListeners(battleMapEntity);
			_upgradeBarBG.setBuildingAndRegisterListeners(battleMapEntity);
			_upgradeBarTimeText.setBuildingAndRegisterListeners(battleMapEntity);
			
			_battleMapEntity.getListenersInterface().addFinishRemoveListener(finishRemove);
		}
		else
		{
			_upgradeBar.hide();
			_upgradeBar.unRegisterAllListeners();
			
			_upgradeBarBG.hide();
			_upgradeBarBG.unRegisterAllListeners();
			
			_upgradeBarTimeText.hide();
			_upgradeBarTimeText.unRegisterAllListeners();
			
			// The null check lets a repeated deselect run when no entity is bound.
			if (_battleMapEntity != null)
			{
				_battleMapEntity.getListenersInterface().removeFinishRemoveListener(finishRemove);
			}
			
			_battleMapEntity		= null;
		}
	}
	
	void finishRemove()
	{
		setupWith(null, false);
	}
	
	public BattleMapGameEntity getBattleMapEntity()
	{
		return _battleMapEntity;
	}
}
