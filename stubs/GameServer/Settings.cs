// Stand-in for the game's server: the debug tools' commands; a battle map of NPCModel.csv is served by its name as the game state of an NPC.
using System.IO;
using System.Text.Json.Nodes;

namespace GameServer
{
    public static partial class Commands
    {
        static partial void runSettings(World world, Player player, string name, string[] args, string argsStr, ref JsonNode answer, ref int status)
        {
            string map = Path.Combine(world.DataDir, "maps", argsStr + ".json");
            if (name == "GetPlayerGameState" && argsStr != "" && world.Find(argsStr) == null && File.Exists(map))
            {
                answer = world.GameStateOf(JsonNode.Parse(File.ReadAllText(map)).AsObject());
            }
        }
    }
}
