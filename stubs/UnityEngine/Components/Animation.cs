// Stand-in for the Unity engine (UnityEngine.Animation, AnimationClip): a legacy animation component that records which clip plays.
namespace UnityEngine
{
    public sealed class AnimationClip : Object
    {
        public float length { get; set; }
    }

    public class Animation : Behaviour
    {
        private AnimationClip _playing;

        public AnimationClip clip { get; set; }
        public bool isPlaying => _playing != null;

        public bool Play()
        {
            _playing = clip;
            return _playing != null;
        }

        public void Stop()
        {
            _playing = null;
        }
    }
}
