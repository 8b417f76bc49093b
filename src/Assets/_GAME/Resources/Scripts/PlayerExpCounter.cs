/*
 * Shows the main player's experience as a level number plus progress inside that level, reusing
 * the base resource counter's bar, number and max text. It also draws the player's honor badge and
 * title, name, and clan tag and flag. Awake caches the child widgets and hooks refreshes to the
 * battle-map scene load and to clan info changes. Experience changes arrive through changeValues,
 * which turns total XP into a level and a remainder, then either animates toward the new total
 * through the base tick or redraws once; every tick lands in changeVarValue. Tapping toggles a
 * detail panel that this counter owns and closes.
 */
using System.Collections.Generic;
using Cocos2D;
using GarnoVik;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PlayerExpCounter : ResourceCounter
{
    private Image _levelImage;
    private PlayerExperienceAditionalInfo _aditionalInfo;
    private TextMeshProUGUI _levelText;
    private TextMeshProUGUI _playerName;
    private TextMeshProUGUI _title;
    private TextMeshProUGUI _clanName;
    private GameObject _clanIcon;
    private Image _clanHonor;
    private Image _clanBg;
    private Image _clanSymbol;

    /// <summary>
    /// Last level drawn; the level text and per-level max are rebuilt only when the computed level
    /// differs from it.
    /// </summary>
    private int _lastLevelValue;
    /// <summary>
    /// Last total XP drawn, kept so the next animation starts from the total rather than from the
    /// per-level number shown on screen.
    /// </summary>
    private float _lastXPValue;

    protected override void Awake()
    {
        base.Awake();
        _levelText = transform.Find("Level").GetComponent<TextMeshProUGUI>();
        _levelImage = transform.Find("Symbol").GetComponent<Image>();
        _aditionalInfo = transform.Find("AditionalInfo").GetComponent<PlayerExperienceAditionalInfo>();
        // The panel gets a reference back to this counter so it can close itself, and it starts
        // hidden.
        _aditionalInfo.init(this);
        closeAditionalInfo();
        _playerName = transform.Find("PlayerName").GetComponent<TextMeshProUGUI>();
        _title = transform.Find("Title").GetComponent<TextMeshProUGUI>();

        _clanName = transform.Find("ClanName").GetComponent<TextMeshProUGUI>();
        _clanIcon = transform.Find("ClanIcon").gameObject;
        _clanHonor = transform.Find("ClanIcon/ClanHonor").GetComponent<Image>();
        _clanBg = transform.Find("ClanIcon/BgFlag").GetComponent<Image>();
        _clanSymbol = transform.Find("ClanIcon/Symbol").GetComponent<Image>();

        // Removing before adding keeps a single subscription from this instance.
        SceneManager.Instance.OnBattleMapSceneWasLoaded -= updateData;
        SceneManager.Instance.OnBattleMapSceneWasLoaded += updateData;

        // With no main player yet, the clan subscription waits until the battle-map scene has
        // loaded; otherwise it is made now.
        if (DataPersistent.Instance.getMainPlayer() == null)
        {
            SceneManager.Instance.OnBattleMapSceneWasLoaded += addListenersToclan;
        }
        else
        {
            addListenersToclan();
        }
    }

    // Añadir listeners.
    public void addListenersToclan()
    {
        // Remove-then-add keeps one handler even when this runs on every scene load.
        DataPersistent.Instance.getMainPlayer().getClanSys().OnClanInfoChangeEvent -= updateClanInfo;
        DataPersistent.Instance.getMainPlayer().getClanSys().OnClanInfoChangeEvent += updateClanInfo;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        SceneManager.Instance.OnBattleMapSceneWasLoaded -= updateData;
        SceneManager.Instance.OnBattleMapSceneWasLoaded -= addListenersToclan;
        // The clan event is reachable only while a main player exists.
        if (DataPersistent.Instance.getMainPlayer() != null)
        {
            DataPersistent.Instance.getMainPlayer().getClanSys().OnClanInfoChangeEvent -= updateClanInfo;
        }
    }

    /// <summary>
    /// The clan info argument is not used; everything is read again from the main player.
    /// </summary>
    public void updateClanInfo(ClanInfo clanInfo)
    {
        updateData();
    }

    // Modificar datos.
    public void updateData()
    {
        setLeagueAndTitle();
        setPlayerName();
        setClan();
    }

    public void setLeagueAndTitle()
    {
        // League and title are refreshed only in the village scene.
        if (SceneManager.Instance.isVillage())
        {
            setLeagueAndTitleDebug();
        }
    }

    public void setLeagueAndTitleDebug(int debugHonor = 0)
    {
        // A nonzero debugHonor replaces the real points, and 0 keeps them.
        int honor = DataPersistent.Instance.getMainPlayer().getHonor().getPoints();
        honor = (debugHonor != 0) ? debugHonor : honor;
        var model = HonorModel.getHonorModel(honor);
        _levelImage.sprite = SpriteCache<GarnoVikSpriteCache>.Instance.getGUISprite(model.LevelBadgeExportName);
        _levelImage.SetNativeSize();
        if (!string.IsNullOrEmpty(model.TitleText))
        {
            _title.text = TextModel.findByNameAndReplaceLbs(model.TitleText);
            // Model colors are 0-255 channels scaled to Unity's 0-1 range, so 255,128,0 becomes 1,
            // about 0.5, 0.
            _title.color = new Color(model.RedColor / 255f, model.GreenColor / 255f, model.BlueColor / 255f);
        }
        else
        {
            // With no title text, the previous title is cleared.
            _title.text = string.Empty;
        }
    }

    public void setPlayerName()
    {
        _playerName.text = DataPersistent.Instance.getMainPlayer().getPlayerInfo().getPlayerName();
    }

    public void setClan()
    {
        ClanSys clanSys = DataPersistent.Instance.getMainPlayer().getClanSys();

        // Without a clan, both name and icon are hidden and nothing else is read.
        if (!clanSys.hasClan())
        {
            _clanName.gameObject.SetActive(false);
            _clanIcon.gameObject.SetActive(false);
            return;
        }

        _clanName.gameObject.SetActive(true);

        // set clan name
        string color = "<color=#B77AC9FF>";
        // The localized tag text has "<current>" replaced by the clan tag and is wrapped in a
        // TextMeshPro rich-text color tag.
        KeyValuePair<string, string> replaceKeyValue = new KeyValuePair<string, string>("<current>", clanSys.getClanInfo().tag);
        string clanTag = color + TextModel.findByNameAndReplaceLbs(TID.TID_TAG_TEXT, replaceKeyValue) + "</color>";

        _clanName.text = clanTag;

        // set clan icon
        _clanIcon.gameObject.SetActive(true);

        ClanHonorModel clanHonorModel = ClanHonorModel.getHonorModel(clanSys.getClanInfo().honor);
        // Honor values with no clan honor model hide the badge.
        if (clanHonorModel != null)
        {
            _clanHonor.gameObject.SetActive(true);
            _clanHonor.sprite = SpriteCache<GarnoVikSpriteCache>.Instance.getGUISprite(clanHonorModel.LevelBadgeExportName);
            _clanHonor.SetNativeSize();
            // The model's vertical offset is multiplied by the badge's world Y scale and divided
            // by its parent's local Y scale before being used as a local position.
            _clanHonor.transform.localPosition = Vector3.up * clanHonorModel.OffsetY * _clanHonor.transform.lossyScale.y / _clanHonor.transform.parent.localScale.y;
        }
        else
        {
            _clanHonor.gameObject.SetActive(false);
        }

        // Banner color, symbol sprite and symbol color all come from the clan's flag values
        // through ClanFlagModel.
        _clanBg.color = ClanFlagModel.getColor(clanSys.getClanInfo().iconBannerColor);
        _clanSymbol.sprite = ClanFlagModel.getIconUI(clanSys.getClanInfo().iconSymbol);
        _clanSymbol.color = ClanFlagModel.getColor(clanSys.getClanInfo().iconSymbolColor);
    }


    /// <summary>
    /// Redraws from _currentAmount taken as total XP. If the model maps 250 XP to level 3 with 50
    /// left over, the text shows 50 and the bar fills 50 divided by that level's max.
    /// </summary>
    protected override void changeVarValue()
    {
        int level;
        int remainingXP;
        PowerLevelExperienceModel.getLevelAndRemainingXP((int)_currentAmount, out level, out remainingXP);
        // Level and max text change only on a new level, so animation ticks within one level skip
        // them.
        if (_lastLevelValue != level)
        {
            _levelText.text = level + "";
            _lastLevelValue = level;
            _maxAmount = PowerLevelExperienceModel.getMaxXP(level);
            if (_maxResourceText != null)
            {
                // The "0." format rounds to a whole number, so 12.6 shows as 13.
                _maxResourceText.text = _textBeforeMax + _maxAmount.ToString("0.");
            }
        }

        // A zero max gives infinity, which is drawn as an empty bar.
        _tempFloat = remainingXP / _maxAmount;
        if (float.IsPositiveInfinity(_tempFloat) || float.IsNegativeInfinity(_tempFloat))
        {
            _tempFloat = 0f;
        }

        if (_sliderResourceGUI != null)
        {
            _sliderResourceGUI.fillAmount = _tempFloat;
        }

        _currentResourceText.text = remainingXP.ToString("0.");

        // Remembered as the start point for the next changeValues call.
        _lastXPValue = _currentAmount;
    }

    /// <summary>
    /// Runs on every experience change, after the base has set the max, the target and a start
    /// value.
    /// </summary>
    protected override void changeValues(int currentValue, int maxValue)
    {
        base.changeValues(currentValue, maxValue);
        // The base reads the start from the number on screen, which here is XP within the level,
        // so the start is reset to the last total drawn.
        _currentAmount = _lastXPValue;
        int level;
        int remainingXP;
        PowerLevelExperienceModel.getLevelAndRemainingXP((int)_currentAmount, out level, out remainingXP);
        // The max becomes the current level's XP requirement instead of the resource manager's
        // max.
        _maxAmount = PowerLevelExperienceModel.getMaxXP(level);
        _levelText.text = level + "";
        if (_maxResourceText != null)
        {
            _maxResourceText.text = _textBeforeMax + _maxAmount.ToString("0.");
        }

        // Uses the same stepping as the base: the distance is split so ticks every 0.05 s reach
        // the target in about _timeToUpgrade seconds. With no change, the view is drawn once.
        if (_destinyAmount != _currentAmount)
        {
            _step = (_destinyAmount - _currentAmount) / _timeToUpgrade;
            _step *= 0.05f;
            InvokeRepeating("updateValue", 0.02f, 0.05f);
        }
        else
        {
            changeVarValue();
        }

        // Pulses the level text to 1.5 times its size and back, 0.2 s in total. Earlier actions on
        // it are removed first, so pulses restart instead of stacking.
        float timeDangerXPAnimation = 0.2f;
        CCScaleTo animationIn = new CCScaleTo(timeDangerXPAnimation * 0.5f, 1.5f);
        CCScaleTo animationOut = new CCScaleTo(timeDangerXPAnimation * 0.5f, 1f);
        CCSequence animationXP = new CCSequence(animationIn, animationOut);

        Singleton<CCActionManager>.Instance.RemoveAllActionsFromTarget(_levelText.transform);
        Singleton<CCActionManager>.Instance.AddAction(animationXP, _levelText.transform, false);
    }

    public void clickInExp()
    {
        // Toggles on whether the panel is currently active.
        if (_aditionalInfo.isActiveAndEnabled)
        {
            closeAditionalInfo();
        }
        else
        {
            openAditionalInfo();
        }
    }

    public void openAditionalInfo()
    {
        // The panel refreshes its numbers before being shown.
        _aditionalInfo.updateData();
        _aditionalInfo.show(false);
    }

    public void closeAditionalInfo()
    {
        _aditionalInfo.hide();
    }
}
