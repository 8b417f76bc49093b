// The game's trigger framework (PelriTor.Framework.TriggerSys): the registered triggers; a fired action completes them, runs their response and drops them.
using System.Collections.Generic;

namespace PelriTor.Framework.TriggerSys
{
    public class TriggerSys
    {
        private List<Trigger> triggers;

        public TriggerSys()
        {
            triggers = new List<Trigger>();
        }

        public void addTrigger(Trigger t)
        {
            if (t != null && !triggers.Contains(t))
            {
                triggers.Add(t);
            }
        }

        public void removeTrigger(Trigger t)
        {
            if (t != null)
            {
                triggers.Remove(t);
            }
        }

        public void trigger(int action, string data, int level, int value)
        {
            // Responses may add or remove triggers, so walk a copy.
            Trigger[] current = triggers.ToArray();
            for (int i = 0; i < current.Length; i++)
            {
                Trigger t = current[i];
                if (triggers.Contains(t) && t.update(action, data, level, value))
                {
                    triggers.Remove(t);
                    t.fire();
                }
            }
        }

        public virtual void dispose()
        {
            triggers.Clear();
        }
    }
}
