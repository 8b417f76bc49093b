using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The village's chat panel (GUIChat) driven by its arrow, its input field and its send button: the global room between players, the word
// filter, and a clan's room that only its members get. Another player's phone, while one plays here, is a bare socket client signed in as him.
public class ChatTests
{
    static ChatTests()
    {
        Assert.True(Village.Port > 0);
    }

    [Fact]
    public void TwoPlayersSeeEachOthersGlobalMessagesAndAListedWordIsMasked()
    {
        ClanTests.restart(null);
        string first = Application.persistentDataPath;
        string firstId = Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getPlayerID();
        openFullChat();
        send("");
        send("hello from the first");
        Assert.True(ClanTests.run(() => shown().Contains("hello from the first")));
        // The empty one was never sent.
        Assert.Single(chat().getChatSys().getAllMessages(), m => m.playerId == firstId);

        ClanTests.restart(null);
        openFullChat();
        Assert.True(ClanTests.run(() => shown().Contains("hello from the first")));
        send("what the heck");
        Assert.True(ClanTests.run(() => shown().Contains("what the ****")));

        // Opening the chat later shows the room's history.
        ClanTests.restart(first);
        openFullChat();
        Assert.True(ClanTests.run(() => shown().Contains("hello from the first") && shown().Contains("what the ****")));
        Assert.True(Village.Warnings.Count == 0, ClanTests.log());
    }

    [Fact]
    public void ClanMessagesReachTheClansMembersOnlyAndOpeningTheChatLaterShowsThem()
    {
        ClanTests.restart(null);
        var outsider = credentials();
        ClanTests.restart(null);
        string leaderDir = Application.persistentDataPath;
        var leader = credentials();
        ClanTests.reachClanLevel();
        ClanTests.openCreateDialog();
        ClanTests.createClan("Owls", "OWL");
        ClanTests.restart(null);
        ClanTests.reachClanLevel();
        ClanTests.join("Owls");

        var leaderGot = new List<string>();
        var outsiderGot = new List<string>();
        SocketIO.SocketIOComponent leaderPhone = phone(leader, leaderGot);
        SocketIO.SocketIOComponent outsiderPhone = phone(outsider, outsiderGot);
        Assert.True(ClanTests.run(() => leaderGot.Contains("authenticated") && outsiderGot.Contains("authenticated")));

        // The member's panel is on his clan's tab: his message reaches the leader's phone and not the outsider's.
        openFullChat();
        send("owls meet at dawn");
        Assert.True(ClanTests.run(() => shown().Contains("owls meet at dawn") && leaderGot.Contains("owls meet at dawn")));
        // Only members speak in the room: the outsider's try is dropped, the leader's answer reaches the member's panel.
        outsiderPhone.Emit("ChatMessage", new JSONObject(new Dictionary<string, string> { ["room"] = "OWL", ["CT"] = "let me in" }));
        leaderPhone.Emit("ChatMessage", new JSONObject(new Dictionary<string, string> { ["room"] = "OWL", ["CT"] = "see you there" }));
        Assert.True(ClanTests.run(() => shown().Contains("see you there")));
        Assert.DoesNotContain("let me in", shown());
        Assert.DoesNotContain("owls meet at dawn", outsiderGot);

        ClanTests.restart(leaderDir);
        openFullChat();
        Assert.True(ClanTests.run(() => shown().Contains("owls meet at dawn") && shown().Contains("see you there")));
        Assert.True(Village.Warnings.Count == 0, ClanTests.log());
    }

    static GUIChat chat()
    {
        return GameObject.Find("HUD/Chat").GetComponent<GUIChat>();
    }

    // Once the panel has gone down (as it does at the start), its arrow opens it to half, and its area to full; each takes a moment.
    static void openFullChat()
    {
        Assert.True(ClanTests.run(() => !chat().transform.Find("Content/ChatContentFull").gameObject.activeSelf));
        press("Content/ChatBg/ReduceChat");
        Host.RunFrames(15, StartRun.FrameTime);
        press("Content/EnableArea");
        Host.RunFrames(15, StartRun.FrameTime);
        Assert.Equal(GUIChat.EChatStatus.OPEN_FULL, chat()._chatStatus);
    }

    static void send(string text)
    {
        chat().transform.Find("Content/InputField").GetComponent<InputField>().text = text;
        press("Content/SendButton");
    }

    static void press(string path)
    {
        chat().transform.Find(path).GetComponent<Button>().onClick.Invoke();
    }

    // The texts of the full view's rows.
    static List<string> shown()
    {
        return chat().transform.Find("Content/ChatContentFull/Content").GetComponentsInChildren<GUIChatFullMessage>()
            .Select(m => m.transform.Find("RightSize/Text").GetComponent<TextMeshProUGUI>().text).ToList();
    }

    static Dictionary<string, string> credentials()
    {
        return new Dictionary<string, string>(GarnoVik.Game.Client.getClientSingleton().headers);
    }

    // A socket client signed in with the credentials, keeping what it is told: that it is signed in, and the clan room's message texts.
    static SocketIO.SocketIOComponent phone(Dictionary<string, string> credentials, List<string> got)
    {
        var socket = new GameObject("Phone").AddComponent<SocketIO.SocketIOComponent>();
        socket.url = "ws://" + GameServer.Server.Address + "/socket.io/?EIO=4&transport=websocket";
        socket.On("authenticate", e => socket.Emit("authenticate", new JSONObject(credentials)));
        socket.On("authenticated", e => got.Add("authenticated"));
        socket.On("ChatMessage:OWL", e => got.Add(e.dataNode["CT"].Value));
        socket.Connect();
        return socket;
    }
}
