using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using GameServer;
using ServerPlayer = GameServer.Player;
using World = GameServer.World;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Rankings and honour: the crown counter's ranking button, the rank dialog's boards and my-honour tab, the leagues, and the week's end
// that pays honour by rank; the server's rules under them.
public class RankingTests
{
    const string Dialog = "RankCanvas/RankDialog/Dialog/";

    static RankingTests()
    {
        Assert.True(Village.Port > 0);
    }

    [Fact]
    public void TheBoardsRankThePlayersAndClansByCrownsAndTheWeeksHonourIsCollectedOnce()
    {
        // Another player with a clan and crowns, beside whom the player's village stands (new villages stand in rows of twenty).
        string other;
        do
        {
            other = newPlayer();
        }
        while (Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getMapCell().x >= 680 + 6 * 19);
        clan("Kings", "KNG");
        setCrowns(other, 400);
        string me = newPlayer();
        clan("Lions", "LNS");

        // He wins crowns from the other in a battle (the game's test attack), whose end shows the league it promotes him to.
        string league = winBattle(ids[other]);
        string third = newPlayer();
        restart(me);
        int crowns = Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getCrowns();
        Assert.True(crowns > 0);
        Assert.Equal(TextModel.findByNameAndReplaceLbs(LeaguesModel.getByCrowns(crowns).LeagueName), league);
        // The third player has as many crowns, and signed up after him.
        setCrowns(third, crowns);

        Assert.Equal(crowns.ToString(), text("HUD/CrownsCounter/Text/Text"));
        Village.Press("HUD/CrownsCounter/RankingButton");
        Dictionary<string, GameObject> rows = shownRows<GUIRankPlayerInfo>("TabTopPlayers", "Player/PlayerName");
        int mine = position(rows[name(me)]);
        Assert.True(position(rows[name(other)]) < mine);
        Assert.Equal(mine + 1, position(rows[name(third)]));
        Assert.Equal(TextModel.findByNameAndReplaceLbs(TID.TID_RANK_RANK_REWARD, kv("<current>", mine), kv("<level>", HonorPayoutModel.getHonorPayout(mine).HonorPayout)),
            text(Dialog + "TabTopPlayers/Top/Data/MyRank/RankText"));
        foreach (GameObject row in rows.Values)
        {
            string icon = LeaguesModel.getByCrowns(int.Parse(row.transform.Find("RankAmount").GetComponent<TextMeshProUGUI>().text)).ExportName;
            Assert.Equal(icon, row.transform.Find("Player/LeagueIcon").GetComponent<Image>().sprite.texture.name);
        }

        Village.Press(Dialog + "TabTopPlayers/Top/Data/MyRank/HonorPayoutButton");
        Assert.Equal(HonorPayoutModel.getHonorPayout(mine).HonorPayout.ToString(), payoutShown("HonorPayoutDialog"));
        Village.Press(Dialog + "Header/TabTopClans");
        Dictionary<string, GameObject> clans = shownRows<GUIRankClanInfo>("TabTopClans", "Clan/ClanName");
        int myClan = position(clans.Single(c => c.Key.Contains("Lions")).Value);
        Assert.True(position(clans.Single(c => c.Key.Contains("Kings")).Value) < myClan);
        Assert.Equal(TextModel.findByNameAndReplaceLbs(TID.TID_RANK_CLAN_RANK_REWARD, kv("<current>", myClan), kv("<level>", HonorPayoutModel.getHonorPayout(myClan).HonorPayout)),
            text(Dialog + "TabTopClans/Top/Data/MyClanRank/RankText"));
        Village.Press(Dialog + "TabTopClans/Top/Data/MyClanRank/ClanHonorPayoutButton");
        Assert.Equal(HonorPayoutModel.getHonorPayout(myClan).ClanHonorPayout.ToString(), payoutShown("ClanHonorPayoutDialog"));
        Village.Press(Dialog + "Header/CloseButton");

        // The crown counter opens the leagues, his own marked.
        Village.Press("HUD/CrownsCounter");
        LeaguesModel myLeague = LeaguesModel.getByCrowns(crowns);
        GameObject leagueRow = GameObject.Find("RankCanvas/LeaguesDialog/Dialog/Content/Bot/Scroll/UIList").GetComponentsInChildren<GUILeagueInfo>()
            .Single(l => l.transform.Find("BG").GetComponent<Image>().color == Color.gray).gameObject;
        Assert.Equal(TextModel.findByNameAndReplaceLbs(myLeague.LeagueName), leagueRow.transform.Find("Name").GetComponent<TextMeshProUGUI>().text);
        Assert.Equal(crowns + "/" + LeaguesModel.getNextByCrowns(crowns).MinCrownReq, text("RankCanvas/LeaguesDialog/Dialog/Content/Top/Bar/Text"));

        // The week ends: his next start has the honour of his rank and of his clan's; the gems tier he reached is collected once.
        Commands.WeekEnds = World.NowSec();
        restart(me);
        int honor = HonorPayoutModel.getHonorPayout(mine).HonorPayout + HonorPayoutModel.getHonorPayout(myClan).ClanIndividualHonorPayout;
        Assert.Equal(honor, Singleton<DataPersistent>.Instance.getMainPlayer().getHonor().getPoints());
        int gems = gemsNow();
        Village.Press("HUD/CrownsCounter/RankingButton");
        Village.Press(Dialog + "Header/TabMyHonor");
        Assert.Equal(honor.ToString(), text(Dialog + "TabMyHonor/Top/CurrentHonor/HonorText"));
        Assert.Equal(HonorPayoutModel.getHonorPayout(myClan).ClanHonorPayout.ToString(), text(Dialog + "TabMyHonor/Bot/Clan/CurrentHonor/HonorText"));
        Assert.Equal("1", text(Dialog + "Header/TabMyHonor/NotificationBadge/Text"));
        Assert.Equal("50", text(Dialog + "TabMyHonor/Top/Scroll/Content/Row8/Reward/GemReward/GemAmount"));
        Assert.False(Village.Shown(Dialog + "TabMyHonor/Top/Scroll/Content/Row8/Reward/GemReward/CollectButton"));
        Village.Press(Dialog + "TabMyHonor/Top/Scroll/Content/Row4/Reward/GemReward/CollectButton");
        Assert.Equal(gems + 25, gemsNow());
        Assert.Contains("25 gems collected", Village.Messages());
        Assert.False(Village.Shown(Dialog + "TabMyHonor/Top/Scroll/Content/Row4/Reward/GemReward/CollectButton"));
        Assert.False(Village.Shown(Dialog + "Header/TabMyHonor/NotificationBadge"));
        Assert.False(Village.Shown("HUD/CrownsCounter/RankingButton/NotificationBadge"));
        Host.RunFrames(5, StartRun.FrameTime);

        restart(me);
        Assert.Equal(gems + 25, gemsNow());
        Village.Press("HUD/CrownsCounter/RankingButton");
        Village.Press(Dialog + "Header/TabMyHonor");
        Assert.False(Village.Shown(Dialog + "TabMyHonor/Top/Scroll/Content/Row4/Reward/GemReward/CollectButton"));
        Assert.True(Village.Warnings.Count == 0, ClanTests.log());
    }

