/*
 * Hand pointer for village screens. It wraps a `TutorialGUIHandScreenHoldBarbarianButton` on the
 * same object, which is enabled and animated only during the train-army tutorial. `init` caches
 * that component, so it must run before `setPosition` or `startAnimation`.
 */
using UnityEngine;
using Cocos2D;

public class TutorialGUIHandScreen : TutorialGUI
{
    private TutorialGUIHandScreenHoldBarbarianButton _barbarianButton;
    ///////////////////////////////////////////////////////////////////////////////////////////
    // MONOVEHAVIOUR METHODS //////////////////////////////////////////////////////////////////
    ///////////////////////////////////////////////////////////////////////////////////////////
    public override void init()
    {
        base.init();
        _barbarianButton = GetComponent<TutorialGUIHandScreenHoldBarbarianButton>();
        // Keeps the hold hint off until `startAnimation` decides whether it applies.
        _barbarianButton.enabled = false;
    }
    ///////////////////////////////////////////////////////////////////////////////////////////
    // PUBLIC /////////////////////////////////////////////////////////////////////////////////
    ///////////////////////////////////////////////////////////////////////////////////////////

    public override bool show(bool show, float delay, bool force = false)
    {
        if (base.show(show, delay, force))
        {
            // An immediate or forced hide also stops the hold hint.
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
        // Forwards the position so the hint's start point matches this pointer.
        _barbarianButton.setPosition(position);
    }

    public override void startAnimation()
    {
        if (Singleton<TutorialDirector>.Instance.isTutorialVillageTrainArmy())
        {
            // Activates the object itself, since `startAnimation` may be called while hidden.
            gameObject.SetActive(true);
            _barbarianButton.enabled = true;
            _barbarianButton.startAnimation();
        }
        else
        {
            _barbarianButton.enabled = false;
        }
    }

    public override void finishAnimation()
    {
        if (!enabled)
        {
            return;
        }
        if (_transform != null)
            CCActionManager.Instance.RemoveAllActionsFromTarget(_transform);

        // The null check covers `finishAnimation` being reached before `init` cached the button.
        if (_barbarianButton != null)
        {
            _barbarianButton.enabled = false;
            _barbarianButton.finishAnimation();
        }
    }

}
