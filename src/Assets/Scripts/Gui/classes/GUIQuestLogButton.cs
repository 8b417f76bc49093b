/*
 * Handles two quest log buttons that share this class, told apart by whether the object name
 * contains "Completed". The completed button appears while a quest can be claimed. The other
 * appears while a quest is in progress. Only one of them fills in its task text and counter at a
 * time. An optional target button follows the current quest's FindTargetButton setting. It carries
 * a bouncing hint arrow until the target is first clicked, which saves the
 * QUEST_AREA_BOSS_ARROW_FIRST_TIME key.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Logic;
using Cocos2D;

public class GUIQuestLogButton : GUIQuestBtn {

	[Header("Arrow movement")]
	public Transform _arrow;
	public Vector3 _localRelativeMov;
	public float _durationMove;

	/// <summary>
	/// Set once in Awake from the object name and never changed.
	/// </summary>
	private bool isQuestLogCompletedBtn;
	private Vector3 _originalPos;

	public UIButton _targetButton;

	protected override void Awake()
	{
		base.Awake();
		this.isQuestLogCompletedBtn = this.name.Contains("Completed");
	}
	


	protected override void checkVisibility()
	{
		bool show = false;
		
		if(Singleton<SceneManager>.Instance.isBigMapScene() || Singleton<SceneManager>.Instance.isVillage())
		{
			QuestSys curQuestSys = this.chPerArea.getQuestSys();
			bool isDoing = curQuestSys.isDoingAQuest();
			
			bool isThereClaimable = curQuestSys.isThereAnyQuestToClaim();
			
			// For example, a quest that is done but unclaimed shows only the completed button, and
			// a quest in progress with nothing claimable shows only the other one.
			show = (this.isQuestLogCompletedBtn && isThereClaimable) || (!isQuestLogCompletedBtn && isDoing);
		}	

		SwapVisibilityHelper.setVisibleRecursive(this.transform,show);

	}
	
	protected override void setupButton()
	{		
		checkVisibility();
		
		QuestSys qSys = this.chPerArea.getQuestSys();
		
		bool isDoing = qSys.isDoingAQuest();
		bool isThereClaimable = qSys.isThereAnyQuestToClaim();
		
		if(isDoing || isThereClaimable)
		{
			bool isClaimableButton = isQuestLogCompletedBtn && isThereClaimable;
			// Text is filled only by the button whose role matches the state: the completed button
			// when something is claimable, the other one when nothing is.
			if(isClaimableButton || (!isThereClaimable && !isQuestLogCompletedBtn))
			{	
				Quest quest = qSys.getCurQuest();
				QuestModel qModel = quest.getQuestModel();
				
				int curVal = quest.getValue();
				int target = quest.getQuestModel().ActionCount;
				
				string valTxt = curVal.ToString() + "/" + target.ToString();
				
				string taskInfo = string.Empty;
				
				if(isThereClaimable && isQuestLogCompletedBtn)
				{
					taskInfo = TextModel.findByNameAndReplaceLbs(TID.TID_RECLAIM_QUEST);
				}
				else
				{
					// Placeholders in the task summary text are replaced with the current value,
					// the required count and the quest's level value.
					taskInfo = TextModel.findByNameAndReplaceLbs(qModel.TaskSummaryTID.ToString(), new KeyValuePair<string, string> ("<current>", quest.getValue().ToString()),
				                                                   	new KeyValuePair<string, string> ("<count>", qModel.ActionCount.ToString()),
				                                                   	new KeyValuePair<string, string> ("<level>", qModel.ActionDataFromLevel.ToString()));
				}
				
				
				
				base.transform.Search<TMPro.TextMeshProUGUI>("TaskInfoText").text = taskInfo;
				base.transform.Search<TMPro.TextMeshProUGUI>("TaskInfoCounterText").text = valTxt;

				setupTarget();
			}
		}
	}

	public void setupTarget()
	{
		if(this._targetButton != null)
		{
			QuestSys qSys = this.chPerArea.getQuestSys();
			Quest quest = qSys.getCurQuest();
		
			// The quest model decides whether a target button is offered; the arrow is shown only
			// when it is.
			this._targetButton.gameObject.SetActive(quest.getQuestModel().FindTargetButton);

			this.checkArrow(this._targetButton.gameObject.activeSelf);
		}
	}


	private void checkArrow(bool buttonVisible)
	{
		if(_arrow == null || !buttonVisible)
		{
			if(_arrow != null)
			{
				this._arrow.gameObject.SetActive(false);
			}
			return;
		}

		if(!SaveSys.existKey("QUEST_AREA_BOSS_ARROW_FIRST_TIME", string.Empty))
		{
			this._arrow.gameObject.SetActive(true);

			// A rest point whose x is still 0 is treated as not yet captured, so the arrow's local
			// position is recorded on the first show.
			if(_originalPos.x == 0)
			{
				_originalPos = _arrow.transform.localPosition;
			}

			CCLocalMoveTo move_1 = new CCLocalMoveTo(_durationMove, _originalPos+_localRelativeMov);
			CCLocalMoveTo move_2 = new CCLocalMoveTo(_durationMove, _originalPos);
			
			CCSequence sequence = new CCSequence(move_1, move_2);
			
			CCRepeatForever repeatForever = new CCRepeatForever(sequence);
			
			CCActionManager.Instance.AddAction(repeatForever, _arrow, false);
		}
		else
		{
			// Once the key exists the arrow is destroyed for good; the null field keeps later
			// calls on the hide path.
			CCActionManager.Instance.RemoveAllActionsFromTarget(_arrow);
			GameObject.Destroy(_arrow.gameObject);
			_arrow = null;
		}
	}

	public void clickInTargetButton()
	{
		if(!SaveSys.existKey("QUEST_AREA_BOSS_ARROW_FIRST_TIME", string.Empty))
		{
			SaveSys.setString("QUEST_AREA_BOSS_ARROW_FIRST_TIME", "1", SaveSys.Mode.Local);
			// Runs after the key is saved, so checkArrow takes the destroy branch and removes the
			// arrow.
			this.checkArrow(true);
		}

		GUIManager.Instance.clickInQuestButton();
	}
}
