using UnityEngine;

public partial class EffectParticle
{
    private Effect _effect;

    public EffectParticle(Effect effect)
    {
        _effect = effect;
    }

    public void playParticle(float time = 0)
    {

    }

    public void finish(bool checkIfFinish = true)
    {
        if (checkIfFinish)
            _effect.checkIfFinish();
    }
}
