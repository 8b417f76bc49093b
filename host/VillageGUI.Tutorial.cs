// Stand-in for the Unity scenes' tutorial objects: the tutorial scene (TutorialScene) with the TutorialDirector and its steps, the
// tutorial's GUI (text boxes, the old guy, arrows, hands, floating text, the set-name dialog) and its world GUI (arrow, hands); the
// village HUD's counters that only the tutorial hides and shows; the world map's enter-battle panel the tutorial hides; the user
// helpers' manager and BothGUIManager's helper arrows and hand (StartScene).
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static partial class VillageGUI
{
    static partial void buildTutorialGUI(string scene)
    {
        switch (scene)
        {
            case "TutorialScene":
                buildTutorial();
                break;
            case "StartScene":
                buildHelpers(GameObject.Find("BothGUIManager"));
                break;
            case "VillageScene":
                counter<ResourceCounter>(GameObject.Find("GUIManager/HUD"), "Counters/RightTopCounters/StoneCounter", EResource.STONES);
                counter<ResourceCounter>(GameObject.Find("GUIManager/HUD"), "Counters/PoblationCounter", EResource.POBLATION);
                break;
            case "BigMapScene":
                ui("PVEBigMapNodeEnterBattleGUI", GameObject.Find("WorldGUI"), typeof(PVEBigMapNodeEnterBattleGUI));
                break;
        }
    }

    // UserHelperManager, and the arrows (over the map and on the screen) and the dragging hand that its helpers point with.
    static void buildHelpers(GameObject both)
    {
        StartScenes.obj("UserHelperManager", null, typeof(UserHelperManager)).GetComponent<UserHelperManager>()._frequency = 0.1f;
        BothGUIManager manager = both.GetComponent<BothGUIManager>();
        manager._arrowWorld = ui("GUIArrowWorld", both, typeof(Image), typeof(GUIArrowWorld));
        manager._arrowScreen = ui("GUIArrowScreen", both, typeof(Image), typeof(GUIArrowScreen));
        manager._arrowWorld.GetComponent<GUIArrow>()._animationDuration = manager._arrowScreen.GetComponent<GUIArrow>()._animationDuration = 0.4f;
        GUIHandSpell hand = ui("HandSpell", both, typeof(GUIHandSpell)).GetComponent<GUIHandSpell>();
        hand._hand = ui("Hand", hand.gameObject, typeof(Image)).GetComponent<Image>();
        hand._timeFadding = 0.2f;
        hand._timeMoving = 1f;
        hand._steps = 0.05f;
        manager._handSpell = hand.gameObject;
    }

    // The tutorial's root: the director with its steps, its GUI and its world GUI (TutorialDirector.Start finds them beside it).
    static void buildTutorial()
    {
        // The village HUD's objects that the tutorial hides and shows again (TutorialDirector.hideGUIElements), where no feature builds them.
        GameObject hud = GUIManager.Instance.transform.Find("HUD").gameObject;
        foreach (string name in new[] { "Texts", "Buttons/SettingButton", "Buttons/GoToSectorButton", "Buttons/MarchButtons" })
        {
            path(hud, name);
        }

        GameObject root = ui("Tutorial", null);
        GameObject director = ui("TutorialDirector", root, typeof(TutorialBattle), typeof(TutorialBigMap), typeof(TutorialVillageTrainArmy),
            typeof(TutorialVillageRechargeMana), typeof(TutorialVillageBuildTower), typeof(TutorialVillageSetNameTutorial), typeof(TutorialVillageEndingTutorial));
        TutorialBattle battle = director.GetComponent<TutorialBattle>();
        battle._startBackgroundTime = 0.2f;
        battle._startOldGuyTime = 0.5f;
        battle._startTextBoxTime = 1f;
        battle._finishBackgroundTime = 0.3f;
        battle._startingHandPosition01 = new Vector3(10f, 8f);
        director.GetComponent<TutorialVillageRechargeMana>()._handSpellDialogDelay = 0.5f;
        director.GetComponent<TutorialVillageSetNameTutorial>()._timeToFinishTutorial = 0.5f;
        director.GetComponent<TutorialVillageEndingTutorial>()._timeToFinishTutorial = 0.5f;
        TutorialDirector tutorial = director.AddComponent<TutorialDirector>();
        tutorial._refX = Screen.width;
        tutorial._refY = Screen.height;

        GameObject gui = ui("GUI", root);
        onClick(widget<TutorialGUIBackground>(gui, "Background", typeof(Image), typeof(Button)), tutorial.clickInBackground);
        GameObject images = ui("Images", gui);
        foreach (string box in new[] { "TextBox", "TextBoxRight" })
        {
            onClick(widget<TutorialGUITextBox>(images, box, typeof(Image), typeof(Button)), tutorial.clickInTextBox);
            widget<TutorialGUIText>(path(images, box), "Text", typeof(TextMeshProUGUI));
        }
        foreach (string oldGuy in new[] { "oldGuy", "oldGuyCaged", "oldGuyRight" })
        {
            onClick(widget<TutorialGUIOldGuy>(images, oldGuy, typeof(Image), typeof(Button)), tutorial.clickInOldGuy);
        }
        widget<TutorialGUIArrowScreen>(images, "arrow", typeof(Image)).GetComponent<TutorialGUIArrowScreen>()._movementPosition = new Vector2(0f, 20f);
        GameObject hand = widget<TutorialGUIHandScreen>(images, "Hand", typeof(TutorialGUIHandScreenHoldBarbarianButton));
        TutorialGUIHandScreenHoldBarbarianButton hold = hand.GetComponent<TutorialGUIHandScreenHoldBarbarianButton>();
        hold._hand = ui("Hand", hand, typeof(Image)).transform;
        hold._text = ui("Text", hand, typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
        hold._fadeInTime = hold._scaleDownTime = hold._fadeOutTime = 0.2f;
        GameObject handSpell = widget<TutorialGUIHandSpellDialog>(images, "HandSpell");
        TutorialGUIHandSpellDialog spellHand = handSpell.GetComponent<TutorialGUIHandSpellDialog>();
        spellHand._hand = ui("Hand", handSpell, typeof(Image)).GetComponent<Image>();
        spellHand._timeFadding = 0.2f;
        spellHand._timeMoving = 1f;
        spellHand._steps = 0.05f;
        widget<TutorialGUIFloatingText>(images, "FloatingText", typeof(TextMeshProUGUI));
        buildSetNameDialog(gui, director.GetComponent<TutorialVillageSetNameTutorial>());

        GameObject world = ui("WorldGUI", root);
        widget<TutorialGUIArrowScreen>(world, "arrow", typeof(SpriteRenderer)).GetComponent<TutorialGUIArrowScreen>()._movementPosition = new Vector2(0f, 0.5f);
        GameObject worldHand = widget<TutorialGUIHand>(world, "Hand", typeof(TutorialGUIHandSpell), typeof(TutorialGUIHandSpawnUnitsNew));
        TutorialGUIHandSpell tap = worldHand.GetComponent<TutorialGUIHandSpell>();
        tap._handMoving = ui("HandMoving", worldHand, typeof(SpriteRenderer)).transform;
        tap._handTapping = ui("HandTapping", worldHand, typeof(SpriteRenderer)).transform;
        TutorialGUIHandSpawnUnitsNew spawn = worldHand.GetComponent<TutorialGUIHandSpawnUnitsNew>();
        spawn._hand = ui("HoldHand", worldHand, typeof(SpriteRenderer)).transform;
        spawn._wave = ui("Wave", worldHand, typeof(SpriteRenderer), typeof(Animation)).transform;
        spawn._text = ui("Text", worldHand, typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
        spawn._fadeInTime = spawn._timeMove = spawn._scaleDownTime = spawn._fadeOutTime = 0.2f;
        for (int i = 1; i <= 3; i++)
        {
            widget<TutorialGUISwipeHand>(world, "HandSwipe0" + i, typeof(SpriteRenderer)).GetComponent<TutorialGUISwipeHand>()._delay = 1f;
        }
    }

    // A tutorial widget: the TutorialGUI of that kind (the first, which the director takes) on a GUI object, with its animation's length.
    static GameObject widget<T>(GameObject parent, string name, params Type[] components) where T : TutorialGUI
    {
        GameObject go = ui(name, parent);
        go.AddComponent<T>()._animationDuration = 0.2f;
        foreach (Type t in components)
        {
            go.AddComponent(t);
        }
        return go;
    }

    // The set-name dialog: the name's input field, whose text the director reads, and the done button that checks it.
    static void buildSetNameDialog(GameObject gui, TutorialVillageSetNameTutorial setName)
    {
        GameObject dialog = ui("TutorialSetNameDialog", gui, typeof(CanvasGroup));
        GameObject content = path(dialog, "Dialog/Content");
        GameObject input = ui("InputField", content, typeof(InputField));
        GameObject text = ui("Text", input, typeof(Text));
        input.GetComponent<InputField>().textComponent = text.GetComponent<Text>();
        onClick(ui("DoneButton", content, typeof(Button)), () => setName.clickInDone(text));
        dialog.AddComponent<TutorialSetNameDialog>();
    }
}
