/*
 * Drives a quest button that tells the player a quest is available in the current area, plus an
 * optional bouncing hint arrow. Visibility is recomputed whenever the base layer calls
 * setupButton. It is also recomputed when a main player base move across area groups starts or is
 * canceled, and when a chapter becomes available after such a move. The arrow bounces until the
 * QUEST_AREA_FIRST_GET save key holds a value, and is destroyed after that.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Logic;
using Cocos2D;

public class GUIQuestAvaliableHereBtn : GUIQuestBtn {

	[Header("Arrow movement")]
	public Transform _arrow;
	public Vector3 _localRelativeMov;
	public float _durationMove;

	/// <summary>
	/// Arrow's local position at Awake, used as the rest point of the bounce and restored in
	/// OnDisable.
	/// </summary>
	private Vector3 _originalPos;

	protected override void Awake()
	{
		base.Awake();

		Singleton<BigMap>.Instance.getMoveController().OnMoveAdded += handleOnMoveAdded;

		if(this._arrow != null)
		{
			this._originalPos = _arrow.localPosition;
		}
	}
		

	private void handleOnMoveAdded(MovableItem move)
	{
		BigMapMoveInfo moveInfo = move.moveInfo;

		// Only moves that cross into a different area group change which quests apply, so only
		// those get listeners.
		if(BigMapSectorRulesModel.isMovingToDifferentAreaGroup(moveInfo.origin, moveInfo.dest))
		{
			move.OnBigMapMoveStarted += mainPlayerMoveBaseStarted;
			move.OnBigMapMoveCanceled += mainPlayerMoveBaseFinish;

			Singleton<DataPersistent>.Instance.getMainPlayer().getChapterPerArea().OnChapterAvailable += handleOnChapterAvailable;
		}
	}

	private void handleOnChapterAvailable(Chapter chapter)
	{
		// Unsubscribes itself so each subscription reacts to a single chapter becoming available.
		Singleton<DataPersistent>.Instance.getMainPlayer().getChapterPerArea().OnChapterAvailable -= handleOnChapterAvailable;

		checkVisibility();
	}

	void mainPlayerMoveBaseStarted (MovableItem move)
	{
		checkVisibility();
	}

	void mainPlayerMoveBaseFinish (MovableItem move)
	{
		checkVisibility();
	}

	protected override void checkVisibility()
	{
		bool show = false;
		// In the village the button only appears once the QUEST_AREA_FIRST_GET key holds a
		// non-empty value; on the big map it is always considered.
		if(Singleton<SceneManager>.Instance.isBigMapScene() || (Singleton<SceneManager>.Instance.isVillage() && !System.String.IsNullOrEmpty(SaveSys.getString("QUEST_AREA_FIRST_GET", string.Empty))))
		{
			QuestSys curQuestSys = this.chPerArea.getQuestSys();
			bool isDoing = curQuestSys.isDoingAQuest();

			bool isThereClaimable = curQuestSys.isThereAnyQuestToClaim();

			// Offered only when no quest is running and none waits to be claimed, since the other
			// quest buttons cover those states.
			show = !isDoing && !isThereClaimable;

			if(this.chPerArea.getChapter().isLastChapter() && this.chPerArea.getChapter().isCompleted())
			{
				show = false;
			}

			if(show)
			{
				//hide if moving to base
				MoveBaseSys moveBaseSys = Singleton<DataPersistent>.Instance.getMainPlayer().getBigMapMoveBaseSys();

				// While the base is away on a move that changes area group, the current area's
				// quest no longer applies, so the button is hidden.
				if(!moveBaseSys.isAtMyBase())
				{
					if(BigMapSectorRulesModel.isMovingToDifferentAreaGroup(moveBaseSys.getMoveInfo().origin,moveBaseSys.getMoveInfo().dest))
					{
						show = false;
					}
				}
			}
		}

		this.checkArrow(show);
		this.gameObject.SetActive(show);   
	}


	private void checkArrow(bool buttonVisible)
	{
		if(_arrow == null || !buttonVisible)
		{
			return;
		}
		if(String.IsNullOrEmpty(SaveSys.getString("QUEST_AREA_FIRST_GET", string.Empty)))
		{
			// The arrow goes from the rest point to rest plus _localRelativeMov and back, each leg
			// taking _durationMove seconds, repeated forever. For example, with an offset of
			// (0,20,0) and a duration of 0.5 it makes one full bounce per second.
			CCLocalMoveTo move_1 = new CCLocalMoveTo(_durationMove, _originalPos+_localRelativeMov);
			CCLocalMoveTo move_2 = new CCLocalMoveTo(_durationMove, _originalPos);

			CCSequence sequence = new CCSequence(move_1, move_2);
			
			CCRepeatForever repeatForever = new CCRepeatForever(sequence);
			
			CCActionManager.Instance.AddAction(repeatForever, _arrow, false);
		}
		else
		{
			// Once the key is saved the arrow is never needed again, so it is destroyed and the
			// null field makes later calls return early.
			GameObject.Destroy(_arrow.gameObject);
			_arrow = null;
		}
	}

	protected override void setupButton()
	{		
		checkVisibility();
	}

	void OnDisable ()
	{
		if(_arrow == null)
		{
			return;
		}
		if(CCActionManager.Instance != null)
		{
		    // Stops the bounce and snaps back to the rest point, so the next loop starts from the
		    // right place rather than mid-bounce.
		    if(CCActionManager.Instance.NumberOfRunningActionsInTarget(_arrow) > 0)
		    {
			    CCActionManager.Instance.RemoveAllActionsFromTarget(_arrow);
			    _arrow.localPosition = _originalPos;
		    }
        }
	}

}
