/*
 * Binds its BHUDLevel to a battle-map entity when selected. Deselecting hides the label,
 * unregisters its listeners and clears the stored entity.
 */
using UnityEngine;

public class BHUDLevelParent : MonoBehaviour {

	public BHUDLevel _bHUDLevel;
	private BattleMapGameEntity _battleMapEntity;

	public void init(){

	}

	public void setupWith(BattleMapGameEntity battleMapEntity, bool selected = false){
		if (selected) {
			_battleMapEntity = battleMapEntity;
			_bHUDLevel.setBuildingAndRegisterListeners (battleMapEntity);
		} else {
			_bHUDLevel.hide();
            _bHUDLevel.unRegisterAllListeners();
			_battleMapEntity = null;
		}
		
	}

	public BattleMapGameEntity getBattleMapEntity (){
		return _battleMapEntity;
	}

}
