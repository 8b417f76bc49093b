/*
 * Last state, whose finish ends the UHEXPGain machine and with it the effect image, unless the
 * machine has already finished.
 */
using UnityEngine;

public class UHSEXPGainRemovingEffect : UserHelperState
{
    public UHSEXPGainRemovingEffect(UserHelperStateMachine stateMachine) : base(stateMachine)
    {
    }

    public override void init()
    {
    }

    public override void finish()
    {
        if (!_stateMachine.isFinish())
        {
            (_stateMachine as UHEXPGain).finish();
        }
    }
}
