/*
 * Dialog that shows the player's crown progress toward the next league and a scrolling list with
 * one row per league. Awake builds the rows once, keyed by league name. updateData refreshes the
 * progress bar and moves the highlight to the current league's row. The highlight is also
 * refreshed whenever the battle map scene is loaded.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Collections.Generic;

public class GUILeaguesDialog : GUIDialog {

    public GUILeagueInfo _prefabLeagueInfo;

    private TextMeshProUGUI _crownsText;
    private Image _leagueBefore;
    private Image _leagueAfter;
    private Image _bar;
    private UIList _list;

    /// <summary>
    /// The name of the league row that is highlighted now. It is null until the first
    /// updateLeagueInfo call.
    /// </summary>
    private string _lastLeague;

    private Dictionary<string, GUILeagueInfo> _leagues;

    override protected void Awake()
    {
        base.Awake();
        //find all the components
        _crownsText = transform.Find("Dialog/Content/Top/Bar/Text").GetComponent<TextMeshProUGUI>();
        _leagueBefore = transform.Find("Dialog/Content/Top/Bar/LeagueBefore").GetComponent<Image>();
        _leagueAfter = transform.Find("Dialog/Content/Top/Bar/LeagueAfter").GetComponent<Image>();
        _bar = transform.Find("Dialog/Content/Top/Bar/Fill").GetComponent<Image>();
        _list = transform.Find("Dialog/Content/Bot/Scroll/UIList").GetComponent<UIList>();

        _leagues = new Dictionary<string, GUILeagueInfo>();

        generateLeagueInfo();

        // Subscribed after generateLeagueInfo, because the handler looks up rows in _leagues.
        Singleton<SceneManager>.Instance.OnBattleMapSceneWasLoaded += updateLeagueInfo;
    }


    public void generateLeagueInfo()
    {
        GUILeagueInfo auxLeagueInfo;
        foreach (LeaguesModel leagueModel in LeaguesModel.getAllExcelRows())
        {
            auxLeagueInfo = Instantiate (_prefabLeagueInfo);
            auxLeagueInfo.init(leagueModel);
            // The rows are keyed by LeagueName. Two rows with the same name would make Add throw,
            // and updateLeagueInfo needs every name that getByCrowns returns to be present here.
            _leagues.Add(leagueModel.LeagueName, auxLeagueInfo);
            auxLeagueInfo.transform.SetParent(_list.transform);
            // SetParent keeps the world transform by default, so the scale is reset to one to undo
            // any scaling picked up from the new parent.
            auxLeagueInfo.transform.localScale = Vector3.one;
        }

        _list.Reposition();
        _list.resize(0, 0);
    }

    override public void updateData()
    {
        updateBarData();
        updateLeagueInfo();
    }

    public void updateBarData()
    {
        int currentCrowns = Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getCrowns();
        LeaguesModel currentLeague = LeaguesModel.getByCrowns(currentCrowns);
        LeaguesModel nextLeague = LeaguesModel.getNextByCrowns(currentCrowns);

        _leagueBefore.sprite = SpriteCache<GarnoVikSpriteCache>.Instance.getGUISprite(currentLeague.ExportName);
        _leagueAfter.sprite = SpriteCache<GarnoVikSpriteCache>.Instance.getGUISprite(nextLeague.ExportName);
        _crownsText.text = currentCrowns + "/" + nextLeague.MinCrownReq;

        // The numerator is an int that gets promoted to float by the float denominator. For
        // example, with the current league's minimum at 400, the next at 800 and 600 crowns, the
        // fill is 200 / 400 = 0.5.
        _bar.fillAmount = (currentCrowns - currentLeague.MinCrownReq) / ((float)nextLeague.MinCrownReq - (float)currentLeague.MinCrownReq);
    }

    public void updateLeagueInfo()
    {
        int currentCrowns = Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getCrowns();

        string currentLeague = LeaguesModel.getByCrowns(currentCrowns).LeagueName;
        // Work is done only when the league changes. The previous row is un-highlighted first,
        // which is skipped on the very first call while _lastLeague is still null, and then the
        // new row is greyed.
        if (currentLeague != _lastLeague)
        {

            if (!string.IsNullOrEmpty(_lastLeague))
            {
                _leagues[_lastLeague].updateData();
            }
            _lastLeague = currentLeague;
            _leagues[_lastLeague].updateData(true);
        }
    }

    public override void hide()
    {
        base.hide();

        // The list's parent holds the ScrollRect, and setting verticalNormalizedPosition to 1
        // scrolls it back to the top for the next time the dialog opens.
        _list.transform.parent.GetComponent<ScrollRect>().verticalNormalizedPosition = 1;
    }
}
