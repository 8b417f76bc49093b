// Stand-in for the game's server: the army. The barracks' queues (pq.aq) train troops into the army camps (au), the spell house
// recharges mana (pq.rq), the research lab upgrades troops and spells (rq, ri), the spells taken to battle (se) and the defence
// army's troops (bm.du); kept by the game's own tables (UnitModel, SpellModel, BuildingModel, GlobalsModel) as the client applies them.
using System;
using System.Globalization;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    public static partial class Commands
    {
        static partial void runArmy(World world, Player player, string name, string[] args, string argsStr, ref JsonNode answer, ref int status)
        {
            double now = World.NowSec();
            var army = new Army(player.State);
            army.Settle(now);
            Player other = name == "GetPlayerGameState" ? world.Find(argsStr) : null;
            if (other != null && other != player)
            {
                new Army(other.State).Settle(now);
            }
            Village village = army.Village;
            switch (name)
            {
                case "TrainUnit":
                case "CancelUnitProduction":
                {
                    var tid = (TID)Int(args, 1);
                    answer = name == "TrainUnit" ? army.Train(args[0], tid, now) : army.Cancel(args[0], tid, now);
                    answer["r"] = village.Resources();
                    answer["i"] = args[0];
                    return;
                }
                case "FinishNowTrainUnit":
                {
                    JsonObject queue = army.Queue(args[0]);
                    if (queue != null)
                    {
                        village.Pay(EResource.GEMS, GlobalsModel.getGemsForTime((float)army.TimeLeft(queue, now) + 1));
                        army.Settle(now, queue);
                    }
                    answer = village.Resources();
                    answer["au"] = army.Units.DeepClone();
                    return;
                }
                case "RemoveUnit":
                {
                    foreach (JsonNode removed in ParseOrNull(argsStr) as JsonArray ?? new JsonArray())
                    {
                        army.Remove(removed["t"].ToString(), removed["l"].ToString(), Int(new[] { removed["c"].ToString() }, 0));
                    }
                    army.Settle(now);
                    answer = new JsonObject { ["au"] = army.Units.DeepClone() };
                    return;
                }
                case "TrainMana":
                case "CancelManaProduction":
                case "FinishNowTrainMana":
                {
                    army.Mana(name, args[0], now);
                    answer = village.Resources();
                    answer["i"] = args[0];
                    answer["rq"] = army.ManaQueues(now);
                    return;
                }
                case "UpgradeUnit":
                case "UpgradeSpell":
                {
                    ICommonModel model = Army.Researched((TID)Int(args, 1), Int(args, 2));
                    village.Pay(model.getResourceCost(), model.getUpgradeCost());
                    player.State["rq"] = new JsonArray(new JsonObject
                    {
                        ["i"] = args[0], ["t"] = args[1], ["l"] = args[2], ["ct"] = Time(Math.Floor(now + model.getTotalUpgradeInSec()))
                    });
                    answer = village.Resources();
                    answer["i"] = args[0];
                    answer["rq"] = player.State["rq"].DeepClone();
                    return;
                }
                case "FinishNowUpgradeUnit":
                case "FinishNowUpgradeSpell":
                {
                    JsonObject research = (player.State["rq"] as JsonArray)?.OfType<JsonObject>().FirstOrDefault();
                    if (research != null)
                    {
                        village.Pay(EResource.GEMS, GlobalsModel.getGemsForTime((float)Math.Max(0, Army.Number(research["ct"]) - now)));
                        army.Research(research);
                    }
                    answer = village.Resources();
                    answer["i"] = args[0];
                    answer["ri"] = player.State["ri"].DeepClone();
                    return;
                }
                case "SetSpell":
                    player.State["se"] = new JsonArray(args.Where(a => a != "").Select(a => (JsonNode)Int(new[] { a }, 0)).ToArray());
                    answer = new JsonObject { ["se"] = player.State["se"].DeepClone() };
                    return;
                case "ChangeDefenseArmyTid":
                {
                    JsonObject entry = army.Defenders.OfType<JsonObject>().FirstOrDefault(d => d["i"]?.ToString() == args[0]);
                    if (entry == null)
                    {
                        answer = NotFound(args[0], out status);
                        return;
                    }
                    entry["t"] = args[1];
                    answer = new JsonObject { ["i"] = args[0], ["du"] = army.Defenders.DeepClone() };
                    return;
                }
            }
        }
    }

    // A player's army as the server keeps it in the game state; troops are trained, mana made and research ended when their time comes.
    public class Army
    {
        readonly JsonObject state;
        public readonly Village Village;

        public Army(JsonObject state)
        {
            this.state = state;
            Village = new Village(state);
        }

        // The troops in the army camps, one {t,l} each (GameStateVP400.loadAttackUnits).
        public JsonArray Units
        {
            get { return List(state, "au"); }
        }

        // The defence armies' troops: {i,t} for each built defence army.
        public JsonArray Defenders
        {
            get { return List(state["bm"].AsObject(), "du"); }
        }

        JsonObject Productions
        {
            get
            {
                if (state["pq"] is not JsonObject pq)
                {
                    state["pq"] = pq = new JsonObject();
                }
                return pq;
            }
        }

        // A barrack's queue {i,ct,q}: ct the complete time of its first troop, q its troops in the order they are trained.
        JsonArray Queues
        {
            get { return List(Productions, "aq"); }
        }

        static JsonArray List(JsonObject parent, string key)
        {
            if (parent[key] is not JsonArray list)
            {
                parent[key] = list = new JsonArray();
            }
            return list;
        }

        public static double Number(JsonNode node)
        {
            double n;
            return double.TryParse(node?.ToString(), NumberStyles.Float, CultureInfo.InvariantCulture, out n) ? n : 0;
        }

        static UnitModel Unit(JsonNode unit)
        {
            return BaseModel<UnitModel>.getByTID((TID)(int)Number(unit["t"]), Math.Max(1, (int)Number(unit["l"])));
        }

        public static ICommonModel Researched(TID tid, int level)
        {
            return tid.isUnitTid() ? BaseModel<UnitModel>.getByTID(tid, level) : BaseModel<SpellModel>.getByTID(tid, level);
        }

        int Level(TID tid)
        {
            JsonNode research = (state["ri"] as JsonArray)?.FirstOrDefault(r => (int)Number(r["t"]) == (int)tid);
            return Math.Max(1, (int)Number(research?["l"]));
        }

        public JsonObject Queue(string barrack)
        {
            return Queues.OfType<JsonObject>().FirstOrDefault(q => q["i"]?.ToString() == barrack);
        }

        // The army camps' room: each built camp's housing space (HouseBuilding.getTotalHousingSpace), less the troops in them.
        int Room()
        {
            int room = Village.Buildings.OfType<JsonObject>()
                .Where(b => (int)Number(b["t"]) == (int)TID.TID_BUILDING_ARMY_CAMP && Number(b["l"]) > 0)
                .Sum(b => Village.Model(b).HousingSpace);
            return room - Units.Sum(u => Unit(u).HousingSpace);
        }

        // Brings the army to the time given; one queue alone, at once, is a finish now.
        public void Settle(double now, JsonObject only = null)
        {
            foreach (JsonObject queue in (only != null ? new[] { only } : Queues.OfType<JsonObject>().ToArray()))
            {
                JsonArray q = List(queue, "q");
                while (q.Count > 0 && (only != null || Number(queue["ct"]) < now))
                {
                    UnitModel unit = Unit(q[0]);
                    if (Room() < unit.HousingSpace || Number(Village.Find(Village.Buildings, queue["i"].ToString())?["ct"]) > 0)
                    {
                        // The barrack waits for room, or for its own upgrade: the troop is trained as soon as it may, as the client unpauses it.
                        queue["w"] = "1";
                        break;
                    }
                    double trained = only != null || queue["w"] != null ? now : Number(queue["ct"]);
                    queue.Remove("w");
                    Units.Add(new JsonObject { ["t"] = q[0]["t"].ToString(), ["l"] = q[0]["l"].ToString() });
                    q.RemoveAt(0);
                    if (q.Count > 0)
                    {
                        queue["ct"] = Commands.Time(trained + Unit(q[0]).TrainingTime);
                    }
                }
                if (q.Count == 0)
                {
                    Queues.Remove(queue);
                }
            }
            settleMana(now);
            JsonObject research = (state["rq"] as JsonArray)?.OfType<JsonObject>().FirstOrDefault();
            if (research != null && Number(research["ct"]) <= now)
            {
                Research(research);
            }
            foreach (JsonObject building in Village.Buildings.OfType<JsonObject>().Where(b => (int)Number(b["t"]) == (int)TID.TID_BUILDING_DEFENSE_ARMY && Number(b["l"]) > 0))
            {
                if (!Defenders.OfType<JsonObject>().Any(d => d["i"]?.ToString() == building["i"].ToString()))
                {
                    Defenders.Add(new JsonObject { ["i"] = building["i"].ToString(), ["t"] = ((int)BaseModel<UnitModel>.FindByName(Village.Model(building).DefaultUnit).TID).ToString() });
                }
            }
        }

        // A defence army as the building commands answer it (CMDCheck.equalUnitsForDefense): its troop, and its squad when it is not at work.
        public JsonObject DefenseAnswer(JsonObject building)
        {
            BuildingModel model = Village.Model(building);
            JsonNode entry = Defenders.FirstOrDefault(d => d["i"]?.ToString() == building["i"].ToString());
            UnitModel unit = entry != null ? Unit(entry) : BaseModel<UnitModel>.FindByName(model.DefaultUnit);
            int squad = Number(building["ct"]) > 0 ? 0 : BaseModel<DefenseArmyLevelModel>.FindByName(model.Level.ToString()).getMaxUnits(unit.Name);
            return new JsonObject
            {
                ["i"] = building["i"].ToString(), ["t"] = ((int)unit.TID).ToString(),
                ["is"] = new JsonArray(Enumerable.Range(1, squad).Select(n => (JsonNode)n.ToString()).ToArray())
            };
        }

        // What the training of a barrack's queue still takes, as the barrack dialog counts it for finishing now.
        public double TimeLeft(JsonObject queue, double now)
        {
            JsonArray q = List(queue, "q");
            return Math.Max(0, Number(queue["ct"]) - now) + q.Skip(1).Sum(u => Unit(u).TrainingTime);
        }

        // A troop joins the queue after those of its kind (UnitProduction.addOrIncUnitPrototype), paid for.
        public JsonObject Train(string barrack, TID tid, double now)
        {
            UnitModel unit = BaseModel<UnitModel>.getByTID(tid, Level(tid));
            Village.Pay((EResource)Enum.Parse(typeof(EResource), unit.TrainingResource.ToUpper()), unit.TrainingCost);
            JsonObject queue = Queue(barrack);
            if (queue == null)
            {
                Queues.Add(queue = new JsonObject { ["i"] = barrack, ["ct"] = Commands.Time(now + unit.TrainingTime), ["q"] = new JsonArray() });
            }
            JsonArray q = List(queue, "q");
            int last = q.Select((u, i) => Unit(u) == unit ? i : -1).DefaultIfEmpty(-1).Max();
            q.Insert(last >= 0 ? last + 1 : q.Count, new JsonObject { ["t"] = ((int)tid).ToString(), ["l"] = unit.Level.ToString() });
            return ArmyAnswer(barrack, now);
        }

        // One troop of that kind leaves the queue, paid back; when the kind in training is gone the next troop starts (removeOrDecUnitPrototype).
        public JsonObject Cancel(string barrack, TID tid, double now)
        {
            JsonObject queue = Queue(barrack);
            JsonArray q = queue != null ? List(queue, "q") : new JsonArray();
            int last = q.Select((u, i) => (int)Number(u["t"]) == (int)tid ? i : -1).DefaultIfEmpty(-1).Max();
            if (last >= 0)
            {
                UnitModel unit = Unit(q[last]);
                Village.Add((EResource)Enum.Parse(typeof(EResource), unit.TrainingResource.ToUpper()), unit.TrainingCost);
                q.RemoveAt(last);
                if (q.Count == 0)
                {
                    Queues.Remove(queue);
                }
                else if (last == 0)
                {
                    queue["ct"] = Commands.Time(now + Unit(q[0]).TrainingTime);
                }
            }
            return ArmyAnswer(barrack, now);
        }

        public void Remove(string tid, string level, int count)
        {
            foreach (JsonNode unit in Units.Where(u => u["t"].ToString() == tid && u["l"].ToString() == level).Take(count).ToList())
            {
                Units.Remove(unit);
            }
        }

        // The barracks' queues as the commands answer them (CMDCheck.equalArmyQueue), and the troops of the barrack asked about in "q".
        public JsonObject ArmyAnswer(string barrack, double now)
        {
            var queues = new JsonArray(Queues.OfType<JsonObject>().Select(queue => (JsonNode)Answered(queue, now)).ToArray());
            return new JsonObject { ["aq"] = queues, ["q"] = (Queue(barrack)?["q"] ?? new JsonArray()).DeepClone() };
        }

        // A queue as the commands answer it: its complete time floored, as the client's is compared, and the whole seconds left of its
        // first troop or mana rounded up, as the client checks its own time left against them a frame later.
        static JsonObject Answered(JsonObject queue, double now)
        {
            JsonObject answer = queue.DeepClone().AsObject();
            answer.Remove("w");
            answer["ct"] = Commands.Time(Math.Floor(Number(queue["ct"])));
            answer["tl"] = ((int)Math.Ceiling(Math.Max(0, Number(queue["ct"]) - now))).ToString();
            return answer;
        }

        // The spell house's recharge {i,n,ct}: n mana still to make, ct when the next one is made.
        JsonObject ManaQueue
        {
            get { return Productions["rq"] is JsonObject rq && rq["n"] != null ? rq : null; }
        }

        public void Mana(string command, string spellHouse, double now)
        {
            BuildingModel model = Village.Model(Village.Find(Village.Buildings, spellHouse));
            var resource = (EResource)Enum.Parse(typeof(EResource), model.ManaResource.ToUpper());
            JsonObject queue = ManaQueue;
            int queued = (int)Number(queue?["n"]);
            if (command == "TrainMana")
            {
                int recharge = Village.Max(EResource.MANA) - Village.Current(EResource.MANA) - queued;
                Village.Pay(resource, recharge * model.ManaTrainingCost);
                Productions["rq"] = queue ?? new JsonObject { ["i"] = spellHouse, ["ct"] = Commands.Time(now + model.ManaTrainingTime) };
                Productions["rq"]["n"] = (queued + recharge).ToString();
                return;
            }
            if (queue == null)
            {
                return;
            }
            if (command == "CancelManaProduction")
            {
                Village.Add(resource, model.ManaTrainingCost);
                queue["n"] = (queued - 1).ToString();
            }
            else
            {
                Village.Pay(EResource.GEMS, GlobalsModel.getGemsForTime((float)(Math.Max(0, Number(queue["ct"]) - now) + (queued - 1) * model.ManaTrainingTime)));
                queue["n"] = (queued - Village.Add(EResource.MANA, queued)).ToString();
            }
            if (Number(queue["n"]) <= 0)
            {
                Productions["rq"] = new JsonObject();
            }
        }

        void settleMana(double now)
        {
            JsonObject queue = ManaQueue;
            while (queue != null && Number(queue["n"]) > 0 && Number(queue["ct"]) < now && Village.Add(EResource.MANA, 1) == 1)
            {
                queue["n"] = ((int)Number(queue["n"]) - 1).ToString();
                queue["ct"] = Commands.Time(Number(queue["ct"]) + Village.Model(Village.Find(Village.Buildings, queue["i"].ToString())).ManaTrainingTime);
            }
            if (queue != null && Number(queue["n"]) <= 0)
            {
                Productions["rq"] = new JsonObject();
            }
        }

        // The recharge as TrainMana answers it (CMDCheck.equalResourceQueue): a list of the spell house's queue.
        public JsonArray ManaQueues(double now)
        {
            return ManaQueue != null ? new JsonArray(Answered(ManaQueue, now)) : new JsonArray();
        }

        // A research ends: the troop or spell is a level up, the troops of that kind in the camps with it, and its experience is the player's.
        public void Research(JsonObject research)
        {
            TID tid = (TID)(int)Number(research["t"]);
            int level = (int)Number(research["l"]) + 1;
            JsonArray ri = List(state, "ri");
            JsonNode known = ri.FirstOrDefault(r => (int)Number(r["t"]) == (int)tid);
            if (known == null)
            {
                ri.Add(known = new JsonObject { ["t"] = ((int)tid).ToString() });
            }
            known["l"] = level.ToString();
            foreach (JsonNode unit in Units.Where(u => (int)Number(u["t"]) == (int)tid))
            {
                unit["l"] = level.ToString();
            }
            Village.AddExperience(Researched(tid, level - 1).getConstructionXP());
            state["rq"] = new JsonArray();
        }
    }
}
