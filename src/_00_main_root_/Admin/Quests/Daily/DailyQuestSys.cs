/*
 * Quest system for daily quests, driven by the quest giver's history. It starts Disabled, and init
 * turns it on only when the player level reaches DAILY_QUEST_UNLOCK_PLAYER_LEVEL. init then does
 * one of three things: resumes the quest in progress with its saved count, accepts a default quest
 * if the next-available countdown has finished, or schedules a delayed Msg_NewQuestAvailable
 * telegram and waits. Changes of state are reported with sendCmd. The first claimed quest shows a
 * notification dialog once, and a local save key records that.
 */
using GarnoVik.Game;
using C5;
using UnityEngine;

public class DailyQuestSys : QuestSys
{
  /// <summary>
  /// Raised when the delayed telegram makes a new quest available, with the history's available and
  /// max counts.
  /// </summary>
  public delegate void NumQuestAvailableChanged(int available, int total);

  public event NumQuestAvailableChanged OnNumQuestAvailableChanged;

  private QuestHistory questGuyHistory;
  /// <summary>
  /// Handle of the pending telegram, kept so it can be deleted before rescheduling; null when none
  /// is pending.
  /// </summary>
  private IPriorityQueueHandle<Telegram> telegramHandler;  
     
  public DailyQuestSys()
  {         
    setState(State.Disabled);
    initListenersFirstTime();
  }
  
  /// <summary>
  /// Subscribes only while the local key is empty. The handler writes the key and unsubscribes, so
  /// it runs at most once per saved state.
  /// </summary>
  private void initListenersFirstTime()
  {   
    if(string.IsNullOrEmpty(SaveSys.getString("QUEST_FIRST_FINISH", string.Empty, SaveSys.Mode.Local)))
    {
      OnQuestClaimed += onFinishDailyQuestFirtsTime;
    }    
  }

  /// <summary>
  /// actionCount restores progress on a resumed quest. Returning early leaves questGuyHistory null
  /// and the state Disabled.
  /// </summary>
  public void init(QuestHistory questGuyH, int actionCount)
  {
    //if is the period where unlock the questSys
    int curPlayerLevel = Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getPlayerLevel();      
    int levelToUnlockDailyQuest = GlobalsModel.FindByName("DAILY_QUEST_UNLOCK_PLAYER_LEVEL", 1).NumberValue;

    if (curPlayerLevel < levelToUnlockDailyQuest)
    {
      return;
    }

    this.questGuyHistory = questGuyH;

    bool isDoingAQuest = this.questGuyHistory.isDoingAQuest();        
                      
    if (isDoingAQuest)
    {      
      int curSelected = questGuyHistory.getSelected();
      Quest q = new Quest(this.questGuyHistory.getQuestRound()[curSelected], actionCount);

      QuestModel qm = q.getQuestModel();
      this.acceptQuest(q);
    }
    else if(SingletonEntity<GlobalTimePlanner>.Instance.isComplete(this.questGuyHistory.getNextAvailableQuestCt()))
    {      
      createAndAcceptDefaultQuest();
    }
    else
     {
       checkSetupNextAvailableQuestMsg();
       setState(State.waitForAnyQuestAvaliable);
     }
  }
    
  public override void completeQuest()
  {
    base.completeQuest();
    this.questGuyHistory.completeCurrentQuest();
    this.sendCmd();
  } 

  public override void progressQuest()
  {
    base.progressQuest();    
    sendCmd();
  }

  /// <summary>
  /// ClaimQuestReward is built before the base claim, while the quest is still current. Afterwards
  /// the state depends on whether the history still has quests available.
  /// </summary>
  public override void claimQuestReward()
  {                                 
    Quest quest = this.getCurQuest();       
    new ClaimQuestReward(this, quest);
        
    base.claimQuestReward();

    if (this.questGuyHistory.getAvailableCount() > 0)
    {
      setState(State.NotDoingAQuest);
    }        
    else
    {
      checkSetupNextAvailableQuestMsg();
      setState(State.waitForAnyQuestAvaliable);
    }
 
    sendCmd();
  }

  public override void cancelCurQuest()
  {
    base.cancelCurQuest();
    this.questGuyHistory.cancelCurrentQuest();

    this.sendCmd();
  }

  /// <summary>
  /// Reschedules the telegram only when the history has completed quests. Any pending telegram is
  /// deleted first, so at most one is queued. It fires after the seconds left until the next
  /// available time.
  /// </summary>
  private void checkSetupNextAvailableQuestMsg()
  {
    bool reseted = this.questGuyHistory.resetQuestsComplete();

    if (this.questGuyHistory.getCompleteCount() > 0)
    {
      if (telegramHandler != null)
      {
        Singleton<MessageDispatcher>.Instance.DeleteMsg(telegramHandler, false);
        telegramHandler = null;
      }

      int nextTimeSec = SingletonEntity<GlobalTimePlanner>.Instance.remainingTimeSec(this.questGuyHistory.getNextAvailableQuestCt());            
      telegramHandler = Singleton<MessageDispatcher>.Instance.DispatchMsg(nextTimeSec, 0,
      getID(), MessageType.Msg_NewQuestAvailable, 0, false
      );
    }

    if(reseted)
    {
      sendCmd();
    }    
  }

  /// <summary>
  /// If there is no history, builds a one-entry history from the model with IsDailyQuest set. Slot
  /// 0 is always selected and starts at 0.
  /// </summary>
  public void createAndAcceptDefaultQuest()
  {
    if (this.questGuyHistory == null)
    {
      QuestModel[] qmArr = new QuestModel[1];
      QuestModel qDefault = QuestModel.findByProperty("IsDailyQuest", true);

      for (int i = 0; i < 1; i++)
      {
        qmArr[i] = qDefault;
      }

      this.questGuyHistory = new QuestHistory(qmArr, 0, 0);
    }

    this.questGuyHistory.setSelected(0);
    Quest q = new Quest(this.questGuyHistory.getQuestRound()[0], 0);
    
    this.acceptQuest(q);
    sendCmd();
  }

  public override bool handleMessage(Telegram msg)
  {
    if (base.handleMessage(msg))
    {
      return true;
    }

    switch (msg.msg)
    {
      case MessageType.Msg_NewQuestAvailable:
        // The telegram has been delivered, so its handle is no longer valid.
        telegramHandler = null;
        createAndAcceptDefaultQuest();

        if(OnNumQuestAvailableChanged != null)
        {
          OnNumQuestAvailableChanged(questGuyHistory.getAvailableCount(), questGuyHistory.getMaxCount());
        }

        return true;        
    }

    return false;
  }
    
  public void setQuestGuyHistory(QuestHistory questGuyHistory)
  {
    this.questGuyHistory = questGuyHistory;
  }

  public QuestHistory getQuestGuyHistory()
  {
    return this.questGuyHistory;
  }

  public override void dispose()
  {
    base.dispose();
  }

  protected void sendCmd()
  {    
    GarnoVik.Game.Client.sendCmd(CMD.DebugQuestStatus, GameStateVP400.getQuestStateNode(this).ToString()); 
  }

  private void onFinishDailyQuestFirtsTime(Quest quest)
  {
    SaveSys.setString("QUEST_FIRST_FINISH", "1", SaveSys.Mode.Local);
    OnQuestClaimed -= onFinishDailyQuestFirtsTime;

    // A scene object named NotificationsManager must exist, or Find returns null.
    GameObject.Find("NotificationsManager").GetComponent<NotificationsManager>().showNotificationDialog();
  }
}
