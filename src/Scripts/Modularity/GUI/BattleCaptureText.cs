/*
 * Sets a loot caption at Start: the stolen-loot text for the attacker copy and the available-loot
 * text otherwise. On a capturable PVE node or in the tutorial, the defender copy shows the
 * if-conquered text and the attacker copy hides.
 */
using TMPro;
using UnityEngine;

public class BattleCaptureText : MonoBehaviour
{
    public TextMeshProUGUI _text;

    /// <summary>
    /// Picks which side's caption this instance shows.
    /// </summary>
    public bool attacker;

    void Start()
    {
        TID tidText = TID.TID_NONE;

        if (attacker)
        {
            tidText = TID.TID_REPLAY_SCENE_STOLEN_LOOT;

        }
        else
        {
            tidText = TID.TID_REPLAY_SCENE_AVAILABLE_LOOT;
        }

        //Hide if is attacked PVE map
        BigMapNodeInfo nodeInfo = Singleton<BigMap>.Instance.getLastVisitedNodeInfo();
        // In this case the attacker copy deactivates and returns before writing text, so only the
        // non-attacker copy shows the conquer text.
        if ((nodeInfo.model.isPVE() && nodeInfo.model.CanCapture) || GameInfo.Instance.playingTutorial)
        {
            tidText = TID.TID_TEXT_BATTLE_RES_IF_CONQUER;
            if (attacker)
            {
                this.gameObject.SetActive(false);
                return;
            }
            
        }

        _text.text = TextModel.findByNameAndReplaceLbs(tidText);
    }
}
