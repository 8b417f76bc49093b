// The game's condition framework (PelriTor.Framework.Condition): the trigger actions named by what happened.
using PelriTor.Framework.TriggerSys;

namespace PelriTor.Framework.Condition
{
    public static class ConditionType
    {
        public const int battleMap = (int)TAction.scout_battle_map;
    }
}
