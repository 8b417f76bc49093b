// Stand-in for the outside library Cocos2D: actions that move, scale, rotate, resize or curve the target's transform.
using UnityEngine;

namespace Cocos2D
{
    public class CCMoveBy : CCActionInterval
    {
        protected Vector2 m_delta;
        protected Vector3 m_start;
        protected bool m_bLocal;

        public CCMoveBy(float duration, Vector2 delta) : base(duration)
        {
            m_delta = delta;
        }

        protected Vector3 CurrentPosition
        {
            get
            {
                Transform t = m_pTarget.transform;
                return m_bLocal ? t.localPosition : t.position;
            }
            set
            {
                Transform t = m_pTarget.transform;
                if (m_bLocal)
                {
                    t.localPosition = value;
                }
                else
                {
                    t.position = value;
                }
            }
        }

        protected internal override void StartWithTarget(Component pTarget)
        {
            base.StartWithTarget(pTarget);
            m_start = CurrentPosition;
        }

        // Only x and y move; z stays where it was.
        public override void Update(float time)
        {
            if (m_pTarget == null)
            {
                return;
            }
            CurrentPosition = new Vector3(m_start.x + m_delta.x * time, m_start.y + m_delta.y * time, m_start.z);
        }

        public override CCFiniteTimeAction Reverse()
        {
            return new CCMoveBy(m_fDuration, -m_delta);
        }
    }

    public class CCMoveTo : CCMoveBy
    {
        protected Vector2 m_end;

        public CCMoveTo(float duration, Vector2 position) : base(duration, Vector2.zero)
        {
            m_end = position;
        }

        protected internal override void StartWithTarget(Component pTarget)
        {
            base.StartWithTarget(pTarget);
            m_delta = new Vector2(m_end.x - m_start.x, m_end.y - m_start.y);
        }
    }

    public class CCLocalMoveBy : CCMoveBy
    {
        public CCLocalMoveBy(float duration, Vector2 delta) : base(duration, delta)
        {
            m_bLocal = true;
        }

        public override CCFiniteTimeAction Reverse()
        {
            return new CCLocalMoveBy(m_fDuration, -m_delta);
        }
    }

    public class CCLocalMoveTo : CCMoveTo
    {
        public CCLocalMoveTo(float duration, Vector2 position) : base(duration, position)
        {
            m_bLocal = true;
        }
    }

    public class CCScaleTo : CCActionInterval
    {
        protected float m_endX;
        protected float m_endY;
        protected Vector3 m_start;

        public CCScaleTo(float duration, float scale) : this(duration, scale, scale)
        {
        }

        public CCScaleTo(float duration, float scaleX, float scaleY) : base(duration)
        {
            m_endX = scaleX;
            m_endY = scaleY;
        }

        protected internal override void StartWithTarget(Component pTarget)
        {
            base.StartWithTarget(pTarget);
            m_start = pTarget.transform.localScale;
        }

        public override void Update(float time)
        {
            if (m_pTarget == null)
            {
                return;
            }
            m_pTarget.transform.localScale = new Vector3(
                m_start.x + (m_endX - m_start.x) * time,
                m_start.y + (m_endY - m_start.y) * time,
                m_start.z);
        }
    }

    /// <summary>
    /// Has no Reverse of its own here, so reversing it throws from CCFiniteTimeAction; in Cocos2D
    /// it reverses to a scale by the reciprocal factors, 1/scale.
    /// </summary>
    public class CCScaleBy : CCScaleTo
    {
        private readonly float m_factorX;
        private readonly float m_factorY;

        public CCScaleBy(float duration, float scale) : base(duration, scale, scale)
        {
            m_factorX = scale;
            m_factorY = scale;
        }

        protected internal override void StartWithTarget(Component pTarget)
        {
            base.StartWithTarget(pTarget);
            m_endX = m_start.x * m_factorX;
            m_endY = m_start.y * m_factorY;
        }
    }

    // Angles are in degrees and turn the target about its z axis.
    public class CCRotateBy : CCActionInterval
    {
        private readonly float m_angle;
        private Vector3 m_start;

        public CCRotateBy(float duration, float deltaAngle) : base(duration)
        {
            m_angle = deltaAngle;
        }

