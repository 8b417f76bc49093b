/*
 * Points the world arrow at the first spell house on the map and stops it on finish.
 */
using UnityEngine;

public class UHSpellHouseArrowOnBuilding : UserHelperState {

    private GUIArrow _arrow;

    private Building _spellHouse;
    private Vector3 _spellHousePos;

    private float _offset = 0.6f;
    private float _movement = 0.5f;
    private float _time = 0.5f;

    public UHSpellHouseArrowOnBuilding(UserHelperStateMachine stateMachine) : base(stateMachine) {

    }

    public override void init () {
        _arrow = Singleton<BothGUIManager>.Instance.getOtherGUIByName(BothGUIManager.GUIElements.GUIArrowWorld).GetComponent<GUIArrow>();

        // Takes index 0, so at least one spell house must exist when the state starts.
        _spellHouse = Singleton<BattleMap>.Instance.getAllBuidingsByType(TID.TID_BUILDING_SPELL_HOUSE)[0];

        _spellHousePos = (Vector3)_spellHouse.getCenter();

        // The arrow starts 0.6 units above the building centre, with 0.5 units of upward movement
        // and a time of 0.5.
        _arrow.setPosition(_spellHousePos + _offset*Vector3.up);
        _arrow.setMovements(Vector3.up*_movement);
        _arrow.setTime(_time);
        _arrow.startAnimation();
    }

    public override void update (float time) {
        base.update (time);
    }

    public override void finish () {
        _arrow.finishAnimation();
    }
}
