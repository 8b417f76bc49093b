/*
 * Hand pointer for the battle tutorial. It drives two sibling components, `TutorialGUIHandSpell`
 * and `TutorialGUIHandSpawnUnitsNew`, choosing one by the current battle event and disabling the
 * other. Hiding stops both.
 */
using UnityEngine;
using Cocos2D;

public class TutorialGUIHand : TutorialGUI
{
    ///////////////////////////////////////////////////////////////////////////////////////////
    // MONOVEHAVIOUR METHODS //////////////////////////////////////////////////////////////////
    ///////////////////////////////////////////////////////////////////////////////////////////

    ///////////////////////////////////////////////////////////////////////////////////////////
    // PUBLIC /////////////////////////////////////////////////////////////////////////////////
    ///////////////////////////////////////////////////////////////////////////////////////////

    public override bool show(bool show, float delay, bool force = false)
    {
        // An immediate or forced hide also stops the hand animations. Showing does not start them;
        // `startAnimation` must be called separately.
        if (base.show(show, delay, force))
        {
            if (!show)
            {
                finishAnimation();
            }
            return true;
        }
        return false;
    }

    public override void setPosition(Vector3 position)
    {
        base.setPosition(position);
    }

    public override void startAnimation()
    {
        // Outside the battle tutorial, and for battle events other than `EVENT3` and `EVENT5`,
        // neither component is touched.
        if (Singleton<TutorialDirector>.Instance.tutorialIsBattle())
        {
            TutorialBattle.Events currentEvent = Singleton<TutorialDirector>.Instance.getTutorialBattle().getCurrentEvent();
            if (currentEvent == TutorialBattle.Events.EVENT3)
            {
                // Disables the unit-spawn hint so only the spell hint plays during `EVENT3`.
                GetComponent<TutorialGUIHandSpawnUnitsNew>().enabled = false;
                GetComponent<TutorialGUIHandSpell>().startAnimation();
            }
            else if (currentEvent == TutorialBattle.Events.EVENT5)
            {
                GetComponent<TutorialGUIHandSpell>().enabled = false;
                GetComponent<TutorialGUIHandSpawnUnitsNew>().startAnimation();
            }

        }
    }

    public override void finishAnimation()
    {
        // A disabled component does nothing, so neither sibling is stopped.
        if (!enabled)
        {
            return;
        }
        if (_transform != null)
            CCActionManager.Instance.RemoveAllActionsFromTarget(_transform);

        // Both siblings must exist on this GameObject; both are told to finish whichever one was
        // running.
        GetComponent<TutorialGUIHandSpawnUnitsNew>().finishAnimation();
        GetComponent<TutorialGUIHandSpell>().finishAnimation();
    }

}