    // The rules: a won battle gives crowns even against a player with none; the board by crowns (ties: more honour first), no crowns
    // no place; the week's end pays each rank its honour; a gems tier is paid once, and only when reached.
    [Fact]
    public void BattlesGiveCrownsTheWeeksEndPaysEachRankItsHonourAndAGemsTierIsPaidOnlyOnceAndOnlyWhenReached()
    {
        int attacker, defender;
        BattleUtils.calculateCrownsAfterBattle(BaseModel<BigMapNodeModel>.getByTID(TID.TID_BIG_MAP_NODE_PVP, 1), 0, 0, 3, out attacker, out defender);
        Assert.Equal((20, 0), (attacker, defender));

        World world = Server.CurrentWorld;
        ServerPlayer first = signUp(world, 90000, 0), second = signUp(world, 80000, 0), tiedWithMoreHonor = signUp(world, 80000, 5), none = signUp(world, 0, 0);
        JsonArray board = Commands.PlayerBoard(world)["l"].AsArray();
        Assert.Equal(new[] { first.Id, tiedWithMoreHonor.Id, second.Id }, board.Take(3).Select(e => e["playerId"].ToString()));
        Assert.DoesNotContain(board, e => e["playerId"].ToString() == none.Id);

        Commands.WeekEnds = World.NowSec();
        JsonObject week = Commands.PlayerBoard(world);
        Assert.True((double)week["ct"] > World.NowSec() + 6 * 24 * 3600);
        Assert.Equal(tiedWithMoreHonor.Id, week["t"][1]["playerId"].ToString());
        Assert.Equal(new[] { 200, 155, 120, 0 }, new[] { first, tiedWithMoreHonor, second, none }.Select(honorOf));

        int gems = int.Parse(second.State["pi"]["ge"].ToString());
        Assert.Equal(2, (int)collect(world, second, "4")["c"]);
        Assert.Equal(2, (int)collect(world, second, "4")["c"]);
        Assert.Equal(2, (int)collect(world, second, "8")["c"]);
        Assert.Equal(gems + 25, int.Parse(second.State["pi"]["ge"].ToString()));
        Assert.Equal(0, (int)collect(world, none, "4")["c"]);
    }

