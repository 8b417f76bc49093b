/*
 * Plays an effect's sound through AudioManager using up to two pooled AudioPlayers: a main one,
 * and a low-end one when the model names a LowEndSound, held together in EffectAudioData.
 * playAudio decides whether the sound may play and sets a real-time deadline. checkIfFinish ends
 * the audio once both players are done or the deadline has passed. finish returns the players to
 * the pool and, unless told not to, reports back to the owning Effect.
 */
using UnityEngine;

public class EffectAudio
{
    private Effect _effect;
    private EffectModel _effectModel;
    private EffectAudioData _effectAudioData;
    private float _finishGameTime;
    private bool _finish;
    private bool _sucessful;

    public EffectAudio(Effect effect)
    {
        _effect = effect;
        _effectModel = _effect.getModel();
    }

    public void playAudio(float time = 0)
    {
        // When AudioManager refuses, the audio is marked unsuccessful and already finished, so the
        // owning Effect does not wait on it; _effectAudioData is left as it was.
        if (Singleton<AudioManager>.Instance.canPlaySound(getModel()))
        {
            _finish = false;
            EffectAudioData effectAudioData = new EffectAudioData();
            AudioPlayer sound = Singleton<AudioManager>.Instance.getAudioPlayer();
            effectAudioData.mainAudio = createMainAudio(this.getModel());
            effectAudioData.mainSoundPlayer = sound;
            if (!string.IsNullOrEmpty(this.getModel().LowEndSound))
            {
                sound = Singleton<AudioManager>.Instance.getAudioPlayer();
                effectAudioData.lowAudio = createLowAudio(getModel());
                effectAudioData.lowSoundPlayer = sound;
            }
            _effectAudioData = effectAudioData;
            // playSound receives this whole object, so both players and their Audio settings must
            // be stored in the data before this call.
            Singleton<AudioManager>.Instance.playSound(this, time);
            _sucessful = true;
        }
        else
        {
            _sucessful = false;
            _finish = true;
        }
            // Real time, so Time.timeScale has no effect. For example, time 2 at realtime 100
            // gives a deadline of 102; time 0 or less gives float.MaxValue, so only the players
            // can end the sound.
            if (time > 0f)
        {
            _finishGameTime = Time.realtimeSinceStartup + time;

        }
        else
        {
            _finishGameTime = float.MaxValue;
        }
    }

    private Audio createMainAudio(EffectModel effectData)
    {
        float mainSumVolume = Singleton<AudioManager>.Instance.getSumVolume();
        float maxVolume = Singleton<AudioManager>.Instance.getMaxVolume();
        // Volume is the model's Volume while the summed volume is below the maximum, and
        // LowEndVolume otherwise. Pitch is a coin flip between Pitch and LowEndPitch. Model values
        // are percentages, so Volume 80 becomes 0.8.
        return new Audio(effectData.Sound, mainSumVolume < maxVolume ? effectData.Volume/100f: effectData.LowEndVolume/100f, Random.value > 0.5f ?  effectData.Pitch/100f : effectData.LowEndPitch/100f, effectData.Looping);
    }

    private Audio createLowAudio(EffectModel effectData)
    {

        return new Audio(effectData.LowEndSound, effectData.LowEndVolume / 100f, effectData.LowEndPitch / 100f, effectData.Looping);
    }

    public void finish(bool checkIfFinish = true)
    {
        // The early return makes repeat calls do nothing: the players are not freed twice and the
        // Effect is not notified again.
        if (_finish)
            return;
        try
        {
            if (getData().mainSoundPlayer != null)
                PoolSystem.audioSourcePrefabPool.free(getData().mainSoundPlayer.gameObject);
            if (getData().lowSoundPlayer != null)
                PoolSystem.audioSourcePrefabPool.free(getData().lowSoundPlayer.gameObject);
        }
        catch (System.Exception)
        {
            // If this fails, dont throw an exception
            // just let the object loop.
        }
        // Set even when freeing the players threw, so this audio still counts as finished.
        _finish = true;
        if (checkIfFinish)
            _effect.checkIfFinish();

    }

    public bool checkIfFinish()
    {
        bool finish = getData().isFinish() || _finishGameTime < Time.realtimeSinceStartup;
        if (finish)
        {
            this.finish(true);
        }
        return finish;
    }

    public bool isFinish()
    {
        return _finish;
    }

    public bool isSuccesful()
    {
        return _sucessful;
    }

    public EffectModel getModel()
    {
        return _effectModel;
    }

    public EffectAudioData getData()
    {
        return _effectAudioData;
    }

    public void setEffect(Effect effect)
    {
        _effect = effect;
    }

    /// <summary>
    /// Both players get the same absolute volume; the low player is optional.
    /// </summary>
    public void setVolume(float volume)
    {
        getData().mainSoundPlayer.getAudioSource().volume = volume;
        if (getData().lowSoundPlayer != null)
        {
            getData().lowSoundPlayer.getAudioSource().volume = volume;
        }
    }
}

public class EffectAudioData
{
    public AudioPlayer mainSoundPlayer;
    public Audio mainAudio;
    public AudioPlayer lowSoundPlayer;
    public Audio lowAudio;

    public EffectAudioData()
    {

    }

    /// <summary>
    /// A missing player counts as done, so data with neither player reports finished.
    /// </summary>
    public bool isFinish()
    {
        bool finish = true;
        if (mainSoundPlayer != null)
        {
            finish &= mainSoundPlayer.isFinish();
        }
        if (lowSoundPlayer != null)
        {
            finish &= lowSoundPlayer.isFinish();
        }
        return finish;
    }

    public void finish()
    {
        if (mainSoundPlayer != null)
        {
            mainSoundPlayer.finish();
        }
        if (lowSoundPlayer != null)
        {
            lowSoundPlayer.finish();
        }
    }
}
