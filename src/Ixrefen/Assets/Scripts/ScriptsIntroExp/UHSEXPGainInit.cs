/*
 * Entry state that activates the UHEXPGain image on entry; its machine must be a UHEXPGain.
 */
using UnityEngine;

public class UHSEXPGainInit : UserHelperState
{
    public UHSEXPGainInit(UserHelperStateMachine stateMachine) : base(stateMachine)
    {
    }

    public override void init()
    {
        Transform imageTransform = (_stateMachine as UHEXPGain).getImage();
        imageTransform.gameObject.SetActive(true);
    }

    public override void finish()
    {
    }
}
