// Stand-in for the ranking GUI of the village scene: the rank dialog (GUIRankDialog) that the crown counter's ranking button opens, with
// its top-players, my-honour and top-clans tabs, the players' and clans' honour payout dialogs and the leagues dialog, with the child paths
// their code looks up and each button wired to its handler; and in StartScene, under BothGUIManager, the league promotion dialog.
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static partial class VillageGUI
{
    static partial void buildRankingGUI(string scene)
    {
        if (scene == "StartScene")
        {
            // The league a battle promoted the player to, shown before the battle's end dialog (BothGUIManager's "PromotionDialog").
            GameObject promotion = ui("PromotionDialog", GameObject.Find("BothGUIManager"), typeof(CanvasGroup));
            GUIPromotionDialog promoted = promotion.AddComponent<GUIPromotionDialog>();
            promoted._leagueInfo = leagueInfo(path(promotion, "Dialog/Content"));
            onClick(ui("OkButton", path(promotion, "Dialog"), typeof(Button)), promoted.clickOk);
        }
        if (scene != "VillageScene")
        {
            return;
        }
        GameObject canvas = ui("RankCanvas", null);
        canvas.SetActive(false);
        GameObject prefabs = ui("Prefabs", canvas);
        prefabs.SetActive(false);
        GameObject go = ui("RankDialog", canvas, typeof(CanvasGroup));
        GameObject header = path(go, "Dialog/Header");
        foreach (string tab in new[] { "TabTopPlayer", "TabMyHonor", "TabTopClans" })
        {
            ui(tab, ui(tab, header, typeof(Button)), typeof(Image));
        }
        ui("Text", path(header, "TabMyHonor/NotificationBadge"), typeof(TextMeshProUGUI));
        GUIRankTabTopPlayers players = ui("TabTopPlayers", path(go, "Dialog"), typeof(GUIRankTabTopPlayers)).GetComponent<GUIRankTabTopPlayers>();
        GUIRankTabMyHonor honor = ui("TabMyHonor", path(go, "Dialog"), typeof(GUIRankTabMyHonor)).GetComponent<GUIRankTabMyHonor>();
        GUIRankTabTopClans clans = ui("TabTopClans", path(go, "Dialog"), typeof(GUIRankTabTopClans)).GetComponent<GUIRankTabTopClans>();

        // The players' board: my rank and its reward, last week's top three, the rows, and the menu over a row.
        GameObject myRank = rankTop(players.gameObject, "MyRank", "Player");
        onClick(ui("HonorPayoutButton", myRank, typeof(Button)), players.clickInHonorPayout);
        foreach (GameObject row in scrollRows(path(players.gameObject, "Bot"), 10, players.updateRankInfo))
        {
            foreach (string text in new[] { "Position", "Player/PlayerName", "Player/PlayerLevel", "Player/PlayerTitle", "Player/ClanName", "HonorAmount", "RankAmount" })
            {
                path(row, text).AddComponent<TextMeshProUGUI>();
            }
            foreach (string image in new[] { "Player/LeagueIcon", "Player/BadgeIcon", "Player/ClanIcon/ClanHonorImage", "Player/ClanIcon/ClanIconBg", "Player/ClanIcon/ClanIconSymbol" })
            {
                path(row, image).AddComponent<Image>();
            }
            onClick(row, row.AddComponent<GUIRankPlayerInfo>().click);
        }
        GameObject menu = ui("LeaderBoardMenu", path(players.gameObject, "Bot"), typeof(CanvasGroup));
        onClick(ui("ViewClanButton", path(menu, "Bg"), typeof(Button)), players.clickInViewClan);
        onClick(ui("GoToMapButton", path(menu, "Bg"), typeof(Button)), players.cliknInGoToMapButton);

        // My honour: the tiers with their rewards, and my clan's honour tiers (or the word that I have no clan).
        ui("HonorText", path(honor.gameObject, "Top/CurrentHonor"), typeof(TextMeshProUGUI));
        foreach (GameObject row in scrollRows(path(honor.gameObject, "Top"), HonorModel.getAllExcelRows().Count, honor.updateHonorElement))
        {
            honorRow(row).AddComponent<GUIRankMyHonorElement>();
            GUIRankMyHonorReward reward = ui("Reward", row).AddComponent<GUIRankMyHonorReward>();
            foreach (string text in new[] { "TopText", "GemReward/GemAmount", "TitleReward/TitleText" })
            {
                path(reward.gameObject, text).AddComponent<TextMeshProUGUI>();
            }
            foreach (string image in new[] { "LevelBadgeReward/LevelBadgeImage", "TownHallReward/BaseTownHallBack", "TownHallReward/BaseTownHallMiddle", "TownHallReward/BaseTownHallTop", "TownHallReward/BaseTownHall" })
            {
                path(reward.gameObject, image).AddComponent<Image>();
            }
            onClick(ui("CollectButton", path(reward.gameObject, "GemReward"), typeof(Image), typeof(Button)), reward.clickToCollectButton);
        }
        ui("NoClan", path(honor.gameObject, "Bot"));
        ui("HonorText", path(honor.gameObject, "Bot/Clan/CurrentHonor"), typeof(TextMeshProUGUI));
        foreach (GameObject row in scrollRows(path(honor.gameObject, "Bot/Clan"), ClanHonorModel.getAllExcelRows().Count, honor.updateHonorClanElement))
        {
            honorRow(row).AddComponent<GUIRankClanHonorElement>();
            GameObject reward = ui("Reward", row, typeof(GUIRankClanHonorReward));
            ui("TopText", reward, typeof(TextMeshProUGUI));
            clanBadge(ui("ClanIcon", reward));
        }

        // The clans' board.
        GameObject myClanRank = rankTop(clans.gameObject, "MyClanRank", "Clan");
        foreach (GameObject row in scrollRows(path(clans.gameObject, "Bot"), 10, clans.updateRankInfo))
        {
            foreach (string text in new[] { "Position", "HonorAmount1", "HonorAmount2", "MembersAmount", "RankAmount" })
            {
                ui(text, row, typeof(TextMeshProUGUI));
            }
            clanBadge(ui("Clan", row));
            onClick(row, row.AddComponent<GUIRankClanInfo>().click);
        }
        GameObject clanMenu = ui("LeaderBoardMenu", path(clans.gameObject, "Bot"), typeof(CanvasGroup));
        onClick(ui("ViewClanButton", path(clanMenu, "Bg"), typeof(Button)), clans.clickInViewClan);

        GUIRankDialog dialog = go.AddComponent<GUIRankDialog>();
        onClick(ui("ClanHonorPayoutButton", myClanRank, typeof(Button)), dialog.clickInClanHonorPayoutButton);
        onClick(path(header, "TabTopPlayer"), dialog.clickTopPlayerTab);
        onClick(path(header, "TabMyHonor"), dialog.clickMyHonor);
        onClick(path(header, "TabTopClans"), dialog.clickTopClanTab);
        onClick(ui("CloseButton", header, typeof(Button)), dialog.hide);

        // The payout tables (ranks and their honour) and the leagues (their crowns and rewards), one row a model from a prefab.
        GameObject payoutRow = ui("HonorPayoutInfo", prefabs, typeof(GUIHonorPayoutInfo));
        ui("Pos", payoutRow, typeof(TextMeshProUGUI));
        ui("HonorAmount", payoutRow, typeof(TextMeshProUGUI));
        ui("BG", payoutRow, typeof(Image));
        listDialog<GUIHonorPayoutDialog>(canvas, "HonorPayoutDialog")._prefabHonotPayoutInfo = payoutRow.GetComponent<GUIHonorPayoutInfo>();
        listDialog<GUIClanHonorPayoutDialog>(canvas, "ClanHonorPayoutDialog")._prefabHonotPayoutInfo = payoutRow.GetComponent<GUIHonorPayoutInfo>();
        GUILeaguesDialog leagues = listDialog<GUILeaguesDialog>(canvas, "LeaguesDialog");
        leagues._prefabLeagueInfo = leagueInfo(prefabs);
        ui("Text", path(leagues.gameObject, "Dialog/Content/Top/Bar"), typeof(TextMeshProUGUI));
        foreach (string image in new[] { "LeagueBefore", "LeagueAfter", "Fill" })
        {
            ui(image, path(leagues.gameObject, "Dialog/Content/Top/Bar"), typeof(Image));
        }
        canvas.SetActive(true);
    }

    // A league's icon, name, crowns and rewards (GUILeagueInfo).
    static GUILeagueInfo leagueInfo(GameObject parent)
    {
        GameObject go = ui("LeagueInfo", parent, typeof(GUILeagueInfo));
        ui("Icon", go, typeof(Image));
        ui("Name", go, typeof(TextMeshProUGUI));
        ui("CrownAmount", go, typeof(TextMeshProUGUI));
        ui("BG", go, typeof(Image));
        foreach (string reward in new[] { "GoldFoodReward", "FoodReward", "GoldReward", "StonesReward", "GemsReward" })
        {
            ui("Amount", path(go, "Resources/" + reward), typeof(TextMeshProUGUI));
        }
        return go.GetComponent<GUILeagueInfo>();
    }

    // A board's top: my rank (or unranked) with its reward and the time to the next payout, last week's top three, and the loading image.
    static GameObject rankTop(GameObject tab, string myRank, string lastWeek)
    {
        GameObject mine = path(tab, "Top/Data/" + myRank);
        ui("RewardImage", ui("RankText", mine, typeof(TextMeshProUGUI)), typeof(Image));
        ui("UnRankText", mine, typeof(TextMeshProUGUI));
        ui("NextHonorTimeText", mine, typeof(TextMeshProUGUI));
        for (int i = 1; i <= 3; i++)
        {
            ui(lastWeek + "0" + i + "NameText", path(tab, "Top/Data/LastWeek"), typeof(TextMeshProUGUI));
            ui(lastWeek + "0" + i + "RankText", path(tab, "Top/Data/LastWeek"), typeof(TextMeshProUGUI));
        }
        ui("NoData", path(tab, "Top"), typeof(Image), typeof(LoadingImg));
        return mine;
    }

    // A tier's row: its bar, its honour goal and its background.
    static GameObject honorRow(GameObject row)
    {
        ui("Bar", row, typeof(Image));
        ui("HonorGoalText", row, typeof(TextMeshProUGUI));
        ui("Bg", row, typeof(Image));
        return row;
    }

    // A clan's badge (GUIClanBadge): its name with the tag, and the icon's honour, banner and symbol images.
    static void clanBadge(GameObject go)
    {
        GUIClanBadge badge = go.AddComponent<GUIClanBadge>();
        GameObject icon = ui("ClanIcon", go);
        badge._clanNameText = ui("ClanName", go, typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
        badge._clanHonorImage = ui("ClanHonor", icon, typeof(Image)).GetComponent<Image>();
        badge._clanBannerImage = ui("Banner", icon, typeof(Image)).GetComponent<Image>();
        badge._clanIconImage = ui("Symbol", icon, typeof(Image)).GetComponent<Image>();
    }

    // A dialog listing rows under Dialog/Content/Bot/Scroll/UIList, with its close button.
    static T listDialog<T>(GameObject canvas, string name) where T : GUIDialog
    {
        GameObject go = ui(name, canvas, typeof(CanvasGroup));
        ui("UIList", ui("Scroll", path(go, "Dialog/Content/Bot"), typeof(ScrollRect)), typeof(UIList));
        T dialog = go.AddComponent<T>();
        onClick(ui("CloseButton", path(go, "Dialog/Header"), typeof(Button)), dialog.hide);
        return dialog;
    }
}
