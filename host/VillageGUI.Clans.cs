// Stand-in for the clan GUI of the village scene: the clan button, the clan dialog (GUIClanDialog, in GUIMyClan.cs, with its info
// and search tabs) and the create-clan dialog, with the child paths their code looks up and each button wired to its handler.
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public static partial class VillageGUI
{
    static partial void buildClanGUI(string scene)
    {
        if (scene != "VillageScene")
        {
            return;
        }
        GameObject canvas = ui("ClanCanvas", null);
        canvas.SetActive(false);
        GUIClanDialog clanDialog = buildClanDialog(canvas);
        buildCreateClanDialog(canvas);
        GameObject button = ui("ClanButton", canvas, typeof(Image), typeof(Button));
        GUIClanButton clanButton = button.AddComponent<GUIClanButton>();
        clanButton._whereActive = new List<EScene> { EScene.Village };
        click(button, clanButton.onClick);
        canvas.SetActive(true);
    }

    static GUIClanDialog buildClanDialog(GameObject canvas)
    {
        GameObject go = ui("ClanDialog", canvas, typeof(CanvasGroup));
        GameObject header = path(go, "Dialog/Header");
        GameObject back = ui("BackButton", header, typeof(Button));
        GameObject tabMyClan = ui("TabMyClan", header, typeof(Button));
        ui("TabMyClan", tabMyClan, typeof(Image));
        GameObject tabSearch = ui("TabSearchClan", header, typeof(Button));
        ui("TabSearchClan", tabSearch, typeof(Image));
        GameObject close = ui("CloseButton", header, typeof(Button));

        // The info tab: the clan's header, its buttons, the member list and the menu over a member.
        GUIClanInfoTab info = ui("TabMyClan", path(go, "Dialog"), typeof(GUIClanInfoTab)).GetComponent<GUIClanInfoTab>();
        GameObject data = path(info.gameObject, "Top/Data");
        ui("ClanName", data, typeof(TextMeshProUGUI));
        foreach (string image in new[] { "ClanHonorIcon", "ClanIconBackground", "ClanIconSymbol" })
        {
            ui(image, path(data, "ClanIcon"), typeof(Image));
        }
        foreach (string amount in new[] { "Honor/HonorAmount", "Crowns/CrownsAmount", "Country/CountryAmount", "CrownsReq/CrownsReqAmount", "Members/MembersAmount" })
        {
            path(data, "Rank/" + amount).AddComponent<TextMeshProUGUI>();
        }
        GameObject buttons = path(data, "DescAndButtons");
        ui("Description", buttons, typeof(TextMeshProUGUI));
        click(ui("ClanSettingButton", buttons, typeof(Button)), info.clickInClanSettings);
        click(ui("JoinButton", buttons, typeof(Image), typeof(UIButton)), info.clickInJoinClan);
        click(ui("LeaveButton", buttons, typeof(Image), typeof(Button)), info.clickInLeaveClan);
        ui("NoData", path(info.gameObject, "Top"), typeof(Image), typeof(LoadingImg));
        GameObject bot = path(info.gameObject, "Bot");
        foreach (GameObject row in scrollRows(bot, 8, info.updateUserInfo))
        {
            foreach (string text in new[] { "Position", "Player/PlayerName", "Player/PlayerLevel", "Player/PlayerTitle", "ClanRole/ClanRoleText", "TropDonation/TropDonationAmount", "Crowns/CrownsAmount" })
            {
                path(row, text).AddComponent<TextMeshProUGUI>();
            }
            foreach (string image in new[] { "BG", "Player/LeagueIcon", "Player/BadgeIcon", "ClanRole/ClanRoleIcon" })
            {
                path(row, image).AddComponent<Image>();
            }
            click(row, row.AddComponent<GUIClanUserInfo>().click);
        }
        GUIPlayerInfoMenu menu = ui("PlayerInfoMenu", bot, typeof(CanvasGroup), typeof(GUIPlayerInfoMenu)).GetComponent<GUIPlayerInfoMenu>();
        click(path(menu.gameObject, "Bg/ViewInMapButton").AddComponent<Button>(), menu.clickInViewInMap);
        click(path(menu.gameObject, "Bg/PromoteButton").AddComponent<Button>(), menu.clickInPromote);
        click(path(menu.gameObject, "Bg/DemoteButton").AddComponent<Button>(), menu.clickInDemote);
        click(path(menu.gameObject, "Bg/KickOutButton").AddComponent<Button>(), menu.clickInKickOut);

        // The search tab: the search field and the clans found, and the way to create one.
        GUISearchClanTab search = ui("TabSearchClan", path(go, "Dialog"), typeof(GUISearchClanTab)).GetComponent<GUISearchClanTab>();
        GameObject top = path(search.gameObject, "Top");
        ui("SearchInput", top, typeof(TMP_InputField));
        click(ui("SearchButton", top, typeof(Button)), search.clickInSearch);
        ui("NoData", top, typeof(Image), typeof(LoadingImg));
        foreach (GameObject row in scrollRows(path(search.gameObject, "Bot"), 8, search.updateClanInfo))
        {
            foreach (string image in new[] { "ClanFlag/HonorBg", "ClanFlag/IconBg", "ClanFlag/IconSymbol" })
            {
                path(row, image).AddComponent<Image>();
            }
            foreach (string text in new[] { "ClanData/ClanNameAndTag", "ClanData/CountryAndCronws", "Members/MemberAmount", "Crowns/CrownsAmount" })
            {
                path(row, text).AddComponent<TextMeshProUGUI>();
            }
            click(row, row.AddComponent<GUIClanInfoElement>().click);
        }

        GUIClanDialog dialog = go.AddComponent<GUIClanDialog>();
        click(ui("CreateClanButton", top, typeof(Button)), dialog.clickInCreateClan);
        click(back, dialog.clickInBack);
        click(tabMyClan, () => dialog.clickMyClanTab());
        click(tabSearch, () => dialog.clickSearchClan());
        click(close, dialog.hide);
        return dialog;
    }

    static void buildCreateClanDialog(GameObject canvas)
    {
        GameObject go = ui("CreateClanDialog", canvas, typeof(CanvasGroup));
        GameObject content = path(go, "Dialog/Content");
        GameObject left = path(content, "LeftContent");
        foreach (string input in new[] { "ClanNameInput", "ClanTagInput", "ClanDetailsInput" })
        {
            ui(input, left, typeof(TMP_InputField));
        }
        ui("ClanTagCheck", left, typeof(TextMeshProUGUI));
        ui("ClanTagLoading", left, typeof(Image), typeof(LoadingImg));
        GameObject crownButton = ui("CownRequiredButton", left, typeof(Button));
        ui("Text", crownButton, typeof(TextMeshProUGUI));
        GameObject countryButton = ui("CountryButton", left, typeof(Button));
        ui("Text", countryButton, typeof(TextMeshProUGUI));
        ui("IconBg", path(content, "RightContent/FinalIcon"), typeof(Image));
        ui("IconSymbol", path(content, "RightContent/FinalIcon"), typeof(Image));

        // The flag's three carousels: five images each, turned by their arrows.
        GameObject selectors = path(content, "RightContent/IconSelector");
        var carousels = new List<GUICreateClanSelector>
        {
            ui("FlagColorSelector", selectors, typeof(GUICreateClanSelectorBgColor)).GetComponent<GUICreateClanSelector>(),
            ui("IconSelector", selectors, typeof(GUICreateClanSelectorIcon)).GetComponent<GUICreateClanSelector>(),
            ui("IconColorSelector", selectors, typeof(GUICreateClanSelectorIconColor)).GetComponent<GUICreateClanSelector>()
        };
        foreach (GUICreateClanSelector carousel in carousels)
        {
            GameObject objects = path(carousel.gameObject, "Mask/Objects");
            for (int i = 0; i < 5; i++)
            {
                ui("Flag" + i, objects, typeof(Image));
            }
            click(ui("LeftButton", carousel.gameObject, typeof(UIButton)), carousel.clickInLeftButton);
            click(ui("RightButton", carousel.gameObject, typeof(UIButton)), carousel.clickInRightButton);
        }

        ui("Text", ui("Crowns", path(content, "CownRequiredSelection/AllButtons"), typeof(Button)), typeof(TextMeshProUGUI));
        GameObject countries = path(content, "CountrySelection/Dialog/Mask/AllButtons");
        for (int i = 0; i < 8; i++)
        {
            ui("Text", ui("Country" + i, countries, typeof(Button)), typeof(TextMeshProUGUI));
        }
        GameObject createButton = ui("CreateClanButton", content, typeof(UIButton));
        ui("AmountText", createButton, typeof(TextMeshProUGUI));
        GameObject settingButton = ui("SettingClanButton", content, typeof(Button));
        ui("LoadingCreatingClan", content, typeof(Image), typeof(LoadingImg));

        GUICreateClanDialog dialog = go.AddComponent<GUICreateClanDialog>();
        UIInfiniteScroll countryScroll = path(content, "CountrySelection/Dialog/Mask").AddComponent<UIInfiniteScroll>();
        countryScroll.horizontal = false;
        countryScroll.content = countries.GetComponent<RectTransform>();
        countryScroll.OnNewIndexEvent = new UIInfiniteScroll.NewIndexEvent();
        countryScroll.OnNewIndexEvent.AddListener(dialog.onNewCountryElemntInScroll);
        foreach (Transform country in countries.transform)
        {
            TextMeshProUGUI text = country.GetComponentInChildren<TextMeshProUGUI>();
            click(country.gameObject, () => dialog.selectCountry(text));
        }
        TextMeshProUGUI crowns = path(content, "CownRequiredSelection/AllButtons/Crowns/Text").GetComponent<TextMeshProUGUI>();
        click(crowns.transform.parent.gameObject, () => dialog.selectMinCrowns(crowns));
        click(crownButton, () => dialog.clickInRequiredCrown(true));
        click(countryButton, () => dialog.clickInCountry(true));
        click(createButton, dialog.clickInCreateClan);
        click(settingButton, dialog.clickInSettingClan);
        click(path(go, "Dialog/Header/CloseButton").AddComponent<Button>(), dialog.hide);
    }

    // A vertical infinite scroll under parent ("Scroll" and its "Content"), with its rows; onNewIndex fills a row for a list position.
    static List<GameObject> scrollRows(GameObject parent, int rows, UnityAction<GameObject, int> onNewIndex)
    {
        UIInfiniteScroll scroll = ui("Scroll", parent, typeof(UIInfiniteScroll)).GetComponent<UIInfiniteScroll>();
        scroll.horizontal = false;
        scroll.content = ui("Content", scroll.gameObject).GetComponent<RectTransform>();
        scroll.OnNewIndexEvent = new UIInfiniteScroll.NewIndexEvent();
        scroll.OnNewIndexEvent.AddListener(onNewIndex);
        var list = new List<GameObject>();
        for (int i = 0; i < rows; i++)
        {
            list.Add(ui("Row" + i, scroll.content.gameObject, typeof(Button)));
        }
        return list;
    }

    static void click(GameObject button, UnityAction handler)
    {
        button.GetComponent<Button>().onClick.AddListener(handler);
    }

    static void click(Button button, UnityAction handler)
    {
        button.onClick.AddListener(handler);
    }
}
