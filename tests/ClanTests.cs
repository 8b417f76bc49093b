using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

// Clans, driven through the clan button, the clan dialog's tabs and the create-clan dialog as a player drives them.
public class ClanTests
{
    static ClanTests()
    {
        Assert.True(Village.Port > 0);
    }

    [Fact]
    public void APlayerCreatesAClanFromTheDialogsAndAnotherFindsItInTheSearchAndJoins()
    {
        start();
        ResourceManager rm = Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM();
        int gold = rm.getCurrentValue(EResource.GOLD);
        openCreateDialog();

        // An empty name: the game's message, and nothing is created.
        press("CreateClanDialog/Dialog/Content/CreateClanButton");
        Assert.Contains("The clan name must have 3 to 20 letters", Village.Messages());
        Assert.False(clanSys().hasClan());

        createClan("Wolves", "WLF");
        Assert.Equal(gold - 500, rm.getCurrentValue(EResource.GOLD));
        Assert.Contains("Clan Wolves created", Village.Messages());
        // The clan dialog comes back on its info tab.
        Assert.True(run(() => text(Members) == "1/50"), log());
        Assert.Contains("Wolves", text("ClanDialog/Dialog/TabMyClan/Top/Data/ClanName"));

        // A player whose 300 gold (the server's) falls short buys the missing 200 with gems; the name, beyond ASCII, shows as typed.
        start();
        string poor = Application.persistentDataPath, poorId = Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getPlayerID();
        lock (GameServer.Server.CurrentWorld.Sync)
        {
            GameServer.Server.CurrentWorld.Find(poorId).State["pi"]["g"] = "300";
        }
        restart(poor);
        rm = Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM();
        int gems = rm.getCurrentValue(EResource.GEMS);
        openCreateDialog();
        createClan("Lobos Ñandú", "LOB", true);
        Assert.Equal(gems - rm.gemsForResource(EResource.GOLD, 200), rm.getCurrentValue(EResource.GEMS));
        Assert.True(run(() => text(Members) == "1/50"), log());
        Assert.EndsWith("</color> Lobos Ñandú", text("ClanDialog/Dialog/TabMyClan/Top/Data/ClanName"));

        // Another player finds it in the search under that name.
        start();
        openClanDialog();
        Assert.True(run(() => find("ClanDialog/Dialog/TabSearchClan/Bot/Scroll/Content").GetComponentsInChildren<GUIClanInfoElement>()
            .Any(r => r.transform.Find("ClanData/ClanNameAndTag").GetComponent<TextMeshProUGUI>().text.EndsWith(" Lobos Ñandú"))), log());
        press("ClanDialog/Dialog/Header/CloseButton");
        join("Wolves");
        Assert.Equal("WLF", clanSys().getClanInfo().tag);
        Assert.True(run(() => text(Members) == "2/50"), log());
        Assert.Equal("The Wolves, friends, meet at dawn", text("ClanDialog/Dialog/TabMyClan/Top/Data/DescAndButtons/Description"));
        Assert.True(Village.Warnings.Count == 0, log());
    }

    [Fact]
    public void TheLeaderPromotesDemotesAndKicksOutAMemberThenLeavesAndEachStartShowsTheClanAsLeft()
    {
        start();
        string leader = Application.persistentDataPath;
        openCreateDialog();
        createClan("Bears", "BRS");
        start();
        string member = Application.persistentDataPath;
        string memberName = Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getPlayerName();
        join("Bears");

        // The leader's second start: his clan is kept, and the info tab lists the new member as initiate; each role change is the server's.
        restart(leader);
        Assert.Equal("BRS", clanSys().getClanInfo().tag);
        openClanDialog();
        Assert.Equal("Initiate", role(memberName));
        pressMemberMenu(memberName, "PromoteButton");
        reopenClanDialog();
        Assert.Equal("Member", role(memberName));
        pressMemberMenu(memberName, "DemoteButton");
        reopenClanDialog();
        Assert.Equal("Initiate", role(memberName));

        pressMemberMenu(memberName, "KickOutButton");
        Singleton<BothGUIManager>.Instance.getConfirmationDialog().clickInAccept();
        Assert.True(run(() => text(Members) == "1/50"), log());
        press("ClanDialog/Dialog/TabMyClan/Top/Data/DescAndButtons/LeaveButton");
        Singleton<BothGUIManager>.Instance.getConfirmationDialog().clickInAccept();
        Assert.True(run(() => !clanSys().hasClan()), log());
        Assert.Contains("You left Bears", Village.Messages());

        restart(member);
        Assert.False(clanSys().hasClan());
        restart(leader);
        Assert.False(clanSys().hasClan());
        Assert.True(Village.Warnings.Count == 0, log());
    }

