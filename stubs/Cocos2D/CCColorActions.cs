// Stand-in for the outside library Cocos2D: fades and tints on whatever shows the target (sprite, UI graphic, canvas group, text mesh).
using UnityEngine;
using UnityEngine.UI;

namespace Cocos2D
{
    internal static class CCColorTarget
    {
        // The target itself when it has a colour, else the first coloured component on its GameObject.
        internal static Component Resolve(Component target)
        {
            if (target == null)
            {
                return null;
            }
            if (target is SpriteRenderer || target is Graphic || target is CanvasGroup || target is TextMesh)
            {
                return target;
            }
            Component found = target.GetComponent<SpriteRenderer>();
            if (found == null)
            {
                found = target.GetComponent<Graphic>();
            }
            if (found == null)
            {
                found = target.GetComponent<CanvasGroup>();
            }
            if (found == null)
            {
                found = target.GetComponent<TextMesh>();
            }
            return found;
        }

        internal static Color GetColor(Component shown)
        {
            if (shown is SpriteRenderer sprite)
            {
                return sprite.color;
            }
            if (shown is Graphic graphic)
            {
                return graphic.color;
            }
            if (shown is CanvasGroup group)
            {
                return new Color(1f, 1f, 1f, group.alpha);
            }
            if (shown is TextMesh mesh)
            {
                return mesh.color;
            }
            return Color.white;
        }

        internal static void SetColor(Component shown, Color value)
        {
            if (shown is SpriteRenderer sprite)
            {
                sprite.color = value;
            }
            else if (shown is Graphic graphic)
            {
                graphic.color = value;
            }
            else if (shown is CanvasGroup group)
            {
                group.alpha = value.a;
            }
            else if (shown is TextMesh mesh)
            {
                mesh.color = value;
            }
        }
    }

    // Opacity is 0..1, like Color.a.
    public class CCFadeTo : CCActionInterval
    {
        protected float m_fromAlpha;
        protected float m_toAlpha;
        protected Component m_shown;

        public CCFadeTo(float duration, float opacity) : base(duration)
        {
            m_toAlpha = opacity;
        }

        protected internal override void StartWithTarget(Component pTarget)
        {
            base.StartWithTarget(pTarget);
            m_shown = CCColorTarget.Resolve(pTarget);
            m_fromAlpha = m_shown != null ? CCColorTarget.GetColor(m_shown).a : 0f;
        }

        public override void Update(float time)
        {
            if (m_shown == null)
            {
                return;
            }
            Color c = CCColorTarget.GetColor(m_shown);
            c.a = m_fromAlpha + (m_toAlpha - m_fromAlpha) * time;
            CCColorTarget.SetColor(m_shown, c);
        }
    }

    // Goes from fully transparent to opaque, whatever the alpha was.
    public class CCFadeIn : CCFadeTo
    {
        public CCFadeIn(float duration) : base(duration, 1f)
        {
        }

        protected internal override void StartWithTarget(Component pTarget)
        {
            base.StartWithTarget(pTarget);
            m_fromAlpha = 0f;
        }

        public override CCFiniteTimeAction Reverse()
        {
            return new CCFadeOut(m_fDuration);
        }
    }

    // Goes from opaque to fully transparent, whatever the alpha was.
    public class CCFadeOut : CCFadeTo
    {
        public CCFadeOut(float duration) : base(duration, 0f)
        {
        }

        protected internal override void StartWithTarget(Component pTarget)
        {
            base.StartWithTarget(pTarget);
            m_fromAlpha = 1f;
        }

        public override CCFiniteTimeAction Reverse()
        {
            return new CCFadeIn(m_fDuration);
        }
    }

    // Adds the deltas (0..1 per channel) to the colour the target had when the action started.
    public class CCTintBy : CCActionInterval
    {
        private readonly Color m_delta;
        private Color m_start;
        private Component m_shown;

        public CCTintBy(float duration, float deltaRed, float deltaGreen, float deltaBlue, float deltaAlpha) : base(duration)
        {
            m_delta = new Color(deltaRed, deltaGreen, deltaBlue, deltaAlpha);
        }

        protected internal override void StartWithTarget(Component pTarget)
        {
            base.StartWithTarget(pTarget);
            m_shown = CCColorTarget.Resolve(pTarget);
            if (m_shown != null)
            {
                m_start = CCColorTarget.GetColor(m_shown);
            }
        }

        public override void Update(float time)
        {
            if (m_shown == null)
            {
                return;
            }
            CCColorTarget.SetColor(m_shown, new Color(
                m_start.r + m_delta.r * time,
                m_start.g + m_delta.g * time,
                m_start.b + m_delta.b * time,
                m_start.a + m_delta.a * time));
        }

        public override CCFiniteTimeAction Reverse()
        {
            return new CCTintBy(m_fDuration, -m_delta.r, -m_delta.g, -m_delta.b, -m_delta.a);
        }
    }
}
