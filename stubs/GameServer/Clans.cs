// Stand-in for the game's server: the clans (tag check, create, info, join, roles, kick and leave, settings) kept in World.Clans,
// each member's clan badge kept in his game state ("clan": {ci, cn, ct, cbc, cic, cicc, ch}, as GameStateVP400 loads it),
// the clan events told over the socket to the clan's members, and the clans' board the clan search lists.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    public static partial class Commands
    {
        // ClanRoleModel's RoleIDs: the creator leads, a new member starts as initiate; officers and up change the settings.
        const int Initiate = 0, Officer = 3, Leader = 4;
        // GlobalsModel's CREATE_CLAN_COST (gold) and CLAN_MAX_MEMBERS.
        const int CreateClanCost = 500, ClanMaxMembers = 50;

        static partial void runClans(World world, Player player, string name, string[] args, string argsStr, ref JsonNode answer, ref int status)
        {
            if (name != "CheckTagAvailable" && !name.Contains("Clan"))
            {
                return;
            }
            JsonObject state = player.State;
            JsonObject pi = state["pi"].AsObject();
            JsonObject clan = name == "CheckTagAvailable" || name == "CreateClan" ? null : world.Clans[args[0]] as JsonObject;
            JsonObject me = clan == null ? null : Member(clan, player.Id);
            switch (name)
            {
                case "CheckTagAvailable":
                    answer = new JsonObject { ["status"] = TagFree(world, argsStr) ? 1 : -1 };
                    return;
                case "CreateClan":
                {
                    // pid, pn, crowns, honor, level, name, description..., country, required crowns, tag, banner colour, icon, icon colour.
                    int n = args.Length;
                    string clanName = n >= 13 ? args[5] : "";
                    long gold;
                    long.TryParse(pi["g"]?.ToString(), out gold);
                    if (state["clan"] != null || clanName.Length < 3 || clanName.Length > 20 || !TagFree(world, args[n - 4]) || gold < CreateClanCost)
                    {
                        answer = new JsonObject { ["status"] = -1 };
                        return;
                    }
                    string id = "C" + Guid.NewGuid().ToString("N").Substring(0, 10);
                    clan = new JsonObject
                    {
                        ["ci"] = id, ["cn"] = clanName, ["ct"] = args[n - 4], ["cd"] = string.Join(",", args.Skip(6).Take(n - 12)),
                        ["c"] = Int(args, n - 6), ["crr"] = Int(args, n - 5), ["cbc"] = Int(args, n - 3), ["cic"] = Int(args, n - 2),
                        ["cicc"] = Int(args, n - 1), ["ch"] = 0, ["roster"] = new JsonArray(new JsonObject { ["pid"] = player.Id, ["cro"] = Leader })
                    };
                    world.Clans[id] = clan;
                    state["clan"] = Badge(clan);
                    Add(pi, "g", -CreateClanCost);
                    answer = new JsonObject { ["result"] = new JsonObject { ["ci"] = id } };
                    return;
                }
                case "RequestClanInfo":
                    answer = clan == null ? null : new JsonObject { ["c"] = Info(world, clan) };
                    break;
                case "JoinClan":
                {
                    int crowns = Int(new[] { pi["cr"]?.ToString() }, 0);
                    if (clan == null || state["clan"] != null || Roster(clan).Count >= ClanMaxMembers || crowns < (int)clan["crr"])
                    {
                        break;
                    }
                    Roster(clan).Add(new JsonObject { ["pid"] = player.Id, ["cro"] = Initiate });
                    state["clan"] = Badge(clan);
                    Tell(world, clan, "JoinClan", player, Initiate);
                    answer = new JsonObject { ["status"] = 1 };
                    break;
                }
                case "ChangeClanRole":
                {
                    // A member above the other's role and the new one changes it; the leader may hand his role over and then step down.
                    JsonObject other = clan == null ? null : Member(clan, args.Length > 1 ? args[1] : "");
                    int role = Int(args, 2);
                    int mine = me == null ? -1 : (int)me["cro"];
                    bool handOver = mine == Leader && (role == Leader || other == me);
                    if (other == null || role < Initiate || role > Leader || !handOver && (other == me || (int)other["cro"] >= mine || role >= mine))
                    {
                        break;
                    }
                    other["cro"] = role;
                    Tell(world, clan, "ChangeClanRole", world.Find(other["pid"].ToString()), role);
                    answer = new JsonObject { ["status"] = 1 };
                    break;
                }
                case "LeaveClan":
                {
                    // A member leaves, or one above him kicks him out; the last one out ends the clan, and the leader leaves last.
                    JsonObject other = clan == null ? null : Member(clan, args.Length > 1 ? args[1] : "");
                    if (other == null || me == null || other != me && (int)other["cro"] >= (int)me["cro"]
                        || other == me && (int)me["cro"] == Leader && Roster(clan).Count > 1)
                    {
                        break;
                    }
                    Player gone = world.Find(other["pid"].ToString());
                    Tell(world, clan, "LeaveClan", gone, (int)other["cro"]);
                    Roster(clan).Remove(other);
                    gone.State.Remove("clan");
                    if (Roster(clan).Count == 0)
                    {
                        world.Clans.Remove(clan["ci"].ToString());
                    }
                    answer = new JsonObject { ["status"] = 1 };
                    break;
                }
                case "ChangeClanInfo":
                {
                    // ci, description..., country, required crowns.
                    if (me == null || (int)me["cro"] < Officer || args.Length < 4)
                    {
                        break;
                    }
                    clan["cd"] = string.Join(",", args.Skip(1).Take(args.Length - 3));
                    clan["c"] = Int(args, args.Length - 2);
                    clan["crr"] = Int(args, args.Length - 1);
                    answer = new JsonObject { ["status"] = 1 };
                    break;
                }
            }
            if (answer == null)
            {
                status = clan == null ? 404 : 409;
                answer = new JsonObject { ["error"] = name + " refused" };
            }
        }

        // The clans by their members' crowns (ties: more honour first), in the shape LeaderBoard reads: {"l": [entries], "t": [last week's top three], "ct": next payout}.
        public static JsonObject ClanBoard(World world)
        {
            lock (world.Sync)
            {
                EndWeek(world);
                var entries = world.Clans.Select(c => Info(world, c.Value.AsObject())).OrderByDescending(c => (int)c["ccr"]).ThenByDescending(c => (int)c["ch"]).Select(c => (JsonNode)new JsonObject
                {
                    ["clanId"] = c["ci"].ToString(), ["clanName"] = c["cn"].ToString(), ["clanTag"] = c["ct"].ToString(),
                    ["clanHonor"] = (int)c["ch"], ["clanMembers"] = (int)c["m"], ["crows"] = (int)c["ccr"],
                    ["clanBannerColor"] = (int)c["cbc"], ["clanIconSymbol"] = (int)c["cic"], ["clanIconSymbolColor"] = (int)c["cicc"]
                });
                return new JsonObject { ["l"] = new JsonArray(entries.ToArray()), ["t"] = lastTopClans.DeepClone(), ["ct"] = WeekEnds };
            }
        }

        // Tags have 2 to 4 letters and no two clans share one.
        static bool TagFree(World world, string tag)
        {
            return tag.Length >= 2 && tag.Length <= 4
                && !world.Clans.Any(c => string.Equals(c.Value["ct"]?.ToString(), tag, StringComparison.OrdinalIgnoreCase));
        }

        static JsonArray Roster(JsonObject clan)
        {
            return clan["roster"].AsArray();
        }

        static JsonObject Member(JsonObject clan, string pid)
        {
            return Roster(clan).OfType<JsonObject>().FirstOrDefault(m => m["pid"]?.ToString() == pid);
        }

        static JsonObject Badge(JsonObject clan)
        {
            var badge = new JsonObject();
            foreach (string key in new[] { "ci", "cn", "ct", "cbc", "cic", "cicc", "ch" })
            {
                badge[key] = clan[key].ToString();
            }
            return badge;
        }

        // The clan as ClanInfo(JSONNode) reads it, its members as they are now.
        static JsonObject Info(World world, JsonObject clan)
        {
            JsonObject info = clan.DeepClone().AsObject();
            var roster = new JsonArray();
            int crowns = 0;
            foreach (JsonObject m in Roster(clan).OfType<JsonObject>())
            {
                JsonNode pi = world.Find(m["pid"].ToString())?.State["pi"];
                int cr = Int(new[] { pi?["cr"]?.ToString() }, 0);
                crowns += cr;
                roster.Add(new JsonObject
                {
                    ["pid"] = m["pid"].ToString(), ["pn"] = pi?["pn"]?.ToString() ?? "", ["cr"] = cr, ["h"] = Int(new[] { pi?["h"]?.ToString() }, 0),
                    ["l"] = Int(new[] { pi?["l"]?.ToString() }, 0), ["cro"] = (int)m["cro"], ["dhs"] = 0
                });
            }
            info["roster"] = roster;
            info["m"] = roster.Count;
            info["ccr"] = crowns;
            return info;
        }

        // "<event>:<tag>" to the clan's members (the one it is about included), as ClanSys and ChatSystem listen for it.
        static void Tell(World world, JsonObject clan, string name, Player about, int role)
        {
            var ids = Roster(clan).OfType<JsonObject>().Select(m => m["pid"].ToString()).ToList();
            var data = new JsonObject { ["ci"] = clan["ci"].ToString(), ["pid"] = about.Id, ["pn"] = about.State["pi"]["pn"]?.ToString(), ["cro"] = role };
            SocketIo.EmitTo(ids, name + ":" + clan["ct"], data);
        }
    }

    public partial class SocketIo
    {
        // To the authenticated clients of the given players (of every player: null).
        public static void EmitTo(ICollection<string> playerIds, string name, JsonNode data)
        {
            List<SocketIo> to;
            lock (connections)
            {
                to = connections.Where(c => c.player != null && (playerIds == null || playerIds.Contains(c.player.Id))).ToList();
            }
            foreach (SocketIo c in to)
            {
                _ = c.Emit(name, data);
            }
        }
    }
}
