/*
 * Shows the reward of one honor step. The reward type is chosen by the step's `RewardName`, and
 * exactly one of the gems, title, level-badge or town-hall containers is made visible. For gems it
 * also tracks whether the pack can still be collected, and `clickToCollectButton` grants it. It
 * then refreshes the crown counter badge and, through the parent element and tab, the dialog's
 * notification badge. For town-hall decorations it shows only the decoration layers that differ
 * from the previous step.
 */
using UnityEngine;
using System.Collections.Generic;
using TMPro;
using UnityEngine.UI;

public class GUIRankMyHonorReward : MonoBehaviour
{
    private GameObject _gemsReward;
    private GameObject _titleReward;
    private GameObject _levelBadgeReward;
    private GameObject _townHallReward;

    private TextMeshProUGUI _rewardText;
    private TextMeshProUGUI _gemRewardText;
    private Image _gemRewardButtonImage;

    private TextMeshProUGUI _titleRewardText;

    private Image _levelBadgeRewardImage;

    private Image _townHallRewardImage;
    private Image _townHallRewardBackImage;
    private Image _townHallRewardMiddleImage;
    private Image _townHallRewardTopImage;

    private HonorModel _model;

    /// <summary>
    /// True only for a gems reward whose step is reached and whose pack is not yet collected. Both
    /// `updateData` and the collect click depend on it.
    /// </summary>
    public bool _canCollect;

    private GUIRankMyHonorElement _parent;

    public void init(GUIRankMyHonorElement parent)
    {
        _parent = parent;
        _gemsReward = transform.Find("GemReward").gameObject;
        _titleReward = transform.Find("TitleReward").gameObject;
        _levelBadgeReward = transform.Find("LevelBadgeReward").gameObject;
        _townHallReward = transform.Find("TownHallReward").gameObject;

        _rewardText = transform.Find("TopText").GetComponent<TextMeshProUGUI>();

        _gemRewardText = transform.Find("GemReward/GemAmount").GetComponent<TextMeshProUGUI>();
        _gemRewardButtonImage = transform.Find("GemReward/CollectButton").GetComponent<Image>();

        _titleRewardText = transform.Find("TitleReward/TitleText").GetComponent<TextMeshProUGUI>();

        _levelBadgeRewardImage = transform.Find("LevelBadgeReward/LevelBadgeImage").GetComponent<Image>();

        _townHallRewardBackImage = transform.Find("TownHallReward/BaseTownHallBack").GetComponent<Image>();
        _townHallRewardMiddleImage = transform.Find("TownHallReward/BaseTownHallMiddle").GetComponent<Image>();
        _townHallRewardTopImage = transform.Find("TownHallReward/BaseTownHallTop").GetComponent<Image>();

        _townHallRewardImage = transform.Find("TownHallReward/BaseTownHall").GetComponent<Image>();
    }

