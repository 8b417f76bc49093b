/*
 * Points the world arrow at the spells button, retrying the lookup on each update until the button
 * exists. The arrow stops while the button is inactive. It restarts only once the button is active
 * and has no running Cocos2D actions, so it is not placed on a button that is still moving.
 */
using UnityEngine;
using Cocos2D;

public class UHSpellHouseArrowOnButton : UserHelperState {

    private GUIArrow _arrow;

    private GUIBuildingButton _spellsButton;

    private bool _initialized;

    private float _offset = 0.3f;
    private float _movement = 0.25f;
    private float _time = 0.4f;

    public UHSpellHouseArrowOnButton(UserHelperStateMachine stateMachine) : base(stateMachine) {

    }

    public override void init () {
        _arrow = Singleton<BothGUIManager>.Instance.getOtherGUIByName(BothGUIManager.GUIElements.GUIArrowWorld).GetComponent<GUIArrow>();

        // GameObject.Find sees only active objects; _initialized stays false until both the object
        // and its GUIBuildingButton are found.
        GameObject spellButton = GameObject.Find("SpellsButton");
        if(spellButton != null)
        {
            _spellsButton = spellButton.GetComponent<GUIBuildingButton>();
            if(_spellsButton != null)
            {
                Vector3 spellsButtonPos = _spellsButton.transform.position;

                _initialized = true;
            }
        }       
    }

    public override void update (float time) {
        base.update (time);
        if(!_initialized)
        {
            init();
        }

        if (_spellsButton == null)
        {
            return;
        }

        // An inactive button hides the arrow; it is restarted when the button becomes active
        // again.
        if(!_spellsButton.isActiveAndEnabled)
        {
            if (_arrow.isAnimated())
            {
                _arrow.finishAnimation();
            }
        }
        else if (!_arrow.isAnimated() && CCActionManager.Instance.NumberOfRunningActionsInTarget(_spellsButton.transform) <= 0 && _spellsButton.gameObject.activeSelf)
        {
            // Placed 0.3 units above the button, with 0.25 units of movement and a time of 0.4.
            _arrow.setPosition(_spellsButton.transform.position + _offset * Vector3.up);
            _arrow.setMovements(Vector3.up * _movement);
            _arrow.setTime(_time);
            _arrow.startAnimation();
        }       
    }

    public override void finish () {
        _arrow.finishAnimation();
    }
}
