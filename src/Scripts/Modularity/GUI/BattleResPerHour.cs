/*
 * Shows the gold or food captured per hour at a capturable PVE node and deactivates itself
 * elsewhere.
 */
using System.Collections.Generic;
using TMPro;

using UnityEngine;

public class BattleResPerHour : MonoBehaviour
{
    public EResource _res;
    public TextMeshProUGUI _text = null;

    private void Start()
    {

        BigMapNodeInfo nodeInfo = Singleton<BigMap>.Instance.getLastVisitedNodeInfo();
 
        // Hidden for non-capturable PVE nodes, for PVP nodes and in the tutorial.
        if ((nodeInfo.model.isPVE() && nodeInfo.model.CanCapture==false) || (nodeInfo.model.isPVP()) || GameInfo.Instance.playingTutorial)
        {
            this.gameObject.SetActive(false);
            return;
        }

        int amount = 0;
        // Any resource other than gold or food leaves amount at 0.
        if(_res == EResource.GOLD) amount = nodeInfo.model.GoldCaptureH;

        else if (_res == EResource.FOOD) amount = nodeInfo.model.FoodCaptureH;
        
        setResPerHour(amount.ToString());
    }
    public void setResPerHour(string amount)
    {
        // The amount replaces the "<count>" placeholder in the localized per-hour text.
        var p1 = new System.Collections.Generic.KeyValuePair<string, string>("<count>", amount);
        amount = TextModel.findByNameAndReplaceLbs(TID.TID_TEXT_BATTLE_RES_PER_HOUR, p1);
        _text.text = amount;
    }


}
