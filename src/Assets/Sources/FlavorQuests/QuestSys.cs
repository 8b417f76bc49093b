/*
 * Tracks the player's current quest and the quest system's lifecycle state, and announces each
 * change through events. acceptQuest adds a quest, switches to DoingAQuest, registers the quest's
 * trigger with the main player's trigger system and raises OnQuestStart. It completes the quest at
 * once if the quest reports itself unlocked. completeQuest moves to QuestComplete;
 * claimQuestReward or cancelCurQuest then empty the list, remove the trigger and return to
 * NotDoingAQuest. The quest at index 0 is the current one, so getCurQuest and the map helpers need
 * an accepted quest first. dispose drops every subscriber and unregisters the entity.
 */
using System.Collections.Generic;

public class QuestSys : Entity
{
    public event QuestStateChanged OnQuestStart;
    public event QuestStateChanged OnQuestCompleted;
    public event QuestStateChanged OnQuestProgressChanged;
    public event QuestStateChanged OnQuestClaimed;
    public event QuestStateChanged OnQuestCancel;

    public event QuestSysStateChanged OnQuestSysStateChanged;
    public delegate void QuestStateChanged(Quest quest);
    public delegate void QuestSysStateChanged(QuestSys.State state);

    /// <summary>
    /// Accepted quests, with index 0 read as the current quest. It starts empty with capacity 1 and
    /// is emptied by claim and cancel.
    /// </summary>
    private IList<Quest> curQuests = null;
    protected State state;
    public enum State
    {
        Disabled,
        NotDoingAQuest,
        DoingAQuest,
        QuestComplete,
        /// <summary>
        /// This class never sets Disabled or waitForAnyQuestAvaliable itself; those states arrive
        /// only through the public setState or from derived classes.
        /// </summary>
        waitForAnyQuestAvaliable
    }

    /// <summary>
    /// Takes a fresh ID from AdminID, registers with EntityManager, and starts in NotDoingAQuest.
    /// </summary>
    public QuestSys() : base(AdminID.getNextValidID())
    {
        Singleton<EntityManager>.Instance.registerEntity(this);
        this.curQuests = new List<Quest>(1);
        setState(State.NotDoingAQuest);
    }

    /// <summary>
    /// Stores the state and raises OnQuestSysStateChanged even when the value is unchanged. The
    /// null check skips raising when nobody is subscribed.
    /// </summary>
    public void setState(State state)
    {
        this.state = state;
        if (OnQuestSysStateChanged != null)
        {
            OnQuestSysStateChanged(state);
        }
    }
    public State getState()
    {
        return this.state;
    }

    /// <summary>
    /// Sets QuestComplete before notifying, so OnQuestCompleted handlers already see
    /// isThereAnyQuestToClaim as true. The quest stays in the list until claimQuestReward clears
    /// it.
    /// </summary>
    public virtual void completeQuest()
    {
        setState(State.QuestComplete);
       
        questsCompletedNotity(this.curQuests);
    }

    /// <summary>
    /// Leaves the state alone and only raises OnQuestProgressChanged once per current quest.
    /// </summary>
    public virtual void progressQuest()
    {
       
        this.questsProgressedNotity(this.curQuests);
    }

    private void questsCompletedNotity(IList<Quest> completed)
    {
        this.questsNotity(completed, this.OnQuestCompleted);
    }

    private void questsProgressedNotity(IList<Quest> progressed)
    {
        this.questsNotity(progressed, this.OnQuestProgressChanged);
    }

    /// <summary>
    /// Receives the delegate as read by the caller and calls it once per quest, in list order. With
    /// no subscribers or an empty list it does nothing.
    /// </summary>
    private void questsNotity(IList<Quest> quests, QuestStateChanged questStateChanged)
    {
        if (questStateChanged != null && quests.Count > 0)
        {
            for (int i = 0; i < quests.Count; i++)
            {
                questStateChanged(quests[i]);
            }
        }
    }

