// Stand-in for the outside library Cocos2D: the component that runs every added action once per frame.
using System.Collections.Generic;
using UnityEngine;

namespace Cocos2D
{
    public class CCActionManager : MonoBehaviour
    {
        private sealed class Running
        {
            public CCAction action;
            public Component target;
            public bool paused;
            public bool removed;
        }

        private static CCActionManager s_instance;

        private readonly List<Running> m_running = new List<Running>();

        // The scene normally holds one; when it does not, one is made so the game's animations still run.
        public static CCActionManager Instance
        {
            get
            {
                if (s_instance == null)
                {
                    s_instance = FindObjectOfType<CCActionManager>();
                }
                if (s_instance == null)
                {
                    GameObject holder = new GameObject("CCActionManager");
                    DontDestroyOnLoad(holder);
                    s_instance = holder.AddComponent<CCActionManager>();
                }
                return s_instance;
            }
        }

        public static CCActionManager Get
        {
            get
            {
                return Instance;
            }
        }

        private void Awake()
        {
            if (s_instance == null)
            {
                s_instance = this;
            }
        }

        private void OnDestroy()
        {
            if (ReferenceEquals(s_instance, this))
            {
                s_instance = null;
            }
        }

        private void Update()
        {
            UpdateActions(Time.deltaTime);
        }

        public void UpdateActions(float dt)
        {
            Running[] snapshot = m_running.ToArray();
            foreach (Running run in snapshot)
            {
                if (run.removed || run.paused)
                {
                    continue;
                }
                if (run.target == null)
                {
                    run.removed = true;
                    continue;
                }
                run.action.Step(dt);
                if (!run.removed && run.action.IsDone)
                {
                    run.removed = true;
                    run.action.Stop();
                }
            }
            m_running.RemoveAll(r => r.removed);
        }

        /// <summary>
        /// A null action or target is ignored here, where Cocos2D asserts. An action added paused
        /// never runs, because this stub has no way to resume it, unlike the ResumeTarget of
        /// Cocos2D.
        /// </summary>
        public void AddAction(CCAction action, Component target, bool paused = false)
        {
            if (action == null || target == null)
            {
                return;
            }
            m_running.Add(new Running { action = action, target = target, paused = paused });
            action.StartWithTarget(target);
        }

        public void RemoveAction(CCAction action)
        {
            if (action == null)
            {
                return;
            }
            foreach (Running run in m_running)
            {
                if (!run.removed && ReferenceEquals(run.action, action))
                {
                    Drop(run);
                    return;
                }
            }
        }

        public void RemoveActionByTag(int tag, Component target)
        {
            foreach (Running run in m_running)
            {
                if (!run.removed && ReferenceEquals(run.target, target) && run.action.Tag == tag)
                {
                    Drop(run);
                    return;
                }
            }
        }

        public void RemoveAllActionsFromTarget(Component target)
        {
            foreach (Running run in m_running)
            {
                if (!run.removed && ReferenceEquals(run.target, target))
                {
                    Drop(run);
                }
            }
        }

        public int NumberOfRunningActionsInTarget(Component target)
        {
            int count = 0;
            foreach (Running run in m_running)
            {
                if (!run.removed && ReferenceEquals(run.target, target))
                {
                    count++;
                }
            }
            return count;
        }

        public void reset()
        {
            foreach (Running run in m_running)
            {
                if (!run.removed)
                {
                    Drop(run);
                }
            }
        }

        private static void Drop(Running run)
        {
            run.removed = true;
            if (run.target != null)
            {
                run.action.Stop();
            }
        }
    }
}
