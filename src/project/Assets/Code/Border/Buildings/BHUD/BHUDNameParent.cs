/*
 * Binds its name label to a selected entity and registers the label's listeners. Deselecting hides
 * the label, unregisters it and forgets the entity.
 */
using UnityEngine;

public class BHUDNameParent : MonoBehaviour
{
	public BHUDName _bHUDName;
	private BattleMapGameEntity _battleMapEntity;
	
	public void init()
	{
	}
	
	public void setupWith(BattleMapGameEntity battleMapEntity, bool selected = false)
	{
		if (selected)
		{
			_battleMapEntity 		= battleMapEntity;
			
			_bHUDName.setBuildingAndRegisterListeners(battleMapEntity);

		}
		else
		{
			_bHUDName.hide();
			_bHUDName.unRegisterAllListeners();
			
			_battleMapEntity		= null;
		}
	}
	
	public BattleMapGameEntity getBattleMapEntity()
	{
		return _battleMapEntity;
	}
}
