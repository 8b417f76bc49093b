// The game's trigger framework (PelriTor.Framework.TriggerSys): a counter of one action, met when it reaches its target.
using System;

namespace PelriTor.Framework.TriggerSys
{
    public class TriggerCondition
    {
        /// <summary>
        /// Target for value: isMet holds once value &gt;= count, so a count not above initialValue
        /// is met from the start.
        /// </summary>
        private int count;
        /// <summary>
        /// Action bit mask; accepts matches when it shares any bit with the fired action.
        /// </summary>
        private int action;
        /// <summary>
        /// Accepted data names; when empty, any data is accepted. Items are compared exactly, so
        /// "a, b" yields " b" with its leading space.
        /// </summary>
        private string[] data;
        /// <summary>
        /// Inclusive level bounds; a negative bound means no bound on that side.
        /// </summary>
        private int fromLevel;
        private int toLevel;
        private int value;

        public TriggerCondition(int count, TAction action, string data, int fromLevel, int toLevel, int initialValue)
            : this(count, (int)action, data, fromLevel, toLevel, initialValue)
        {
        }

        public TriggerCondition(int count, string action, string data, int fromLevel, int toLevel, int initialValue)
            : this(count, actionStr2Int(action), data, fromLevel, toLevel, initialValue)
        {
        }

        private TriggerCondition(int count, int action, string data, int fromLevel, int toLevel, int initialValue)
        {
            this.count = count;
            this.action = action;
            this.data = string.IsNullOrEmpty(data) ? new string[0] : data.Split(',');
            this.fromLevel = fromLevel;
            this.toLevel = toLevel;
            this.value = initialValue;
        }

        public static int actionStr2Int(string action)
        {
            TAction result;
            // Enum names are matched case-sensitively; a name that does not parse gives
            // TAction.none.
            if (Enum.TryParse(action, out result))
            {
                return (int)result;
            }
            return (int)TAction.none;
        }

        // Does an action fired with this data (a name) and level count for this condition?
        public bool accepts(int firedAction, string firedData, int level)
        {
            if ((action & firedAction) == 0)
            {
                return false;
            }
            if (data.Length > 0 && Array.IndexOf(data, firedData) < 0)
            {
                return false;
            }
            // A negative fired level skips the level check. Example: fromLevel 3 and toLevel -1
            // reject level 2 and accept level 10.
            if (level >= 0)
            {
                if ((fromLevel >= 0 && level < fromLevel) || (toLevel >= 0 && level > toLevel))
                {
                    return false;
                }
            }
            return true;
        }

        // Levels are fired as the level reached; every other action as the amount just done.
        public void update(int firedAction, int firedValue)
        {
            // Any fired action with the reach_level bit keeps the highest level seen, so 5 then 4
            // leaves 5. Other actions add up, so 3 then 4 gives 7.
            if ((firedAction & (int)TAction.reach_level) != 0)
            {
                value = Math.Max(value, firedValue);
            }
            else
            {
                value += firedValue;
            }
        }

        public bool isMet()
        {
            return value >= count;
        }

        public int getValue()
        {
            return value;
        }
    }
}
