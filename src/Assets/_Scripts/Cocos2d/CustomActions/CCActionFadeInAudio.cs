/*
 * A Cocos2D interval action that ramps the volume of an AudioPlayer's AudioSource linearly from a
 * start value to an end value over its duration. StartWithTarget finds the source and sets the
 * start volume at once. Each Update then maps progress time (0 to 1) onto the range. Reverse
 * builds a fade-out action with the two volumes swapped. A target that isn't an AudioPlayer leaves
 * the source null, and every Update does nothing.
 */
using Cocos2D;
using UnityEngine;
namespace Cocos2D
{
    public class CCActionFadeInAudio : CCActionInterval
	{
        private float _startVolume;
        private float _endVolume;
        private AudioSource _audioSource;

        public CCActionFadeInAudio(float duration , float startVolume = 0, float endVolume = 1)
        {
            _startVolume = startVolume;
            _endVolume = endVolume;
            this.InitWithDuration(duration);
        }
        protected internal override void StartWithTarget(Component pTarget)
        {
            base.StartWithTarget(pTarget);
            AudioPlayer audioPlayer = m_pTarget as AudioPlayer;
            if (audioPlayer != null)
            {
                _audioSource = audioPlayer.getAudioSource();
                _audioSource.volume = _startVolume;
            }
        }

        public override void Update(float time)
        {
            if (_audioSource != null)
            {
                // Example: start 0, end 1 and time 0.25 give a volume of 0.25.
                float result = (_endVolume - _startVolume) * time + _startVolume;
                _audioSource.volume = result;
            }
        }

        public override CCFiniteTimeAction Reverse()
        {
            return new CCActionFadeOutAudio(m_fDuration, _endVolume, _startVolume);
        }
    }
}
