// Plays the effects' sounds on pooled AudioPlayers, limits them, and keeps the music and SFX volumes (saved with SaveSys).
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public class AudioManager : Singleton<AudioManager>
{
    private const string MUSIC_VOLUME_KEY = "MusicVolume";
    private const string SFX_VOLUME_KEY = "SFXVolume";
    private const string MUSIC_CATEGORY = "Music";
    /// <summary>
    /// Names treated as music straight away, before soundIsMusic looks up an EffectModel.
    /// </summary>
    private static readonly string[] sceneMusic = { EffectModel.Village, EffectModel.Battle, EffectModel.PreBattle };

    // Once the sounds playing sum up to this volume, new sounds take their low-end volume.
    public float _maxSumVolume = 2f;

    /// <summary>
    /// Effects started through playSound, so counts, volume sums and mute passes include them.
    /// Finished entries are only dropped by removeFinished, which runs at the start of each of
    /// those passes.
    /// </summary>
    private readonly List<EffectAudio> playing = new List<EffectAudio>();

    /// <summary>
    /// False when there is no model, no sound name or no audio pool. A SoundMaxCount of zero or
    /// less means no limit. For example, with SoundMaxCount 2 and two effects of the same Name
    /// still playing, it returns false.
    /// </summary>
    public bool canPlaySound(EffectModel model)
    {
        if (model == null || string.IsNullOrEmpty(model.Sound) || PoolSystem.audioSourcePrefabPool == null)
        {
            return false;
        }
        removeFinished();
        return model.SoundMaxCount <= 0 || countPlaying(model.Name) < model.SoundMaxCount;
    }

    public AudioPlayer getAudioPlayer()
    {
        // Takes an object from the audio pool and returns its AudioPlayer component. The pool must
        // exist, which canPlaySound checks first.
        return PoolSystem.audioSourcePrefabPool.newObject().GetComponent<AudioPlayer>();
    }

    public void playSound(EffectAudio effectAudio, float time)
    {
        EffectAudioData data = effectAudio.getData();
        // Mute is decided per sound: music follows the music volume and everything else the SFX
        // volume.
        bool mute = isMute(effectAudio.getModel().Name);
        data.mainSoundPlayer.playSound(data.mainAudio, mute, time);
        if (data.lowSoundPlayer != null)
        {
            data.lowSoundPlayer.playSound(data.lowAudio, mute, time);
        }
        // Added after both players start, so a sound that is played counts at once toward
        // SoundMaxCount and getSumVolume.
        playing.Add(effectAudio);
    }

    /// <summary>
    /// Adds the AudioSource volume of each playing effect's main player, and of its low player if
    /// there is one. For example, effects at 1 and 0.5 with no low players sum to 1.5, still under
    /// the default _maxSumVolume of 2.
    /// </summary>
    public float getSumVolume()
    {
        removeFinished();
        float sum = 0f;
        foreach (EffectAudio effectAudio in playing)
        {
            EffectAudioData data = effectAudio.getData();
            sum += data.mainSoundPlayer.getAudioSource().volume;
            if (data.lowSoundPlayer != null)
            {
                sum += data.lowSoundPlayer.getAudioSource().volume;
            }
        }
        return sum;
    }

    public float getMaxVolume()
    {
        return _maxSumVolume;
    }

    public bool soundIsMusic(string effectName)
    {
        if (System.Array.IndexOf(sceneMusic, effectName) >= 0)
        {
            return true;
        }
        // When the name is not a scene track, only the first EffectModel with that Name decides.
        // An unknown name gives false, so the sound is treated as SFX.
        List<EffectModel> models = EffectModel.FindAllByProperty("Name", effectName);
        return models != null && models.Count > 0
            && string.Equals(models[0].SoundCategory, MUSIC_CATEGORY, System.StringComparison.OrdinalIgnoreCase);
    }

    public float getVolumeMusic()
    {
        return getVolume(MUSIC_VOLUME_KEY);
    }

    public float getVolumeSFX()
    {
        return getVolume(SFX_VOLUME_KEY);
    }

    public bool isMuteMusic()
    {
        return getVolumeMusic() <= 0f;
    }

    public bool isMuteSFX()
    {
        return getVolumeSFX() <= 0f;
    }

    public void setMuteMusic(bool mute)
    {
        // Only "0" or "1" is written, so getVolume reads the volume back as 0 or 1. Sounds of this
        // kind that are already playing are updated at once.
        SaveSys.setString(MUSIC_VOLUME_KEY, mute ? "0" : "1", SaveSys.Mode.LocalGoogleCloud);
        applyMute(true, mute);
    }

    public void setMuteSFX(bool mute)
    {
        SaveSys.setString(SFX_VOLUME_KEY, mute ? "0" : "1", SaveSys.Mode.LocalGoogleCloud);
        applyMute(false, mute);
    }

    private float getVolume(string key)
    {
        float volume;
        string saved = SaveSys.getString(key, "1", SaveSys.Mode.Local);
        // A missing value defaults to "1" and unreadable text gives 1. Invariant culture means
        // "0.5" parses the same whatever the device locale.
        return float.TryParse(saved, NumberStyles.Float, CultureInfo.InvariantCulture, out volume) ? volume : 1f;
    }

    private bool isMute(string effectName)
    {
        return soundIsMusic(effectName) ? isMuteMusic() : isMuteSFX();
    }

    private void applyMute(bool music, bool mute)
    {
        removeFinished();
        foreach (EffectAudio effectAudio in playing)
        {
            if (soundIsMusic(effectAudio.getModel().Name) == music)
            {
                // Unmuting restores the volume that the effect's main audio reports, and muting
                // sets 0. Only effects whose music or SFX kind matches the flag are touched.
                effectAudio.setVolume(mute ? 0f : effectAudio.getData().mainAudio.getVolume());
            }
        }
    }

    private int countPlaying(string effectName)
    {
        int count = 0;
        foreach (EffectAudio effectAudio in playing)
        {
            if (effectAudio.getModel().Name == effectName)
            {
                count++;
            }
        }
        return count;
    }

    private void removeFinished()
    {
        playing.RemoveAll(effectAudio => effectAudio.isFinish());
    }
}
