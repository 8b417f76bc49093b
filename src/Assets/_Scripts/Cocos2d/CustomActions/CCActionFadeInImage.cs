/*
 * An interval action that fades any MaskableGraphic, such as a UI Image or Text, by changing only
 * the alpha of its colour. Red, green and blue stay as they were. StartWithTarget casts the target
 * and sets the start alpha. Update writes start + (end - start) × time back through a Color copy,
 * because color is a struct property. Reverse returns a fade-out action with the two alphas
 * swapped.
 */
using Cocos2D;
using UnityEngine.UI;
using UnityEngine;

namespace Cocos2D
{
    internal class CCActionFadeInImage : CCActionInterval
    {
        private float _startAlpha;
        private float _endAlpha;
        private MaskableGraphic image;

        public CCActionFadeInImage(float duration , float startAlpha = 0, float endAlpha = 1)
        {
            _startAlpha = startAlpha;
            _endAlpha = endAlpha;
            InitWithDuration(duration);
        }
        protected internal override void StartWithTarget(Component pTarget)
        {
            base.StartWithTarget(pTarget);
            image = (MaskableGraphic)(object)m_pTarget;
            if (image != null)
            {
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
                c.a = (_endAlpha - _startAlpha) * time + _startAlpha;
                image.color = c;
            }
        }

        public override CCFiniteTimeAction Reverse()
        {
            return new CCActionFadeOutImage(m_fDuration, _endAlpha, _startAlpha);
        }
    }
}
