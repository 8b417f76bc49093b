// The game's trigger framework (PelriTor.Framework.TriggerSys): the actions a trigger can be fired with, one bit each.
using System;

namespace PelriTor.Framework.TriggerSys
{
    [Flags]
    public enum TAction
    {
        none = 0,
        scout_battle_map = 1 << 0,
        reach_level = 1 << 1,
        steal_gold = 1 << 2,
        steal_food = 1 << 3,
        stars_won = 1 << 4,
        quest_target_attacked = 1 << 5,
        destroy_structure = 1 << 6,
        enemy_units_killed = 1 << 7,
        unit_used = 1 << 8,
        unit_space_used = 1 << 9,
        spell_used = 1 << 10,
        spell_space_used = 1 << 11,
        crowns_obtention = 1 << 12,
        gui_main_menu = 1 << 13,
        gui_loot_building = 1 << 14,
        // A level condition: it listens to reach_level too.
        unlock_daily_quest = reach_level | 1 << 15
    }
}
