/*
 * Shows one clan honor tier: its point goal, a progress bar and a background tint, and passes the
 * tier and a blocked flag to its reward child. init wires the reward back to this element, and the
 * parent tab can be read back through getGUIRankTabMyHonor.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class GUIRankClanHonorElement : MonoBehaviour {
    
    private GUIRankClanHonorReward _reward;
    private TextMeshProUGUI _honorText;
    private Image _bar;
    private Image _rewardBg;
    private GUIRankTabMyHonor _parent;

    public void init(GUIRankTabMyHonor parent)
    {
        _parent = parent;
        _reward = transform.Find("Reward").GetComponent<GUIRankClanHonorReward>();
        _bar = transform.Find("Bar").GetComponent<Image>();
        _honorText = transform.Find("HonorGoalText").GetComponent<TextMeshProUGUI>();
        _rewardBg = transform.Find("Bg").GetComponent<Image>();
        _reward.init(this);
    }

    public void updateData(ClanInfo clanInfo, int currentHonor, ClanHonorModel model, bool isCurrentHonorModel)
    {
        _honorText.text = model.Points.ToString();
        bool block = false;
        // The current tier is checked first, so it gets a partial bar even when the honor so far
        // is below the tier's goal.
        if (isCurrentHonorModel)
        {
            // The previous tier is found by parsing the tier name as an integer and subtracting
            // one, so tier names must be numeric or int.Parse throws. If no previous tier exists,
            // the bar starts from 0.
            ClanHonorModel previousModel = ClanHonorModel.FindByName((int.Parse(model.Name) - 1).ToString());
            float initialPoint = previousModel == null ? 0 : previousModel.Points;
            // Worked example: with a previous goal of 600, this goal at 1000 and 800 honor, the
            // bar fills to (800 - 600) / (1000 - 600) = 0.5.
            _bar.fillAmount = (currentHonor - initialPoint) / (model.Points - initialPoint);
            _rewardBg.color = Color.gray;
            block = true;
        }
        else if (model.Points > currentHonor)
        {
            // A tier whose goal is not yet reached stays empty, grey and blocked.
            _bar.fillAmount = 0f;
            _rewardBg.color = Color.gray;
            block = true;
        }
        else
        {
            // A tier that has been reached is full, white and not blocked.
            _bar.fillAmount = 1f;
            _rewardBg.color = Color.white;
        }

        _reward.updateData(clanInfo, model, block);
    }

    public GUIRankTabMyHonor getGUIRankTabMyHonor()
    {
        return _parent;
    }
}
