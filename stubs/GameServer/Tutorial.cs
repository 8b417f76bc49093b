// Stand-in for the game's server: the tutorial's base. The first battle of a new player's tutorial asks for the game state of
// TID_BIG_MAP_NODE_PVE_TUTORIAL at level 1; it is the battle map that NPCModel.csv names starting_tutorial.
using System.IO;
using System.Text.Json.Nodes;

namespace GameServer
{
    public static partial class Commands
    {
        static partial void runTutorial(World world, Player player, string name, string[] args, string argsStr, ref JsonNode answer, ref int status)
        {
            if (name == "GetGameStateByTypeAndLevel" && args[0] == World.TutorialNodeTid.ToString())
            {
                string map = Path.Combine(world.DataDir, "maps", Path.GetFileName(BaseModel<NPCModel>.FindByName("starting_tutorial").LevelFile));
                answer = world.GameStateOf(JsonNode.Parse(File.ReadAllText(map)).AsObject());
            }
        }
    }
}
