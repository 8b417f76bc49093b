/*
 * Dialog shell that registers itself with GUIManager, finds the title label and the two child
 * panels, and hands itself to both so they can set the title and request refreshes. updateData
 * refreshes the quest panel before the chapter panel, both from the main player's ChapterPerArea.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class GUIChapterInfoDialog : GUIDialog
{
	private TextMeshProUGUI titleText;
	private GUIChapterInfo chapterInfo;
	private GUIQuestInfo questInfo;

	protected override void Awake()
	{
		base.Awake();

		Singleton<GUIManager>.Instance.setChapterInfoDialog(this);

		Transform tr = this.transform;
		this.titleText = tr.Find("Dialog/Header/Text/Text").GetComponent<TextMeshProUGUI>();
		this.chapterInfo = tr.Search<GUIChapterInfo>("ChapterInfoGUI");
		this.questInfo = tr.Search<GUIQuestInfo>("QuestInfoGUI");

		this.chapterInfo.init(this);
		this.questInfo.init(this);
	}

	public override void updateData()
	{
		base.updateData ();
		ChapterPerArea chapterPerArea = Singleton<DataPersistent>.Instance.getMainPlayer().getChapterPerArea();
		this.questInfo.refreshFields(chapterPerArea);
		this.chapterInfo.refreshFields(chapterPerArea);
	}

	public void setTitle(string text)
	{
		this.titleText.text = text;
	}
}
