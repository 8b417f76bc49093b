// Stand-in for the game's server: the player's shield, item inventory (ii) and treasure carts (c), kept by the game's own tables
// (ShieldModel, ItemModel, ChestModel and its ChestProb roll, CartModel, ItemInventory's slot prices) as the client applies them.
using System;
using System.Globalization;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    public static partial class Commands
    {
        static partial void runItems(World world, Player player, string name, string[] args, string argsStr, ref JsonNode answer, ref int status)
        {
            double now = World.NowSec();
            JsonObject state = player.State;
            JsonObject pi = state["pi"].AsObject();
            var village = new Village(state);
            JsonObject inventory = state["ii"] as JsonObject ?? new JsonObject { ["k"] = ItemInventory.INITIAL_OPEN_STORAGES.ToString(), ["i"] = new JsonArray() };
            state["ii"] = inventory;
            JsonArray items = inventory["i"].AsArray();
            JsonArray carts = state["c"] as JsonArray ?? new JsonArray();
            state["c"] = carts;
            foreach (JsonObject cart in carts.OfType<JsonObject>().Where(c => Number(c["ct"]) == 0))
            {
                // The carts of the starting village set out with the player's first command.
                cart["ct"] = Time(Math.Floor(now) + BaseModel<CartModel>.getByTID((TID)Number(cart["t"])).getLifeTimeSec());
            }
            // An active item whose time has passed is over (ItemInventory.destroyItem from its time planner), and so is a cart's stay.
            foreach (JsonArray list in new[] { items, carts })
            {
                foreach (JsonObject over in list.OfType<JsonObject>().Where(i => Number(i["ct"]) > 0 && Number(i["ct"]) <= now).ToList())
                {
                    list.Remove(over);
                }
            }
            JsonObject item = name == "OpenItem" || name == "UseItem" || name == "DestroyItem"
                ? items.OfType<JsonObject>().FirstOrDefault(i => i["i"]?.ToString() == args[0]) : null;
            switch (name)
            {
                case "BuyShield":
                {
                    // A shield bought while one lasts adds its time to what is left (GUIShop.acceptButtonShieldSpendingGems).
                    ShieldModel model = BaseModel<ShieldModel>.getByTID((TID)Int(args, 0));
                    village.Pay(EResource.GEMS, model.Gems);
                    double sct = Math.Max(now, Number(pi["sct"])) + model.TimeH * 3600.0;
                    pi["sct"] = Time(sct);
                    player.Node["sct"] = Time(sct);
                    answer = new JsonObject { ["sct"] = Time(Math.Floor(sct)), ["r"] = village.Resources() };
                    return;
                }
                case "EndBattle":
                {
                    // A chest stolen in the battle (r.ch) comes into the inventory if a slot is free; the battle's answer is the battle's.
                    JsonNode stolen = ParseOrNull(argsStr)?["r"]?["ch"];
                    if (stolen?["t"] != null && items.Count(i => Number(i["ct"]) == 0) < Number(inventory["k"]))
                    {
                        // Its id above the village's and the inventory's (from 1001, clear of the buildings' ids, Village.NextId).
                        int id = 1 + new[] { items, carts, village.Buildings, village.Obstacles, village.Traps }.SelectMany(list => list.OfType<JsonObject>())
                            .Select(e => (int)Number(e["i"])).Append(1000).Max();
                        items.Add(Chest(id, BaseModel<ChestModel>.getByTID((TID)Number(stolen["t"]), (int)Number(stolen["l"]))));
                    }
                    return;
                }
                case "CollectCaravan":
                {
                    // A treasure cart brings its chest into the inventory under the cart's id (CaravanManager.collectTreasureCaravan).
                    JsonObject cart = carts.OfType<JsonObject>().FirstOrDefault(c => c["i"]?.ToString() == args[0] && c["tt"] != null);
                    if (cart == null)
                    {
                        return;
                    }
                    carts.Remove(cart);
                    items.Add(Chest((int)Number(cart["i"]), BaseModel<ChestModel>.getByTID((TID)Number(cart["tt"]), (int)Number(cart["cl"]))));
                    JsonObject collected = village.Resources();
                    collected["c"] = new JsonArray(carts.OfType<JsonObject>().Select(c => (JsonNode)new JsonObject { ["i"] = c["i"].ToString(), ["s"] = "0" }).ToArray());
                    collected["cc"] = new JsonArray();
                    answer = collected;
                    return;
                }
                case "OpenItem":
                {
                    // The chest gives way to the item it holds, under the chest's id; the answer shows the chest as it was (CMDCheck.OpenItem).
                    if (item == null || item["c"] == null)
                    {
                        answer = NotFound(args[0], out status);
                        return;
                    }
                    items[items.IndexOf(item)] = new JsonObject { ["i"] = item["i"].ToString(), ["t"] = item["c"]["t"].ToString(), ["l"] = item["c"]["l"].ToString(), ["ct"] = "0" };
                    answer = new JsonObject { ["i"] = item.DeepClone() };
                    return;
                }
                case "UseItem":
                {
                    // The entities the item affects are the client's (its new units, the collectors it boosts): args after the item's id.
                    if (item == null)
                    {
                        answer = NotFound(args[0], out status);
                        return;
                    }
                    ItemModel model = BaseModel<ItemModel>.getByTID((TID)Number(item["t"]), (int)Number(item["l"]));
                    item["ei"] = new JsonArray(args.Skip(1).Select(a => (JsonNode)a).ToArray());
                    if (model.Behavior == "SpawnUnit")
                    {
                        // Its units join the army (au, one entry a unit as GameStateVP400.loadAttackUnits reads them); the item is used up.
                        JsonArray army = state["au"] as JsonArray ?? new JsonArray();
                        state["au"] = army;
                        UnitModel unit = UnitModel.FindByName(model.SummonUnit, model.UnitLevel);
                        for (int i = 0; i < model.UnitCount; i++)
                        {
                            army.Add(new JsonObject { ["t"] = ((int)unit.TID).ToString(), ["l"] = model.UnitLevel.ToString() });
                        }
                        items.Remove(item);
                    }
                    else if (model.Behavior == "BoostCollector")
                    {
                        // Boosted collectors produce BuffValuePercentage more until the item's time ends (Village.Settle).
                        item["ct"] = Time(now + model.BuffDurationH * 3600.0);
                        foreach (string id in args.Skip(1))
                        {
                            JsonObject building = Building(state, id);
                            if (building != null)
                            {
                                building["bo"] = model.BuffValuePercentage.ToString();
                                building["be"] = item["ct"].ToString();
                            }
                        }
                    }
                    answer = new JsonObject { ["i"] = item.DeepClone() };
                    return;
                }
                case "DestroyItem":
                    if (item == null)
                    {
                        answer = NotFound(args[0], out status);
                        return;
                    }
                    items.Remove(item);
                    // A boost thrown away ends on the collectors it boosts.
                    foreach (JsonObject building in (item["ei"] as JsonArray ?? new JsonArray()).Select(id => Building(state, id.ToString())).Where(b => b?["be"]?.ToString() == item["ct"]?.ToString()))
                    {
                        building.Remove("bo");
                        building.Remove("be");
                    }
                    answer = Resources(pi);
                    return;
                case "UnlockItem":
                {
                    // The first locked slot opens for gems (ItemInventory.getFirstUnlockAmount).
                    int locked = (int)Number(inventory["k"]);
                    if (locked < ItemInventory.MAX_NUM_STORAGES)
                    {
                        village.Pay(EResource.GEMS, ItemInventory.FIRST_UNLOCK_GEMS + Math.Max(0, locked - ItemInventory.INITIAL_OPEN_STORAGES) * ItemInventory.UNLOCK_GEMS_STEP);
                        inventory["k"] = (locked + 1).ToString();
                    }
                    answer = Resources(pi);
                    return;
                }
            }
        }

        // A chest item (the item the chest's model names) and what it holds, rolled by the chest's table as it comes (ChestProb).
        static JsonObject Chest(int id, ChestModel chest)
        {
            ItemModel holds = new ChestProb().getBestItemModel(chest, ChestProb.ProbType.Choosen);
            return new JsonObject
            {
                ["i"] = id.ToString(), ["t"] = ((int)chest.ItemAssociated).ToString(), ["l"] = chest.Level.ToString(), ["ct"] = "0",
                ["c"] = new JsonObject { ["t"] = ((int)holds.TID).ToString(), ["l"] = holds.Level.ToString() }
            };
        }

        static double Number(JsonNode node)
        {
            double value;
            return double.TryParse(node?.ToString(), NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : 0;
        }
    }
}
