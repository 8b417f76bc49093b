/*
 * Draws the clan badge for one honor tier through GUIClanBadge. GUIRankClanHonorElement calls it
 * with that tier's model.
 */
using UnityEngine;
using TMPro;

public class GUIRankClanHonorReward : MonoBehaviour
{
    private TextMeshProUGUI _rewardText;
    private GUIClanBadge _clanBadge;
    private ClanHonorModel _model;
    private GUIRankClanHonorElement _parent;

    public void init(GUIRankClanHonorElement parent)
    {
        _parent = parent;
        _rewardText = transform.Find("TopText").GetComponent<TextMeshProUGUI>();
        _clanBadge = transform.Find("ClanIcon").GetComponent<GUIClanBadge>();
    }

    public void updateData(ClanInfo clanInfo, ClanHonorModel model, bool block)
    {
        _model = model;
        // Before setUp is called, the tier's point goal is written into clanInfo.honor, so the
        // badge is drawn for the tier's honor rather than the clan's actual honor.
        clanInfo.honor = model.Points;
        _clanBadge.setUp(clanInfo);
    }

 
}
