/*
 * Base battle-map entity for an effect's visual part. init registers it under a new id at a world
 * position, puts it in a cell of the battle-map grid and stamps the real time, so that isFinish
 * turns true after secondsAlive. playImage with a nonzero time destroys the GameObject after that
 * many seconds through a coroutine. finish reports back to the owning Effect, and subclasses
 * override init and isFinish.
 */
using UnityEngine;
using System.Collections;
using GarnoVik.Loading;

public class EffectImage : BattleMapGameEntity
{
    public Effect _effect;
    public EffectModel _model;

    private float _debugSecondsAlive;
    private float _debugTimeStamp;

    public virtual bool init(BattleMap world, EffectModel model, Vector2 worldPos, float secondsAlive, Effect effect = null)
    {
        this.init(AdminID.getNextValidID(), world);
        this.setPos(worldPos);
        updateCenter();
        this.updateCellFromPos(Constants.BATTLE_MAP_GRID_SPACE);
        this._effect = effect;
        this._debugTimeStamp = Time.realtimeSinceStartup;
        this._debugSecondsAlive = secondsAlive;
        return true;
    }

    public void playImage(float time = 0)
    {

        // With time 0, no destruction is scheduled, and the object's lifetime is left to
        // Effect.destroy.
        if (time != 0)
            StartCoroutine(waitAndDestroy(time));
    }

    IEnumerator waitAndDestroy(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        GameObject.Destroy(this.gameObject);
    }

    public void addBlinkBehavior(float secondsAlive)
    {
        GenericSpriteRendererCtrl spriteRendererCtrl = myTransform.Search<GenericSpriteRendererCtrl>("Range");
        this.customizationSys.addGenericSpriteRendererCtrl("range", spriteRendererCtrl);
        // The distance between secondsAlive and 3 seconds, taken as a positive value: secondsAlive
        // 10 gives 7, and secondsAlive 1 gives 2.
        float difference = secondsAlive - 3;
        difference = difference < 0 ? -difference : difference;
        float numberOfBlinks = 6;
        this.setCustommizationBlinkBy("range", difference, 3, (int)numberOfBlinks);
    }

    void OnDestroy()
    {
       
        // Skips cleanup while the game is reloading or quitting.
        if (StartGameFlow.reLoading ||
            GameApplication.quitting)
            return;
        this.removeAllActionsOfTarget("range");
    }

    public virtual void finish(bool checkIfFinish = true)
    {
        if (checkIfFinish && _effect != null)
            _effect.checkIfFinish();
    }
    public virtual bool isFinish()
    {
        // With the default secondsAlive of 0, this reports finished as soon as init has run.
        return _debugTimeStamp >= 0 && Time.realtimeSinceStartup - _debugTimeStamp >= _debugSecondsAlive;
    }

    public override void destroy()
    {
        base.destroy();
        GameObject.Destroy(this.gameObject);
    }



}
