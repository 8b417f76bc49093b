/*
 * Handles a claimed daily quest. It clears the quest-history selection, schedules the next
 * available time, plays a "Quest Complete" effect and sends the reward. The reward is a resource
 * move from the quest giver cell nearest the player to the player's cell, and its amounts come
 * from the player's current league, not from the quest. The move is selected on the big map, now
 * or when the map next opens, and the camera follows it. The move info is then emitted as JSON
 * through a client command.
 */
using UnityEngine;
using System.Collections;
using GarnoVik.Game;
using System.Collections.Generic;

public class ClaimQuestReward
{
  /// <summary>
  /// Set to false in getQuestReward just before checkAndSendResourceReward reads it, so the move is
  /// always selected and followed.
  /// </summary>
  private bool movementSelected;
  
  /// <summary>
  /// The history is updated before the reward move is created.
  /// </summary>
  public ClaimQuestReward(DailyQuestSys questSys, Quest quest)
  {          
    QuestHistory questHis = questSys.getQuestGuyHistory();                
    questHis.setSelected(-1);
    questHis.setupNextTimeAvaliable();
    getQuestReward(questSys, quest);
  }

  private void getQuestReward(QuestSys questSys, Quest quest)
  {                
    Singleton<BattleMap>.Instance.addEffectAndPlay("Quest Complete", 0, 0, 0, 0, 0);

    string mNodeID = Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getPlayerID();
    Point mainPlayerCell = Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getMapCell();

    // The quest giver cell closest to the player is the move's origin.
    Point questGuyCell = QuestGuy.getClossestCellTo(mainPlayerCell);
    BigMapNodeInfo questGuyCellPoint = Singleton<BigMap>.Instance.getGraph().getNodeInfo(questGuyCell);
    
    QuestModel qm = quest.getQuestModel();

    movementSelected = false;
    BigMapPositionGroup group = BigMapPositionGroup.create(null);

    // An empty string is passed as the quest giver node ID.
    checkAndSendResourceReward(string.Empty, questGuyCell, mNodeID, qm, group);       
  }

  private void checkAndSendResourceReward(string questGuyNodeID, Point questGuyCell, string mainPlayerNodeID, QuestModel questModel, BigMapPositionGroup group)
  {   
    IList<ChestModel> chestIDs = null;
    Player mainPlayer = Singleton<DataPersistent>.Instance.getMainPlayer();
    Player.PlayerInfo mainPlayerInfo = mainPlayer.getPlayerInfo();
    Point playerMapCell = mainPlayerInfo.getMapCell();
    LeaguesModel leagueModel = mainPlayer.getLeagues().getCurrent();

    // Each reward takes the larger of its own value and the shared gold/food value. Example: with
    // GoldFoodReward 100 and GoldReward 50, gold is 100.
    int gold = Mathf.Max(leagueModel.GoldFoodReward, leagueModel.GoldReward);
    int food = Mathf.Max(leagueModel.GoldFoodReward, leagueModel.FoodReward);
    int gems = leagueModel.GemsReward;
    int stones = leagueModel.StoneReward;

    MovableItem _movable = Singleton<BigMap>.Instance.getMoveController()
    .createAndRegisterResourceMove(AdminID.getNextValidID(), Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getPlayerName(), Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getPlayerID(),
      questGuyNodeID, mainPlayerNodeID, questGuyCell, playerMapCell,
      BigMapMoveInfo.Action.ReadyToSend, BigMapMoveInfo.Action.Destroy,      
      SingletonEntity<GlobalTimePlanner>.Instance.nowSec() + BigMapExtensions.getDuration(TID.TID_BIG_MAP_MOVABLE_RESOURCE, questGuyCell, playerMapCell), gold, food, gems, stones, chestIDs,
      true, group
    );

    if (!movementSelected)
    {
      // When the big map is closed, selection is deferred by move ID.
      if (Singleton<BigMap>.Instance.bigMapOpen)
      {
        Singleton<TouchController>.Instance.getTouchOnBigMap().selectMoveNow(_movable);
      }
      else
      {
        Singleton<TouchController>.Instance.getTouchOnBigMap().selectMoveWhenBigmapOpen(_movable.getID());
      }

      Camera.main.GetComponent<TouchCameraInertiaTest>().setFollow(_movable.transform, 0.2f);
    }

    string json = GameStateVP400.getBigMapMoveInfoAsJSON(_movable.getMoveInfo());     
    GarnoVik.Game.Client.emitCmd(CMD.DebugCreateMove, json);
  }
}
