// Stand-in for the world map's objects of the Unity scenes: the dialog that sends support troops to a node (VillageScene, under GUIManager,
// opened by the node panel's donate button as "DonateTroopDialog"). The carts' pool and touch are the items' (VillageGUI.Items.cs).
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static partial class VillageGUI
{
    static partial void buildWorldMapGUI(string scene)
    {
        if (scene == "VillageScene")
        {
            buildDonateTroopDialog(GameObject.Find("GUIManager"));
        }
    }

    // GUIDonateTroopDialog: the army's troops (each tapped to choose one, GUIDonateDialogElemnt), those chosen (each with its remove
    // button, GUIDonateDialogElemntSelected), the send button and the close button.
    static void buildDonateTroopDialog(GameObject guiManager)
    {
        GameObject parent = ui("DonateTroopCanvas", guiManager);
        parent.SetActive(false);
        GameObject go = ui("DonateTroopDialog", parent, typeof(CanvasGroup));
        texts(go, "Dialog/Header/Text", "Dialog/Content/Advice");
        ui("List", path(go, "Dialog/Content/Army/Scroll"), typeof(UIList));
        ui("List", path(go, "Dialog/Content/Donate/Scroll"), typeof(UIList));
        GUIDonateTroopDialog dialog = go.AddComponent<GUIDonateTroopDialog>();
        onClick(ui("DonateButton", path(go, "Dialog/Footer"), typeof(Button)), dialog.clickInDonate);
        onClick(ui("CloseButton", path(go, "Dialog/Header"), typeof(Button)), dialog.hide);

        GameObject prefabs = ui("Prefabs", parent);
        prefabs.SetActive(false);
        GameObject unit = texts(images(ui("Unit", prefabs, typeof(Image)), "Graphic"), "LevelText", "Number");
        holding(unit);
        dialog._prefabElemnt = unit.AddComponent<GUIDonateDialogElemnt>();
        GameObject chosen = texts(images(ui("ChosenUnit", prefabs, typeof(Image)), "Graphic"), "LevelText", "Number");
        holding(ui("Remove", chosen));
        dialog._prefabElemntSelected = chosen.AddComponent<GUIDonateDialogElemntSelected>();
        parent.SetActive(true);
    }
}
