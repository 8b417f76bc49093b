/*
 * Holds one sound's clip together with the volume, pitch and loop settings that AudioPlayer
 * applies. The constructor looks the clip up in SoundCache under an "Audio/" prefix. A missing
 * clip is only logged, which leaves it null.
 */
using UnityEngine;

public class Audio
{

    private AudioClip _audioClip;
    private float _volume;
    private float _pitch;
    private bool _loop;

    public Audio(string soundPath, float volume, float pitch, bool loop = false)
    {
        string soundPathLocal = "Audio/" + soundPath;
        _audioClip = SoundCache.Instance.audioClipByFileName(soundPathLocal);
        if (_audioClip == null)
        {
            Debug.LogError("Audio with path " + soundPathLocal + " NOT FOUND");
        }
        _volume = volume;
        _pitch = pitch;
        _loop = loop;
    }

    public AudioClip getAudioClip()
    {
        return _audioClip;
    }

    public float getVolume()
    {
        return _volume;
    }

    public float getPitch()
    {
        return _pitch;
    }

    public bool getLoop()
    {
        return _loop;
    }


}
