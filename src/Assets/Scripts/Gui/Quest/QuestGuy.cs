/*
 * Builds the quest offers shown by the quest giver and handles accepting one. On Start, and on
 * each change in the available quest count, it fills the round if needed, rebuilds one graph node
 * per quest with the selected one marked Doing, and raises OnChapterInfoLoaded. Accepting settles
 * any quest already in progress, records the choice in QuestHistory, hands the quest to
 * DailyQuestSys and loads the big map scene. On destroy it sends the scout unit home unless the
 * game is reloading or quitting.
 */
using System;
using UnityEngine;

public class QuestGuy : MonoBehaviour {

	public delegate void InfoLoaded();

	public event InfoLoaded OnChapterInfoLoaded;

	private DailyQuestSys questSys;

	private GUIQuestLogButton questLogBtn;

	private QuestGraphNode[] questGraphNodes;

	private int questGraphNodeSel;

	public static Point getClossestCellTo(Point bmCell) {
        // big map query
        Point mapSectorIndx = bmCell.gridSpaceToGridSpace(Constants.BIG_MAP_GRID_SPACE,
                                                          Constants.BIG_MAP_SECTOR_GRID_SPACE);

        // Scales the sector index by 37 on each axis and then adds 18. For example, sector (2, 1)
        // gives (74, 37) and then (92, 55).
        Point sectorCell = new Point(mapSectorIndx.x * 37,
                                     mapSectorIndx.y * 37);

        // mid point of sector cell
        sectorCell.set(sectorCell.x + 18,
                       sectorCell.y + 18);

        return sectorCell;
    }

	void Awake () {
		questLogBtn = GameObject.Find("QuestLogButton").GetComponent<GUIQuestLogButton>();
		Player p = Singleton<DataPersistent>.Instance.getMainPlayer();
		questSys = p.getDailyQuestSys();
		questSys.OnNumQuestAvailableChanged += onNumQuestAvailableChanged;
	}

	void Start() {
		speakWithPlayer();
	}

	private void onNumQuestAvailableChanged(int available, int total) {
		speakWithPlayer();	
	}

	private void speakWithPlayer() {
		checkFillQuestModelRound();
		createQuestsAndSelect();
		if (OnChapterInfoLoaded != null) {
			OnChapterInfoLoaded();
		}
	}

	private void checkFillQuestModelRound() {
		QuestHistory questHistory = questSys.getQuestGuyHistory();
		int playerLevel = Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getPlayerLevel();
		// The server is told the new quest state only when a round was actually filled.
		bool filled = QuestModel.fillRandomGivenPlayerLevel(playerLevel, questHistory);
		if (filled) {
			GarnoVik.Game.Client.sendCmd(GarnoVik.Game.CMD.DebugQuestStatus,
				new string[] {GameStateVP400.getQuestStateNode(questSys).ToString()});
		}
	}

	private void createQuestsAndSelect() {
		QuestHistory questHistory = questSys.getQuestGuyHistory();
		questGraphNodes = new QuestGraphNode[questHistory.getQuestRound().Length];
		int selected = questHistory.getSelected();
		for (int i = 0; i < questHistory.getQuestRound().Length; ++i) {
			Quest q = null;
			// The in-progress slot reuses the quest object DailyQuestSys holds as current; every
			// other slot gets a new Quest from the round's model with 0 as its second argument.
			if (selected == i) { 
				q = questSys.getCurQuest();
			} else {
				q = new Quest(questHistory.getQuestRound()[i], 0);
			}
			questGraphNodes[i] = new QuestGraphNode(q, i);
		}
		if (selected >= 0) {
			setDoing(selected);
		}
	}

	public void acceptTheQuest() {
		bool isDoingAQuest = questSys.isDoingAQuest();
		if (isDoingAQuest) {
			GUIConfirmationDialogInfo dialogInfo = new GUIConfirmationDialogInfo();
			dialogInfo.oneButton = false;
			dialogInfo.headerText = TID.TID_TEXT_CONFIRMATION_NEW_QUEST_HEADER;
			dialogInfo.mainText = TID.TID_TEXT_CONFIRMATION_NEW_QUEST_TEXT;
			dialogInfo.acceptMethod = confirmAcceptTheQuest;
			Singleton<BothGUIManager>.Instance.showConfirmationDialog(dialogInfo);
		} else {
			confirmAcceptTheQuest();
		}
	}

	private void confirmAcceptTheQuest() {
		bool isDoingAQuest = questSys.isDoingAQuest();
		if (isDoingAQuest) {
			// A quest already in progress is claimed if it has a reward to claim and cancelled
			// otherwise, before the new one is accepted.
			if (questSys.isThereAnyQuestToClaim()) {
				questSys.claimQuestReward();		

			} else {
				questSys.cancelCurQuest();
			}
		}
		QuestHistory questHistory = questSys.getQuestGuyHistory();
		// questGraphNodeSel is the node last chosen with selectNode, or the Doing node set in
		// createQuestsAndSelect, or 0 when neither has run.
		questHistory.setSelected(questGraphNodeSel);
		Quest quest = questGraphNodes[questGraphNodeSel].getQuest();
		questSys.acceptQuest(quest);
		GarnoVik.Game.Client.sendCmd(GarnoVik.Game.CMD.DebugQuestStatus, new string[]{
			GameStateVP400.getQuestStateNode(questSys).ToString()});
		questLogBtn.setAnimateWhenShow(true);
		Singleton<BigMap>.Instance.gotoCellWhenBigMapOpens(Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getMapCell());

		if (Singleton<BattleMap>.Instance != null) {
			Singleton<BattleMap>.Instance.addEffectAndPlay("Quest Pick Up");
		}
		// unsetting handler
		questSys.OnNumQuestAvailableChanged -= onNumQuestAvailableChanged;

		// The handler was removed first, so availability changes while the scene loads no longer
		// rebuild these nodes.
		Singleton<SceneManager>.Instance.loadBigMapScene();
	}

	public QuestSys getQuestSys() {
		return questSys;
	}

	public QuestGraphNode[] getQuestOffers() {
		return questGraphNodes;
	}

	public void selectNode(int selIndx) {
		// The old node is deselected before the new one is selected, and each node raises its own
		// selection event, so the buttons subscribed to both nodes update.
		questGraphNodes[questGraphNodeSel].setSelected(false);
		questGraphNodeSel = selIndx;
		questGraphNodes[questGraphNodeSel].setSelected(true);
	}

	public void setDoing(int selIndx) {
		this.questGraphNodeSel = selIndx;
		questGraphNodes[questGraphNodeSel].setState(QuestGraphNode.State.Doing);
	}

	void OnDestroy() {
		if (GarnoVik.Loading.StartGameFlow.reLoading || GameApplication.quitting) {
			return;
		}
		ScoutSys scoutSys = Singleton<DataPersistent>.Instance.getMainPlayer().getScoutSys();
		if (scoutSys != null) {
			MovableItem m = null;
			bool rdy = scoutSys.sendUnitMoveToMyBase(ref m, 
				BigMapMoveInfo.Action.SendInmediate, BigMapMoveInfo.Action.MoveOnFinishScout);
			if (rdy) {
				GarnoVik.Game.Client.sendCmd(GarnoVik.Game.CMD.EndScout);
			}
		}
		OnChapterInfoLoaded = null;
		if (questSys != null) {
			questSys.OnNumQuestAvailableChanged -= onNumQuestAvailableChanged;
		}
	}
}
