/*
 * Passes setup to the arrows in fourArrows. When selected, each arrow is registered on the entity;
 * otherwise each arrow is hidden and its listeners removed, and the entity argument is not used.
 */
using UnityEngine;

public class MoveArrowParent : MonoBehaviour {

    public BHUDMoveArrow[] fourArrows;


    public void setupWith(BattleMapGameEntity battleMapEntity, bool selected = false) {
        if (selected) {
            for (int i = 0; i < fourArrows.Length; i++) {
                fourArrows[i].setBuildingAndRegisterListeners(battleMapEntity);
            }
        } else {
            for (int i = 0; i < fourArrows.Length; i++) {
                fourArrows[i].hide();
                fourArrows[i].unRegisterAllListeners();
            }
        }
    }

}
