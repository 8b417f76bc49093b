/*
 * Always true, so its state is left on the next update after entry.
 */
using UnityEngine;

public class UHTEXPGainFinish : UserHelperTransition
{
    public UHTEXPGainFinish(UserHelperStateMachine stateMachine) : base(stateMachine)
    {
    }

    public override bool checkChangeState()
    {
        return true;
    }
}
