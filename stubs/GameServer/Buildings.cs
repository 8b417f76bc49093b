// Stand-in for the game's server: the village's buildings, obstacles and resources, kept by the game's own rule tables
// (BuildingModel, EnvironmentModel, GlobalsModel, PowerLevelExperienceModel) as the client applies them.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    public static partial class Commands
    {
        static partial void runBuildings(World world, Player player, string name, string[] args, string argsStr, ref JsonNode answer, ref int status)
        {
            double now = World.NowSec();
            var village = new Village(player.State);
            village.Settle(now);
            Player other = name == "GetPlayerGameState" ? world.Find(argsStr) : null;
            if (other != null && other != player)
            {
                new Village(other.State).Settle(now);
            }
            switch (name)
            {
                case "BuyBuilding":
                {
                    var tid = (TID)Int(args, 0);
                    BuildingModel model = BaseModel<BuildingModel>.getByTID(tid, 1);
                    village.Pay(model.getResourceCost(), model.getCost());
                    village.Pay(model.getResourceCost2(), model.getCost2());
                    var building = new JsonObject
                    {
                        ["i"] = village.NextId().ToString(), ["t"] = ((int)tid).ToString(), ["l"] = "0",
                        ["x"] = Int(args, 1).ToString(), ["y"] = Int(args, 2).ToString(), ["u"] = "0",
                        ["ct"] = Time(now + model.getTotalUpgradeInSec())
                    };
                    village.Buildings.Add(building);
                    village.Settle(now);
                    answer = village.BuildingAnswer(building, new JsonObject { ["b"] = Floored(building), ["r"] = village.Resources() });
                    return;
                }
                case "UpgradeBuilding":
                {
                    JsonObject building = village.Find(village.Buildings, args[0]);
                    if (building == null)
                    {
                        answer = NotFound(args[0], out status);
                        return;
                    }
                    BuildingModel model = Village.Model(building);
                    village.Pay(model.getResourceCost(), model.getUpgradeCost());
                    village.Pay(model.getResourceCost2(), model.getUpgradeCost2());
                    building["ct"] = Time(now + model.getNextLevel().getTotalUpgradeInSec());
                    answer = village.BuildingAnswer(building, new JsonObject { ["b"] = Floored(building), ["r"] = village.Resources() });
                    return;
                }
                case "CancelConstruction":
                {
                    JsonObject building = village.Find(village.Buildings, args[0]);
                    if (building == null)
                    {
                        answer = NotFound(args[0], out status);
                        return;
                    }
                    building["ct"] = "0";
                    if (building["l"].ToString() == "0")
                    {
                        village.Buildings.Remove(building);
                    }
                    answer = village.BuildingAnswer(building, new JsonObject { ["b"] = building.DeepClone(), ["r"] = village.Resources() });
                    return;
                }
                case "FinishNowBuilding":
                {
                    JsonObject building = village.Find(village.Buildings, args[0]);
                    if (building == null)
                    {
                        answer = NotFound(args[0], out status);
                        return;
                    }
                    village.Pay(EResource.GEMS, village.GemsToFinish(building, now));
                    village.Complete(building);
                    JsonObject finished = village.Resources();
                    foreach (KeyValuePair<string, JsonNode> p in building)
                    {
                        finished[p.Key] = p.Value?.DeepClone();
                    }
                    answer = village.BuildingAnswer(building, finished);
                    return;
                }
                case "ClearObstacle":
                {
                    JsonObject obstacle = village.Find(village.Obstacles, args[0]);
                    if (obstacle == null)
                    {
                        answer = NotFound(args[0], out status);
                        return;
                    }
                    EnvironmentModel model = Village.ObstacleModel(obstacle);
                    village.Pay(model.getResourceCost(), model.getCost());
                    obstacle["ct"] = Time(now + model.getTotalRemoveInSec());
                    JsonObject cleared = village.Resources();
                    cleared["i"] = obstacle["i"].ToString();
                    cleared["e"] = Floored(obstacle);
                    answer = cleared;
                    return;
                }
                case "CancelClearing":
                {
                    JsonObject obstacle = village.Find(village.Obstacles, args[0]);
                    if (obstacle == null)
                    {
                        answer = NotFound(args[0], out status);
                        return;
                    }
                    obstacle["ct"] = "0";
                    answer = new JsonObject { ["e"] = obstacle.DeepClone(), ["r"] = village.Resources() };
                    return;
                }
                case "FinishNowClearing":
                {
                    JsonObject obstacle = village.Find(village.Obstacles, args[0]);
                    if (obstacle == null)
                    {
                        answer = NotFound(args[0], out status);
                        return;
                    }
                    village.Pay(EResource.GEMS, village.GemsToFinish(obstacle, now));
                    village.Obstacles.Remove(obstacle);
                    answer = village.Resources();
                    return;
                }
                case "MoveBuilding":
                {
                    JsonObject building = village.Find(village.Buildings, args[0]) ?? village.Find(village.Traps, args[0]);
                    if (building == null)
                    {
                        answer = NotFound(args[0], out status);
                        return;
                    }
                    building["x"] = Int(args, 1).ToString();
                    building["y"] = Int(args, 2).ToString();
                    answer = new JsonObject { ["b"] = building.DeepClone() };
                    return;
                }
                case "CollectResources":
                {
                    JsonObject building = village.Find(village.Buildings, args[0]);
                    if (building == null)
                    {
                        answer = NotFound(args[0], out status);
                        return;
                    }
                    int amount = Int(new[] { building["v"]?.ToString() }, 0);
                    EResource resource = Village.Model(building).getResourceProduced();
                    building["v"] = (amount - village.Add(resource, amount)).ToString();
                    answer = new JsonObject { ["r"] = village.Resources(), ["i"] = building["i"].ToString(), ["b"] = building.DeepClone() };
                    return;
                }
                case "BuyResources":
                {
                    var tid = (TID)Int(args, 0);
                    EResource resource = Enum.GetValues<EResource>().Where(r => ResourceManager.EResourceToTID(r) == tid).DefaultIfEmpty(EResource.NONE).First();
                    int amount = Int(args, 1);
                    village.Pay(EResource.GEMS, GlobalsModel.getGemsForResource(amount));
                    village.Add(resource, amount);
                    answer = village.Resources();
                    return;
                }
            }
        }

        static JsonObject NotFound(string id, out int status)
        {
            status = 404;
            return new JsonObject { ["error"] = "no entity " + id };
        }

        // The server keeps a work's exact complete time (its finish-now price is the client's); an answer carries it to the
        // second, as CMDCheck compares it with the client's floored time.
        static JsonObject Floored(JsonObject entity)
        {
            JsonObject copy = entity.DeepClone().AsObject();
            copy["ct"] = Time(Math.Floor(double.Parse(entity["ct"].ToString(), CultureInfo.InvariantCulture)));
            return copy;
        }

        internal static string Time(double seconds)
        {
            return seconds.ToString("R", CultureInfo.InvariantCulture);
        }
    }

    // A player's village as the server keeps it in the game state: buildings (bm.b), obstacles (bm.e), traps (bm.t) and the player's
    // resources (pi); works end when their complete time passes, collectors produce while they are not at work.
    public class Village
    {
        static readonly Dictionary<EResource, string> keys = new Dictionary<EResource, string>
        {
            { EResource.GEMS, "ge" }, { EResource.GOLD, "g" }, { EResource.FOOD, "f" }, { EResource.MANA, "ma" }
        };

        readonly JsonObject state;
        readonly JsonObject pi;

        public Village(JsonObject state)
        {
            this.state = state;
            pi = state["pi"].AsObject();
        }

        public JsonArray Buildings
        {
            get { return List("b"); }
        }

        public JsonArray Obstacles
        {
            get { return List("e"); }
        }

        public JsonArray Traps
        {
            get { return List("t"); }
        }

        JsonArray List(string key)
        {
            JsonObject bm = state["bm"] as JsonObject;
            if (bm == null)
            {
                state["bm"] = bm = new JsonObject();
            }
            if (bm[key] is not JsonArray list)
            {
                bm[key] = list = new JsonArray();
            }
            return list;
        }

        public static BuildingModel Model(JsonObject building)
        {
            return BaseModel<BuildingModel>.getByTID((TID)Number(building["t"]), Math.Max(1, Number(building["l"])));
        }

        public static EnvironmentModel ObstacleModel(JsonObject obstacle)
        {
            return BaseModel<EnvironmentModel>.getByTID((TID)Number(obstacle["t"]), 1);
        }

        public JsonObject Find(JsonArray list, string id)
        {
            return list.OfType<JsonObject>().FirstOrDefault(e => e["i"]?.ToString() == id);
        }

        public int NextId()
        {
            return Buildings.Concat(Obstacles).Concat(Traps).OfType<JsonObject>().Select(e => Number(e["i"])).DefaultIfEmpty(0).Max() + 1;
        }

        static double CompleteTime(JsonObject entity, string key = "ct")
        {
            double ct;
            return double.TryParse(entity[key]?.ToString(), NumberStyles.Float, CultureInfo.InvariantCulture, out ct) ? ct : 0;
        }

        static int Number(JsonNode node)
        {
            int n;
            return int.TryParse(node?.ToString(), out n) ? n : 0;
        }

        int Get(string key)
        {
            return Number(pi[key]);
        }

        public int Current(EResource resource)
        {
            return Get(keys[resource]);
        }

        // What the storages hold at most: each storage (a resource building that collects nothing) at its built level, as BuildingResource.updateStorage counts it.
        public int Max(EResource resource)
        {
            if (resource == EResource.GEMS)
            {
                return int.MaxValue;
            }
            int max = 0;
            foreach (JsonObject building in Buildings.OfType<JsonObject>().Where(b => Number(b["l"]) > 0))
            {
                BuildingModel model = Model(building);
                if (model.getTID().isAnyResource() && model.ResourcePerHour == 0 && model.getResourceProduced() == resource)
                {
                    max += resource == EResource.GOLD ? model.MaxStoredGold : resource == EResource.FOOD ? model.MaxStoredFood : model.MaxMana;
                }
            }
            return max;
        }

        public void Pay(EResource resource, int amount)
        {
            if (amount > 0 && keys.ContainsKey(resource))
            {
                pi[keys[resource]] = Math.Max(0, Current(resource) - amount).ToString();
            }
        }

        // Adds up to what the storages hold; returns what was added.
        public int Add(EResource resource, int amount)
        {
            if (!keys.ContainsKey(resource))
            {
                return 0;
            }
            int added = Math.Max(0, Math.Min(amount, Max(resource) - Current(resource)));
            pi[keys[resource]] = (Current(resource) + added).ToString();
            return added;
        }

        // The builders not at work: one works on each building or obstacle whose work has not ended.
        public int FreeBuilders()
        {
            int busy = Buildings.Concat(Obstacles).OfType<JsonObject>().Count(e => CompleteTime(e) > 0);
            return Math.Max(0, Get("b") - busy);
        }

        // The player's resources as the command answers carry them: {"g","f","ge","ma","b"}, b the free builders.
        public JsonObject Resources()
        {
            var r = new JsonObject();
            foreach (string key in new[] { "g", "f", "ge", "ma" })
            {
                r[key] = Get(key).ToString();
            }
            r["b"] = FreeBuilders().ToString();
            return r;
        }

        // What CMDCheck also compares for some buildings: the barrack's army queue, the research queue and the defence army's troops.
        public JsonObject BuildingAnswer(JsonObject building, JsonObject answer)
        {
            foreach (var queues in new Army(state).ArmyAnswer(building["i"].ToString(), World.NowSec()))
            {
                answer[queues.Key] = queues.Value.DeepClone();
            }
            answer["rq"] = (state["rq"] ?? new JsonArray()).DeepClone();
            if (Number(building["t"]) == (int)TID.TID_BUILDING_DEFENSE_ARMY)
            {
                answer["du"] = new Army(state).DefenseAnswer(building);
            }
            return answer;
        }

        public int GemsToFinish(JsonObject entity, double now)
        {
            return GlobalsModel.getGemsForTime((float)Math.Max(0, CompleteTime(entity) - now));
        }

        // A building's work ends: one level up (a new building reaches level 1) and the built level's experience, as the client's controller does it.
        public void Complete(JsonObject building)
        {
            double ended = CompleteTime(building);
            building["ct"] = "0";
            building["l"] = (Number(building["l"]) + 1).ToString();
            BuildingModel model = Model(building);
            if (model.ResourcePerHour > 0)
            {
                building["lc"] = Commands.Time(ended);
                building["v"] = building["v"] ?? "0";
            }
            AddExperience(model.ConstructionXP);
        }

        public void AddExperience(int experience)
        {
            int level;
            int xp;
            PowerLevelExperienceModel.getLevelAndRemainingXP(PowerLevelExperienceModel.getAcumXP(Get("l") - 1) + Get("xp") + experience, out level, out xp);
            pi["l"] = Math.Max(level, Get("l")).ToString();
            pi["xp"] = xp.ToString();
        }

        // Brings the village to the time given: works whose time has passed end, obstacles cleared go, collectors produce what their hours make.
        public void Settle(double now)
        {
            foreach (JsonObject building in Buildings.OfType<JsonObject>().ToList())
            {
                double ct = CompleteTime(building);
                if (ct > 0 && ct <= now)
                {
                    Complete(building);
                }
                // A collector's boost (an item's, Items.cs) ends at its time: what was made till then was made boosted.
                if (building["be"] != null && CompleteTime(building, "be") <= now)
                {
                    produce(building, CompleteTime(building, "be"));
                    building.Remove("bo");
                    building.Remove("be");
                }
                produce(building, now);
            }
            foreach (JsonObject obstacle in Obstacles.OfType<JsonObject>().Where(o => CompleteTime(o) > 0 && CompleteTime(o) <= now).ToList())
            {
                Obstacles.Remove(obstacle);
            }
        }

        void produce(JsonObject building, double now)
        {
            if (Number(building["l"]) == 0 || CompleteTime(building) > 0)
            {
                return;
            }
            BuildingModel model = Model(building);
            if (model.ResourcePerHour <= 0)
            {
                return;
            }
            double perHour = model.ResourcePerHour * (1 + Number(building["bo"]) * 0.01);
            double since = building["lc"] != null ? double.Parse(building["lc"].ToString(), CultureInfo.InvariantCulture) : now;
            int amount = Number(building["v"]);
            int made = (int)Math.Floor((now - since) * perHour / 3600.0);
            if (amount + made >= model.ResourceMax)
            {
                building["v"] = model.ResourceMax.ToString();
                building["lc"] = Commands.Time(now);
                return;
            }
            building["v"] = (amount + made).ToString();
            building["lc"] = Commands.Time(since + made * 3600.0 / perHour);
        }
    }
}
