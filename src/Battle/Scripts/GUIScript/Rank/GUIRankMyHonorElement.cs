/*
 * Renders one step of the player's honor track: the goal points, a progress bar and the reward for
 * that step. It passes a `block` flag to the child reward view, which decides whether gems may be
 * collected. The owning tab is kept so that the reward can reach back up to the dialog.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class GUIRankMyHonorElement : MonoBehaviour
{
    private GUIRankMyHonorReward _reward;
    private TextMeshProUGUI _honorText;
    private Image _bar;
    private Image _rewardBg;

    private GUIRankTabMyHonor _parent;

    public void init(GUIRankTabMyHonor parent)
    {
        _parent = parent;
        _reward = transform.Find("Reward").GetComponent<GUIRankMyHonorReward>();
        _bar = transform.Find("Bar").GetComponent<Image>();
        _honorText = transform.Find("HonorGoalText").GetComponent<TextMeshProUGUI>();
        _rewardBg = transform.Find("Bg").GetComponent<Image>();

        _reward.init(this);
    }

    /// <summary>
    /// There are three cases. In the current step the bar shows partial progress and is locked. A
    /// step whose points are not yet reached is empty and locked. A reached step is full, white and
    /// unlocked. The current-step case is tested first, so it wins even if the player has already
    /// passed its points.
    /// </summary>
    public void updateData(int currentHonor, HonorModel model, bool isCurrentHonorModel)
    {
        _honorText.text = model.Points.ToString();

        bool block = false;

        if(isCurrentHonorModel)
        {
            // The previous step is found by the Name index minus one. If none exists, as for the
            // first step, its points count as 0.
            HonorModel prevHonorModel = HonorModel.FindByName((int.Parse(model.Name) - 1).ToString());
            float prevHonorPoints = prevHonorModel == null ? 0 : prevHonorModel.Points;

            // Progress within this step only. Example: a previous step at 100, this one at 200 and
            // current honor 150 gives (150−100)/(200−100) = 0.5. The float `prevHonorPoints` keeps
            // the division from being integer division.
            _bar.fillAmount = (currentHonor - prevHonorPoints) / (model.Points - prevHonorPoints);
            _rewardBg.color = Color.gray;
            block = true;
        }
        else if(model.Points > currentHonor)
        {
            _bar.fillAmount = 0;
            _rewardBg.color = Color.gray;
            block = true;
        }
        else
        {
            _bar.fillAmount = 1;
            _rewardBg.color = Color.white;
        }

        _reward.updateData(model, block);
    }

    public GUIRankTabMyHonor getGUIRankTabMyHonor()
    {
        return _parent;
    }
}
