// The game's trigger framework (PelriTor.Framework.TriggerSys): conditions joined by AND / OR, and the response fired when they hold.
using System.Collections.Generic;

namespace PelriTor.Framework.TriggerSys
{
    public class Trigger
    {
        private Connector connector;
        private TriggerResponse response;
        private IList<TriggerCondition> conditions;

        public Trigger(Connector connector, TriggerResponse response, params TriggerCondition[] conditions)
        {
            this.connector = connector;
            this.response = response;
            this.conditions = new List<TriggerCondition>(conditions);
        }

        // Counts the fired action in the conditions it concerns, told to the response; true if the trigger is now complete.
        public bool update(int action, string data, int level, int value)
        {
            bool touched = false;
            for (int i = 0; i < conditions.Count; i++)
            {
                if (conditions[i].accepts(action, data, level))
                {
                    conditions[i].update(action, value);
                    touched = true;
                    if (response != null)
                    {
                        response.progress(conditions[i].getValue());
                    }
                }
            }
            return touched && isComplete();
        }

        public bool isComplete()
        {
            bool any = false;
            bool all = true;
            for (int i = 0; i < conditions.Count; i++)
            {
                bool met = conditions[i].isMet();
                any |= met;
                all &= met;
            }
            return connector == Connector.AND ? all : any;
        }

        public void fire()
        {
            if (response != null)
            {
                response.fire();
            }
        }
    }
}
