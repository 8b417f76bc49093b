/*
 * Tutorial text label that appears and leaves with a vertical slide and fade, driven by Cocos2D
 * actions on its `TextMeshProUGUI`. `startAnimation` snaps the label to the position stored in
 * `init`, lowered by 173 units, and fades it in. `finishAnimation` moves it another 173 units down
 * while fading it out. Hiding follows the same timing as the other widgets: the fade-out starts at
 * the requested delay and the object turns off one animation duration later.
 */
using UnityEngine;
using Cocos2D;
using TMPro;

public class TutorialGUIFloatingText : TutorialGUI
{
    /// <summary>
    /// Set from the transform in `init`; if `init` is skipped, the inspector value is used as the
    /// start point.
    /// </summary>
    public Vector3 _originalPos;

    ///////////////////////////////////////////////////////////////////////////////////////////
    // MONOVEHAVIOUR METHODS //////////////////////////////////////////////////////////////////
    ///////////////////////////////////////////////////////////////////////////////////////////

    public override void init()
    {
        base.init();
        _originalPos = _transform.position;
    }

    ///////////////////////////////////////////////////////////////////////////////////////////
    // PUBLIC /////////////////////////////////////////////////////////////////////////////////
    ///////////////////////////////////////////////////////////////////////////////////////////

    public override bool show(bool show, float delay = 0, bool force = false)
    {
        if (show)
        {
            // Starts the fade only on an immediate show; a delayed one starts it through
            // `showDelayed`.
            if (base.show(show, delay, force))
            {
                startAnimation();
                return true;
            }
        }
        else
        {
            // Keeps the object active for one animation duration past the requested delay so the
            // fade-out is visible.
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


    public override void setText(string text)
    {
        // Requires a `TextMeshProUGUI` on the same GameObject.
        GetComponent<TextMeshProUGUI>().text = text;
    }

    public override void startAnimation()
    {
        _transform.position = _originalPos;
        // Example: stored y of 500 means the text fades in at y 327 and stays there; nothing moves
        // it back up.
        _transform.position -= Vector3.up * 173;
        CCActionManager.Instance.AddAction(new CCFadeIn(_animationDuration), GetComponent<TextMeshProUGUI>(), false);
    }

    public override void finishAnimation()
    {
        // The null check uses Unity's destroyed-object comparison, so a timer firing after
        // destruction does nothing.
        if (gameObject == null || !enabled)
        {
            return;
        }
        // Continues downward from the lowered position, for example from y 327 to 154, while
        // fading out.
        CCActionManager.Instance.AddAction(new CCMoveBy(_animationDuration, -Vector3.up * 173), _transform, false);
        CCActionManager.Instance.AddAction(new CCFadeOut(_animationDuration), GetComponent<TextMeshProUGUI>(), false);
    }


}
