/*
 * Tutorial dimming background. On show it fades the alpha of its UI `Image` from 0 to 0.5, and on
 * hide it fades it back to 0. Hiding keeps the object active for one extra animation duration so
 * the fade-out can play before the base deactivates it.
 */
using UnityEngine;
using Cocos2D;
using UnityEngine.UI;

public class TutorialGUIBackground : TutorialGUI
{
    private Vector3 _originalPosition;

    ///////////////////////////////////////////////////////////////////////////////////////////
    // MONOVEHAVIOUR METHODS //////////////////////////////////////////////////////////////////
    ///////////////////////////////////////////////////////////////////////////////////////////

    ///////////////////////////////////////////////////////////////////////////////////////////
    // PUBLIC /////////////////////////////////////////////////////////////////////////////////
    ///////////////////////////////////////////////////////////////////////////////////////////

    public override bool show(bool show, float delay, bool force = false)
    {
        if (show)
        {
            // Fades in only when the show was applied now; a delayed show fades in on the forced
            // re-entry through `showDelayed`.
            if (base.show(show, delay, force))
            {
                startAnimation();
                return true;
            }
        }
        else
        {
            // Example: delay 1 and duration 0.4 start the fade-out at 1 s and deactivate at 1.4 s.
            delay += _animationDuration;
            base.show(show, delay, force);
            if (!force)
            {
                rz = SingletonEntity<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), delay - _animationDuration, new GlobalTimePlanner.InvokeTimeFinish(this.finishAnimation), delay - _animationDuration).id;
            }

            return true;
        }
        return false;
    }


    public override void startAnimation()
    {
        CCActionManager.Instance.AddAction(new CCActionFadeInImage(_animationDuration, 0f, 0.5f), GetComponent<Image>(), false);
    }

    public override void finishAnimation()
    {
        // A disabled component skips the fade-out.
        if (!enabled)
        {
            return;
        }
        CCActionManager.Instance.AddAction(new CCActionFadeOutImage(_animationDuration, 0.5f, 0f), GetComponent<Image>(), false);
    }
}
