// Stand-in for the Unity scenes' quest objects: the quest buttons of the village HUD, the chapter dialog, the daily quest's
// dialog and the notifications manager (VillageScene), the quest giver of the quest-guy scene with his offers (QuestGuyScene), and the
// quest log's notification of a battle (AttackScene).
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static partial class VillageGUI
{
    static partial void buildQuestGUI(string scene)
    {
        if (scene == "VillageScene")
        {
            buildQuestButtons(GameObject.Find("HUD"));
            // The map button also stands in the quest giver's scene: the way back to the world map.
            GameObject.Find("HUD/Buttons/MapButton").GetComponent<GUISceneActivation>().inQuest = true;
            buildQuestDialogs();
            StartScenes.obj("NotificationsManager", null, typeof(NotificationsManager));
        }
        else if (scene == "QuestGuyScene")
        {
            buildQuestGuyGUI(StartScenes.obj("QuestGuy", null, typeof(QuestGuy)).GetComponent<QuestGuy>());
        }
        else if (scene == "AttackScene")
        {
            buildQuestLogNotify();
        }
    }

    // The quest giver's offers (QuestGuy.getQuestOffers, ready as he speaks with the player: OnChapterInfoLoaded), a quest's button each
    // that selects it (selectNode), up to the four that a round's selection holds (QuestHistory); and his accept button (acceptTheQuest).
    static void buildQuestGuyGUI(QuestGuy guy)
    {
        GameObject gui = ui("QuestGuyGUI", null);
        var offers = new QuestButtonGUI[4];
        for (int i = 0; i < offers.Length; i++)
        {
            int indx = i;
            offers[i] = questNodeButton(path(gui, "Offers"), "Quest" + i, () => guy.selectNode(indx));
        }
        guy.OnChapterInfoLoaded += () =>
        {
            QuestGraphNode[] nodes = guy.getQuestOffers();
            for (int i = 0; i < nodes.Length; i++)
            {
                offers[i].init(nodes[i], null, new Vector2(i * 2f, 0f));
            }
        };
        onClick(ui("AcceptQuestButton", gui, typeof(Image), typeof(Button)), guy.acceptTheQuest);
    }

    // The quest giver's button and the "quest available here" button open the chapter dialog; the quest log (the quest in progress,
    // with its button to the quest giver on the world map) and the completed quest's log; the daily quest's button, which opens
    // the daily quest's dialog, as its claim button does once the quest is complete. In HUD/Buttons, where the tutorial finds them.
    static void buildQuestButtons(GameObject hud)
    {
        GameObject buttons = path(hud, "Buttons");
        GameObject guy = ui("QuestGuyButton", buttons, typeof(Image), typeof(Button));
        shownIn(guy.AddComponent<GUISceneActivation>(), EScene.Village, EScene.BigMap);
        onClick(guy, () => GUIManager.Instance.showQuestDialog());
        GameObject available = ui("QuestAvaliableButton", buttons, typeof(Image), typeof(Button), typeof(GUIQuestAvaliableHereBtn));
        onClick(available, () => GUIManager.Instance.showQuestDialog());
        // Its arrow bounces over it until the player takes his first chapter quest; the quest log's over its target button until pressed.
        GUIQuestAvaliableHereBtn availableButton = available.GetComponent<GUIQuestAvaliableHereBtn>();
        availableButton._arrow = ui("Arrow", available, typeof(Image)).transform;
        availableButton._localRelativeMov = new Vector3(0f, 20f, 0f);
        availableButton._durationMove = 0.4f;
        // These show themselves as their quests go (GUIQuestBtn), in no scene by GUISceneActivation's list (the end of the tutorial asks it).
        shownIn(availableButton);
        foreach (string name in new[] { "QuestLogButton", "QuestCompletedLogButton" })
        {
            GameObject log = ui(name, buttons, typeof(Image), typeof(Button), typeof(CanvasGroup));
            ui("TaskInfoText", log, typeof(TextMeshProUGUI));
            ui("TaskInfoCounterText", log, typeof(TextMeshProUGUI));
            GUIQuestLogButton logButton = log.AddComponent<GUIQuestLogButton>();
            shownIn(logButton);
            onClick(log, () => GUIManager.Instance.showQuestDialog());
            if (name == "QuestLogButton")
            {
                logButton._targetButton = ui("TargetButton", log, typeof(Image), typeof(UIButton)).GetComponent<UIButton>();
                onClick(logButton._targetButton.gameObject, logButton.clickInTargetButton);
                logButton._arrow = ui("Arrow", log, typeof(Image)).transform;
                logButton._localRelativeMov = new Vector3(0f, 20f, 0f);
                logButton._durationMove = 0.4f;
            }
        }

        GameObject daily = ui("DailyQuestButton", buttons, typeof(Image), typeof(Button));
        GUIQuestButton dailyButton = daily.AddComponent<GUIQuestButton>();
        onClick(daily, dailyButton.clickInClaimRewardButton);
        shownIn(dailyButton, EScene.Village, EScene.BigMap);
        dailyButton.crownsCounterGO = ui("Counter", daily);
        dailyButton.symbol = ui("Symbol", dailyButton.crownsCounterGO, typeof(Image)).GetComponent<Image>();
        dailyButton.bar = ui("Bar", dailyButton.crownsCounterGO, typeof(Image)).GetComponent<Image>();
        dailyButton.counterText = ui("CounterText", dailyButton.crownsCounterGO, typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
        dailyButton.aditionalText = ui("AditionalText", dailyButton.crownsCounterGO, typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
        dailyButton.nextAvaliableText = ui("NextAvaliableText", daily, typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
        dailyButton.claimRewardGO = ui("ClaimRewardButton", daily, typeof(Image), typeof(Button));
        onClick(dailyButton.claimRewardGO, dailyButton.clickInClaimRewardButton);
        dailyButton.goldFoodGemsImgs = new[] { dailyButton.symbol };
    }

    // The quest log's notification (GUIQuestLogNotify), sliding in with the chapter quest's count as it rises in a battle and "completed" once
    // it is done. In the battle's GUI scene, built for each battle: its Awake listens to the quest system of the player whose village the
    // battle left (the village scene is built at the start before any player is loaded, and the player is loaded anew at each return home).
    static void buildQuestLogNotify()
    {
        GameObject notify = ui("QuestLogNotify", null);
        GameObject image = ui("QuestImage", notify, typeof(Image));
        ui("QuestCouterText", image, typeof(TextMeshProUGUI));
        ui("QuestText", image, typeof(TextMeshProUGUI));
        notify.AddComponent<GUIQuestLogNotify>();
    }

    // The chapter dialog (the chapter's quest graph and the selected quest with its accept/claim button) and the daily quest's
    // dialog that the daily quest button opens as DailyBountyDialog (claim and destroy buttons).
    static void buildQuestDialogs()
    {
        GameObject canvas = ui("QuestDialogs", null);
        canvas.SetActive(false);
        GameObject chapterGo = ui("GUIChapterInfoDialog", canvas, typeof(CanvasGroup));
        ui("Text", path(chapterGo, "Dialog/Header/Text"), typeof(TextMeshProUGUI));
        GameObject content = path(chapterGo, "Dialog/Content");

        GameObject chapterInfoGo = ui("ChapterInfoGUI", content);
        GUIChapterInfo chapterInfo = chapterInfoGo.AddComponent<GUIChapterInfo>();
        onClick(ui("NextChapterButton", chapterInfoGo, typeof(Image), typeof(Button)), chapterInfo.nextChapter);
        ui("NextChapterMessageText", chapterInfoGo, typeof(TextMeshProUGUI));
        ui("EdgeImage", chapterInfoGo, typeof(Image));
        ui("EdgeInstances", chapterInfoGo);
        ui("BottomLeft", chapterInfoGo);
        ui("TopRight", chapterInfoGo).GetComponent<RectTransform>().anchoredPosition = new Vector2(900f, 600f);
        for (int i = 0; i < Chapter.MAX_LEVELS * Chapter.MAX_NODES_PER_LEVEL; i++)
        {
            questNodeButton(path(chapterInfoGo, "Buttons"), "Quest" + i);
        }

        GameObject questInfoGo = ui("QuestInfoGUI", content);
        GUIQuestInfo questInfo = questInfoGo.AddComponent<GUIQuestInfo>();
        ui("TaskText", questInfoGo, typeof(TextMeshProUGUI));
        ui("GemsRewardImage", questInfoGo, typeof(Image));
        GameObject accept = ui("AcceptQuestButton", questInfoGo, typeof(Image), typeof(Button));
        ui("Text", accept, typeof(TextMeshProUGUI));
        onClick(accept, questInfo.onButtonPressHandler);
        ui("QuestMessageText", questInfoGo, typeof(TextMeshProUGUI));
        ui("QuestImage", ui("1Node", questInfoGo), typeof(Image));
        GameObject twoNodes = ui("2Node", questInfoGo);
        ui("QuestImage", ui("Left", twoNodes), typeof(Image));
        ui("QuestImage", ui("Right", twoNodes), typeof(Image));
        ui("Rewards01", questInfoGo, typeof(UIList));
        GUIChapterInfoDialog chapterDialog = chapterGo.AddComponent<GUIChapterInfoDialog>();
        onClick(ui("CloseButton", path(chapterGo, "Dialog/Header"), typeof(Button)), chapterDialog.hide);

        GameObject dailyGo = ui("GUIDailyBountyDialog", canvas, typeof(CanvasGroup));
        GameObject footer = path(dailyGo, "Dialog/Content/Footer");
        GameObject destroy = ui("DestroyButton", footer, typeof(Image), typeof(Button));
        GameObject claim = ui("ClaimButton", footer, typeof(Image), typeof(Button));
        GUIDailyBountyDialog dailyDialog = dailyGo.AddComponent<GUIDailyBountyDialog>();
        dailyDialog._questGUI = questNodeButton(path(dailyGo, "Dialog/Content"), "Quest");
        onClick(destroy, dailyDialog.clickOnRemove);
        onClick(claim, dailyDialog.clickOnClaim);
        onClick(ui("CloseButton", path(dailyGo, "Dialog/Header"), typeof(Button)), dailyDialog.hide);
        canvas.SetActive(true);
    }

    // A quest's button in a chapter's graph (or of the quest giver's offers, selecting it): its background, selection and icon images and its
    // title (QuestButtonGUI's fields).
    static QuestButtonGUI questNodeButton(GameObject parent, string name, UnityEngine.Events.UnityAction select = null)
    {
        GameObject go = ui(name, parent);
        GameObject content = ui("Content", go, typeof(Image), typeof(Button));
        QuestButtonGUI button = go.AddComponent<QuestButtonGUI>();
        button.button = content.GetComponent<Button>();
        button.bgImage = content.GetComponent<Image>();
        button.selImage = ui("Selection", content, typeof(Image)).GetComponent<Image>();
        button.iconImage = ui("Icon", content, typeof(Image)).GetComponent<Image>();
        button.text = ui("Text", content, typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
        onClick(content, select ?? button.onClick);
        return button;
    }
}
