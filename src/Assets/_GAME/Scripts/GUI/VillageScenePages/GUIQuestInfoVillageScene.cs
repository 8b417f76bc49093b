/*
 * Dialog for the player's current daily quest, offering cancel and claim. updateData fetches the
 * daily quest system and the current quest and greys out whichever button does not apply. The
 * click handlers use the quest system stored there, so updateData must run first. Cancelling goes
 * through a confirmation dialog; claiming checks constraints, grants the reward and, from the
 * village, opens the big map.
 */
using Cocos2D;
using GarnoVik;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GUIQuestInfoVillageScene : GUIDialog
{
    public QuestButtonGUI _questGUI;
    private QuestSys _questSys;
    private Quest _quest;
    private Button _removeButton;
    private Button _claimButton;

    protected override void Awake()
    {
        // The embedded quest button is display-only here, and this is set before the base Awake
        // runs.
        _questGUI.transform.Find("Content").GetComponent<Button>().interactable = false;
        _removeButton = transform.Find("Dialog/Content/Footer/DestroyButton").GetComponent<Button>();
        _claimButton = transform.Find("Dialog/Content/Footer/ClaimButton").GetComponent<Button>();
        base.Awake();
    }

    public override void updateData()
    {
        base.updateData();
        _questSys = DataPersistent.Instance.getMainPlayer().getDailyQuestSys();

        _quest = _questSys.getCurQuest();
        QuestGraphNode questNode = new QuestGraphNode(_quest, 0);

        // A claimable quest greys out cancel and highlights claim; otherwise the reverse.
        if (_questSys.isThereAnyQuestToClaim())
        {
            _removeButton.image.color = Color.gray;
            _claimButton.image.color = Color.white;
        }
        else
        {
            _removeButton.image.color = Color.white;
            _claimButton.image.color = Color.gray;
        }
    }

    public void clickOnRemove()
    {
        // Cancelling is blocked while a reward is waiting to be claimed.
        if (_questSys.isThereAnyQuestToClaim())
        {
            return;
        }

        GUIConfirmationDialogInfo confirmationDialog = new GUIConfirmationDialogInfo();
        confirmationDialog.headerText = TID.TID_QUEST_CANCEL_QUEST_CONFIRM_HEADER;
        confirmationDialog.mainText = TID.TID_QUEST_CANCEL_QUEST_CONFIRM;
        // Two buttons are shown, and accepting calls confirmRemoveQuest.
        confirmationDialog.oneButton = false;
        confirmationDialog.acceptMethod = confirmRemoveQuest;
        BothGUIManager.Instance.showConfirmationDialog(confirmationDialog);
    }

    public void confirmRemoveQuest()
    {
        _questSys.cancelCurQuest();
        hide();
    }

    public void clickOnClaim()
    {
        MoveBaseSys moveBaseSys = DataPersistent.Instance.getMainPlayer().getBigMapMoveBaseSys();
        // Nothing happens when the claim constraints fail.
        if (ActionConstraints.checkClaimQuestConstraints(_questSys, moveBaseSys))
        {
            _questSys.claimQuestReward();

            if (SceneManager.Instance.isVillage())
            {
                // The target cell is queued before the big map scene loads, so the map can go
                // there when it opens.
                Singleton<BigMap>.Instance.gotoCellWhenBigMapOpens(Singleton<BigMap>.Instance.getNodeCellToGoTo());
                SceneManager.Instance.loadBigMapScene();
            }

            hide();
        }
    }
}
