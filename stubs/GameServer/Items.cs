// Stand-in for the game's server: the player's shield and item inventory (ii), kept by the game's own tables (ShieldModel, ItemModel,
// ChestModel and its ChestProb roll) as the client applies them.
using System;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    public static partial class Commands
    {
        static partial void runItems(World world, Player player, string name, string[] args, string argsStr, ref JsonNode answer, ref int status)
        {
            double now = World.NowSec();
            JsonObject pi = player.State["pi"].AsObject();
            var village = new Village(player.State);
            switch (name)
            {
                case "BuyShield":
                {
                    // A shield bought while one lasts adds its time to what is left (GUIShop.acceptButtonShieldSpendingGems).
                    ShieldModel model = BaseModel<ShieldModel>.getByTID((TID)Int(args, 0));
                    village.Pay(EResource.GEMS, model.Gems);
                    double sct = Math.Max(now, Number(pi["sct"])) + model.TimeH * 3600.0;
                    pi["sct"] = player.Node["sct"] = Time(sct);
                    answer = new JsonObject { ["sct"] = Time(Math.Floor(sct)), ["r"] = village.Resources() };
                    return;
                }
            }
        }

        static double Number(JsonNode node)
        {
            double value;
            return double.TryParse(node?.ToString(), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out value) ? value : 0;
        }
    }
}
