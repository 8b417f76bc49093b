/*
 * Shows the chapter's selected quest and turns a button press into accepting or claiming a quest.
 * refreshFields rebinds to the chapter's OnQuestSelectedChanged and picks the one- or two-node
 * image layout. It fills in the task text and gem reward icons, then uses the node state to choose
 * whether the button or a message shows. onButtonPressHandler accepts a quest, with confirmation
 * when one is already running, or claims a completed one. Both paths update QuestSys and the
 * Chapter together, then refresh or hide the dialog, so init must have supplied the dialog first.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class GUIQuestInfo : MonoBehaviour
{
	protected TextMeshProUGUI taskText;
	protected TextMeshProUGUI windowTitleText;
	/// <summary>
	/// Image layouts for one-node and two-node quests; the layout index is the number of node names
	/// minus one.
	/// </summary>
	protected Transform[] nodeImgDistArr;
	protected Image gemsRewardImage;
	protected Button acceptQuestButton;
	protected TextMeshProUGUI questMessageText;
	protected UIList _list;
	protected int _rewardListIndex;
	protected GameObject _prefab;

	private Chapter chapter;

	private GUIChapterInfoDialog dialog;
	
	protected void Awake()
	{
		Transform tr = this.transform;
		this.taskText = tr.Search<TextMeshProUGUI>("TaskText");
		this.gemsRewardImage = tr.Search<Image>("GemsRewardImage");
		this.acceptQuestButton = tr.Search<Button>("AcceptQuestButton");
		this.questMessageText = tr.Search<TextMeshProUGUI>("QuestMessageText");
		this.nodeImgDistArr = new Transform[2];
		this.nodeImgDistArr[0] = tr.Search<Transform>("1Node"); // Quest image 1 node quests
		this.nodeImgDistArr[1] = tr.Search<Transform>("2Node"); // Quest image 2 node quests
		this._list = tr.Search<UIList>("Rewards01");
		this._rewardListIndex = 0;
		// The reward prefab is loaded once here, and each reward shown instantiates a copy of it.
		this._prefab = Resources.Load<GameObject>("gui/quest/ResourceReward");
	}

	public void init(GUIChapterInfoDialog dialog)
	{
		this.dialog = dialog;
	}


    public void refreshFields(ChapterPerArea chapterPerArea)
	{
		// Unsubscribing before resubscribing leaves exactly one handler: the old chapter stops
		// firing after a switch, and the same chapter is not subscribed twice.
		if (chapter != null)
		{
			chapter.OnQuestSelectedChanged -= handleOnQuestSelectedChanged;
		}
		
		chapter = chapterPerArea.getChapter();
		var questSys = chapterPerArea.getQuestSys();
		var selectedQuest = chapter.getQuestSel();
		chapter.OnQuestSelectedChanged += handleOnQuestSelectedChanged;

		QuestModel model = selectedQuest.getQuestModel();

		string nodeNames = selectedQuest.getQuestModel().NodeImage;
		string[] nodeNamesArr = nodeNames.Split(',');
		SpriteInfo desiredSpriteInfo = SpriteCache<GarnoVikSpriteCache>.Instance.spriteInfo(model.NodeImageExportNameBase);
		// NodeImage "a" gives 0 and the 1Node layout, and "a,b" gives 1 and the 2Node layout.
		// Three or more names index past both layouts and throw.
		int count = nodeNamesArr.Length - 1; // Base 0
		for(int i = 0; i < nodeImgDistArr.Length; i++)
		{
			this.nodeImgDistArr[i].gameObject.SetActive(i == count);
		}
		Transform nImagesDist = nodeImgDistArr[count];
		for(int i = 0; i < nodeNamesArr.Length; i++)
		{
			// With one name, the image is searched under the layout itself. With two, it is
			// searched under the layout's child i, so child 0 gets the first name.
			Transform parent = nodeNamesArr.Length > 1 ? nImagesDist.GetChild(i) : nImagesDist;
			Sprite s = SpriteCache<GarnoVikSpriteCache>.Instance.spriteFrameByName(nodeNamesArr[i], "FullAtlas/Big_Map");
			Image image = parent.Search<Image>("QuestImage");
			image.sprite = s;
			image.SetNativeSize();
		}

		// Replaces <current> with the quest's progress value, <count> with ActionCount and <level>
		// with ActionDataFromLevel.
		this.taskText.text = TextModel.findByNameAndReplaceLbs(model.TaskSummaryTID.ToString(), new KeyValuePair<string, string>("<current>", selectedQuest.getValue().ToString()),
                                                                                    new KeyValuePair<string, string>("<count>", model.ActionCount.ToString()),
                                                                                    new KeyValuePair<string, string>("<level>", model.ActionDataFromLevel.ToString()));

        generateRewardIcons(model);

		QuestGraphNode.State state = chapter.getQuestNodeSelected().getState();
		bool playerQuestComplete = questSys.isThereAnyQuestToClaim();

		// questAcceptMessage chooses the message over the button, and doNotShowAccept set to false
		// hides both. Available shows the button labelled accept, and Doing shows it labelled
		// reclaim when claimable. Otherwise Doing shows a white in-progress message, and
		// NotAvaliable shows a red message. Complete hides both.
		bool questAcceptMessage = false;
		bool doNotShowAccept = true; // In some states accept CANNOT be display (progress or all complete)
		switch (state)
		{
		case QuestGraphNode.State.Available: 
			string btnText = TextModel.findByNameAndReplaceLbs(TID.TID_TEXT_QUEST_ACCEPT);
			this.acceptQuestButton.transform.GetChild(0).GetComponent<TextMeshProUGUI>().text = btnText;
			questAcceptMessage = false;
			break;
		case QuestGraphNode.State.Doing:
			if (playerQuestComplete)
			{
				string acceptBtnText = TextModel.findByNameAndReplaceLbs(TID.TID_RECLAIM_QUEST);
				this.acceptQuestButton.transform.GetChild(0).GetComponent<TextMeshProUGUI>().text = acceptBtnText;
				questAcceptMessage = false;
			}
			else
			{
				this.questMessageText.text = TextModel.findByNameAndReplaceLbs(TID.TID_TEXT_QUEST_IN_PROGRESS); 
				this.questMessageText.color = Color.white;
				questAcceptMessage = true;
			}
			break;
		case QuestGraphNode.State.NotAvaliable:
			this.questMessageText.text = TextModel.findByNameAndReplaceLbs(TID.TID_TEXT_QUEST_NOT_AVALIABLE); 
			this.questMessageText.color = Color.red;
			questAcceptMessage = true;
			break;
		case QuestGraphNode.State.Complete:
			doNotShowAccept = false;
			break;
		default: 
			break;
		}

		this.questMessageText.transform.setVisibleRecursive(questAcceptMessage && doNotShowAccept);
		this.acceptQuestButton.transform.setVisibleRecursive(!questAcceptMessage && doNotShowAccept);
	}

	/// <summary>
	/// Fires when the chapter's selection changes and re-reads the main player's chapter, so the
	/// panel follows the newly selected node.
	/// </summary>
	private void handleOnQuestSelectedChanged()
	{
		refreshFields(Singleton<DataPersistent>.Instance.getMainPlayer().getChapterPerArea());
	}

	/// <summary>
	/// DestroyImmediate removes old icons before Reposition lays out the list. Only a positive gem
	/// reward adds an icon, so zero leaves the list empty.
	/// </summary>
	private void generateRewardIcons(QuestModel infoQuest)
	{
		// refresh list
		int oldIndex = _rewardListIndex;
		_rewardListIndex = 0;
		foreach (Transform child in _list.transform)
		{
			GameObject.DestroyImmediate(child.gameObject);
		}

        int quest_gemsReward = infoQuest.GemsReward;

		if (quest_gemsReward > 0)
		{
			EResource res = EResource.GEMS;
			setRewardValue(quest_gemsReward, res);
		}

		_list.Reposition(true);
    }

    /// <summary>
    /// With res left at SIZE, the count shows as "X" + val plus a level text and getSprite returns
    /// null. For a real resource the plain count shows with no level.
    /// </summary>
    private void setRewardValue(int val, EResource res = EResource.SIZE, string rewardName = null, int rewardLevel = 0)
    {
        var qResource = GameObject.Instantiate(_prefab);
        qResource.transform.SetParent(_list.transform);
        qResource.transform.localScale = Vector3.one;

        var sprite = getSprite(res, rewardName);
        var strCount = string.Empty;
        var strLevel = string.Empty;

        if (res != EResource.SIZE)
        {
            strLevel = string.Empty;
            strCount = val.ToString();
        }
        else
        {
            var level = new KeyValuePair<string, string>("<level>", rewardLevel.ToString());

            strLevel = TextModel.findByNameAndReplaceLbs(TID.TID_UNIT_LEVEL_GUI, level);
            strCount = "X" + val.ToString();
        }

        qResource.transform.Find("RewardText").GetComponent<TextMeshProUGUI>().text = strCount;
        qResource.transform.Find("RewardLevel").GetComponent<TextMeshProUGUI>().text = strLevel;
        qResource.transform.Find("RewardImage").GetComponent<Image>().sprite = sprite;
    }

    /// <summary>
    /// Looks up the ResourceModel icon for any resource other than SIZE; SIZE yields null.
    /// </summary>
    public Sprite getSprite(EResource res, string rewardName)
    {
        Sprite rewardSprite = null;
        if (res != EResource.SIZE)
        {
            rewardSprite = ResourceModel.getResourceIcon(res);
        }

        return rewardSprite;
    }

    /// <summary>
    /// Available accepts the quest, first through a confirmation dialog if the player is already in
    /// DoingAQuest. Doing claims the reward only when the quest is complete. Other states do
    /// nothing.
    /// </summary>
    public void onButtonPressHandler()
    {
	    var chapterNodeSelected = chapter.getQuestNodeSelected();
	    var playerChapter = Singleton<DataPersistent>.Instance.getMainPlayer().getChapterPerArea();
	    var playerQuestSys = playerChapter.getQuestSys();
	    QuestGraphNode.State state = chapter.getQuestNodeSelected().getState ();
		switch (state)
		{
		case QuestGraphNode.State.Available: // After Prior exit check, if is a valid start, accept quest
			if (playerQuestSys.isDoingAQuest())
			{
				GUIConfirmationDialogInfo info = new GUIConfirmationDialogInfo();
				info.oneButton = false;
				info.headerText = TID.TID_TEXT_CONFIRMATION_NEW_QUEST_HEADER;
				info.mainText = TID.TID_TEXT_CONFIRMATION_NEW_QUEST_TEXT;
				info.acceptMethod = confirmAcceptTheQuest;
				Singleton<BothGUIManager>.Instance.showConfirmationDialog(info);
			}
			else
			{
				confirmAcceptTheQuest();
			}
			break;
		case QuestGraphNode.State.Doing:
			if (playerQuestSys.isThereAnyQuestToClaim())
			{
				claimQuestReward(playerQuestSys);
			}
			break;
		default:
			break;
		}
	}

	/// <summary>
	/// The gem amount is read before claiming, because claimQuestReward clears the quest list and
	/// getCurQuest would then throw. The chapter is updated before QuestSys, and the dialog is
	/// refreshed last.
	/// </summary>
	void claimQuestReward (QuestSys questSys)
	{
		var gemDiff = questSys.getCurQuest().getQuestModel().GemsReward;
		var arg = new KeyValuePair<string,string>("<count>", gemDiff.ToString ());
		string text = TextModel.findByNameAndReplaceLbs(TID.TID_TEXT_REWARD_CLAIMED, arg);
		Singleton<BothGUIManager>.Instance.showMessage(text, Color.white);

		this.chapter.setQuestReclaimed ();
		questSys.claimQuestReward();
		this.dialog.updateData();
	}

	/// <summary>
	/// A quest the chapter reports in progress is resolved first: claimed if complete, otherwise
	/// cancelled in both QuestSys and the Chapter. That leaves the new quest at index 0, where
	/// getCurQuest expects it. The dialog is then hidden and the log button animated.
	/// </summary>
	void confirmAcceptTheQuest()
	{
		ChapterPerArea playerChapter = Singleton<DataPersistent>.Instance.getMainPlayer().getChapterPerArea();
		QuestSys playerQuestSys = playerChapter.getQuestSys();
		if (chapter.isDoingAQuest()) {
			if (playerQuestSys.isThereAnyQuestToClaim()) {
				playerQuestSys.claimQuestReward();
			} else {
				playerQuestSys.cancelCurQuest();
				this.chapter.cancelCurQuest ();
			}
		}
		Quest q = this.chapter.getQuestSel();
		playerQuestSys.acceptQuest(q); // Assumer the active quest is the choosen one: ONE quest at a time in the game
		this.chapter.acceptQuest(); // Change the state of the UI

		// Send quest Change to server
		playerChapter.sendCmd();

		this.dialog.hide();
		GameObject.Find ("QuestLogButton").GetComponent<GUIQuestLogButton> ().playAnim ();
		Singleton<BattleMap>.Instance.addEffectAndPlay("Quest Pick Up", 0, 0, 0, 0, 0);
	}
}
