/*
 * Tutorial step that points the screen arrow at the ButtonRechargeMana object once the spell
 * dialog has stopped moving. Each update stops the arrow while the dialog still has running
 * Cocos2D actions. Otherwise, if the dialog is not hiding, it places the arrow 20 units above the
 * button and starts it bobbing up 25 units and back, 0.4 seconds each way. A start happens only
 * while the arrow is idle, so it restarts after every dialog movement. finish hides the arrow.
 */
using UnityEngine;
using Cocos2D;

public class UHSpellHouseRechargeMana : UserHelperState
{
    private GUIArrow _arrow;
    private GUIElement _spellsDialog;
    private Transform _buttonRechargeMana;
    private float _offset = 20.0f;
    private float _movement = 25.0f;
    private float _time = 0.4f;
    
    public UHSpellHouseRechargeMana(UserHelperStateMachine stateMachine)
        : base(stateMachine)
    {
    }
    
    public override void init()
    {
        _spellsDialog = Singleton<GUIManager>.Instance.getGUIElementyByName(GUIManager.Dialogs.SpellDialog);
        _arrow = Singleton<BothGUIManager>.Instance.getOtherGUIByName(BothGUIManager.GUIElements.GUIArrowScreen).GetComponent<GUIArrow>();
        _buttonRechargeMana = GameObject.Find("ButtonRechargeMana").transform;
    }
    
    public override void update(float time)
    {
        base.update(time);

        if (_arrow.isAnimated())
        {
            if (Singleton<CCActionManager>.Instance.NumberOfRunningActionsInTarget(_spellsDialog.transform) > 0)
            {
                _arrow.finishAnimation();
            }
        }
        else
        {
            if (Singleton<CCActionManager>.Instance.NumberOfRunningActionsInTarget(_spellsDialog.transform) <= 0 &&
                !_spellsDialog.isHiding() && (_buttonRechargeMana != null))
            {
                _arrow.setPosition(_buttonRechargeMana.position + _offset * Vector3.up);
                _arrow.setMovements(Vector3.up * _movement);
                _arrow.setTime(_time);
                _arrow.startAnimation();
            }
        }       
    }
    
    public override void finish()
    {
        _arrow.finishAnimation();
    }
}
