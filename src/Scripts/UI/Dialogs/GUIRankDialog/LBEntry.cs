/*
 * Builds one leaderboard row from a JSON object. Because LBEntry is a struct, LeaderBoard's arrays
 * hold values, and a slot that was never filled is a default entry with null strings and zeros.
 */
using SimpleJSON;

namespace GarnoVik.LeaderBoard
{
    // One row of a leaderboard: a player (with his clan, if any) or a clan.
    public struct LBEntry
    {
        public string playerId;
        public string name;
        public int level;
        public int crows;
        public int honor;

        public string clanId;
        public string clanName;
        public string clanTag;
        public int clanHonor;
        public int clanMembers;
        public int clanBannerColor;
        public int clanIconSymbol;
        public int clanIconSymbolColor;

        public static LBEntry fromJson(JSONNode node)
        {
            LBEntry entry = new LBEntry();
            // Each field is read from the key of the same name, strings through Value and numbers
            // through AsInt, so one JSON shape serves both player rows and clan rows.
            entry.playerId = node["playerId"].Value;
            entry.name = node["name"].Value;
            entry.level = node["level"].AsInt;
            entry.crows = node["crows"].AsInt;
            entry.honor = node["honor"].AsInt;
            entry.clanId = node["clanId"].Value;
            entry.clanName = node["clanName"].Value;
            entry.clanTag = node["clanTag"].Value;
            entry.clanHonor = node["clanHonor"].AsInt;
            entry.clanMembers = node["clanMembers"].AsInt;
            entry.clanBannerColor = node["clanBannerColor"].AsInt;
            entry.clanIconSymbol = node["clanIconSymbol"].AsInt;
            entry.clanIconSymbolColor = node["clanIconSymbolColor"].AsInt;
            return entry;
        }
    }
}
