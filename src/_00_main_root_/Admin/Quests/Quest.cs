/*
 * Holds a quest model with its progress value, unlocked flag, reward-claimed flag and trigger.
 * setInitialValue unlocks the quest once the value reaches ActionCount. A quest that is still
 * locked gets an AND trigger built from the daily or area-chapter trigger and a condition that
 * starts at the given value. Unlocked quests have a null trigger.
 */
using UnityEngine;
using System;
using PelriTor.Framework.TriggerSys;
using GarnoVik.Trigger;

public class Quest
{
    private QuestModel questModel;
    private bool unlocked;    
    private bool rewardClaimed;

    public int value;
    public PelriTor.Framework.TriggerSys.Trigger trigger;

    public Quest(QuestModel questModel, int initialValue)
    {
      unlocked = false;
      this.questModel = questModel;
      setInitialValue(initialValue);
    }

    public void setInitialValue(int initialValue)
    {
      this.value = initialValue;
      // Example: with ActionCount 5, an initial value of 5 unlocks the quest and leaves trigger
      // null. An initial value of 3 builds a trigger whose condition starts at 3.
      unlocked = this.value >= questModel.ActionCount;

      trigger = null;

      if (!unlocked)
      {
        TriggerCondition condition = new TriggerCondition(
          questModel.ActionCount, questModel.Action, questModel.ActionData,
          questModel.ActionDataFromLevel, questModel.ActionDataToLevel,
          initialValue
        );

        if (questModel.IsDailyQuest)
        {
          trigger = new PelriTor.Framework.TriggerSys.Trigger(Connector.AND, new DailyQuestCompleteTR(), condition);
        }
        else
        {
          trigger = new PelriTor.Framework.TriggerSys.Trigger(Connector.AND, new AreaChapterQuestTR(), condition);
        }
      }            
    } 

    public PelriTor.Framework.TriggerSys.Trigger getTrigger()
    {
      return trigger;
    }

    /// <summary>
    /// Updates unlocked but does not rebuild or clear the trigger.
    /// </summary>
    public void setValue(int value)
    {
      this.value = value;               
      unlocked = value >= questModel.ActionCount;      
    }

    public int getValue()
    {
      return value;
    }

    public override string ToString()
    {
      return "[Quest " + questModel.Name + "]";
    }

    /// <summary>
    /// Overrides the flag derived from the value until the next setValue or setInitialValue.
    /// </summary>
    public void setUnlocked(bool v)
    {
      unlocked = v;
    }

    public bool isUnlocked()
    {
      return unlocked;
    }

    public string getName()
    {
      return questModel.Name;
    }

    public QuestModel getQuestModel()
    {
      return questModel;
    }

    public bool isRewardClaimed()
    {
      return rewardClaimed;
    }

    public void setRewardClaimed(bool reclaimed)
    {
      rewardClaimed = reclaimed;
    }

    public bool hasActionData()
    {
      return !string.IsNullOrEmpty(questModel.ActionData);
    }
}
