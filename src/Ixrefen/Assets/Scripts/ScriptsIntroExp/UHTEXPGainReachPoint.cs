/*
 * Fires when the image is within 0.5 world units of the machine's final point on both x and y,
 * ignoring z; for a target at (1, 5), an image at (1.3, 4.6) counts as arrived.
 */
using UnityEngine;

public class UHTEXPGainReachPoint : UserHelperTransition
{
    private UHEXPGain _stateMachineCasted;
    private float temp;
    private float _errorRange = 0.5f;
	
    public UHTEXPGainReachPoint(UserHelperStateMachine stateMachine) : base(stateMachine)
    {
    }

    public override bool checkChangeState()
    {
        if (_stateMachineCasted == null)
        {
            _stateMachineCasted = _stateMachine as UHEXPGain;
        }

        bool arrivedX = false;
        bool arrivedY = false;

        arrivedX = Mathf.Abs(_stateMachineCasted.getFinalPoint().x - _stateMachineCasted.getImage().position.x) < _errorRange;
        arrivedY = Mathf.Abs(_stateMachineCasted.getFinalPoint().y - _stateMachineCasted.getImage().position.y) < _errorRange;

        return arrivedX && arrivedY;
    }
}
