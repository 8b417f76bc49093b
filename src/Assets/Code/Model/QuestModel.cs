/*
 * Holds one quest row: title and summary TIDs, the action to count and its data, a gem reward,
 * node images, and the quest's chapter and chapter level. getQuests builds a chapter's quest list
 * by scanning all rows and keeps them in their stored order.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class QuestModel : BaseModel<QuestModel>
{
	
	public string Name;
	public string TitleTID;
	public string TaskSummaryTID;
	public string Action;
	public int ActionCount;
	public string ActionData;
	public int ActionDataFromLevel;
	public int ActionDataToLevel;
	public int GemsReward;
	public string IconExportName;
	public string NodeImage;
	public string NodeImageExportNameBase;
	public string Chapter;
	public int ChapterLvl;
	public string Dependencies;
	public bool IsDailyQuest;
	public bool UsesGenericNode;
	public bool TargetNodes;
	public bool FindTargetButton;
	
	
	
	public static QuestModel[] getRandomGivenPlayerLevel(int playerLvl, int numQuests)
	{
		QuestModel[] ret = new QuestModel[numQuests];
		
		return ret;
	}

	// Returns true if its a new random quest round
	public static bool fillRandomGivenPlayerLevel(int playerLvl, QuestHistory qHis)
	{
		bool newRound = false;
		qHis.getQuestRound();
		
		return newRound;
	}
	
	public String getTargetNode()
	{
		String ret = string.Empty;
		return ret;
	}
	
	
	public static IList<QuestModel> getQuests(QuestChapterModel chModel)
	{
		IList<QuestModel> ret = new List<QuestModel>(5);
		IList<QuestModel> lst = QuestModel.getAllExcelRows();
		
		for (int i = 0; i < lst.Count;i++)
		{
			QuestModel qm = lst[i];
			// A quest belongs to a chapter row only when both its Chapter name and its ChapterLvl
			// match, so the same chapter name at another level gets a separate list.
			if (qm.Chapter.Equals(chModel.Name) && qm.ChapterLvl == chModel.Level)
			{
				ret.Add(qm);
			}	
		}
		return ret;
	}
}
