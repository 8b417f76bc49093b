/*
 * Fades the alpha of a UI graphic such as an Image or Text over a timed Cocos2D interval action.
 * The red, green and blue channels are left unchanged. StartWithTarget applies the start alpha,
 * and each Update interpolates the alpha linearly toward the end alpha. Reverse returns the
 * fade-in counterpart with the alphas swapped.
 */
using Cocos2D;
using UnityEngine.UI;
using UnityEngine;

namespace Cocos2D
{
    internal class CCActionFadeOutImage : CCActionInterval
    {
        private float _startAlpha;
        private float _endAlpha;
        private MaskableGraphic image;

        public CCActionFadeOutImage(float duration , float startAlpha = 1, float endAlpha = 0)
        {
            _startAlpha = startAlpha;
            _endAlpha = endAlpha;
            InitWithDuration(duration);
        }
        protected internal override void StartWithTarget(Component pTarget)
        {
            base.StartWithTarget(pTarget);
            // A direct cast, so the target must derive from MaskableGraphic; any other component
            // type throws here.
            image = (MaskableGraphic)(object)m_pTarget;
            if (image != null)
            {
                // Color is a struct, so the value is copied, changed and assigned back; setting
                // image.color.a directly does not compile.
                Color c = image.color;
                c.a = _startAlpha;
                image.color = c;
            }
        }

        public override void Update(float time)
        {
            if (image != null)
            {
                Color c = image.color;
                // For example, start 1, end 0.2 and time 0.5 give an alpha of (0.2 - 1) * 0.5 + 1
                // = 0.6.
                c.a = (_endAlpha - _startAlpha) * time + _startAlpha;
                image.color = c;
            }
        }

        public override CCFiniteTimeAction Reverse()
        {
            return new CCActionFadeInImage(m_fDuration, _endAlpha, _startAlpha);
        }
    }
}