    /// <summary>
    /// Appends rather than replaces, so the previous quest must be claimed or cancelled first;
    /// otherwise getCurQuest keeps returning the older quest at index 0.
    /// </summary>
    public void acceptQuest(Quest q)
    {
        this.curQuests.Add(q);
       
        setState(State.DoingAQuest);
     
        // The trigger registered here is removed again in cancelCurQuest and claimQuestReward.
        Singleton<DataPersistent>.Instance.getMainPlayer().getTriggerSys().addTrigger(q.getTrigger());

        if (OnQuestStart != null)
        {
            OnQuestStart(q);
        }
        // if there pre-completed, raise the completed
        if (q.isUnlocked())
        {
            // Runs after OnQuestStart, so within one call the state goes DoingAQuest, then
            // QuestComplete, and listeners see the start before the completion.
            completeQuest();
        }
    }

    /// <summary>
    /// Reads index 0 before clearing, so the quest can still be passed to removeTrigger and
    /// OnQuestCancel. On an empty list the indexer throws before any state changes.
    /// </summary>
    public virtual void cancelCurQuest()
    {
        Quest curQuest = this.curQuests[0];
        this.curQuests.Clear();

        Singleton<DataPersistent>.Instance.getMainPlayer().getTriggerSys().removeTrigger(curQuest.getTrigger());
       

        setState(State.NotDoingAQuest);

        if (OnQuestCancel != null)
        {
            OnQuestCancel(curQuest);
        }
    }

	/// <summary>
	/// Acts only in DoingAQuest. It converts the model's Action string to a TAction through
	/// actionStr2Int. It then fires that action on the player's trigger system with the first
	/// ActionData entry, ActionDataFromLevel and 1000.
	/// </summary>
	public void doActionDebug()
	{
		if (isDoingAQuest ()) {
			PelriTor.Framework.TriggerSys.TriggerSys trigger = Singleton<DataPersistent>.Instance.getMainPlayer().getTriggerSys ();
			Quest curQuest = getCurQuest ();
			QuestModel model = curQuest.getQuestModel ();
			string ActionStr = model.Action;
			var action = (PelriTor.Framework.TriggerSys.TAction)PelriTor.Framework.TriggerSys.TriggerCondition.actionStr2Int (ActionStr);
			// Split(',')[0] takes the first entry: "a,b" gives "a", and a value without commas is
			// passed whole.
			trigger.trigger ((int)action, model.ActionData.Split (new char[]{ ',' }) [0], model.ActionDataFromLevel, 1000);
		}
	}

    /// <summary>
    /// True only in QuestComplete; callers use it as the "complete and unclaimed" test.
    /// </summary>
    public bool isThereAnyQuestToClaim()
    {
        return this.state == State.QuestComplete;
    }

    /// <summary>
    /// Does not check the state itself. It marks the reward claimed, clears the list and removes
    /// the trigger only when there is one. It then returns to NotDoingAQuest and raises
    /// OnQuestClaimed with the claimed quest.
    /// </summary>
    public virtual void claimQuestReward()
    {
        Quest curQuest = this.getCurQuest();

        curQuest.setRewardClaimed(true);

		this.curQuests.Clear();
		if (curQuest.getTrigger () != null) {
			Singleton<DataPersistent>.Instance.getMainPlayer().getTriggerSys().removeTrigger(curQuest.getTrigger());
		}

        setState(State.NotDoingAQuest);

        if (OnQuestClaimed != null)
        {
            OnQuestClaimed(curQuest);
        }
    }


    public bool isDoingAQuest()
    {
        return this.state == State.DoingAQuest;
    }

    public bool isDisabled()
    {
        return this.state == State.Disabled;
    }

    public bool isWaitingForAnyQuestAvaliable()
    {
        return this.state == State.waitForAnyQuestAvaliable;
    }

    /// <summary>
    /// Precondition: at least one accepted quest, otherwise the indexer throws.
    /// </summary>
    public Quest getCurQuest()
    {
        return this.curQuests[0];
    }


    /// <summary>
    /// questNum is 1-based: questNum 1 reads row 0 of all QuestModel rows, while 0 or a value above
    /// the row count throws.
    /// </summary>
    private QuestModel getQuestModel(int questNum)
    {
        int index = questNum - 1;
        IList<QuestModel> allQuestModels = BaseModel<QuestModel>.getAllExcelRows();
        return allQuestModels[index];
    }

