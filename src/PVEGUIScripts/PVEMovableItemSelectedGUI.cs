/*
 * Shows the action buttons over a selected moving unit on the big map and keeps them in step with
 * it. showInfo subscribes to the unit's position, arrival and recall events, has
 * updateCurrentButtons choose buttons from the move type and state, and then lets showButtons
 * animate them out. _showingButtons records whether buttons are on screen. When the unit arrives
 * or is recalled while still selected, onCompleteMovement hides, rebuilds and shows the row again.
 * While buttons are shown, position events make this object follow the unit, and button clicks
 * reach handlers that forward to the PVEMovableItemSelected given to init.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cocos2D;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class PVEMovableItemSelectedGUI : MonoBehaviour
{
	public delegate void AttackBattleMap();
	/// <summary>
	/// updateCurrentButtons adds these types in a set order, and that order becomes the
	/// left-to-right order on screen. INFO, RECALL and BOOST are never added there.
	/// </summary>
	public enum TypeButton
	{
        INFO,
        RECALL,
        BOOST,
        FINISH_NOW,
		BATTLE,
		SCOUT,
        CANCEL
    }
	/// <summary>
	/// Set by init. Every button handler except onAttackHandler's dialog path calls it, so init
	/// must run before any click.
	/// </summary>
	private PVEMovableItemSelected _movableItemSelected;
	private MovableItem _item;
	public List<PVEMovableItemSelectedGUI.TypeButton> _currentButtons;
	private Image _backGroundButton;
	private Dictionary<PVEMovableItemSelectedGUI.TypeButton, GUIMovableItemButton> _buttons;
	public float _distanceBetweenButtons;
	private Vector2 _buttonSize;
	public float _offsetYBase;
	public float _offsetYButton;
    public float _offsetYButtonCurve;
    /// <summary>
    /// True from a showButtons call with a non-empty list until hideButtons runs. It controls
    /// whether the object follows the unit and whether updateCurrentButtons must hide the old row.
    /// </summary>
    private bool _showingButtons;
	
	private void Awake()
	{
		useGUILayout = false;
		// showButtons turns the component on and hideButtons turns it off again.
		enabled = false;
		loadButtons();
	}
	
	public void init(PVEMovableItemSelected parent)
	{
		this._movableItemSelected = parent;
	}
	
	private void loadButtons()
	{
		Transform transform = base.transform.Find("Buttons");
		this._buttons = new Dictionary<PVEMovableItemSelectedGUI.TypeButton, GUIMovableItemButton>();
		GUIMovableItemButton buttonBase = null;
		// Each child needs a GUIMovableItemButton with a type of its own, because a repeated type
		// makes Dictionary.Add throw. Buttons are parked off-screen and deactivated.
		foreach (Transform child in transform)
		{
			buttonBase = child.GetComponent<GUIMovableItemButton>();
			this._buttons.Add(buttonBase.getTypeButton(), buttonBase);
			child.localPosition = -Vector3.up * 1000f;
			buttonBase.init();
            child.gameObject.SetActive(value: false);
		}
		this._backGroundButton = base.transform.Find("BackGroundButton").GetComponent<Image>();
		this._backGroundButton.transform.position = -Vector3.up * 1000f;
		if (buttonBase != null)
		{
			this._buttonSize = buttonBase.GetComponent<RectTransform>().sizeDelta * base.transform.localScale.x;
		}
	}
	
	public void showInfo(MovableItem item)
	{
		// Detaches from the previous unit before attaching to the new one. Selecting the same unit
		// again therefore does not register the handlers twice.
		if (this._item != null)
		{
			this._item.OnBigMapMovePosChanged -= updatePosition;
			this._item.OnBigMapMoveArrivedAtDest -= onCompleteMovement;
			this._item.OnBigMapMoveArrivedAtOrigin -= onCompleteMovement;
			this._item.OnBigMapMoveRecall -= onCompleteMovement;
		}
		this._item = item;
		this._item.OnBigMapMoveArrivedAtDest += onCompleteMovement;
		this._item.OnBigMapMoveArrivedAtOrigin += onCompleteMovement;
		this._item.OnBigMapMoveRecall += onCompleteMovement;
		this._item.OnBigMapMovePosChanged += updatePosition;
        CSTransform.setPosition(base.transform, item.getPos());
		// Redraws only when updateCurrentButtons reports that nothing is shown or the buttons
		// changed.
		if (updateCurrentButtons(item))
		{
			showButtons(item);
		}
	}
	
	public bool updateCurrentButtons(MovableItem item)
	{
		// A copy of the previous list, used to detect a change.
		List<PVEMovableItemSelectedGUI.TypeButton> currentButtons = new List<PVEMovableItemSelectedGUI.TypeButton>(this._currentButtons);
		this._currentButtons.Clear();

		BigMapMoveInfo moveInfo = item.getMoveInfo();

		// Moves that do not belong to the main player get no buttons. The list stays empty and the
		// method returns false.
		if (moveInfo.isMainPlayer() == false)
		{
			return false;
		}
        
		if (item.getMoveInfo().moveTID == TID.TID_BIG_MAP_MOVABLE_UNIT_SCOUT ||
            item.getMoveInfo().moveTID == TID.TID_BIG_MAP_MOVABLE_UNIT_ARMY ||
            item.getMoveInfo().moveTID == TID.TID_BIG_MAP_MOVABLE_UNIT_SUPPORT ||
            item.getMoveInfo().moveTID == TID.TID_BIG_MAP_MOVABLE_BASE)
		{
			// GoToDest gives CANCEL (except for support moves) and then FINISH_NOW. WaitAtDest
			// gives CANCEL and then SCOUT for scouts, or BATTLE for the other types. Any other
			// state leaves the list empty.
			switch (moveInfo.moveState)
			{
			case BigMapMoveInfo.MoveState.GoToDest:
                if (item.getMoveInfo().moveTID != TID.TID_BIG_MAP_MOVABLE_UNIT_SUPPORT)
                {
                    this._currentButtons.Add(PVEMovableItemSelectedGUI.TypeButton.CANCEL);
                }
				this._currentButtons.Add(PVEMovableItemSelectedGUI.TypeButton.FINISH_NOW);
				break;
			case BigMapMoveInfo.MoveState.WaitAtDest:
				this._currentButtons.Add(PVEMovableItemSelectedGUI.TypeButton.CANCEL);
				if (moveInfo.moveTID == TID.TID_BIG_MAP_MOVABLE_UNIT_SCOUT)
				{
					this._currentButtons.Add(PVEMovableItemSelectedGUI.TypeButton.SCOUT);
				}
				else
				{
					this._currentButtons.Add(PVEMovableItemSelectedGUI.TypeButton.BATTLE);
				}
				break;
			}
		}
		// The comparison depends on order, so the same types in a different order count as
		// changed.
		bool changed = !currentButtons.SequenceEqual(this._currentButtons);
		if (this._showingButtons && changed)
		{
			// hideButtons works on _currentButtons, so the old list is put back just long enough
			// to hide the buttons actually on screen. For example, if [CANCEL, FINISH_NOW] is
			// showing and an army reaches WaitAtDest, the new list is [CANCEL, BATTLE]. The old
			// pair is hidden and the method returns true.
			List<PVEMovableItemSelectedGUI.TypeButton> newButtons = this._currentButtons;
			this._currentButtons = currentButtons;
			this.hideButtons();
			this._currentButtons = newButtons;
		}
		// Returns true when nothing is shown or the list changed. False means the visible row
		// already matches.
		return !this._showingButtons || changed;
	}
	
	public void showButtons(MovableItem item)
	{ 
		if (this._currentButtons.Count <= 0)
		{
			return;
		}
		this._showingButtons = true;
		this.enabled = true;
		Vector3 itemPos = (Vector3)item.getPos();
		Vector3 buttonPos = (Vector3)item.getPos();
		float itemX = buttonPos.x;
        this._backGroundButton.gameObject.SetActive(true);
		Singleton<CCActionManager>.Instance.AddAction(new CCFadeIn(0.2f), this._backGroundButton.GetComponent<Image>(), false);
		// This uses the same centring as the node GUI: for n = 2, w = 100 and d = 20 the start
		// moves left 60, and the step of 120 places the buttons at -60 and +60.
		if (this._currentButtons.Count != 1)
		{
			buttonPos -= Vector3.right * (this._buttonSize.x * 0.5f + this._distanceBetweenButtons * 0.5f * (1f / (float)(this._currentButtons.Count - 1))) * (float)(this._currentButtons.Count - 1);
		}
		this._backGroundButton.transform.position = buttonPos;
		// The drop by _offsetYBase happens before local x and z are set to zero, so only its
		// vertical part remains.
		this._backGroundButton.transform.position -= Vector3.up * this._offsetYBase;
		this._backGroundButton.transform.localPosition = new Vector3(0f, this._backGroundButton.transform.localPosition.y, 0f);
		float buttonsY = buttonPos.y - this._buttonSize.y * 0.5f;
		buttonPos.Set(buttonPos.x, buttonsY, buttonPos.z);
		buttonPos += Vector3.up * this._offsetYButtonCurve * (Mathf.Abs(itemX - buttonPos.x) + this._offsetYButton);
		GUIMovableItemButton button;
		Vector3 buttonOffset = itemPos;
		for (int i = 0; i < this._currentButtons.Count; i++)
		{
			PVEMovableItemSelectedGUI.TypeButton key = this._currentButtons[i];
			button = this._buttons[key];
			buttonOffset = itemPos;
			button.transform.position = buttonOffset;
			// buttonOffset is the unit position minus the slot position. The button starts on the
			// unit, and CCLocalMoveBy moves it by minus that offset in local space.
			buttonOffset.Set(buttonOffset.x - buttonPos.x, buttonOffset.y - buttonPos.y, 0f);
			button.show(item);
			Singleton<CCActionManager>.Instance.AddAction(new CCLocalMoveBy(0.1f, (Vector2)(-buttonOffset)), button.transform, false);
			Singleton<CCActionManager>.Instance.AddAction(new CCActionFadeInCanvasGroup(0.1f, 0f, 1f), button.GetComponent<CanvasGroup>(), false);
			// Moves to the next slot and recomputes its height on the curve from the unit's x.
			buttonPos += Vector3.right * (this._buttonSize.x + this._distanceBetweenButtons / (float)(this._currentButtons.Count - 1));
			buttonPos.Set(buttonPos.x, buttonsY, buttonPos.z);
			buttonPos += Vector3.up * this._offsetYButtonCurve * (Mathf.Abs(itemX - buttonPos.x) + this._offsetYButton);
		}
	}
	
	private void updateScoutButton()
	{
		ScoutSys scoutSys = Singleton<DataPersistent>.Instance.getMainPlayer().getScoutSys();
		scoutSys.isAtMyBase();
	}
	
	private void updateAttackButton()
	{
		AttackSys attackSys = Singleton<DataPersistent>.Instance.getMainPlayer().getAttackSys();
	}

	/// <summary>
	/// Must run before the list is replaced, because it hides whatever the list holds. Removing
	/// each button's actions stops a move or fade that is still running after the button is hidden.
	/// </summary>
	public void hideButtons()
	{
		this._showingButtons = false;
		this.enabled = false;
		foreach (PVEMovableItemSelectedGUI.TypeButton current in this._currentButtons)
		{
			this._buttons[current].hide();
			Singleton<CCActionManager>.Instance.RemoveAllActionsFromTarget(this._buttons[current].transform);
		}
        this._backGroundButton.gameObject.SetActive(value: false);
	}

	/// <summary>
	/// Follows the unit only while buttons are shown, by setting the world position from the event.
	/// </summary>
	private void updatePosition(Vector2 pos)
	{
		if (this._showingButtons)
		{
			base.transform.position = pos;
		}
	}
	
	/// <summary>
	/// Runs on arrival at the destination or the origin and on recall. It ignores its argument and
	/// uses _item. hideButtons runs first, so _showingButtons is false and updateCurrentButtons
	/// does not hide the row again. showButtons then draws the new row, or draws nothing if the
	/// list is empty.
	/// </summary>
	private void onCompleteMovement(MovableItem move)
	{
		if (this._item.isSelected())
		{
			this.hideButtons();
			this.updateCurrentButtons(this._item);
			this.showButtons(this._item);
		}
	}
	
	public void onInfoHandler(GUIMovableItemButton button)
	{
		this._movableItemSelected.onInfoHandler();
	}
	
	public void onAttackHandler(GUIMovableItemButton button)
	{
        // The remaining shield time is read in seconds. If it is above zero, the player confirms
        // dropping the shield and the accept callback is removeShieldAndEnterBattle. Otherwise the
        // battle starts at once.
        double time = Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getShieldCT();
        double num = SingletonEntity<GlobalTimePlanner>.Instance.remainingTimeSec(time);
        if (num > 0.0)
        {
            GUIConfirmationDialogInfo guiconfirmationDialogInfo = new GUIConfirmationDialogInfo();
            guiconfirmationDialogInfo.headerText = TID.TID_REMOVE_SHIELD_BEFORE_BATTLE_HEADER;
            guiconfirmationDialogInfo.mainText = TID.TID_REMOVE_SHIELD_BEFORE_BATTLE;
            guiconfirmationDialogInfo.oneButton = false;
            guiconfirmationDialogInfo.acceptMethod = new GUIConfirmationDialog.AcceptButton(removeShieldAndEnterBattle);
            Singleton<BothGUIManager>.Instance.showConfirmationDialog(guiconfirmationDialogInfo);
        }
        else
        {
            this._movableItemSelected.onEnterBattleHandler();
        }
	}

    private void removeShieldAndEnterBattle()
    {
        // The shield is removed before the battle is entered.
        this._movableItemSelected.removeShield();
        this._movableItemSelected.onEnterBattleHandler();
    }

	public void onScoutHandler(GUIMovableItemButton button)
	{
        this._movableItemSelected.onEnterScoutHandler();
	}

    public void onCallBackHandler(GUIMovableItemButton button)
    {
        this._movableItemSelected.onCallBackHandler();
    }

    public void onCancelHandler(GUIMovableItemButton button)
    {
        this._movableItemSelected.onCancelHandler();
    }
	
	public void onBoostHandler(GUIMovableItemButton button)
	{
        this._movableItemSelected.onBoostHandler();
	}
	
	public void onFinishNowHandler(GUIMovableItemButton button)
	{
        this._movableItemSelected.onFinishNowHandler();
	}
}
