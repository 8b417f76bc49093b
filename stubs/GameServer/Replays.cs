// Stand-in for the game's server: the battles' replays. At the end of a battle (EndBattle, its "ry") the short replay goes into the
// attacker's replay list as seen and into the defender's as an alert, and the long replay, the one played back, is kept by its id in
// World.Replays; the server gives each replay its id. GetReplay answers a long replay; SetReplaysState sets the state of the replays it names.
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    public static partial class Commands
    {
        static partial void runReplays(World world, Player player, string name, string[] args, string argsStr, ref JsonNode answer, ref int status)
        {
            switch (name)
            {
                case "GetReplay":
                    answer = world.Replays[argsStr]?.DeepClone();
                    if (answer == null)
                    {
                        status = 404;
                        answer = new JsonObject { ["error"] = "no replay " + argsStr };
                    }
                    return;
                case "SetReplaysState":
                {
                    // The new state, then the replays' ids; the answer holds those replays as CMDCheck compares them.
                    var changed = new JsonArray();
                    foreach (JsonObject replay in replays(player).OfType<JsonObject>().Where(r => args.Skip(1).Contains(r["i"]?.ToString())))
                    {
                        replay["s"] = args[0];
                        changed.Add(new JsonObject { ["i"] = replay["i"].ToString(), ["s"] = args[0] });
                    }
                    answer = new JsonObject { ["ry"] = changed };
                    return;
                }
            }
        }

        // EndBattle's replays (BattleAttackMode.endBattle: {"sry": short, "lry": long}), for the attacker and the defender (none for a PVE base).
        static void keepReplays(World world, Player attacker, Player defender, JsonNode ry)
        {
            JsonObject shortReplay = ry?["sry"] as JsonObject, longReplay = ry?["lry"] as JsonObject;
            if (shortReplay == null || longReplay == null)
            {
                return;
            }
            string id = "r" + (world.Replays.Count + 1);
            shortReplay["i"] = id;
            longReplay["i"] = id;
            world.Replays[id] = longReplay.DeepClone();
            if (defender != null && defender != attacker)
            {
                replays(defender).Add(shortReplay.DeepClone());
            }
            shortReplay["s"] = ((int)GarnoVik.Replay.ReplayLog.State.Seen).ToString();
            replays(attacker).Add(shortReplay.DeepClone());
        }

        static JsonArray replays(Player player)
        {
            if (player.State["ry"] is not JsonArray list)
            {
                player.State["ry"] = list = new JsonArray();
            }
            return list;
        }
    }
}
