// Stand-in for the game's server: the /cmd commands, answered from and applied to the player's game state held in memory.
using System;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    public static partial class Commands
    {
        // The client posts {"cmd":{"c":"<(int)CMD>","a":"<args joined by ','>"}} (SendCmd in Client.cs).
        // This table holds the names of GarnoVik.Game.CMD (src/Assets/Scripts/ClasesUtilitarias/CMD.cs) in the same order,
        // so that the number maps to the name; keep both in step. A name sent instead of a number is taken as it is.
        static readonly string[] Names =
        {
            "GetPlayerGameState", "GetGameStateByTypeAndLevel", "GetBigMapCellState", "IdToCell", "NodeUpdate", "NodeRemoved",
            "Notification", "ChangeName", "AddResource", "BuyResources", "BuyShield", "RemoveShield", "CollectHonor",
            "MoveBuilding", "UnlockBuilding", "CollectResources", "BoostBuilding", "ChangeDefenseArmyTid",
            "TrainUnit", "CancelUnitProduction", "FinishNowTrainUnit", "RemoveUnit", "TrainMana", "CancelManaProduction",
            "FinishNowTrainMana", "UpgradeUnit", "FinishNowUpgradeUnit", "UpgradeSpell", "FinishNowUpgradeSpell", "SetSpell",
            "AllMoves", "CreateMove", "CancelMove", "RecallMove", "BoostMove", "FinishNowMove", "FinishNowMoveBaseColdDownTime",
            "CaravanCreated", "CollectCaravan",
            "StartScout", "EndScout", "StartBattle", "SpawnUnit", "CastSpell", "EndBattle", "GetReplay", "SetReplaysState",
            "CreateClan", "CheckTagAvailable", "ChangeClanInfo", "RequestClanInfo", "JoinClan", "LeaveClan", "ChangeClanRole",
            "ChatConnection", "ChatOpened", "ChatMessage",
            "DebugCreateMove", "DebugQuestStatus", "DebugAreaQuestStatus",
            "BuyBuilding", "UpgradeBuilding", "CancelConstruction", "FinishNowBuilding", "ClearObstacle", "CancelClearing", "FinishNowClearing",
            "OpenItem", "UseItem", "DestroyItem", "UnlockItem"
        };


        public static string NameOf(string c)
        {
            int n;
            if (int.TryParse(c, out n))
            {
                return n >= 0 && n < Names.Length ? Names[n] : c;
            }
            return c;
        }

        public static JsonNode Run(World world, Player player, string name, string argsStr, out int status)
        {
            string[] args = argsStr.Split(',');
            status = 200;
            lock (world.Sync)
            {
                JsonObject state = player.State;
                JsonObject pi = state["pi"].AsObject();
                // Each feature's commands (stubs/GameServer/<Feature>.cs) answer first where they know the command.
                JsonNode answer = null;
                runBuildings(world, player, name, args, argsStr, ref answer, ref status);
                runArmy(world, player, name, args, argsStr, ref answer, ref status);
                runBattle(world, player, name, args, argsStr, ref answer, ref status);
                runReplays(world, player, name, args, argsStr, ref answer, ref status);
                runWorldMap(world, player, name, args, argsStr, ref answer, ref status);
                runQuests(world, player, name, args, argsStr, ref answer, ref status);
                runTutorial(world, player, name, args, argsStr, ref answer, ref status);
                runClans(world, player, name, args, argsStr, ref answer, ref status);
                runRanking(world, player, name, args, argsStr, ref answer, ref status);
                runItems(world, player, name, args, argsStr, ref answer, ref status);
                runSettings(world, player, name, args, argsStr, ref answer, ref status);
                if (answer != null)
                {
                    return answer;
                }
                switch (name)
                {
                    case "GetPlayerGameState":
                    {
                        if (argsStr == "" || argsStr == player.Id)
                        {
                            return world.GameStateOf(state);
                        }
                        Player other = world.Find(argsStr);
                        if (other == null)
                        {
                            status = 404;
                            return new JsonObject { ["error"] = "no player " + argsStr };
                        }
                        return world.GameStateOf(other.State);
                    }
                    case "GetGameStateByTypeAndLevel":
                        return world.GameStateByTypeAndLevel(player, args[0], args.Length > 1 ? args[1] : "1");
                    case "IdToCell":
                    {
                        Player other = world.Find(argsStr);
                        JsonNode m = other?.Node["m"];
                        return new JsonObject { ["x"] = m?["x"]?.ToString() ?? "-1", ["y"] = m?["y"]?.ToString() ?? "-1" };
                    }
                    case "ChangeName":
                        pi["pn"] = argsStr;
                        player.Node["n"] = argsStr;
                        return new JsonObject { ["pn"] = argsStr };
                    case "AddResource":
                    {
                        // As the client adds them: up to what the storages hold.
                        var village = new Village(state);
                        village.Add(EResource.GOLD, Int(args, 0));
                        village.Add(EResource.FOOD, Int(args, 1));
                        village.Add(EResource.GEMS, Int(args, 2));
                        return new JsonObject { ["r"] = village.Resources() };
                    }
                    case "RemoveShield":
                        pi["sct"] = "0";
                        player.Node["sct"] = "0";
                        return Resources(pi);
                    case "DebugQuestStatus":
                    case "DebugAreaQuestStatus":
                    {
                        JsonNode quests = ParseOrNull(argsStr);
                        if (quests != null)
                        {
                            state[name == "DebugQuestStatus" ? "qst" : "aqst"] = quests;
                        }
                        return Resources(pi);
                    }
                    default:
                        return Resources(pi);
                }
            }
        }

        static partial void runBuildings(World world, Player player, string name, string[] args, string argsStr, ref JsonNode answer, ref int status);
        static partial void runArmy(World world, Player player, string name, string[] args, string argsStr, ref JsonNode answer, ref int status);
        static partial void runBattle(World world, Player player, string name, string[] args, string argsStr, ref JsonNode answer, ref int status);
        static partial void runReplays(World world, Player player, string name, string[] args, string argsStr, ref JsonNode answer, ref int status);
        static partial void runWorldMap(World world, Player player, string name, string[] args, string argsStr, ref JsonNode answer, ref int status);
        static partial void runQuests(World world, Player player, string name, string[] args, string argsStr, ref JsonNode answer, ref int status);
        static partial void runTutorial(World world, Player player, string name, string[] args, string argsStr, ref JsonNode answer, ref int status);
        static partial void runClans(World world, Player player, string name, string[] args, string argsStr, ref JsonNode answer, ref int status);
        static partial void runRanking(World world, Player player, string name, string[] args, string argsStr, ref JsonNode answer, ref int status);
        static partial void runItems(World world, Player player, string name, string[] args, string argsStr, ref JsonNode answer, ref int status);
        static partial void runSettings(World world, Player player, string name, string[] args, string argsStr, ref JsonNode answer, ref int status);

        // The player's resources as the command answers carry them: {"r":{"g","f","ge","ma","b"}}.
        static JsonObject Resources(JsonObject pi)
        {
            var r = new JsonObject();
            foreach (string key in new[] { "g", "f", "ge", "ma", "b" })
            {
                r[key] = pi[key]?.ToString() ?? "0";
            }
            return new JsonObject { ["r"] = r };
        }

        static JsonObject Building(JsonObject state, string id)
        {
            return (state["bm"]?["b"] as JsonArray)?.OfType<JsonObject>().FirstOrDefault(b => b["i"]?.ToString() == id);
        }

        static void Add(JsonObject pi, string key, int amount)
        {
            long value;
            long.TryParse(pi[key]?.ToString(), out value);
            pi[key] = Math.Max(0, value + amount).ToString();
        }

        static int Int(string[] args, int index)
        {
            int value;
            return index < args.Length && int.TryParse(args[index], out value) ? value : 0;
        }

        static JsonNode ParseOrNull(string json)
        {
            try
            {
                return JsonNode.Parse(json);
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
