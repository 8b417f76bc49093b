/*
 * An interval action that fades a CanvasGroup's alpha linearly between two values over its
 * duration. StartWithTarget casts the target to CanvasGroup and sets the start alpha. Each Update
 * sets alpha to start + (end - start) × time, for progress 0 to 1. Reverse returns a fade-out
 * action with start and end swapped. Example: start 0, end 1 and time 0.5 give alpha 0.5.
 */
using Cocos2D;
using UnityEngine;
namespace Cocos2D
{
    public class CCActionFadeInCanvasGroup : CCActionInterval
    {
        private float _startAlpha;
        private float _endAlpha;
        private CanvasGroup canvas;
        public CCActionFadeInCanvasGroup(float duration , float startAlpha = 0, float endAlpha = 1)
        {
            _startAlpha = startAlpha;
            _endAlpha = endAlpha;
            InitWithDuration(duration);
        }

        protected internal override void StartWithTarget(Component pTarget)
        {
            base.StartWithTarget(pTarget);
            canvas = (CanvasGroup)(object)m_pTarget;

            if (canvas != null)
            {
                canvas.alpha = _startAlpha;
            }
        }
        public override void Update(float time)
        {
            if (canvas != null)
            {
                float result = (_endAlpha - _startAlpha) * time + _startAlpha;
                canvas.alpha = result;
            }
        }
        public override CCFiniteTimeAction Reverse()
        {
            return new CCActionFadeOutCanvasGroup(m_fDuration, _endAlpha, _startAlpha);
        }
    }
}
