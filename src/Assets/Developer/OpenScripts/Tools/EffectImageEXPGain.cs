/*
 * Shows an experience icon at a world position and hands its animation to a UHEXPGain state
 * machine registered with UserHelperManager. init builds a hidden child sprite under this effect
 * image, gives that transform and this image to the machine, then registers it. The effect image
 * counts as finished once that machine reports finished.
 */
using UnityEngine;

public class EffectImageEXPGain : EffectImage
{
    private UserHelperStateMachine _stateMachine;
    private Transform _imageTransform;
    public EffectImageEXPGain()
    {

    }

    public override bool init(BattleMap world, EffectModel model, Vector2 worldPos, float secondsAlive, Effect effect)
    {
        base.init(world, model, worldPos, secondsAlive, effect);
        _imageTransform = generateImage(worldPos);
        UHEXPGain uh = new UHEXPGain();
        uh.setImage(_imageTransform);
        uh.setEffectImage(this);
        this._stateMachine = uh;
        Singleton<UserHelperManager>.Instance.addStateMachines(this._stateMachine);
        return true;
    }

    public override bool isFinish()
    {
        // A null machine, as before init has run, counts as finished, so the owning Effect's
        // completion check is not held up by it.
        return this._stateMachine == null || this._stateMachine.isFinish();
    }

    public override void finish(bool checkIfFinish = true)
    {
        base.finish(checkIfFinish);
    }

    private Transform generateImage(Vector2 worldPos)
    {
        // Constructing a GameObject already yields the object, so the trailing .gameObject returns
        // the same instance.
        GameObject gameObject = new GameObject("Graphic").gameObject;
        SpriteRenderer spriteRenderer = gameObject.AddComponent<SpriteRenderer>();
        gameObject.transform.SetParent(this.transform);
        Sprite sprite = SpriteCache<GarnoVikSpriteCache>.Instance.getGUISprite("gui_exp_icon");
        spriteRenderer.sprite = sprite;
        // Position is set after parenting, so the icon sits at the absolute world position
        // whatever the parent's transform is.
        gameObject.transform.position = worldPos;
        gameObject.SetActive(false);
        return gameObject.transform;
    }
}