        protected internal override void StartWithTarget(Component pTarget)
        {
            base.StartWithTarget(pTarget);
            m_start = pTarget.transform.localEulerAngles;
        }

        public override void Update(float time)
        {
            if (m_pTarget == null)
            {
                return;
            }
            m_pTarget.transform.localEulerAngles = new Vector3(m_start.x, m_start.y, m_start.z + m_angle * time);
        }

        public override CCFiniteTimeAction Reverse()
        {
            return new CCRotateBy(m_fDuration, -m_angle);
        }
    }

    // Changes the size (sizeDelta) of the target's RectTransform.
    public class CCResizeTo : CCActionInterval
    {
        private readonly Vector2 m_end;
        private Vector2 m_start;
        private RectTransform m_rect;

        public CCResizeTo(float duration, float width, float height) : base(duration)
        {
            m_end = new Vector2(width, height);
        }

        protected internal override void StartWithTarget(Component pTarget)
        {
            base.StartWithTarget(pTarget);
            m_rect = pTarget as RectTransform;
            if (m_rect == null)
            {
                m_rect = pTarget.transform as RectTransform;
            }
            if (m_rect != null)
            {
                m_start = m_rect.sizeDelta;
            }
        }

        public override void Update(float time)
        {
            if (m_rect == null)
            {
                return;
            }
            m_rect.sizeDelta = new Vector2(m_start.x + (m_end.x - m_start.x) * time, m_start.y + (m_end.y - m_start.y) * time);
        }
    }

    // A cubic Bezier curve whose points are relative to where the curve starts.
    public struct CCBezierConfig
    {
        public Vector2 ControlPoint1;
        public Vector2 ControlPoint2;
        public Vector2 EndPosition;
        public float nPointsLen;
        public float startAngleD;

        public Vector2 lerp(float t, float originX, float originY)
        {
            return new Vector2(
                originX + CCBezierBy.bezierat(0f, ControlPoint1.x, ControlPoint2.x, EndPosition.x, t),
                originY + CCBezierBy.bezierat(0f, ControlPoint1.y, ControlPoint2.y, EndPosition.y, t));
        }
    }

    public class CCBezierBy : CCActionInterval
    {
        protected CCBezierConfig m_config;
        protected Vector3 m_start;

        public CCBezierBy(float duration, CCBezierConfig config) : base(duration)
        {
            m_config = config;
        }

        public static float bezierat(float a, float b, float c, float d, float t)
        {
            float u = 1f - t;
            return u * u * u * a + 3f * t * u * u * b + 3f * t * t * u * c + t * t * t * d;
        }

        protected internal override void StartWithTarget(Component pTarget)
        {
            base.StartWithTarget(pTarget);
            m_start = pTarget.transform.position;
        }

        public override void Update(float time)
        {
            if (m_pTarget == null)
            {
                return;
            }
            Vector2 p = m_config.lerp(time, m_start.x, m_start.y);
            m_pTarget.transform.position = new Vector3(p.x, p.y, m_start.z);
        }

        public override CCFiniteTimeAction Reverse()
        {
            CCBezierConfig back = new CCBezierConfig();
            back.ControlPoint1 = m_config.ControlPoint2 - m_config.EndPosition;
            back.ControlPoint2 = m_config.ControlPoint1 - m_config.EndPosition;
            back.EndPosition = -m_config.EndPosition;
            return new CCBezierBy(m_fDuration, back);
        }
    }

    // Like CCBezierBy, but its points are given in world space.
    public class CCBezierTo : CCBezierBy
    {
        private readonly CCBezierConfig m_absolute;

        public CCBezierTo(float duration, CCBezierConfig config) : base(duration, config)
        {
            m_absolute = config;
        }

        protected internal override void StartWithTarget(Component pTarget)
        {
            base.StartWithTarget(pTarget);
            Vector2 origin = new Vector2(m_start.x, m_start.y);
            m_config.ControlPoint1 = m_absolute.ControlPoint1 - origin;
            m_config.ControlPoint2 = m_absolute.ControlPoint2 - origin;
            m_config.EndPosition = m_absolute.EndPosition - origin;
        }
    }
}
