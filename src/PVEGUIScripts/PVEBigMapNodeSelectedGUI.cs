/*
 * Shows the action buttons that pop up over a selected big-map node. showInfo stores the
 * selection, moves this object onto the node, has updateCurrentButtons choose the button types and
 * then lays them out with showButtons. hideButtons hides the types that are still in that same
 * list, so the list must not be rebuilt for another node before hiding. Button clicks come back
 * through the handler methods, and most of them forward to the PVEBigMapNodeSelected that showInfo
 * saved.
 */
using System;
using System.Collections.Generic;
using Cocos2D;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class PVEBigMapNodeSelectedGUI : MonoBehaviour
{
    /// <summary>
    /// updateCurrentButtons adds these types in a set order, and that order becomes the
    /// left-to-right order of the buttons. SUPPORT is never added there.
    /// </summary>
    public enum TypeButton
	{
		ATTACK,
		SCOUT,
		HOME,
		MESSAGE,
		SUPPORT,
		QUEST_INFO,
        MOVE_BASE,
        DONATE,
    }
    private const int MAX_TREASURES = 3;

	private PVEBigMapNodeSelected pveBigMapNodeSelected;

	/// <summary>
	/// Button types for the current node. updateCurrentButtons rebuilds this list, and both
	/// showButtons and hideButtons read it.
	/// </summary>
	public List<PVEBigMapNodeSelectedGUI.TypeButton> _currentButtons;
	private Image _backGroundButton;
	/// <summary>
	/// Holds one button per type, filled from the children of Buttons in loadButtons.
	/// </summary>
	private Dictionary<PVEBigMapNodeSelectedGUI.TypeButton, GUIBigMapNodeButton> _buttons;

	/// <summary>
	/// Extra horizontal gap that is spread across the whole row. The spacing example in showButtons
	/// shows how it is used.
	/// </summary>
	public float _distanceBetweenButtons;
	private Vector2 _buttonSize;
	
	public float _offsetYBase;
	public float _offsetYButton;
	/// <summary>
	/// Vertical shift per unit of horizontal distance from the node. It bends the row of buttons
	/// into a curve.
	/// </summary>
	public float _offsetYButtonCurve;
	
	private void Awake()
	{
		useGUILayout = false;
		// Disabling the component stops Unity's per-frame callbacks for it. Nothing in this class
		// turns it back on.
		enabled = false;
		loadButtons();
	}
	
	private void loadButtons()
	{
		Transform transform = base.transform.Find("Buttons");
		this._buttons = new Dictionary<PVEBigMapNodeSelectedGUI.TypeButton, GUIBigMapNodeButton>();
		GUIBigMapNodeButton buttonBase = null;

		// Every child must carry a GUIBigMapNodeButton with a type of its own. A repeated type
		// makes Dictionary.Add throw. Each button is parked 1000 units below the origin and
		// deactivated until it is shown.
		foreach (Transform child in transform)
		{
			buttonBase = child.GetComponent<GUIBigMapNodeButton>();
			this._buttons.Add(buttonBase.getTypeButton(), buttonBase);
			child.localPosition = -Vector3.up * 1000f;
			buttonBase.init();
            child.gameObject.SetActive(value: false);
		}
		this._backGroundButton = base.transform.Find("BackGroundButton").GetComponent<Image>();
		this._backGroundButton.transform.position = -Vector3.up * 1000f;
		// The size comes from the last child, scaled by this object's x scale. With no children it
		// stays zero.
		if (buttonBase != null)
		{
			this._buttonSize = buttonBase.GetComponent<RectTransform>().sizeDelta * base.transform.localScale.x;
		}
	}
	
	public void showInfo(PVEBigMapNodeSelected bigMapnodeSel)
	{
		this.pveBigMapNodeSelected = bigMapnodeSel;
		BigMapGraphNode nnode = bigMapnodeSel.getNnode();
        CSTransform.setPosition(base.transform, nnode.getPos());
		updateCurrentButtons(nnode);
		showButtons(nnode);
	}

	public void updateCurrentButtons(BigMapGraphNode bigMapNodeSel)
	{
		this._currentButtons.Clear();
        BigMapNodeModel model = bigMapNodeSel.getBigMapNodeInfo().model;

        bool isCurrentPlayersNode = Singleton<DataPersistent>.Instance.getMainPlayer().isPlayerNode(bigMapNodeSel.getBigMapNodeInfo().ID);

		// A node owned by the main player gets only HOME, whatever its model is.
		if (isCurrentPlayersNode == true)
		{
			_currentButtons.Add(PVEBigMapNodeSelectedGUI.TypeButton.HOME);
			return;
		}
        // A destroyed or non-interactable PVE node falls through to the later checks. If none of
        // them matches, the list stays empty and showButtons draws nothing.
        if (model.isPVE() && model.TID != TID.TID_BIG_MAP_NODE_PVE_DESTROYED && model.Interactuable)
        {
            this._currentButtons.Add(TypeButton.SCOUT);
            this._currentButtons.Add(TypeButton.ATTACK);
        }
        else if (model.isPVP())
        {
            this._currentButtons.Add(PVEBigMapNodeSelectedGUI.TypeButton.SCOUT);
            this._currentButtons.Add(PVEBigMapNodeSelectedGUI.TypeButton.DONATE);
            this._currentButtons.Add(PVEBigMapNodeSelectedGUI.TypeButton.ATTACK);
        }
        else if (model.isQuestGuy())
        {
            // An unclaimed quest node gets SCOUT, and a claimed one gets QUEST_INFO.
            if (bigMapNodeSel.isClaimAQuest() == false)
            {
                this._currentButtons.Add(TypeButton.SCOUT);
            }
            else if (bigMapNodeSel.isClaimAQuest())
            {
                this._currentButtons.Add(TypeButton.QUEST_INFO);
            }
        }
        else if (model.TID == TID.TID_BIG_MAP_NODE_MOVE_BASE)
        {
            this._currentButtons.Add(PVEBigMapNodeSelectedGUI.TypeButton.MOVE_BASE);
        }
	}
	
	public void showButtons(BigMapGraphNode bigMapNodeSel)
	{ 
		// With an empty list nothing is shown, not even the background.
		if (this._currentButtons.Count <= 0)
		{
			return;
		}
		Vector3 nodePos = (Vector3)bigMapNodeSel.getPos();
		Vector3 buttonPos = (Vector3)bigMapNodeSel.getPos();
		float nodeX = buttonPos.x;
        this._backGroundButton.gameObject.SetActive(true);
		Singleton<CCActionManager>.Instance.AddAction(new CCFadeIn(0.2f), this._backGroundButton.GetComponent<Image>(), false);
		// The row start moves left by (n-1)*w/2 + d/2, so the row is centred on the node. For n =
		// 3, w = 100 and d = 20 that is 110, and the step of w + d/(n-1) = 110 puts the buttons at
		// -110, 0 and +110. A single button stays at the node's x.
		if (this._currentButtons.Count != 1)
		{
			buttonPos -= Vector3.right * (this._buttonSize.x * 0.5f + this._distanceBetweenButtons * 0.5f * (1f / (float)(this._currentButtons.Count - 1))) * (float)(this._currentButtons.Count - 1);
		}
		this._backGroundButton.transform.position = buttonPos;
		// Local x and z are set to zero and local y is kept, so the background is centred on this
		// object, which sits on the node. After that, the background is lowered by _offsetYBase in
		// world space.
		this._backGroundButton.transform.localPosition = new Vector3(0f, this._backGroundButton.transform.localPosition.y, 0f);
		this._backGroundButton.transform.position -= Vector3.up * this._offsetYBase;
		// All buttons start from this base height. Each one is then raised by _offsetYButtonCurve
		// times (its horizontal distance from the node plus _offsetYButton).
		float buttonsY = buttonPos.y - this._buttonSize.y * 0.5f;
		buttonPos.Set(buttonPos.x, buttonsY, buttonPos.z);
		buttonPos += Vector3.up * this._offsetYButtonCurve * (Mathf.Abs(nodeX - buttonPos.x) + this._offsetYButton);
        GUIBigMapNodeButton button;
		Vector3 buttonOffset = nodePos;
		for (int i = 0; i < this._currentButtons.Count; i++)
		{
            button = this._buttons[this._currentButtons[i]];
			buttonOffset = nodePos;
            // Each button starts on the node and moves out to its slot. buttonOffset becomes the
            // node position minus the slot position, in x and y.
            button.transform.position = buttonOffset;
			buttonOffset.Set(buttonOffset.x - buttonPos.x, buttonOffset.y - buttonPos.y, 0f);
			buttonOffset.Set(buttonOffset.x, buttonOffset.y, 0f);
			button.show(bigMapNodeSel);

            // Only the MOVE_BASE button gets a tint, which depends on the move-base target.
            if (button.getTypeButton() == TypeButton.MOVE_BASE)
            {
                updateMoveBaseButton(button);
            }
			Vector3 v = buttonPos;
			v.Set(v.x, v.y, v.z);
            // The target is the node position minus the offset scaled by the button's
            // lossyScale.x. With a scale of 1, that is exactly the slot.
            v = button.transform.position - buttonOffset * button.transform.lossyScale.x;
			Singleton<CCActionManager>.Instance.AddAction(new CCMoveTo(0.1f, (Vector2)v), button.transform, false);
			Singleton<CCActionManager>.Instance.AddAction(new CCActionFadeInCanvasGroup(0.1f, 0f, 1f), button.GetComponent<CanvasGroup>(), false);
			buttonPos += Vector3.right * (this._buttonSize.x + this._distanceBetweenButtons / (float)(this._currentButtons.Count - 1));
			buttonPos.Set(buttonPos.x, buttonsY, buttonPos.z);
			buttonPos += Vector3.up * this._offsetYButtonCurve * (Mathf.Abs(nodeX - buttonPos.x) + this._offsetYButton);
		}
	}

    private void updateMoveBaseButton(GUIBigMapNodeButton button)
    {
        MoveBaseSys moveBaseSys = Singleton<DataPersistent>.Instance.getMainPlayer().getBigMapMoveBaseSys();
        // White means the chosen cell is valid for moving, and grey means it is not. The button is
        // shown in both cases.
        if (moveBaseSys.isAValidCellToMove())
        {
            button.GetComponent<Image>().color = Color.white;
        }
        else
        {
            button.GetComponent<Image>().color = new Color32(171, 171, 171, 255);
        }
    }
	
	/// <summary>
	/// Hides only the types still in the current list, then moves this object to (-10, -10).
	/// </summary>
	public void hideButtons()
	{
		foreach (PVEBigMapNodeSelectedGUI.TypeButton current in this._currentButtons)
		{
			this._buttons[current].hide();
		}
        this._backGroundButton.gameObject.SetActive(value: false);
        CSTransform.setPosition(base.transform, new Vector2(-10f, -10f));
	}

	/// <summary>
	/// This handler and the others that forward need showInfo to have run first. questInfoHandler
	/// and goHomeHandler call GUIManager directly, and goHomeHandler ignores its button.
	/// </summary>
	public void attackHandler()
	{
        this.pveBigMapNodeSelected.attackHandler();
    }
    public void scoutHandler()
    {
        this.pveBigMapNodeSelected.scoutHandler();
    }
    
    public void questInfoHandler()
    {
        Singleton<GUIManager>.Instance.showQuestDialog();
    }
    
	public void moveBaseHandler()
	{
        pveBigMapNodeSelected.moveBaseHandler();
	}
	
	public void goHomeHandler(GUIBigMapNodeButton button)
	{
        Singleton<GUIManager>.Instance.clickInHomekbutton();
    }
	
	public void donateTroopHandler()
	{
        this.pveBigMapNodeSelected.donateTroopHandler();
	}
	
	public void supportHandler()
	{
        this.pveBigMapNodeSelected.supportHandler();
	}
	
	public PVEBigMapNodeSelected getBigMapNodeSelected()
	{
		return this.pveBigMapNodeSelected;
	}
}
