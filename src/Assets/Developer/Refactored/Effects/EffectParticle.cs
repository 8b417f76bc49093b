/*
 * Tracks only a finished flag for an effect's particle part: playing clears it, and finish sets it
 * and by default asks the owning Effect to check completion again.
 */
using UnityEngine;

public partial class EffectParticle
{
    private Effect _effect;
    private bool _isFinish;

    public EffectParticle(Effect effect)
    {
        _effect = effect;
    }

    public void playParticle(float time = 0)
    {
        _isFinish = false;

    }

    public void finish(bool checkIfFinish = true)
    {
        _isFinish = true;
        if (checkIfFinish)
            _effect.checkIfFinish();
    }

    public bool isFinish()
    {
        return _isFinish;
    }
}
