// Stand-in for the item and shield GUI of the village scene: the HUD's shield counter and inventory button, the item dialog (GUIItemDialog)
// with its selection panel, chest roulette and prize panel, the active-items dialog, the inventory, active and roulette item prefabs,
// and the shop's shield cell; with the child paths their code looks up and each button wired to its handler.
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static partial class VillageGUI
{
    static partial void buildItemGUI(string scene)
    {
        if (scene != "VillageScene")
        {
            return;
        }
        GameObject hud = GameObject.Find("HUD");
        ui("Text", ui("ShieldCounter", hud), typeof(TextMeshProUGUI)).transform.parent.gameObject.AddComponent<GUIShieldCounter>();
    }

    // A shield's cell also shows the shield's time and, flipped, its name and description (GUIShopShieldElement.init).
    static GUIShopShieldElement shieldCell(GUIShopShieldElement cell)
    {
        ui("Time", path(cell.gameObject, "Footer"), typeof(TextMeshProUGUI));
        ui("Name", path(cell.gameObject, "Info"), typeof(TextMeshProUGUI));
        ui("Description", path(cell.gameObject, "Info"), typeof(TextMeshProUGUI));
        return cell;
    }
}
