/*
 * Keeps one Chapter per map area group the player has visited, plus an AreaQuestSys for chapter
 * quests. A check runs when a Msg_check_for_area_chapters telegram arrives or when a main-player
 * base move between area groups ends or is cancelled. The check finds the area of the player's
 * cell and reuses the chapter whose Areas list names that area, or creates one from the first
 * matching chapter model. It then sets idxArea, hands any quest in progress back to the quest
 * system and raises OnChapterAvailable. When such a move starts, the current quest is cancelled if
 * one is in progress or waiting to be claimed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using GarnoVik.Game;
using PelriTor.Framework.Condition;
using PelriTor.Framework.Misc;

public class ChapterPerArea : Entity
{
  /// <summary>
  /// Raised at the end of every check with the chapter for the current area.
  /// </summary>
  public delegate void ChapterAvaliable(Chapter chapter);
  public event ChapterAvaliable OnChapterAvailable;

  /// <summary>
  /// Chapters in the order they were created; idxArea indexes into this list.
  /// </summary>
  private IList<Chapter> areaChapters;  
  private QuestSys questSys;
  /// <summary>
  /// -1 until the first check finds or creates a chapter.
  /// </summary>
  private int idxArea;

  /// <summary>
  /// Registering with EntityManager lets this object receive telegrams. The OnMoveAdded
  /// subscription is removed again in dispose.
  /// </summary>
  public ChapterPerArea(): base(AdminID.getNextValidID())
  {
    Singleton<EntityManager>.Instance.registerEntity(this);
    areaChapters = new List<Chapter>();  
    questSys = new AreaQuestSys(this);
    idxArea = -1;

    Singleton<BigMap>.Instance.getMoveController().OnMoveAdded += handleOnMoveAdded;
  }

  public void addChapter(Chapter chapter)
  {
    areaChapters.Add(chapter);
  }

  /// <summary>
  /// While the base is moving, the move's destination is used, so the area is the one the base will
  /// end up in.
  /// </summary>
  private Point getPlayerCell()
  {
    MoveBaseSys mBase = Singleton<DataPersistent>.Instance.getMainPlayer().getBigMapMoveBaseSys();
    Point playerCell;

    if(!mBase.isAtMyBase())
    {
      playerCell = mBase.getMoveInfo().dest;
    }
    else
    {
      playerCell = Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getMapCell();
    }

    return playerCell;
  }

  /// <summary>
  /// The first chapter whose comma-separated Areas contains the exact area name wins. Names are
  /// compared after Split(',') without trimming.
  /// </summary>
  public void checkIfDoingChapterQuest()
  {   
    //if its here, the current area should be active now    
    Point playerCell = getPlayerCell();
    BigMapSectorRulesModel area = BigMapSectorRulesModel.getSectorRuleModel(playerCell);
    string myArea = area.Name;

    int i = 0;
    bool found = false;

    for (; i < areaChapters.Count; i++)
    {      
      string[] areas = areaChapters[i].getChModel().Areas.Split(',');

      for (int j = 0; j < areas.Length; j++)
      {
        if (areas[j].Equals(myArea))
        {
          found = true;
          break;
        }
      }

      if (found)
      {
        break;
      }      
    }
    
    // i is below Count only when a match was found, because the loop breaks only on a match.
    if (i < areaChapters.Count)
    {
      this.idxArea = i;

      if (areaChapters[i].isDoingAQuest())
      {          
        // Hands the chapter's quest in progress back to the quest system so tracking resumes.
        questSys.acceptQuest(areaChapters[i].getQuestDoing());
      }
    }
    else
    {
      // createChapter sets idxArea, or throws if no model matches.
      createChapter(myArea);     
    }

    if (OnChapterAvailable != null)
    {
      OnChapterAvailable.Invoke(areaChapters[this.idxArea]);
    }    
  }

  /// <summary>
  /// Uses the first chapter model, in table order, that lists the area. The new Chapter starts with
  /// no progress.
  /// </summary>
  private void createChapter(string areaName)
  {
    IList<QuestChapterModel> chapterModels = QuestChapterModel.getAllExcelRows();

    int i = 0;
    bool found = false;

    for (; i < chapterModels.Count; i++)
    {
      string[] areas = chapterModels[i].Areas.Split(',');

      for (int j = 0; j < areas.Length; j++)
      {
        if (areas[j].Equals(areaName))
        {
          found = true;
          break;
        }
      }

      if (found)
      {
        break;
      }      
    }

    if (i < chapterModels.Count)
    {
      //all null, since its a fresh new game...
      QuestChapterModel chStartModel = chapterModels[i];      
      Chapter ch = new Chapter(chStartModel);
      addChapter(ch);
      this.idxArea = areaChapters.Count - 1;
    }
    else
    {
      throw new UnityException("@info:The Chapter per area needs to have at least 1 chapter on!");
    }
  }

  public bool isDoingAChapter()
  {
    return (this.idxArea != -1);
  }

  public Chapter getChapter()
  {
    return areaChapters[this.idxArea];
  }

  public bool isLastChapter()
  {
    return areaChapters[this.idxArea].isLastChapter();
  }

  /// <summary>
  /// Advances only when a chapter is active, its deepest level is complete and a next chapter model
  /// exists. The chapter is replaced in place and the new status is sent.
  /// </summary>
  public bool tryAdvanceChapter()
  {
    bool advChapter = this.idxArea != -1 && areaChapters[this.idxArea].canAdvanceChapter();

    if (advChapter)
    {
      Chapter next = areaChapters[this.idxArea].next();

      if (next != null)
      {
        this.areaChapters[this.idxArea] = next;
        sendCmd();
      }
      else
      {
        advChapter = false;
      }
    }

    return advChapter;
  }

  public IList<Chapter> getAreaChapters()
  {
    return this.areaChapters;
  }
    
  public QuestSys getQuestSys()
  {
    return questSys;
  }

  public void sendCmd()
  {
    GarnoVik.Game.Client.sendCmd(CMD.DebugAreaQuestStatus, GameStateVP400.getChapterPerAreaNode(Singleton<DataPersistent>.Instance.getMainPlayer().getChapterPerArea()).ToString());
  }


  /// <summary>
  /// Hooks only main-player base moves that cross area groups. Both cancel and return to origin
  /// call the finish handler.
  /// </summary>
  private void handleOnMoveAdded(MovableItem move)
  {
    if (move.moveInfo.moveTID == TID.TID_BIG_MAP_MOVABLE_BASE && move.moveInfo.isMainPlayer())
    {
      BigMapMoveInfo info = move.moveInfo;

      if (BigMapSectorRulesModel.isMovingToDifferentAreaGroup(info.origin, info.dest))
      {
        move.OnBigMapMoveStarted += mainPlayerMoveBaseStarted;
        move.OnBigMapMoveCanceled += mainPlayerMoveBaseFinish;
        move.OnBigMapMoveArrivedAtOrigin += mainPlayerMoveBaseFinish;
      }
    }
  }

  private void mainPlayerMoveBaseStarted(MovableItem move)
  {
    if (needToCancelQuest(move.moveInfo.origin, move.moveInfo.dest))
    {          
      questSys.cancelCurQuest();
    }
  }

  private void mainPlayerMoveBaseFinish(MovableItem move)
  {
    checkIfDoingChapterQuest();
  }
  
  /// <summary>
  /// Cancels only when a quest is in progress or waiting to be claimed and the move crosses area
  /// groups.
  /// </summary>
  public bool needToCancelQuest(Point oCell, Point dCell)
  {            
    bool doingQuest = questSys.isDoingAQuest();
    bool isSomeoneToClaim = questSys.isThereAnyQuestToClaim();

    if (doingQuest || isSomeoneToClaim)
    {
      return BigMapSectorRulesModel.isMovingToDifferentAreaGroup(oCell, dCell);
    }

    return false;
  }
    
  public override bool handleMessage(Telegram msg)
  {
    // Base handling comes first. The result is true only when this class handles the check
    // message.
    if (base.handleMessage(msg) == false)
    {
      switch (msg.msg)
      {
        case MessageType.Msg_check_for_area_chapters:          
          checkIfDoingChapterQuest();
          return true;         
      }
    }

    return false;
  }

  /// <summary>
  /// Clears subscribers, unregisters from EntityManager and removes the move listener added in the
  /// constructor.
  /// </summary>
  public void dispose()
  {
    OnChapterAvailable = null;
    Singleton<EntityManager>.Instance.removeEntity(this);
    Singleton<BigMap>.Instance.getMoveController().OnMoveAdded -= handleOnMoveAdded;
  }
} 
