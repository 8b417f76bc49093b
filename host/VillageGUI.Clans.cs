// Stand-in for the clan GUI of the village scene: the HUD's clan button, the clan dialog (GUIClanDialog, in GUIMyClan.cs, with its info
// and search tabs) and the create-clan dialog, with the child paths their code looks up and each button wired to its handler.
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public static partial class VillageGUI
{
    /// <summary>
    /// Builds the clan GUI only for the village scene; every other scene returns without creating
    /// anything.
    /// </summary>
    static partial void buildClanGUI(string scene)
    {
        if (scene != "VillageScene")
        {
            return;
        }
        GameObject canvas = ui("ClanCanvas", null);
        canvas.SetActive(false);
        buildClanDialog(canvas);
        buildCreateClanDialog(canvas);
        canvas.SetActive(true);
        // GameObject.Find only returns active objects, so the HUD's RightTopCounters must already
        // be active when this runs.
        GameObject button = ui("ClanButton", GameObject.Find("HUD/Counters/RightTopCounters"), typeof(Image), typeof(Button));
        GUIClanButton clanButton = button.AddComponent<GUIClanButton>();
        shownIn(clanButton, EScene.Village);
        onClick(button, clanButton.onClick);
    }

    static void buildClanDialog(GameObject canvas)
    {
        GameObject go = ui("ClanDialog", canvas, typeof(CanvasGroup));
        GameObject header = path(go, "Dialog/Header");
        GameObject back = ui("BackButton", header, typeof(Button));
        GameObject tabMyClan = ui("TabMyClan", header, typeof(Button));
        // The header tab button and its Image child share the name TabMyClan, and so does the info
        // tab panel under Dialog. The paths stay distinct only because the parents differ.
        ui("TabMyClan", tabMyClan, typeof(Image));
        GameObject tabSearch = ui("TabSearchClan", header, typeof(Button));
        ui("TabSearchClan", tabSearch, typeof(Image));
        GameObject close = ui("CloseButton", header, typeof(Button));

        // The info tab: the clan's header, its buttons, the member list and the menu over a member.
        GUIClanInfoTab info = ui("TabMyClan", path(go, "Dialog"), typeof(GUIClanInfoTab)).GetComponent<GUIClanInfoTab>();
        // Top/Data holds the clan's name, its three-layer icon under ClanIcon, and the five Rank
        // counters filled in by the loop below.
        GameObject data = path(info.gameObject, "Top/Data");
        ui("ClanName", data, typeof(TextMeshProUGUI));
        foreach (string image in new[] { "ClanHonorIcon", "ClanIconBackground", "ClanIconSymbol" })
        {
            ui(image, path(data, "ClanIcon"), typeof(Image));
        }
        foreach (string amount in new[] { "Honor/HonorAmount", "Crowns/CrownsAmount", "Country/CountryAmount", "CrownsReq/CrownsReqAmount", "Members/MembersAmount" })
        {
            // path, not ui, is used here, so a counter text such as Honor/HonorAmount sits under
            // its Rank/Honor group rather than directly under Data.
            path(data, "Rank/" + amount).AddComponent<TextMeshProUGUI>();
        }
        GameObject buttons = path(data, "DescAndButtons");
        ui("Description", buttons, typeof(TextMeshProUGUI));
        onClick(ui("ClanSettingButton", buttons, typeof(Button)), info.clickInClanSettings);
        // The join button gets a UIButton, while the settings and leave buttons get a plain
        // Button.
        onClick(ui("JoinButton", buttons, typeof(Image), typeof(UIButton)), info.clickInJoinClan);
        onClick(ui("LeaveButton", buttons, typeof(Image), typeof(Button)), info.clickInLeaveClan);
        ui("NoData", path(info.gameObject, "Top"), typeof(Image), typeof(LoadingImg));
        GameObject bot = path(info.gameObject, "Bot");
        // Creates eight reusable member rows. The scroll calls info.updateUserInfo with a row and
        // a list position whenever that row has to show another member.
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
            // Each row carries the Button created in scrollRows, and its click goes to the
            // GUIClanUserInfo added to that same row.
            onClick(row, row.AddComponent<GUIClanUserInfo>().click);
        }
        // The member menu is a sibling of the scroll under Bot, not a child of a row, so one menu
        // serves every member.
        GUIPlayerInfoMenu menu = ui("PlayerInfoMenu", bot, typeof(CanvasGroup), typeof(GUIPlayerInfoMenu)).GetComponent<GUIPlayerInfoMenu>();
        onClick(ui("ViewInMapButton", path(menu.gameObject, "Bg"), typeof(Button)), menu.clickInViewInMap);
        onClick(ui("PromoteButton", path(menu.gameObject, "Bg"), typeof(Button)), menu.clickInPromote);
        onClick(ui("DemoteButton", path(menu.gameObject, "Bg"), typeof(Button)), menu.clickInDemote);
        onClick(ui("KickOutButton", path(menu.gameObject, "Bg"), typeof(Button)), menu.clickInKickOut);

        // The search tab: the search field and the clans found, and the way to create one.
        GUISearchClanTab search = ui("TabSearchClan", path(go, "Dialog"), typeof(GUISearchClanTab)).GetComponent<GUISearchClanTab>();
        GameObject top = path(search.gameObject, "Top");
        ui("SearchInput", top, typeof(TMP_InputField));
        onClick(ui("SearchButton", top, typeof(Button)), search.clickInSearch);
        ui("NoData", top, typeof(Image), typeof(LoadingImg));
        // Reuses the same eight-row scroll as the member list, with search.updateClanInfo filling
        // a row for each found clan.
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
            onClick(row, row.AddComponent<GUIClanInfoElement>().click);
        }

        GUIClanDialog dialog = go.AddComponent<GUIClanDialog>();
        // The create-clan button is placed in the search tab's Top. It is created only here
        // because its handler belongs to the dialog added on the line before.
        onClick(ui("CreateClanButton", top, typeof(Button)), dialog.clickInCreateClan);
        onClick(back, dialog.clickInBack);
        onClick(tabMyClan, () => dialog.clickMyClanTab());
        onClick(tabSearch, () => dialog.clickSearchClan());
        onClick(close, dialog.hide);
    }

    /// <summary>
    /// Builds every input, button and carousel first. Then it adds GUICreateClanDialog and the
    /// country scroll, and finally wires every handler to that dialog.
    /// </summary>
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
        // Each carousel object gets its own selector subclass, but all three are fetched as
        // GUICreateClanSelector so that one loop can give each of them five Flag images and its
        // two arrow buttons.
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
            // The method groups bind to the current carousel, so each arrow pair turns only its
            // own carousel.
            onClick(ui("LeftButton", carousel.gameObject, typeof(UIButton)), carousel.clickInLeftButton);
            onClick(ui("RightButton", carousel.gameObject, typeof(UIButton)), carousel.clickInRightButton);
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
        // The scroll sits on the Mask, and its content is AllButtons, the parent of the eight
        // country buttons, so those same buttons are the recycled rows that
        // onNewCountryElemntInScroll is told about.
        UIInfiniteScroll countryScroll = path(content, "CountrySelection/Dialog/Mask").AddComponent<UIInfiniteScroll>();
        countryScroll.horizontal = false;
        countryScroll.content = countries.GetComponent<RectTransform>();
        countryScroll.OnNewIndexEvent = new UIInfiniteScroll.NewIndexEvent();
        countryScroll.OnNewIndexEvent.AddListener(dialog.onNewCountryElemntInScroll);
        // Iterating a Transform visits only its direct children, so this loop covers exactly the
        // eight Country buttons. Each lambda captures its own button's label through the
        // per-iteration local text.
        foreach (Transform country in countries.transform)
        {
            TextMeshProUGUI text = country.GetComponentInChildren<TextMeshProUGUI>();
            onClick(country.gameObject, () => dialog.selectCountry(text));
        }
        TextMeshProUGUI crowns = path(content, "CownRequiredSelection/AllButtons/Crowns/Text").GetComponent<TextMeshProUGUI>();
        onClick(crowns.transform.parent.gameObject, () => dialog.selectMinCrowns(crowns));
        onClick(crownButton, () => dialog.clickInRequiredCrown(true));
        onClick(countryButton, () => dialog.clickInCountry(true));
        // Each input reports its final text to the dialog only when editing ends, not on every
        // keystroke.
        onEndEdit(path(left, "ClanNameInput"), dialog.onFinishWriteClanName);
        onEndEdit(path(left, "ClanTagInput"), dialog.onFinishWriteClanTag);
        onEndEdit(path(left, "ClanDetailsInput"), dialog.onFinishWriteDetails);
        onClick(createButton, dialog.clickInCreateClan);
        onClick(settingButton, dialog.clickInSettingClan);
        onClick(ui("CloseButton", path(go, "Dialog/Header"), typeof(Button)), dialog.hide);
    }

    static void onEndEdit(GameObject field, UnityAction<string> handler)
    {
        UnityEditor.Events.UnityEventTools.AddPersistentListener(field.GetComponent<TMP_InputField>().onEndEdit, handler);
    }

    // A vertical infinite scroll under parent ("Scroll" and its "Content"), with its rows; onNewIndex fills a row for a list position.
    static List<GameObject> scrollRows(GameObject parent, int rows, UnityAction<GameObject, int> onNewIndex)
    {
        // Unlike chatRows, this leaves _screenElements and the scroll direction at their defaults,
        // and it always adds the listener.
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
}