    static ServerPlayer signUp(World world, int crowns, int honor)
    {
        ServerPlayer player = world.SignUp();
        lock (world.Sync)
        {
            player.State["pi"]["cr"] = crowns.ToString();
            player.State["pi"]["h"] = honor.ToString();
        }
        return player;
    }

    static int honorOf(ServerPlayer player)
    {
        return int.Parse(player.State["pi"]["h"].ToString());
    }

    static JsonNode collect(World world, ServerPlayer player, string tier)
    {
        int status;
        return Commands.Run(world, player, "CollectHonor", tier, out status)["h"];
    }

    // The player at the clan level, with a clan of his own.
    static void clan(string name, string tag)
    {
        ClanTests.reachClanLevel();
        ClanTests.openCreateDialog();
        ClanTests.createClan(name, tag);
        GameObject.Find("ClanCanvas/ClanDialog").GetComponent<GUIClanDialog>().hide();
        Host.RunFrames(10, StartRun.FrameTime);
    }

    // From the world map, the game's test attack (GUIDebugMenu's) on the other player's village with twenty footmen and ten archers,
    // all deployed; the battle's end: the league shown by the promotion dialog, its OK, and the end dialog's way back to the map.
    static string winBattle(string defender)
    {
        SceneManager scenes = Singleton<SceneManager>.Instance;
        BigMap map = Singleton<BigMap>.Instance;
        Village.Press("GUIManager/HUD/MapButton");
        Assert.True(ClanTests.run(() => scenes.isBigMapScene() && !scenes.isLoadingScene() && map.getGraph().getNode(defender) != null), ClanTests.log());
        map.setLastVisitedNodeInfo(map.getGraph().getNodeInfo(defender));
        var army = new UnitProfiles();
        army.addUnits(TID.TID_FOOTMAN, 1, 20);
        army.addUnits(TID.TID_ARCHER, 1, 10);
        new BattleMapScenesFlow().goTo(defender, Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getPlayerID(), army, 0);
        Assert.True(ClanTests.run(() => scenes.isAttack() && !scenes.isLoadingScene()), ClanTests.log());
        Host.RunFrames(60, StartRun.FrameTime);
        SpawnButton archers = GameObject.Find("AttackGUIManager/UnitsButtonsManager").GetComponentsInChildren<SpawnButton>()[1];
        for (int i = 0; i < 30; i++)
        {
            if (i == 20)
            {
                archers.GetComponent<Button>().onClick.Invoke();
            }
            Village.TapAt(GridExtensions.gridSpaceToWorldSpace(i < 20 ? 58 : 56, 60 + 2 * (i % 20), Constants.BATTLE_MAP_GRID_SPACE));
        }
        Assert.True(Host.RunUntil(() => Village.Shown("BothGUIManager/PromotionDialog/Dialog/OkButton"), 200 * 30, StartRun.FrameTime), ClanTests.log());
        string league = text("BothGUIManager/PromotionDialog/Dialog/Content/LeagueInfo/Name");
        Village.Press("BothGUIManager/PromotionDialog/Dialog/OkButton");
        Assert.True(Host.RunUntil(() => Village.Shown("AttackGUIManager/EndDialog/Dialog/Footer/Exit"), 300, StartRun.FrameTime), ClanTests.log());
        Village.Press("AttackGUIManager/EndDialog/Dialog/Footer/Exit");
        Assert.True(ClanTests.run(() => scenes.isBigMapScene() && !scenes.isLoadingScene()), ClanTests.log());
        return league;
    }

