/*
 * MonoBehaviour that plays an Audio through the AudioSource on its own GameObject and reports when
 * it is finished, either because the source stopped or because an optional time limit passed.
 */
using UnityEngine;

public class AudioPlayer : MonoBehaviour
{

    AudioSource _audioSource;
    float _timeFinish;
    float _time;

    public AudioPlayer()
    {
    }

    public void playSound(Audio audio, bool mute = false, float time = 0)
    {
        // The AudioSource is fetched lazily on the first play, so finish and isFinish rely on
        // playSound having run.
        if (_audioSource == null)
        {
            _audioSource = GetComponent<AudioSource>();
        }

        _audioSource.clip = audio.getAudioClip();
        _audioSource.volume = mute ? 0 : audio.getVolume();
        _audioSource.pitch = audio.getPitch();
        _audioSource.loop = audio.getLoop();

        _time = time;
        // A time of 0 or less means no limit; otherwise the deadline uses the level-load clock, so
        // time 2 at 10 s ends after 12 s.
        if (_time > 0)
        {
            _timeFinish = Time.timeSinceLevelLoad + _time;
        }

        // Settings are applied even with a null clip, but playback starts only when a clip exists.
        if (audio.getAudioClip() != null)
        {
            _audioSource.Play();
        }
    }

    public void finish()
    {
        _audioSource.Stop();
    }

    public bool isFinish()
    {
        return !_audioSource.isPlaying || (_time > 0 && Time.timeSinceLevelLoad > _timeFinish);
    }

	public AudioSource getAudioSource()
	{
		return _audioSource;
	}
}
