/*
 * Machine that flies the experience image to a fixed spot near the top-left of the screen. init
 * rebuilds the graph on each call. The entry state shows the image and leaves at once, and the
 * movement state re-enters itself whenever the main camera moves, so the target is recomputed. On
 * reaching the point, a removal state passes straight to the end. setImage and setEffectImage must
 * be called first, and finish also ends the effect image.
 */
using UnityEngine;

public class UHEXPGain : UserHelperStateMachine
{
    private EffectImage _effectImage;

    private Transform _image;
    private Vector3 _finalPos;

    public UHEXPGain() : base()
    {
    }

    public override void init()
    {
        UserHelperState state = new UHSEXPGainInit(this);
        setFirstState(state);

        UserHelperTransition transition = new UHTEXPGainNeedStart(this);
        state.addTransition(transition);

        state = new UHSEXPGainSetMovement(this);
        transition.setNextState(state);
        transition = new UHTEXPGainMoveCamera(this);
        state.addTransition(transition);
        transition.setNextState(state);

        transition = new UHTEXPGainReachPoint(this);
        state.addTransition(transition);

        state = new UHSEXPGainRemovingEffect(this);
        transition.setNextState(state);
        transition = new UHTEXPGainFinish(this);
        state.addTransition(transition);

        base.init();
    }

    public override void finish()
    {
        base.finish();
        _effectImage.finish(true);
    }

    public void setImage(Transform transform)
    {
        _image = transform;
    }

    public Transform getImage()
    {
        return _image;
    }

    public Vector3 calculateFinalPoint()
    {
        // Viewport units: 5% from the left edge and 93% up from the bottom.
        Vector3 positionToMove = new Vector3(0.05f,0.93f);
        _finalPos = Camera.main.ViewportToWorldPoint(positionToMove);
        return _finalPos;
    }

    public Vector3 getFinalPoint()
    {
        return _finalPos;
    }

    public void setEffectImage(EffectImage effectImage)
    {
        _effectImage = effectImage;
    }
}
