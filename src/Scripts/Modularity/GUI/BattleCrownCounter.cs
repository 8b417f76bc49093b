/*
 * Shows the crowns to win and lose, "+win/-lose", for PVP attacks and scouts, and deactivates
 * itself in every other case.
 */
using TMPro;
using UnityEngine;

public class BattleCrownCounter : MonoBehaviour
{

    public void init(BattleManager attackManager)
    {

        bool showTrophies = false;

        // Outside attack or scout mode, showTrophies stays false and the counter hides.
        if (Singleton<SceneManager>.Instance.isAttack() || Singleton<SceneManager>.Instance.isScout())
        {
            // The cast assumes the battle mode in both attack and scout is a BattleScoutMode.
            BattleScoutMode battleMode = (BattleScoutMode)attackManager.getBattleMode();
            BigMapNodeInfo nodeInfo = battleMode.getNodeInfo();

            showTrophies = nodeInfo.model.isPVP();
        }
        

        if (!showTrophies)
        {
            this.gameObject.SetActive(false);
        }
        else
        {
            TextMeshProUGUI textCrown =transform.Find("Text").GetComponent<TextMeshProUGUI>();

            int trophiesWin = 0;
            int trophiesLose = 0;
            // The replay and non-replay branches read the same two battle-info values.
            if (!Singleton<SceneManager>.Instance.isReplay())
            {
                trophiesWin = attackManager.getBattleController().getBattleInfo().getAtkWinCrownsMax();
                trophiesLose = attackManager.getBattleController().getBattleInfo().getAtkLoseCrownsMax();
            }
            else
            {
                trophiesWin = attackManager.getBattleController().getBattleInfo().getAtkWinCrownsMax();
                trophiesLose = attackManager.getBattleController().getBattleInfo().getAtkLoseCrownsMax();
            }

            string color = "FF9C9C";
            // With a win of 30 and a loss of 12, the text is "+30/<color=#FF9C9C>-12</color>",
            // which TextMeshPro renders with the loss part tinted.
            textCrown.text = "+" + trophiesWin + "/<color=#" + color + ">-" + trophiesLose + "</color>";
        }

    }

}