    [Fact]
    public void AMemberKickedOutWhilePlayingIsToldAndIsOutAndATakenTagIsRefused()
    {
        start();
        var leader = new Dictionary<string, string>(GarnoVik.Game.Client.getClientSingleton().headers);
        openCreateDialog();
        createClan("Foxes", "FOX");
        string clanId = clanSys().getClanInfo().id;

        start();
        openCreateDialog();
        type("ClanTagInput", "fox");
        Assert.True(run(() => text("CreateClanDialog/Dialog/Content/LeftContent/ClanTagCheck") == "Tag not available"), log());
        press("CreateClanDialog/Dialog/Header/CloseButton");
        join("Foxes");

        // The leader kicks him out from his own device while he plays: the game's LeaveClan command with the leader's credentials.
        string me = Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getPlayerID();
        var request = new System.Net.Http.HttpRequestMessage(System.Net.Http.HttpMethod.Post, "http://" + GameServer.Server.Address + "/api/v1/cmd");
        request.Headers.Add("uid", leader["uid"]);
        request.Headers.Add("token", leader["token"]);
        request.Content = new System.Net.Http.StringContent("{\"cmd\":{\"c\":\"" + (int)GarnoVik.Game.CMD.LeaveClan + "\",\"a\":\"" + clanId + "," + me + "\"}}");
        Assert.True(new System.Net.Http.HttpClient().Send(request).IsSuccessStatusCode);
        Assert.True(run(() => !clanSys().hasClan()), log());
        Assert.Contains("You were kicked out of Foxes", Village.Messages());
        Assert.True(Village.Warnings.Count == 0, log());
    }

    const string Members = "ClanDialog/Dialog/TabMyClan/Top/Data/Rank/Members/MembersAmount";

    // A new player in the village, with the experience finished buildings give, up to the level that opens clans.
    static void start()
    {
        restart(null);
        reachClanLevel();
    }

    // A player's start (his second, with his data folder); what the last one's objects said as they went is left out.
    internal static void restart(string dataDir)
    {
        Village.Start(dataDir);
        Village.Warnings.Clear();
    }

    internal static void reachClanLevel()
    {
        ResourceManager rm = Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM();
        rm.modifyCurrentValue(EResource.EXPERIENCE, 30);
        rm.modifyCurrentValue(EResource.EXPERIENCE, 120);
        Assert.Equal(3, Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getPlayerLevel());
    }

    static void openClanDialog()
    {
        Village.Press("RightTopCounters/ClanButton");
        Assert.True(run(() => find("ClanDialog").activeSelf));
    }

    static void reopenClanDialog()
    {
        press("ClanDialog/Dialog/Header/CloseButton");
        Assert.True(run(() => !find("ClanDialog").activeSelf));
        openClanDialog();
    }

    // With no clan the dialog opens on its search tab, whose button opens the create-clan dialog.
    internal static void openCreateDialog()
    {
        openClanDialog();
        Assert.True(find("ClanDialog/Dialog/TabSearchClan").activeSelf);
        press("ClanDialog/Dialog/TabSearchClan/Top/CreateClanButton");
        Assert.True(find("CreateClanDialog").activeSelf);
    }

