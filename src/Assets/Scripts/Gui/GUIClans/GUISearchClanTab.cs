/*
 * updateData shows the loading image, asks the leaderboard for the clans, and checks for the reply
 * after _delay seconds. If the reply has not come by then, the tab waits on OnClanReqArrived
 * instead. leaderBoardArrived copies each entry that has a clan id into _allClans. filterClans
 * then builds _clansShown from those clans and the search text, and the pooled scroll elements
 * draw it through updateClanInfo. _openingCreateClan lets the tab return from the clan settings
 * without reloading the list or clearing the search.
 */
using System.Collections.Generic;
using GarnoVik.LeaderBoard;
using TMPro;
using UnityEngine;

// The clan dialog's search tab: the clans of the clan leaderboard, narrowed by the name or tag typed in the search field.
public class GUISearchClanTab : MonoBehaviour
{
    private const int LEADER_BOARD_CAPACITY = 100;

    private GUIClanDialog _clanDialog;
    private Countries _countries;
    private LeaderBoard _leaderBoard;

    private TMP_InputField _searchInput;
    private UIInfiniteScroll _scroll;
    private GameObject _botData;
    private LoadingImg _noData;
    private List<GUIClanInfoElement> _allClanInfo;

    private List<ClanInfo> _allClans = new List<ClanInfo>();
    private List<ClanInfo> _clansShown = new List<ClanInfo>();

    private bool _openingCreateClan;
    private float _delay = 0.2f;

    public void init(GUIClanDialog clanDialog)
    {
        _clanDialog = clanDialog;
        _countries = new Countries();
        _leaderBoard = new LeaderBoard(LEADER_BOARD_CAPACITY);

        _searchInput = transform.Find("Top/SearchInput").GetComponent<TMP_InputField>();
        _scroll = transform.Find("Bot/Scroll").GetComponent<UIInfiniteScroll>();
        _botData = transform.Find("Bot").gameObject;
        _noData = transform.Find("Top/NoData").GetComponent<LoadingImg>();

        _allClanInfo = new List<GUIClanInfoElement>();
        foreach (Transform item in _scroll.content.transform)
        {
            GUIClanInfoElement element = item.GetComponent<GUIClanInfoElement>();
            element.init();
            _allClanInfo.Add(element);
        }
    }

    public void updateData()
    {
        if (_openingCreateClan)
        {
            // Back from the clan settings: the list is still the one that was shown.
            _openingCreateClan = false;
            return;
        }
        setLoading(true);
        _leaderBoard.reqClanLeaderBoard();
        // The reply is checked only after this delay, even if it arrives sooner.
        SingletonEntity<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), _delay, new InvokeTimeFinish(finishFadeIn), _delay);
    }

    private void finishFadeIn()
    {
        if (_leaderBoard.doesReqArrived())
        {
            leaderBoardArrived();
        }
        else
        {
            // Removing the handler before adding it keeps a single subscription even if this runs
            // more than once.
            _leaderBoard.OnClanReqArrived -= leaderBoardArrived;
            _leaderBoard.OnClanReqArrived += leaderBoardArrived;
        }
    }

    private void leaderBoardArrived()
    {
        // The handler removes itself, so one subscription serves one reply.
        _leaderBoard.OnClanReqArrived -= leaderBoardArrived;
        _leaderBoard.loadClanLeaderBoardSync();

        _allClans.Clear();
        foreach (LBEntry entry in _leaderBoard.getClans())
        {
            // Entries with a null or empty clan id are dropped, so every listed clan has an id
            // that clickInClanInfoElements can open.
            if (!string.IsNullOrEmpty(entry.clanId))
            {
                _allClans.Add(toClanInfo(entry));
            }
        }
        setLoading(false);
        filterClans();
    }

    private static ClanInfo toClanInfo(LBEntry entry)
    {
        ClanInfo clanInfo = new ClanInfo();
        clanInfo.id = entry.clanId;
        clanInfo.name = entry.clanName;
        clanInfo.tag = entry.clanTag;
        clanInfo.honor = entry.clanHonor;
        clanInfo.crowns = entry.crows;
        clanInfo.numMembers = entry.clanMembers;
        clanInfo.iconBannerColor = entry.clanBannerColor;
        clanInfo.iconSymbol = entry.clanIconSymbol;
        clanInfo.iconSymbolColor = entry.clanIconSymbolColor;
        return clanInfo;
    }

    // The search field's button (and its end of edit): shows the clans whose name or tag holds the text.
    public void clickInSearch()
    {
        filterClans();
    }

    private void filterClans()
    {
        // The match is a case-insensitive substring test on the trimmed text. Typing " WOLF" finds
        // a clan named "Grey Wolves" or tagged "WOLF", and an empty field keeps every clan.
        string search = _searchInput.text.Trim().ToLowerInvariant();
        _clansShown.Clear();
        foreach (ClanInfo clanInfo in _allClans)
        {
            if (search.Length == 0 || clanInfo.name.ToLowerInvariant().Contains(search) || clanInfo.tag.ToLowerInvariant().Contains(search))
            {
                _clansShown.Add(clanInfo);
            }
        }

        // Each pooled element is redrawn for its row index and switched off if it has no match,
        // before the scroll gets the new count and jumps to the top.
        for (int i = 0; i < _allClanInfo.Count; i++)
        {
            updateClanInfo(_allClanInfo[i].gameObject, i);
        }
        _scroll.SetNumElements(_clansShown.Count);
        _scroll.moveTop();
    }

    // Called by the scroll when it recycles an element for another row.
    public void updateClanInfo(GameObject clanInfoElement, int posData)
    {
        bool hasData = posData < _clansShown.Count;
        if (clanInfoElement.activeSelf != hasData)
        {
            clanInfoElement.SetActive(hasData);
        }
        if (hasData)
        {
            clanInfoElement.GetComponent<GUIClanInfoElement>().updateData(this, _clansShown[posData]);
        }
    }

    public void clickInClanInfoElements(GUIClanInfoElement element)
    {
        _clanDialog.clickInClan(element.getClanInfo().id);
    }

    public Countries getCountries()
    {
        return _countries;
    }

    public void setOpeninngCreateClan(bool opening)
    {
        _openingCreateClan = opening;
    }

    public void hide()
    {
        _leaderBoard.OnClanReqArrived -= leaderBoardArrived;
        _noData.hide();
        // The typed search is kept only when the tab is left for the clan settings, which matches
        // the early return in updateData.
        if (!_openingCreateClan)
        {
            _searchInput.text = string.Empty;
        }
    }

    private void setLoading(bool loading)
    {
        _botData.SetActive(!loading);
        _noData.gameObject.SetActive(loading);
        if (loading)
        {
            _noData.show(0f);
        }
        else
        {
            _noData.hide();
        }
    }
}