    /// <summary>
    /// `_model` is stored first because `clickToCollectButton` and the town-hall branch read it
    /// later. Each branch checks `activeSelf` before calling `SetActive`, so an object is toggled
    /// only when its state actually changes. A `RewardName` matching none of the four names changes
    /// only the top text and leaves the containers as they were.
    /// </summary>
    public void updateData(HonorModel model, bool block)
    {
        _model = model;

        _rewardText.text = TextModel.findByNameAndReplaceLbs(model.RewardName);

        if(model.RewardName == "TID_HONOR_GEMS_NAME")
        {
            if(!_gemsReward.activeSelf)
            {
                _gemsReward.SetActive(true);
            }

            if(_titleReward.activeSelf)
            {
                _titleReward.SetActive(false);
            }

            if(_levelBadgeReward.activeSelf)
            {
                _levelBadgeReward.SetActive(false);
            }

            if(_townHallReward.activeSelf)
            {
                _townHallReward.SetActive(false);
            }

            _gemRewardText.text = model.GemsAmount.ToString();

            // A blocked (unreached or current) step can never be collected. A reached one is
            // collectable only if the player's honor record has no collected pack for this step's
            // index.
            _canCollect = !block;

            if(_canCollect)
            {
                int honorId = int.Parse(model.Name);
                _canCollect = !(DataPersistent.Instance.getMainPlayer().getHonor().isGemsPackCollectedHonorIndx(honorId));
            }

            // The collect button is shown exactly when `_canCollect` is true.
            if(!_canCollect && _gemRewardButtonImage.gameObject.activeSelf)
            {
                _gemRewardButtonImage.gameObject.SetActive(false);
            }
            else if(_canCollect && !_gemRewardButtonImage.gameObject.activeSelf)
            {
                _gemRewardButtonImage.gameObject.SetActive(true);
            }
        }
        else if(model.RewardName == "TID_HONOR_TITLE_NAME")
        {
            if(!_titleReward.activeSelf)
            {
                _titleReward.SetActive(true);
            }

            if(_gemsReward.activeSelf)
            {
                _gemsReward.SetActive(false);
            }

            if(_levelBadgeReward.activeSelf)
            {
                _levelBadgeReward.SetActive(false);
            }

            if(_townHallReward.activeSelf)
            {
                _townHallReward.SetActive(false);
            }

            _titleRewardText.text = TextModel.findByNameAndReplaceLbs(model.TitleText);
            // Title colour components are stored as 0–255 values and scaled to Unity's 0–1 range,
            // e.g. 255 becomes 1.0.
            _titleRewardText.color = new Color(model.RedColor / 255f, model.GreenColor / 255f, model.BlueColor / 255f);
        }
        else if(model.RewardName == "TID_HONOR_LEVEL_BADGE_NAME")
        {
            if(!_levelBadgeReward.activeSelf)
            {
                _levelBadgeReward.SetActive(true);
            }

            if(_titleReward.activeSelf)
            {
                _titleReward.SetActive(false);
            }

            if(_gemsReward.activeSelf)
            {
                _gemsReward.SetActive(false);
            }

            if(_townHallReward.activeSelf)
            {
                _townHallReward.SetActive(false);
            }

            _levelBadgeRewardImage.sprite = GarnoVikSpriteCache.Instance.getGUISprite(model.LevelBadgeExportName);
        }
        else if(model.RewardName == "TID_TOWNHALL_DECORATION_NAME")
        {
            if(!_townHallReward.activeSelf)
            {
                _townHallReward.SetActive(true);
            }

            if(_levelBadgeReward.activeSelf)
            {
                _levelBadgeReward.SetActive(false);
            }

            if(_titleReward.activeSelf)
            {
                _titleReward.SetActive(false);
            }

            if(_gemsReward.activeSelf)
            {
                _gemsReward.SetActive(false);
            }

            // The same scale factor is applied to every decoration layer after it is set to native
            // size.
            float imageScale = 0.7981132f;
            _townHallRewardImage.color = new Color(0.7f, 0.7f, 0.7f, 0.7f);

            // Each layer is compared with the previous step, found by Name index minus one. A
            // layer whose export name is unchanged is hidden, so the preview shows only what this
            // step adds.
            HonorModel prevModel = HonorModel.FindByName((int.Parse(_model.Name) - 1).ToString());

            if(prevModel.THDecBackExportName != _model.THDecBackExportName)
            {
                if(!_townHallRewardBackImage.gameObject.activeSelf)
                {
                    _townHallRewardBackImage.gameObject.SetActive(true);
                }

                // Layer sprites come from the atlas path "FullAtlas/" plus the step's base export
                // name. `SetNativeSize` resets the rect to the sprite's size before it is scaled
                // down.
                _townHallRewardBackImage.sprite = GarnoVikSpriteCache.Instance.spriteFrameByName(_model.THDecBackExportName, "FullAtlas/" + _model.THDecExportNameBase);
                _townHallRewardBackImage.SetNativeSize();
                RectTransform rt = _townHallRewardBackImage.GetComponent<RectTransform>();
                rt.sizeDelta = new Vector2(rt.sizeDelta.x * imageScale, rt.sizeDelta.y * imageScale);
            }
            else if(_townHallRewardBackImage.gameObject.activeSelf)
            {
                _townHallRewardBackImage.gameObject.SetActive(false);
            }

            if(prevModel.THDecMiddleExportName != _model.THDecMiddleExportName)
            {
                if(!_townHallRewardMiddleImage.gameObject.activeSelf)
                {
                    _townHallRewardMiddleImage.gameObject.SetActive(true);
                }

                _townHallRewardMiddleImage.sprite = GarnoVikSpriteCache.Instance.spriteFrameByName(_model.THDecMiddleExportName, "FullAtlas/" + _model.THDecExportNameBase);
                _townHallRewardMiddleImage.SetNativeSize();
                RectTransform rt = _townHallRewardMiddleImage.GetComponent<RectTransform>();
                rt.sizeDelta = new Vector2(rt.sizeDelta.x * imageScale, rt.sizeDelta.y * imageScale);
            }
            else if(_townHallRewardMiddleImage.gameObject.activeSelf)
            {
                _townHallRewardMiddleImage.gameObject.SetActive(false);
            }

            if(prevModel.THDecTopExportName != _model.THDecTopExportName)
            {
                if(!_townHallRewardTopImage.gameObject.activeSelf)
                {
                    _townHallRewardTopImage.gameObject.SetActive(true);
                }

                _townHallRewardTopImage.sprite = GarnoVikSpriteCache.Instance.spriteFrameByName(_model.THDecTopExportName, "FullAtlas/" + _model.THDecExportNameBase);
                _townHallRewardTopImage.SetNativeSize();
                RectTransform rt = _townHallRewardTopImage.GetComponent<RectTransform>();
                rt.sizeDelta = new Vector2(rt.sizeDelta.x * imageScale, rt.sizeDelta.y * imageScale);
            }
            else if(_townHallRewardTopImage.gameObject.activeSelf)
            {
                _townHallRewardTopImage.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Steps run in this order: mark the pack collected in the honor record, add the gems to the
    /// player's resources, show a confirmation message, then disable the button. The badges are
    /// refreshed only after the record changes, so their counts already exclude this pack.
    /// `_canCollect` is cleared so that a second click returns immediately.
    /// </summary>
    public void clickToCollectButton()
    {
        if(!_canCollect)
        {
            return;
        }

        int honorId = int.Parse(_model.Name);
        DataPersistent.Instance.getMainPlayer().getHonor().collectGemsPackAtHonorIndx(honorId);
        _gemRewardButtonImage.color = _canCollect ? Color.gray : Color.white;
        DataPersistent.Instance.getMainPlayer().getResourceM().modifyCurrentValue(EResource.GEMS, _model.GemsAmount);
                
        KeyValuePair<string, string> kvp = new KeyValuePair<string, string>("<current>", _model.GemsAmount.ToString());
        string messageToShow = TextModel.findByNameAndReplaceLbs(TID.TID_COLLECT_GEMS, kvp);
        BothGUIManager.Instance.showMessage(messageToShow, Color.white);

        _canCollect = false;
        _gemRewardButtonImage.gameObject.SetActive(false);

        // The crown counter is located by its GameObject name in the scene, so it must exist under
        // exactly that name.
        GameObject crownCounter = GameObject.Find("CrownsCounter");
        GUICrownCounter gUICrownCounter = crownCounter.GetComponent<GUICrownCounter>();
        gUICrownCounter.updateNotificationBadge();

        _parent.getGUIRankTabMyHonor().getRankDialog().updateNotificationBadge();

        // The analytics event carries the gems-pack index derived from the honor index, not the
        // honor index itself.
        int indx = HonorModel.honorToGemsIndx(honorId);
        CustomEventsSystem.sendEvent_honor_gems_collected(indx);
    }
}