    // The name, tag and description typed, the flag's colour turned once, and the create button pressed (and, with buyGold, the offer to
    // buy the missing gold with gems accepted).
    internal static void createClan(string name, string tag, bool buyGold = false)
    {
        type("ClanNameInput", name);
        type("ClanTagInput", tag);
        type("ClanDetailsInput", "The " + name + ", friends, meet at dawn");
        Assert.True(run(() => text("CreateClanDialog/Dialog/Content/LeftContent/ClanTagCheck") == "Tag available"));
        press("CreateClanDialog/Dialog/Content/RightContent/IconSelector/FlagColorSelector/RightButton");
        press("CreateClanDialog/Dialog/Content/CreateClanButton");
        if (buyGold)
        {
            Village.Press("BothGUIManager/GUIConfirmationDialog/Dialog/AcceptButton");
        }
        Assert.True(run(() => !find("CreateClanDialog").activeSelf && clanSys().hasClan()));
    }

    // A field of the create-clan dialog tapped, the text typed, and the field left (the tag's end of edit checks it with the server).
    static void type(string field, string text)
    {
        TMP_InputField input = find("CreateClanDialog/Dialog/Content/LeftContent/" + field).GetComponent<TMP_InputField>();
        ExecuteEvents.Execute(input.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
        input.text = text;
        input.DeactivateInputField();
    }

    // The clan found in the search tab, its info opened, and its join button pressed.
    internal static void join(string clanName)
    {
        openClanDialog();
        GameObject content = find("ClanDialog/Dialog/TabSearchClan/Bot/Scroll/Content");
        GameObject row = null;
        Assert.True(run(() => (row = content.GetComponentsInChildren<GUIClanInfoElement>().Select(e => e.gameObject)
            .FirstOrDefault(r => r.transform.Find("ClanData/ClanNameAndTag").GetComponent<TextMeshProUGUI>().text.Contains(clanName))) != null));
        row.GetComponent<Button>().onClick.Invoke();
        Assert.True(run(() => text("ClanDialog/Dialog/TabMyClan/Top/Data/ClanName").Contains(clanName)));
        press("ClanDialog/Dialog/TabMyClan/Top/Data/DescAndButtons/JoinButton");
        Assert.True(run(() => clanSys().hasClan()));
    }

    static GameObject memberRow(string playerName)
    {
        GameObject content = find("ClanDialog/Dialog/TabMyClan/Bot/Scroll/Content");
        GameObject row = null;
        Assert.True(run(() => (row = content.GetComponentsInChildren<GUIClanUserInfo>().Select(e => e.gameObject)
            .FirstOrDefault(r => r.transform.Find("Player/PlayerName").GetComponent<TextMeshProUGUI>().text == playerName)) != null));
        return row;
    }

    static string role(string playerName)
    {
        return memberRow(playerName).transform.Find("ClanRole/ClanRoleText").GetComponent<TextMeshProUGUI>().text;
    }

    // The member's row pressed, and a button of the menu it opens.
    static void pressMemberMenu(string playerName, string button)
    {
        memberRow(playerName).GetComponent<Button>().onClick.Invoke();
        GameObject menuButton = find("ClanDialog/Dialog/TabMyClan/Bot/PlayerInfoMenu/Bg/" + button);
        Assert.True(menuButton.activeInHierarchy, button);
        menuButton.GetComponent<Button>().onClick.Invoke();
    }

    static ClanSys clanSys()
    {
        return Singleton<DataPersistent>.Instance.getMainPlayer().getClanSys();
    }

    static GameObject find(string path)
    {
        Transform t = GameObject.Find("ClanCanvas").transform.Find(path);
        Assert.True(t != null, path);
        return t.gameObject;
    }

    static void press(string path)
    {
        find(path).GetComponent<Button>().onClick.Invoke();
    }

    static string text(string path)
    {
        return find(path).GetComponent<TextMeshProUGUI>().text;
    }

    // Frames in real time (server answers come back) until the condition holds.
    internal static bool run(System.Func<bool> until)
    {
        Host.PaceInRealTime = true;
        bool done = Host.RunUntil(until, 300, StartRun.FrameTime);
        Host.PaceInRealTime = false;
        return done;
    }

    internal static string log()
    {
        return string.Join("\n", Village.Warnings.Take(20));
    }
}
