// Stand-in for the game's server: the PVE bases' villages, and a battle as the attacker's client reports it. Each troop deployed leaves the
// attacker's army, each spell cast takes its mana, and the end of the battle (one JSON text, BattleAttackMode.generateBigMapBattleInfo) brings
// the loot home within the attacker's storages, takes it from the defender's storages and collectors, and sets both players' crowns.
using System.Text.Json.Nodes;

namespace GameServer
{
    public static partial class Commands
    {
        static partial void runBattle(World world, Player player, string name, string[] args, string argsStr, ref JsonNode answer, ref int status)
        {
            var village = new Village(player.State);
            switch (name)
            {
                case "GetPlayerGameState":
                {
                    // A PVE base's village, as the node on the world map names it.
                    JsonObject node = world.PveNode(argsStr);
                    if (node != null)
                    {
                        JsonObject state = world.GameStateByTypeAndLevel(player, node["t"].ToString(), node["l"].ToString());
                        state["pi"]["pid"] = argsStr;
                        state["pi"]["m"] = node["m"].DeepClone();
                        answer = state;
                    }
                    return;
                }
                case "SpawnUnit":
                    new Army(player.State).Remove(args[0], args[1], 1);
                    answer = new JsonObject { ["r"] = village.Resources() };
                    return;
                case "CastSpell":
                    village.Pay(EResource.MANA, BaseModel<SpellModel>.getByTID((TID)Int(args, 0), Int(args, 1)).ManaCost);
                    answer = new JsonObject { ["r"] = village.Resources() };
                    return;
                case "EndBattle":
                {
                    JsonNode report = JsonNode.Parse(argsStr);
                    JsonNode loot = report["r"];
                    village.Add(EResource.GOLD, Num(loot["l"]["g"]));
                    village.Add(EResource.FOOD, Num(loot["l"]["f"]));
                    // The mana left after the battle, within the mana storages.
                    village.Pay(EResource.MANA, village.Current(EResource.MANA));
                    village.Add(EResource.MANA, Num(report["ma"]));
                    setCrowns(player, report["acr"]);
                    Player defender = world.Find(report["di"]?.ToString());
                    if (defender != null && defender != player)
                    {
                        var defenderVillage = new Village(defender.State);
                        defenderVillage.Settle(World.NowSec());
                        defenderVillage.Pay(EResource.GOLD, Num(loot["g"]));
                        defenderVillage.Pay(EResource.FOOD, Num(loot["f"]));
                        foreach (JsonNode gatherer in loot["b"] as JsonArray ?? new JsonArray())
                        {
                            JsonObject building = defenderVillage.Find(defenderVillage.Buildings, gatherer["i"]?.ToString());
                            if (building != null)
                            {
                                int stolen = Num(gatherer["v"]);
                                building["v"] = System.Math.Max(0, Num(building["v"]) - stolen).ToString();
                            }
                        }
                        setCrowns(defender, report["dcr"]);
                    }
                    keepReplays(world, player, defender, report["ry"]);
                    answer = new JsonObject { ["r"] = village.Resources() };
                    return;
                }
            }
        }

        static int Num(JsonNode node)
        {
            return Int(new[] { node?.ToString() }, 0);
        }

        // A player's crowns, in his state and on his world-map node.
        static void setCrowns(Player player, JsonNode crowns)
        {
            if (crowns != null)
            {
                player.State["pi"]["cr"] = crowns.ToString();
                player.Node["cr"] = crowns.ToString();
            }
        }
    }
}
