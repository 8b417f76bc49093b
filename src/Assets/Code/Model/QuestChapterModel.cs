/*
 * Resolves quest chapters named "CH" plus a zero-padded three-digit number, always looking them up
 * at level 1.
 */
using UnityEngine;
using System;

[Serializable]
public class QuestChapterModel : BaseModel<QuestChapterModel>
{
	
	public string Name;
	public TID TID;
	public string TitleTID;
	public string Areas;
	
	public QuestChapterModel next()
	{
		int curr = getChapterNum();
		return QuestChapterModel.FindByName("CH"+(curr + 1).ToString("000"), 1);
	}
	
	public int getChapterNum()
	{
		// Parses everything after "CH", so "CH007" gives 7, and next() then looks up "CH008".
		int curr = int.Parse(Name.Substring(2));
		return curr;
	}
	
	public static QuestChapterModel getChapter(int num)
	{
		String chName = "CH"+num.ToString("000");
		return FindByName(chName,1);
	}
}
