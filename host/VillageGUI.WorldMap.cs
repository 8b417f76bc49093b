// Stand-in for the world map's objects of the Unity scenes: the dialog that sends support troops to a node (VillageScene, under GUIManager,
// opened by the node panel's donate button as "DonateTroopDialog") and the arrow home in the HUD. The carts' pool and touch are the items'
// (VillageGUI.Items.cs).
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
            buildHomeTracker(GameObject.Find("GUIManager/HUD"));
        }
    }

    // HomeTracker, shown on the world map only (as the HUD's home button): in a corner of the screen (its arrow's screen point), the arrow
    // that points at the village (pressed, the map goes back to it) and the distance; both start hidden and fade in while the village is
    // farther from the view's centre than that corner.
    static void buildHomeTracker(GameObject hud)
    {
        GameObject go = ui("HomeTracker", hud);
        go.SetActive(false);
        go.transform.position = new Vector3(120f, 120f, 0f);
        shownIn(go.AddComponent<GUISceneActivation>(), EScene.BigMap);
        GameObject arrow = ui("HomePointerArrow", go, typeof(Image), typeof(Button));
        onClick(arrow, () => GUIManager.Instance.clickInGoToVillage());
        HomeTracker tracker = go.AddComponent<HomeTracker>();
        tracker.homePointerArrow = arrow.transform;
        tracker.homePointerArrowImage = arrow.GetComponent<Image>();
        tracker.homePointerArrowImage.color = new Color(1f, 1f, 1f, 0f);
        tracker.kmTextMesh = ui("KmText", arrow, typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
        tracker.kmTextMesh.color = new Color(1f, 1f, 1f, 0f);
        go.SetActive(true);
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
