// Stand-in for the game's server: the players' board (/api/v1/leaderboard/players), the ranking week whose end pays each player and
// clan on the boards the honour of his rank (HonorPayoutModel) and keeps that week's top three, and CollectHonor, which pays the gems of
// a reached gems tier of HonorModel once (the collected tiers kept as the bits of "hc", as Honor keeps them).
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    public static partial class Commands
    {
        // LeaderBoard's capacity: the boards list at most this many.
        const int BoardSize = 100;
        const double Week = 7 * 24 * 3600;

        // The end of the ranking week (Unix seconds), the boards' "ct": set a week ahead when first asked, and a week on at each payout.
        public static double WeekEnds;
        static JsonArray lastTopPlayers = new JsonArray(), lastTopClans = new JsonArray();

        static partial void runRanking(World world, Player player, string name, string[] args, string argsStr, ref JsonNode answer, ref int status)
        {
            EndWeek(world);
            if (name != "CollectHonor")
            {
                return;
            }
            JsonObject pi = player.State["pi"].AsObject();
            int points = Int(new[] { pi["h"]?.ToString() }, 0);
            int collected = Int(new[] { pi["hc"]?.ToString() }, 0);
            HonorModel tier = HonorModel.FindByName(Int(args, 0).ToString());
            int bit = 1 << HonorModel.honorToGemsIndx(Int(args, 0));
            if (tier != null && tier.IsGemsType && points >= tier.Points && (collected & bit) == 0)
            {
                pi["hc"] = (collected | bit).ToString();
                Add(pi, "ge", tier.GemsAmount);
            }
            answer = new JsonObject { ["r"] = new Village(player.State).Resources(), ["h"] = new JsonObject { ["p"] = points, ["c"] = Int(new[] { pi["hc"]?.ToString() }, 0) } };
        }

        // The players with crowns, most first (ties: more honour first, then the earlier), in the shape LeaderBoard reads.
        public static JsonObject PlayerBoard(World world)
        {
            lock (world.Sync)
            {
                EndWeek(world);
                return new JsonObject { ["l"] = new JsonArray(RankedPlayers(world).Select(p => (JsonNode)Entry(p)).ToArray()), ["t"] = lastTopPlayers.DeepClone(), ["ct"] = WeekEnds };
            }
        }

        static List<Player> RankedPlayers(World world)
        {
            return world.Nodes().Select(n => world.Find(n["_id"]?.ToString())).Where(p => p != null && Stat(p, "cr") > 0)
                .OrderByDescending(p => Stat(p, "cr")).ThenByDescending(p => Stat(p, "h")).Take(BoardSize).ToList();
        }

        static int Stat(Player player, string key)
        {
            return Int(new[] { player.State["pi"][key]?.ToString() }, 0);
        }

        static JsonObject Entry(Player player)
        {
            JsonNode pi = player.State["pi"];
            JsonNode clan = player.State["clan"];
            var entry = new JsonObject
            {
                ["playerId"] = player.Id, ["name"] = pi["pn"]?.ToString() ?? "", ["level"] = Stat(player, "l"), ["crows"] = Stat(player, "cr"), ["honor"] = Stat(player, "h")
            };
            if (clan != null)
            {
                entry["clanId"] = clan["ci"].ToString();
                entry["clanName"] = clan["cn"].ToString();
                entry["clanTag"] = clan["ct"].ToString();
                foreach (var key in new[] { ("clanHonor", "ch"), ("clanBannerColor", "cbc"), ("clanIconSymbol", "cic"), ("clanIconSymbolColor", "cicc") })
                {
                    entry[key.Item1] = Int(new[] { clan[key.Item2]?.ToString() }, 0);
                }
            }
            return entry;
        }

        // At the week's end each ranked player gets his rank's honour, each ranked clan its rank's clan honour and each of its members the
        // individual honour of that rank; the week's top three of each board are kept for the next.
        static void EndWeek(World world)
        {
            double now = World.NowSec();
            if (WeekEnds == 0)
            {
                WeekEnds = now + Week;
            }
            if (now < WeekEnds)
            {
                return;
            }
            WeekEnds = now + Week;
            List<Player> players = RankedPlayers(world);
            lastTopPlayers = new JsonArray(players.Take(3).Select(p => (JsonNode)Entry(p)).ToArray());
            for (int i = 0; i < players.Count; i++)
            {
                payHonor(players[i], HonorPayoutModel.getHonorPayout(i + 1).HonorPayout);
            }
            JsonArray clans = ClanBoard(world)["l"].AsArray();
            lastTopClans = new JsonArray(clans.Take(3).Select(c => c.DeepClone()).ToArray());
            for (int i = 0; i < clans.Count && i < BoardSize; i++)
            {
                HonorPayoutModel payout = HonorPayoutModel.getHonorPayout(i + 1);
                JsonObject clan = world.Clans[clans[i]["clanId"].ToString()].AsObject();
                clan["ch"] = (int)clan["ch"] + payout.ClanHonorPayout;
                foreach (Player member in Roster(clan).Select(m => world.Find(m["pid"].ToString())).Where(m => m != null))
                {
                    payHonor(member, payout.ClanIndividualHonorPayout);
                    member.State["clan"] = Badge(clan);
                }
            }
        }

        // Honour in the player's state and on his world-map node.
        static void payHonor(Player player, int honor)
        {
            Add(player.State["pi"].AsObject(), "h", honor);
            player.Node["h"] = player.State["pi"]["h"].ToString();
        }
    }
}
