/*
 * Shows a dialog listing defence replays still in the Alert state the first time the village scene
 * loads, along with the crowns lost in defender battles. On load it checks for any Alert replay.
 * If a league promotion is pending, the promotion dialog is shown first and this dialog subscribes
 * to its OK press so it appears afterwards; otherwise it shows directly. updateData builds the
 * list from the player's defender replay log. Pressing OK moves every Alert replay to NotSeen, so
 * the same attacks are not listed again.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;


public class GUIAlertBattleLog : GUIDialog
{
    /// <summary>
    /// Prefab cloned once for each Alert replay in generateList.
    /// </summary>
    public GUIBattleLogElement _battleLogElemntPrefab;

    Image _mainImage;
    UIList _list;
    /// <summary>
    /// Replays that got a row in the latest generateList call, in log order; it is rebuilt on every
    /// call.
    /// </summary>
    List<GarnoVik.Replay.IShortReplayLog> _elementShowing;

    TextMeshProUGUI _crownText = null;

    protected override void Awake()
    {
        base.Awake();
        _mainImage = transform.Find("Dialog/Content/MainImage").GetComponent<Image>();
        _list = transform.Find("Dialog/Content/ListContainer/Scroll/List").GetComponent<UIList>();
        _crownText = transform.Find("Dialog/Content/Crowns/Text").GetComponent<TextMeshProUGUI>();
        // The check runs when the battle map scene finishes loading, and the handler unsubscribes
        // itself once a village load has been handled.
        Singleton<SceneManager>.Instance.OnBattleMapSceneWasLoaded += onBattleMapSceneWasLoaded;
    }

    void onBattleMapSceneWasLoaded()
    {
        // Loads that are not the village keep the subscription, so the check waits for the first
        // village load.
        if (Singleton<SceneManager>.Instance.isVillage())
        {
            if (checkIfNewAttacks())
            {
                if (Singleton<DataPersistent>.Instance.getMainPlayer().getLeagues().hasAnyPromoteLeague())
                {
                    GUIPromotionDialog promotionDialog = Singleton<BothGUIManager>.Instance.getOtherGUIByName("PromotionDialog").GetComponent<GUIPromotionDialog>();
                    // This dialog stays hidden here and is shown later from showAfterPromote, when
                    // the promotion dialog's OK is pressed.
                    promotionDialog.onPressOk += showAfterPromote;
                    Singleton<BothGUIManager>.Instance.showOtherGUIByName("PromotionDialog");
                    hide(0);
                }
                else
                {
                    show();
                }
            }
            else
            {
                hide(0);
            }

            // Once unsubscribed, later village loads no longer show the dialog through this path.
            Singleton<SceneManager>.Instance.OnBattleMapSceneWasLoaded -= onBattleMapSceneWasLoaded;
        }
    }

    public void showAfterPromote()
    {
        GUIPromotionDialog promotionDialog = Singleton<BothGUIManager>.Instance.getOtherGUIByName("PromotionDialog").GetComponent<GUIPromotionDialog>();
        // Unsubscribing before showing means a later OK on the promotion dialog does not reopen
        // this one.
        promotionDialog.onPressOk -= showAfterPromote;
        show();
    }

    bool checkIfNewAttacks()
    {
        IList<GarnoVik.Replay.IShortReplayLog> list = null;
        list = Singleton<DataPersistent>.Instance.getMainPlayer().getReplaySys().getDefenderReplaysLog();

        // Returns at the first Alert entry; an empty log returns false, and the dialog is then
        // hidden.
        for (int i = 0; i < list.Count; i++)
            if (list[i].getState() == GarnoVik.Replay.ReplayLog.State.Alert)
                return true;

        return false;

    }

    public override void updateData()
    {
        updateImage();
        generateList();
        setCrownValue();
    }

    void updateImage()
    {

    }

    void generateList()
    {
        _elementShowing = new List<GarnoVik.Replay.IShortReplayLog>();

        IList<GarnoVik.Replay.IShortReplayLog> list = null;

        list = Singleton<DataPersistent>.Instance.getMainPlayer().getReplaySys().getDefenderReplaysLog();

        for (int i = 0; i < list.Count; i++)
        {
            if (list[i].getState() == GarnoVik.Replay.ReplayLog.State.Alert)
            {
                generateElement(_list.transform, list[i]);
                _elementShowing.Add(list[i]);
            }

        }
        // Layout and sizing run once, after all rows are added.
        _list.Reposition();
        _list.resize();
    }

    void generateElement(Transform parent, GarnoVik.Replay.IShortReplayLog log)
    {
        GUIBattleLogElement itemElement = Instantiate(_battleLogElemntPrefab);
        // Rows are display-only: no parent dialog is passed, and the button is disabled below.
        itemElement.init(null);
        itemElement.updateData(log);
        itemElement.transform.SetParent(parent);
        itemElement.transform.localScale = Vector3.one;
        itemElement.GetComponent<UIButton>().interactable = false;
    }

    public void setCrownValue()
    {
        int _crownsLost = Singleton<DataPersistent>.Instance.getMainPlayer().getReplaySys()
                                                           .getCrownsLostInDefenderBattles();
        _crownText.text = _crownsLost.ToString();
        // RGBA with full red and alpha and lowered green and blue, which gives the lost-crowns
        // figure a light red tint.
        _crownText.color = new Vector4(1.0f, 0.6117647f, 0.6117647f, 1.0f);
    }

    public void clickInOk()
    {
        // Every Alert replay becomes NotSeen, so checkIfNewAttacks and generateList skip them
        // afterwards.
        Singleton<DataPersistent>.Instance.getMainPlayer().getReplaySys().
                setAllReplaysState(GarnoVik.Replay.ReplayLog.State.Alert,
                                   GarnoVik.Replay.ReplayLog.State.NotSeen);
        hide();
    }
}
