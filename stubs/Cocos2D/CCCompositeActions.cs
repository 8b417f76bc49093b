// Stand-in for the outside library Cocos2D: sequences, endless repeats, delays and callbacks.
using System;
using UnityEngine;

namespace Cocos2D
{
    public class CCSequence : CCActionInterval
    {
        private CCFiniteTimeAction[] m_actions;
        private float[] m_ends;
        private int m_current;

        public CCSequence(params CCFiniteTimeAction[] actions)
        {
            m_actions = actions ?? new CCFiniteTimeAction[0];
            m_ends = new float[m_actions.Length];
            float total = 0f;
            for (int i = 0; i < m_actions.Length; i++)
            {
                total += m_actions[i].Duration;
                m_ends[i] = total;
            }
            InitWithDuration(total);
        }

        protected internal override void StartWithTarget(Component pTarget)
        {
            base.StartWithTarget(pTarget);
            m_current = 0;
            if (m_actions.Length > 0)
            {
                m_actions[0].StartWithTarget(pTarget);
            }
        }

        // Every child before the current time is finished (its last update is 1, once); the child in progress gets its own fraction.
        public override void Update(float time)
        {
            float now = time >= 1f ? float.PositiveInfinity : time * m_fDuration;
            while (m_current < m_actions.Length)
            {
                CCFiniteTimeAction child = m_actions[m_current];
                if (now >= m_ends[m_current])
                {
                    child.Update(1f);
                    child.Stop();
                    m_current++;
                    if (m_pTarget == null)
                    {
                        return;
                    }
                    if (m_current < m_actions.Length)
                    {
                        m_actions[m_current].StartWithTarget(m_pTarget);
                    }
                    continue;
                }
                float begin = m_current == 0 ? 0f : m_ends[m_current - 1];
                child.Update(child.Duration > 0f ? (now - begin) / child.Duration : 1f);
                break;
            }
        }

        public override void Stop()
        {
            if (m_current < m_actions.Length)
            {
                m_actions[m_current].Stop();
            }
            base.Stop();
        }

        public override CCFiniteTimeAction Reverse()
        {
            CCFiniteTimeAction[] reversed = new CCFiniteTimeAction[m_actions.Length];
            for (int i = 0; i < m_actions.Length; i++)
            {
                reversed[m_actions.Length - 1 - i] = m_actions[i].Reverse();
            }
            return new CCSequence(reversed);
        }

        public override CCAction Copy()
        {
            CCSequence copy = (CCSequence)base.Copy();
            copy.m_actions = new CCFiniteTimeAction[m_actions.Length];
            for (int i = 0; i < m_actions.Length; i++)
            {
                copy.m_actions[i] = (CCFiniteTimeAction)m_actions[i].Copy();
            }
            return copy;
        }
    }

    /// <summary>
    /// Has no Reverse of its own here, so reversing it throws from CCFiniteTimeAction; in Cocos2D
    /// the reverse repeats the reversed inner action forever.
    /// </summary>
    public class CCRepeatForever : CCActionInterval
    {
        private CCActionInterval m_pInnerAction;

        public CCRepeatForever(CCActionInterval action)
        {
            m_pInnerAction = action;
        }

        public override bool IsDone
        {
            get
            {
                return false;
            }
        }

        protected internal override void StartWithTarget(Component pTarget)
        {
            base.StartWithTarget(pTarget);
            m_pInnerAction.StartWithTarget(pTarget);
        }

        // When a round ends, the next one starts at once and gets the time left over.
        public override void Step(float dt)
        {
            m_pInnerAction.Step(dt);
            if (m_pInnerAction.IsDone && m_pTarget != null)
            {
                float overflow = m_pInnerAction.Elapsed - m_pInnerAction.Duration;
                m_pInnerAction.Stop();
                m_pInnerAction.StartWithTarget(m_pTarget);
                m_pInnerAction.Step(overflow);
            }
        }

        public override void Stop()
        {
            m_pInnerAction.Stop();
            base.Stop();
        }

        public override CCAction Copy()
        {
            CCRepeatForever copy = (CCRepeatForever)base.Copy();
            copy.m_pInnerAction = (CCActionInterval)m_pInnerAction.Copy();
            return copy;
        }
    }

    public class CCDelayTime : CCActionInterval
    {
        public CCDelayTime(float duration) : base(duration)
        {
        }

        public override CCFiniteTimeAction Reverse()
        {
            return new CCDelayTime(m_fDuration);
        }
    }

    public class CCCallFunc : CCActionInstant
    {
        private readonly Action m_pCallFunc;

        public CCCallFunc(Action selector)
        {
            m_pCallFunc = selector;
        }

        public override void Update(float time)
        {
            if (m_pCallFunc != null)
            {
                m_pCallFunc();
            }
        }

        public override CCFiniteTimeAction Reverse()
        {
            return new CCCallFunc(m_pCallFunc);
        }
    }
}
