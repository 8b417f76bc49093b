/*
 * Groups the optional audio, particle and image parts of one effect built from an EffectModel,
 * plays them together and tracks when all of them are done. Each part calls back into
 * checkIfFinish when it finishes. Once every present part reports finished, the effect asks its
 * EffectManager to remove it with no fade. That removal skips finishing again, because _isFinish
 * is already set, then destroys the image and drops the effect from the manager's list.
 */
using UnityEngine;

public class Effect
{
    public EffectModel _effectModel;
    private EffectAudio _audio;
    private EffectParticle _particle;
    private EffectImage _image;
    private EffectManager _effectManager;
    private bool _isFinish;
    private bool _beingRemoved;

    public Effect(EffectManager effectManager, EffectModel effectModel)
    {
        _effectModel = effectModel;
        _effectManager = effectManager;
        
    }

    /// <summary>
    /// Each part gets its own duration, and parts that were never set are skipped.
    /// </summary>
    public void playEffects(float durationAudio = 0, float durationParticle = 0, float durationImage = 0)
    {
        if (_audio != null)
        {
            playAudio(durationAudio);
        }
        if (_particle != null)
        {
            playParticle(durationParticle);
        }
        if (_image != null)
        {
            playImage(durationImage);
        }
       
    }

    public void playAudio(float durationAudio = 0)
    {
        if (_audio != null)
        {
            _audio.playAudio(durationAudio);
        }
    }

    public void playParticle(float durationParticle = 0)
    {
        if (_particle != null)
        {
            _particle.playParticle(durationParticle);
        }
    }
    public void playImage(float durationImage = 0)
    {
        if (_image != null)
        {
            _image.playImage(durationImage);
        }
    }


    /// <summary>
    /// A missing part counts as finished. With only audio present, the result equals the audio's
    /// isFinish(); with no parts at all, the effect finishes on its first check.
    /// </summary>
    public void checkIfFinish()
    {
        bool finish = true;
        if (_audio != null)
        {
            finish &= _audio.isFinish();
        }
        if (_image != null)
        {
                finish &= _image.isFinish();
        }
        if (_particle != null)
        {
            finish &= _particle.isFinish();
        }
        _isFinish = finish;
        if (finish)
        {
            removeEffect();
        }   
    }

    public void removeEffect()
    {
        // The manager call comes first, while _beingRemoved is still false, so the manager's early
        // return does not skip it. Setting the flag afterwards makes any later removeEffect on
        // this effect return at once.
        _effectManager.removeEffect(this, 0f);
        _beingRemoved = true;
    }

    public void destroy()
    {
        // Uses Unity's object truth test, which is also false once the image's GameObject has been
        // destroyed.
        if(_image)
            _image.destroy();
    }

    /// <summary>
    /// The flag is passed on to every part. The manager passes false, so the parts do not call back
    /// into checkIfFinish and removal is not re-entered. Nothing happens once the effect is already
    /// finished.
    /// </summary>
    public void finish(bool checkIfFinish = true)
    {
        if (!_isFinish)
        {
            if (_audio != null)
            {
               _audio.finish(checkIfFinish);

            }
            if (_image != null)
            {
                    _image.finish(checkIfFinish);
            }
            if (_particle != null)
            {
                _particle.finish( checkIfFinish);
            }
        }
    }

    public void setEffectAudio(EffectAudio audio)
    {
        _audio = audio;
    }

    public EffectAudio getEffectAudio()
    {
        return _audio;
    }

    public void setEffectParticle(EffectParticle particle)
    {
        _particle = particle;
    }

    public EffectParticle getEffectParticle()
    {
        return _particle;
    }

    public void setEffectImage(EffectImage image)
    {
        _image = image;
    }

    public EffectImage getEffectImage()
    {
        return _image;
    }

    public EffectModel getModel()
    {
        return _effectModel;
    }


    public bool isFinish()
    {
        return _isFinish;
    }

    public bool hasAudio()
    {
        return (_audio != null);
    }

    public bool hasImage()
    {
        return (_image != null);
    }
    
    public bool hasParticle()
    {
        return (_particle != null);
    }

    public bool isBeingRemoved()
    {
        return _beingRemoved;
    }

    public void setBeingRemoved(bool p)
    {
        this._beingRemoved = true;
    }
}
