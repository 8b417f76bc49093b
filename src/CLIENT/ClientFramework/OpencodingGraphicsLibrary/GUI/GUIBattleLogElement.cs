/*
 * Renders one replay summary row in the battle log list and passes clicks on to the dialog that
 * owns it. The dialog first calls init, which caches the row's widgets by path. It then calls
 * updateData, which fills in the result, opponent, time, loot and stars and leaves the row
 * deselected. updateTimeAgo can later refresh just the time text. The highlight is the row's own
 * Image, which setSelected turns white or clear.
 */
using GarnoVik.Replay;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Design gui.
/// GUIDialog name: DialogBattleLog.
/// GUIElement name: GUIBattleLogElement.
/// </summary>
public class GUIBattleLogElement : MonoBehaviour
{
    /// <summary>
    /// The dialog that receives clicks. It stays null until init runs, so clicks before then are
    /// ignored.
    /// </summary>
    private GUIBattleLogDialog _parent = null;
    private IShortReplayLog _log = null;
    private Image _selection = null;

    private Image _backGround = null;
    private TextMeshProUGUI _playerName = null;
    private TextMeshProUGUI _battleResult = null;
    private TextMeshProUGUI _time = null;
    /// <summary>
    /// Three star images, in order one, two, three.
    /// </summary>
    private Image[] _starts = null;
    private TextMeshProUGUI _goldAmount = null;
    private TextMeshProUGUI _foodAmount = null;


    public void init(GUIBattleLogDialog parent)
    {
        _parent = parent;
        _selection = GetComponent<Image>();
        _backGround = transform.Find("Containt/Background").GetComponent<Image>();
        _playerName = transform.Find("Containt/PlayerNameText").GetComponent<TextMeshProUGUI>();
        _battleResult = transform.Find("Containt/BattleResult").GetComponent<TextMeshProUGUI>();
        _time = transform.Find("Containt/Time").GetComponent<TextMeshProUGUI>();
        _starts = new Image[3] {    transform.Find("Containt/Stars/Stars01").GetComponent<Image>(),
                                    transform.Find("Containt/Stars/Stars02").GetComponent<Image>(),
                                    transform.Find("Containt/Stars/Stars03").GetComponent<Image>()};
        _goldAmount = transform.Find("Containt/GoldAmount").GetComponent<TextMeshProUGUI>();
        _foodAmount = transform.Find("Containt/FoodAmount").GetComponent<TextMeshProUGUI>();
    }
    /// <summary>
    /// Update all data from this log.
    /// </summary>
    /// <param name="log"></param>
    public void updateData(IShortReplayLog log)
    {
        _log = log;
        string sprite;

        // Victory or Defeat.
        if (_log.isVictory())
        {
            // Show Victory text
            sprite = "gui_green_replay_back";
            _battleResult.text = TextModel.findByNameAndReplaceLbs(TID.TID_WORD_VICTORY);
        }
        else
        {
            // Show Defeat text
            sprite = "gui_red_replay_back";
            _battleResult.text = TextModel.findByNameAndReplaceLbs(TID.TID_WORD_DEFEAT);
        }
        _backGround.sprite = SpriteCache<GarnoVikSpriteCache>.Instance.getGUISprite(sprite);

        // Attack Type try to show the other players name.
        if (!log.isAttackReplay())
        {
            _playerName.text = log.getAttackerName();
        }
        else
        {
            _playerName.text = log.getDefenderName();
        }

        updateTimeAgo();

        //Resources
        _goldAmount.text = _log.getGold().ToString();
        _foodAmount.text = _log.getFood().ToString();

        // Stars.
        float f1 = BaseModel<GlobalsModel>.FindByName("MIN_PERCENTAGE_FOR_GETTING_ONE_STAR", 1).FloatValue;
        float f2 = BaseModel<GlobalsModel>.FindByName("MIN_PERCENTAGE_FOR_GETTING_TWO_STAR", 1).FloatValue;

        _starts[0].gameObject.SetActive(false);
        _starts[1].gameObject.SetActive(false);
        _starts[2].gameObject.SetActive(false);
        if (_log.getBattlePercentage() >= f1)
            _starts[0].gameObject.SetActive(true);
        if (_log.getBattlePercentage() >= f2)
            _starts[1].gameObject.SetActive(true);
        if (_log.getBattlePercentage() >= 1.0f)
            _starts[2].gameObject.SetActive(true);

        // New rows start deselected, and the dialog selects one afterwards.
        setSelected(false);
    }

    public void updateTimeAgo()
    {
        // The time since the battle is formatted by TimeUtils with the given arguments and placed
        // in the "<current>" token of the localized text.
        string time = TimeUtils.getTimeString(_log.getBattleTimeAgo(), false, 2);
        KeyValuePair<string, string> replaceKey = new KeyValuePair<string, string>("<current>", time);
        // Show time (string).
        _time.text = TextModel.findByNameAndReplaceLbs(TID.TID_BATTLE_LOG_TIME_AGO, replaceKey);
    }

    /// <summary>
    /// Get log.
    /// </summary>
    /// <returns>IShortReplayLog log.</returns>
    public IShortReplayLog getLog()
    {
        return _log;
    }

    /// <summary>
    /// Method used for when the player click in this element.
    /// </summary>
    public void clickInElement()
    { 
        if (_parent != null)
        {
            _parent.clickInReplayElement(this);
        }
    }

    /// <summary>
    /// Set this element selected.
    /// </summary>
    /// <param name="selected"></param>
    public void setSelected(bool selected)
    {
        if (selected)
        {
            _selection.color = Color.white;
        }
        else
        {
            _selection.color = Color.clear;
        }
    }
}
