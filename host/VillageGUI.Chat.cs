// Stand-in for the chat panel of the village's HUD (HUD/Chat, the object the tutorial finds as "Chat"): GUIChat with its
// input field and send button, the small and full message views, the message bubble and the global and clan tabs.
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static partial class VillageGUI
{
    static partial void buildChatGUI(string scene)
    {
        if (scene != "VillageScene")
        {
            return;
        }
        GameObject go = ui("Chat", GameObject.Find("HUD"));
        go.SetActive(false);
        GUIChat chat = go.AddComponent<GUIChat>();
        chat._fullSize = 800;
        chat._halfSize = 300;
        ui("BG", go);
        GameObject content = ui("Content", go);
        GameObject bg = ui("ChatBg", content, typeof(Image));
        onClick(ui("ReduceChat", bg, typeof(Button)), chat.clickInDownArrowButton);
        path(bg, "ReduceChat/ReduceChatGraphic/Arrow").AddComponent<Image>();
        onClick(ui("GlobalChat", bg, typeof(Button)), () => chat.clickInGlobalChat());
        ui("Graphic", path(bg, "GlobalChat"), typeof(Image), typeof(CanvasGroup));
        onClick(ui("ClanChat", bg, typeof(Button)), () => chat.clickInClanChat());
        ui("Graphic", path(bg, "ClanChat"), typeof(Image), typeof(CanvasGroup));
        ui("InputField", content, typeof(InputField), typeof(CanvasGroup));
        onClick(ui("SendButton", content, typeof(Image), typeof(Button), typeof(CanvasGroup)), chat.clickInSend);
        onClick(ui("EnableArea", content, typeof(Button)), chat.clickInHalfArea);

        // The small view: the last lines of the room; the full view: a row per message, which opens the bubble when pressed.
        foreach (GameObject row in chatRows(content, "ChatContentSmall", 8, null))
        {
            ui("Text", row, typeof(TextMeshProUGUI));
            row.AddComponent<GUIChatSimpleMessage>();
        }
        foreach (GameObject row in chatRows(content, "ChatContentFull", 10, chat.moveScroll))
        {
            foreach (string image in new[] { "LeftSize/LeagueIcon", "LeftSize/LevelBadge", "RightSize/ClanAndName/ClanImage/ClanHonor",
                "RightSize/ClanAndName/ClanImage/ClanBanner", "RightSize/ClanAndName/ClanImage/ClanSymbol" })
            {
                path(row, image).AddComponent<Image>();
            }
            foreach (string text in new[] { "LeftSize/LevelBadge/LevelText", "RightSize/ClanAndName/ClanName", "RightSize/ClanAndName/PlayerTitle",
                "RightSize/ClanAndName/PlayerName", "RightSize/Text", "RightSize/TimeAgo" })
            {
                path(row, text).AddComponent<TextMeshProUGUI>();
            }
            GUIChatFullMessage message = row.AddComponent<GUIChatFullMessage>();
            row.AddComponent<Button>();
            onClick(row, () => chat.clickInChatElement(message));
        }

        GUIChatBubble bubble = ui("GUIChatBubble", content, typeof(CanvasGroup), typeof(GUIChatBubble)).GetComponent<GUIChatBubble>();
        onClick(ui("ViewInMap", bubble.gameObject, typeof(Button)), bubble.clickInViewInMap);
        onClick(ui("ViewClan", bubble.gameObject, typeof(Button)), bubble.clickInViewClan);
        for (int i = 1; i <= 3; i++)
        {
            int pos = i - 1;
            GameObject button = ui("Position" + i, bubble.gameObject, typeof(Button));
            ui("Text", button, typeof(TextMeshProUGUI));
            onClick(button, () => bubble.clickInPos(pos));
        }
        go.SetActive(true);
    }

    // A vertical infinite scroll of message rows, newest at the bottom; onNewIndex (if any) fills a row for a message.
    static GameObject[] chatRows(GameObject parent, string name, int rows, UnityEngine.Events.UnityAction<GameObject, int> onNewIndex)
    {
        UIInfiniteScroll scroll = ui(name, parent, typeof(CanvasGroup), typeof(UIInfiniteScroll)).GetComponent<UIInfiniteScroll>();
        scroll.horizontal = false;
        scroll._downOrRightToTopOrLeft = true;
        scroll._screenElements = rows - 3;
        scroll.content = ui("Content", scroll.gameObject).GetComponent<RectTransform>();
        scroll.OnNewIndexEvent = new UIInfiniteScroll.NewIndexEvent();
        if (onNewIndex != null)
        {
            scroll.OnNewIndexEvent.AddListener(onNewIndex);
        }
        var list = new GameObject[rows];
        for (int i = 0; i < rows; i++)
        {
            list[i] = ui("Message" + i, scroll.content.gameObject, typeof(CanvasGroup));
        }
        return list;
    }
}
