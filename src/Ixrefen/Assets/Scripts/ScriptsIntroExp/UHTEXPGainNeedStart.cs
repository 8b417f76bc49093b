/*
 * Always true, so the entry state is left on its first update.
 */
using UnityEngine;

public class UHTEXPGainNeedStart : UserHelperTransition
{
    public UHTEXPGainNeedStart(UserHelperStateMachine stateMachine) : base(stateMachine)
    {
    }

    public override bool checkChangeState()
    {
        return true;
    }
}