    // Another player's crowns, as his battles left them (set in the server's keeping).
    static void setCrowns(string data, int crowns)
    {
        World world = Server.CurrentWorld;
        lock (world.Sync)
        {
            world.Find(ids[data]).State["pi"]["cr"] = crowns.ToString();
        }
    }

    static readonly Dictionary<string, string> ids = new Dictionary<string, string>(), names = new Dictionary<string, string>();

    // A new player's start; his data folder.
    static string newPlayer()
    {
        string data = Village.TempDataDir();
        ClanTests.restart(data);
        Player.PlayerInfo info = Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo();
        ids[data] = info.getPlayerID();
        names[data] = info.getPlayerName();
        return data;
    }

    static string name(string data)
    {
        return names[data];
    }

    // The rows the board shows once it arrived, by the text at the given path.
    static Dictionary<string, GameObject> shownRows<T>(string tab, string key) where T : Component
    {
        Assert.True(ClanTests.run(() => Village.Shown(Dialog + tab + "/Bot")), ClanTests.log());
        return GameObject.Find(Dialog + tab + "/Bot/Scroll/Content").GetComponentsInChildren<T>().Where(r => r.gameObject.activeSelf)
            .ToDictionary(r => r.transform.Find(key).GetComponent<TextMeshProUGUI>().text, r => r.gameObject);
    }

    // The honour of the payout dialog's marked row (the rank's range), the dialog then closed.
    static string payoutShown(string dialog)
    {
        string amount = GameObject.Find("RankCanvas/" + dialog + "/Dialog/Content/Bot/Scroll/UIList").GetComponentsInChildren<GUIHonorPayoutInfo>()
            .Single(r => r.transform.Find("BG").GetComponent<Image>().color == Color.gray).transform.Find("HonorAmount").GetComponent<TextMeshProUGUI>().text;
        Village.Press("RankCanvas/" + dialog + "/Dialog/Header/CloseButton");
        return amount;
    }

    // His next start, once what this one logged is seen to be nothing.
    static void restart(string data)
    {
        Assert.True(Village.Warnings.Count == 0, ClanTests.log());
        ClanTests.restart(data);
    }

    static int position(GameObject row)
    {
        return int.Parse(row.transform.Find("Position").GetComponent<TextMeshProUGUI>().text.TrimEnd('.'));
    }

    static KeyValuePair<string, string> kv(string key, int value)
    {
        return new KeyValuePair<string, string>(key, value.ToString());
    }

    static string text(string path)
    {
        return GameObject.Find(path).GetComponent<TextMeshProUGUI>().text;
    }

    static int gemsNow()
    {
        return Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().getCurrentValue(EResource.GEMS);
    }
}