    /// <summary>
    /// Runs a fresh QuestProcessor pre-pass over the map only while the state is DoingAQuest.
    /// </summary>
    public void preprocessBigMap(BigMap bigMap)
    {
        if (isDoingAQuest() && !isThereAnyQuestToClaim())
        {
            QuestProcessor qp = new QuestProcessor();
            qp.preProcess(bigMap, getCurQuest());
        }
    }

    /// <summary>
    /// When the big map is open its graph is cleared before the QuestProcessor post-pass runs.
    /// </summary>
    public void postprocessBigMap(BigMap bigMap)
    {
        if (isDoingAQuest())
        {
            if (bigMap.bigMapOpen)
            {
                bigMap.clearGraph();
            }

            QuestProcessor qp = new QuestProcessor();
            qp.postProcess(bigMap, getCurQuest());
        }
    }

    /// <summary>
    /// A chain of filters that can only turn result to false. The node's shield time must be
    /// complete and its model Interactuable, with the system in DoingAQuest or QuestComplete and
    /// the quest's TargetNodes set. The node must also not belong to the player's clan, its level
    /// must lie in [ActionDataFromLevel, ActionDataToLevel] inclusive, and its ID must differ from
    /// the player's ID. When ActionData is not empty, the node's model name must equal one of its
    /// comma-separated entries. Example: range 3 to 5 accepts level 5 and rejects level 6.
    /// </summary>
    public bool isNodeATargetOfQuestSys(BigMapNodeInfo bigMapNodeInfo)
    {
        bool result = false;
        if (SingletonEntity<GlobalTimePlanner>.Instance.isComplete(bigMapNodeInfo.shieldCompleteTime) && bigMapNodeInfo.model.Interactuable)
        {
            result = isDoingAQuest() || isThereAnyQuestToClaim();
            if (result)
            {
                QuestModel curQuestModel = getCurQuest().getQuestModel();
                // result takes TargetNodes' value here, so a quest that does not target nodes
                // yields false.
                if (result = curQuestModel.TargetNodes)
                {
                    ClanSys clanSys = Singleton<DataPersistent>.Instance.getMainPlayer().getClanSys();
                    if (result = result && !clanSys.belongsToMyClan(bigMapNodeInfo.clanId))
                    {
                        string ActionData = curQuestModel.ActionData;
                        int ActionDataFromLevel = curQuestModel.ActionDataFromLevel;
                        int ActionDataToLevel = curQuestModel.ActionDataToLevel;

                        result &= (ActionDataFromLevel <= bigMapNodeInfo.model.Level && bigMapNodeInfo.model.Level <= ActionDataToLevel);
                        result &= !(bigMapNodeInfo.ID.Equals(Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getPlayerID()));
                        if (result && !string.IsNullOrEmpty(ActionData))
                        {
                            string[] actionDatas = ActionData.Split(',');
                            int i = actionDatas.Length;
                            // Scans from the last entry down. A break leaves i at the matching
                            // index; a full loop leaves i at -1 through the post-decrement.
                            // Example: entries ["Mine","Farm"] with name "Mine" stops at i=0,
                            // while name "Fort" ends at -1.
                            while(i-- > 0)
                            {
                                if (actionDatas[i].Equals(bigMapNodeInfo.model.Name))
                                {
                                    break;
                                }
                            }
                            if (i < 0)
                            {
                                result = false;
                            }
                        }
                    }
                }
            }
        }
        return result;
    }

	/// <summary>
	/// Clears every event field so this object keeps no subscribers, then unregisters from
	/// EntityManager.
	/// </summary>
	public virtual void dispose()
	{
		this.OnQuestStart = null;
		this.OnQuestCompleted = null;
		this.OnQuestProgressChanged = null;
		this.OnQuestClaimed = null;
		this.OnQuestClaimed = null;
		this.OnQuestCancel = null;
		this.OnQuestSysStateChanged = null;
		Singleton<EntityManager>.Instance.removeEntity(this);
	}
}
