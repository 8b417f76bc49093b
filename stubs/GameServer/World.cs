// Stand-in for the game's server: the players it knows (credentials, game state, world-map node) and the world-map moves, kept in memory.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    public class Player
    {
        public string Id;
        public string Token;
        public string Session;
        public JsonObject State;
        public JsonObject Node;
    }

    public class World
    {
        // TID_BIG_MAP_NODE_PVP: the world-map node of a player's village.
        public const int PlayerNodeTid = 70000;
        // TID_BIG_MAP_NODE_PVE_TUTORIAL.
        public const int TutorialNodeTid = 70030;

        public readonly object Sync = new object();
        readonly Dictionary<string, Player> players = new Dictionary<string, Player>();
        readonly Dictionary<string, JsonObject> moves = new Dictionary<string, JsonObject>();
        // The clans by id (stubs/GameServer/Clans.cs), kept with the players.
        public JsonObject Clans = new JsonObject();
        // The long replays by id (stubs/GameServer/Replays.cs).
        public JsonObject Replays = new JsonObject();
        readonly string dataDir;
        readonly string newPlayerJson;
        readonly string saveFile;
        // The PVE bases that stand in every sector by the sector's TID in the map template (data/sector_nodes.json, bigmap_tmpl.csv);
        // each one's village is data/gamestates/<tid>_<level>.json.
        readonly JsonObject sectorNodes;
        readonly Dictionary<int, string> sectorTids = new Dictionary<int, string>();
        int nextId = 1001;

        public string DataDir
        {
            get { return dataDir; }
        }

        // saveFile (or null: in memory only) keeps the players from one start of the server to the next.
        public World(string dataDir, string saveFile)
        {
            this.dataDir = dataDir;
            this.saveFile = saveFile;
            newPlayerJson = File.ReadAllText(Path.Combine(dataDir, "new_player.json"));
            sectorNodes = JsonNode.Parse(File.ReadAllText(Path.Combine(dataDir, "sector_nodes.json"))).AsObject();
            // The template's cells below its 3 header rows: "<SECTOR_TID>;<sector id>;<AREA_TID>" after each row's label.
            foreach (string row in File.ReadAllLines(Path.Combine(dataDir, "bigmap_tmpl.csv")).Skip(3))
            {
                foreach (string[] cell in row.Split(',').Skip(1).Select(c => c.Split(';')).Where(c => c.Length == 3))
                {
                    sectorTids[int.Parse(cell[1])] = cell[0];
                }
            }
            if (saveFile != null && File.Exists(saveFile))
            {
                JsonObject saved = JsonNode.Parse(File.ReadAllText(saveFile)).AsObject();
                nextId = (int)saved["next"];
                Clans = saved["clans"]?.DeepClone().AsObject() ?? Clans;
                Replays = saved["replays"]?.DeepClone().AsObject() ?? Replays;
                foreach (JsonObject move in (saved["moves"] as JsonArray ?? new JsonArray()).OfType<JsonObject>())
                {
                    PutMove(move);
                }
                foreach (JsonObject p in saved["players"].AsArray().OfType<JsonObject>())
                {
                    var player = new Player
                    {
                        Id = p["id"].ToString(),
                        Token = p["token"].ToString(),
                        State = p["state"].DeepClone().AsObject(),
                        Node = p["node"].DeepClone().AsObject()
                    };
                    players[player.Id] = player;
                }
            }
        }

        public void Save()
        {
            if (saveFile == null)
            {
                return;
            }
            lock (Sync)
            {
                var all = new JsonArray();
                foreach (Player p in players.Values)
                {
                    all.Add(new JsonObject { ["id"] = p.Id, ["token"] = p.Token, ["state"] = p.State.DeepClone(), ["node"] = p.Node.DeepClone() });
                }
                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(saveFile)));
                File.WriteAllText(saveFile, new JsonObject { ["next"] = nextId, ["players"] = all, ["clans"] = Clans.DeepClone(), ["replays"] = Replays.DeepClone(), ["moves"] = new JsonArray(Moves().ToArray()) }.ToJsonString());
            }
        }

        // The server's clock in Unix seconds: the wall clock, unless whoever runs the server shares its world's clock with it.
        public static Func<double> Clock = () => DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() / 1000.0;

        public static double NowSec()
        {
            return Clock();
        }

        public Player SignUp()
        {
            lock (Sync)
            {
                int n = nextId++ - 1001;
                var player = new Player
                {
                    Id = (n + 1001).ToString(),
                    Token = Guid.NewGuid().ToString("N"),
                    State = JsonNode.Parse(newPlayerJson).AsObject()
                };
                JsonObject pi = player.State["pi"].AsObject();
                pi["pid"] = player.Id;
                pi["pn"] = "Player" + player.Id;
                // New villages are spread on the world map around its middle.
                pi["m"] = new JsonObject { ["x"] = (680 + 6 * (n % 20)).ToString(), ["y"] = (680 + 6 * (n / 20)).ToString() };
                player.Node = new JsonObject
                {
                    ["_id"] = player.Id,
                    ["t"] = PlayerNodeTid.ToString(),
                    ["l"] = pi["l"]?.ToString() ?? "1",
                    ["m"] = pi["m"].DeepClone(),
                    ["n"] = pi["pn"].ToString(),
                    ["o"] = "0"
                };
                players[player.Id] = player;
                Save();
                return player;
            }
        }

        public Player Authenticate(string uid, string token, out int status)
        {
            lock (Sync)
            {
                Player player;
                if (string.IsNullOrEmpty(uid) || !players.TryGetValue(uid, out player))
                {
                    status = 404;
                    return null;
                }
                if (player.Token != token)
                {
                    status = 403;
                    return null;
                }
                status = 200;
                return player;
            }
        }

        public Player Find(string id)
        {
            lock (Sync)
            {
                Player player;
                return players.TryGetValue(id ?? "", out player) ? player : null;
            }
        }

        // A copy of a game state as the client loads it, with the server time in meta.s.
        public JsonObject GameStateOf(JsonObject state)
        {
            lock (Sync)
            {
                JsonObject copy = state.DeepClone().AsObject();
                if (copy["meta"] is not JsonObject)
                {
                    copy["meta"] = new JsonObject { ["vp"] = "4.00" };
                }
                copy["meta"]["s"] = NowSec().ToString("R", System.Globalization.CultureInfo.InvariantCulture);
                return copy;
            }
        }

        // The state of a non-player node by its TID and level: data/gamestates/<tid>_<level>.json if there is one; else the
        // starting village under the node's id (the tutorial's base is stubs/GameServer/Tutorial.cs's).
        public JsonObject GameStateByTypeAndLevel(Player asking, string tid, string level)
        {
            string file = Path.Combine(dataDir, "gamestates", tid + "_" + level + ".json");
            JsonObject state = JsonNode.Parse(File.Exists(file) ? File.ReadAllText(file) : newPlayerJson).AsObject();
            JsonObject pi = state["pi"].AsObject();
            if (string.IsNullOrEmpty(pi["pid"]?.ToString()))
            {
                pi["pid"] = "npc_" + tid + "_" + level;
                pi["pn"] = "";
                pi["t"] = tid;
                pi["l"] = level;
            }
            return GameStateOf(state);
        }

        public IList<JsonObject> Nodes()
        {
            lock (Sync)
            {
                return players.Values.Select(p => p.Node.DeepClone().AsObject()).ToList();
            }
        }

        // The template's nodes of a sector, each in its cell (37x37 cells a sector, 37 sectors a row) under its id and the sector's.
        public IList<JsonObject> SectorNodes(int sector)
        {
            string tid;
            if (!sectorTids.TryGetValue(sector, out tid) || sectorNodes[tid] is not JsonArray template)
            {
                return new List<JsonObject>();
            }
            return template.OfType<JsonObject>().Select(n => new JsonObject
            {
                ["_id"] = n["_id"] + sector.ToString(), ["t"] = n["t"].ToString(), ["l"] = n["l"].ToString(), ["n"] = "", ["o"] = "0",
                ["m"] = new JsonObject { ["x"] = (sector % 37 * 37 + (int)n["x"]).ToString(), ["y"] = (sector / 37 * 37 + (int)n["y"]).ToString() }
            }).ToList();
        }

        // A template node by its id: the template's letters followed by the sector's number.
        public JsonObject PveNode(string id)
        {
            int sector;
            string number = new string((id ?? "").SkipWhile(char.IsLetter).ToArray());
            return int.TryParse(number, out sector) ? SectorNodes(sector).FirstOrDefault(n => n["_id"].ToString() == id) : null;
        }

        public void UpdateNode(Player player, JsonObject update)
        {
            lock (Sync)
            {
                JsonObject m = update["m"] as JsonObject;
                if (m != null)
                {
                    player.Node["m"] = m.DeepClone();
                    player.State["pi"]["m"] = m.DeepClone();
                }
                JsonObject props = update["n"] as JsonObject;
                if (props != null)
                {
                    foreach (KeyValuePair<string, JsonNode> prop in props)
                    {
                        player.Node[prop.Key] = prop.Value?.DeepClone();
                    }
                    if (props["l"] != null)
                    {
                        player.State["pi"]["l"] = props["l"].ToString();
                    }
                }
                Save();
            }
        }

        public IList<JsonObject> Moves()
        {
            lock (Sync)
            {
                return moves.Values.Select(m => m.DeepClone().AsObject()).ToList();
            }
        }

        // A move by its player and its id (each client numbers its own moves).
        public void PutMove(JsonObject move)
        {
            lock (Sync)
            {
                string id = move["pid"] + "/" + move["i"];
                JsonObject old;
                if (moves.TryGetValue(id, out old))
                {
                    foreach (KeyValuePair<string, JsonNode> prop in move)
                    {
                        old[prop.Key] = prop.Value?.DeepClone();
                    }
                }
                else
                {
                    moves[id] = move.DeepClone().AsObject();
                }
            }
        }

        public void RemoveMove(string playerId, string id)
        {
            lock (Sync)
            {
                moves.Remove(playerId + "/" + id);
            }
        }

        // Moves whose complete time has passed are over: the world forgets them, and gives them back to be settled.
        public IList<JsonObject> ForgetFinishedMoves()
        {
            lock (Sync)
            {
                double now = NowSec();
                var finished = moves.Where(m => double.TryParse(m.Value["ct"]?.ToString(), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out double ct) && ct > 0 && ct < now).ToList();
                foreach (var move in finished)
                {
                    moves.Remove(move.Key);
                }
                return finished.Select(m => m.Value).ToList();
            }
        }
    }
}
