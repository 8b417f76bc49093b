// Stand-in for the game's server: quests. The chapter and daily quest states that the client sends (DebugAreaQuestStatus,
// DebugQuestStatus) are kept as they come (Commands.cs); here the quest givers of the world map, one in the middle of each sector.
using System.Text.Json.Nodes;

namespace GameServer
{
    public static partial class Commands
    {
        // TID_BIG_MAP_NODE_QUEST_GUY_A.
        const int QuestGuyNodeTid = 70001;

        // The quest giver's node of a sector, on the cell that the client looks for it (QuestGuy.getClossestCellTo: the sector's
        // middle; 37x37 cells a sector, 37 sectors a row).
        public static JsonObject QuestGuyNode(int sector)
        {
            var cell = new JsonObject { ["x"] = (sector % 37 * 37 + 18).ToString(), ["y"] = (sector / 37 * 37 + 18).ToString() };
            return new JsonObject { ["_id"] = "qg" + sector, ["t"] = QuestGuyNodeTid.ToString(), ["l"] = "1", ["m"] = cell, ["n"] = "" };
        }
    }
}
