// Stand-in for the outside library Cocos2D: the action base classes (timed and instant actions run by CCActionManager).
using UnityEngine;

namespace Cocos2D
{
    public abstract class CCAction
    {
        private static int s_nextTag = 1;

        protected Component m_pTarget;

        protected CCAction()
        {
            // Each new action gets its own tag here; in Cocos2D a new action's tag is the invalid
            // tag, -1.
            Tag = s_nextTag++;
        }

        public int Tag { get; set; }

        public Component Target
        {
            get
            {
                return m_pTarget;
            }
        }

        public virtual bool IsDone
        {
            get
            {
                return true;
            }
        }

        protected internal virtual void StartWithTarget(Component pTarget)
        {
            m_pTarget = pTarget;
        }

        /// <summary>
        /// Does nothing here; in Cocos2D, Stop clears the target.
        /// </summary>
        public virtual void Stop()
        {
        }

        public virtual void Step(float dt)
        {
        }

        public virtual void Update(float time)
        {
        }

        // The copy keeps the tag, so a copied action can still be removed by the tag set on the original.
        public virtual CCAction Copy()
        {
            CCAction copy = (CCAction)MemberwiseClone();
            copy.m_pTarget = null;
            return copy;
        }
    }

    public abstract class CCFiniteTimeAction : CCAction
    {
        protected float m_fDuration;

        public float Duration
        {
            get
            {
                return m_fDuration;
            }
            set
            {
                m_fDuration = value;
            }
        }

        public virtual CCFiniteTimeAction Reverse()
        {
            throw new System.NotSupportedException(GetType().Name + " cannot be reversed");
        }
    }

    public class CCActionInterval : CCFiniteTimeAction
    {
        protected float m_elapsed;

        public CCActionInterval()
        {
        }

        public CCActionInterval(float duration)
        {
            InitWithDuration(duration);
        }

        public float Elapsed
        {
            get
            {
                return m_elapsed;
            }
        }

        public override bool IsDone
        {
            get
            {
                return m_elapsed >= m_fDuration;
            }
        }

        public bool InitWithDuration(float duration)
        {
            m_fDuration = Mathf.Max(0f, duration);
            m_elapsed = 0f;
            return true;
        }

        protected internal override void StartWithTarget(Component pTarget)
        {
            base.StartWithTarget(pTarget);
            m_elapsed = 0f;
        }

        public override void Step(float dt)
        {
            m_elapsed += dt;
            Update(m_fDuration > 0f ? Mathf.Clamp01(m_elapsed / m_fDuration) : 1f);
        }
    }

    public class CCActionInstant : CCFiniteTimeAction
    {
        private bool m_bDone;

        /// <summary>
        /// Here an instant action reports done only after its first step; in Cocos2D an instant
        /// action's IsDone is always true.
        /// </summary>
        public override bool IsDone
        {
            get
            {
                return m_bDone;
            }
        }

        protected internal override void StartWithTarget(Component pTarget)
        {
            base.StartWithTarget(pTarget);
            m_bDone = false;
        }

        public override void Step(float dt)
        {
            Update(1f);
            m_bDone = true;
        }
    }
}
