using System;
using System.Collections.Generic;
using Cocos2D;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class PVEBigMapNodeSelectedGUI : MonoBehaviour
{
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

	public List<PVEBigMapNodeSelectedGUI.TypeButton> _currentButtons;
	private Image _backGroundButton;
	private Dictionary<PVEBigMapNodeSelectedGUI.TypeButton, GUIBigMapNodeButton> _buttons;

	public float _distanceBetweenButtons;
	private Vector2 _buttonSize;
	
	public float _offsetYBase;
	public float _offsetYButton;
	public float _offsetYButtonCurve;
	
	private void Awake()
	{
		useGUILayout = false;
		enabled = false;
		loadButtons();
	}
	
	private void loadButtons()
	{
		Transform transform = base.transform.Find("Buttons");
		this._buttons = new Dictionary<PVEBigMapNodeSelectedGUI.TypeButton, GUIBigMapNodeButton>();
		GUIBigMapNodeButton buttonBase = null;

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

		if (isCurrentPlayersNode == true)
		{
			_currentButtons.Add(PVEBigMapNodeSelectedGUI.TypeButton.HOME);
			return;
		}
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
		if (this._currentButtons.Count <= 0)
		{
			return;
		}
		Vector3 vector = (Vector3)bigMapNodeSel.getPos();
		Vector3 vector2 = (Vector3)bigMapNodeSel.getPos();
		float x = vector2.x;
        this._backGroundButton.gameObject.SetActive(true);
		Singleton<CCActionManager>.Instance.AddAction(new CCFadeIn(0.2f), this._backGroundButton.GetComponent<Image>(), false);
		if (this._currentButtons.Count != 1)
		{
			vector2 -= Vector3.right * (this._buttonSize.x * 0.5f + this._distanceBetweenButtons * 0.5f * (1f / (float)(this._currentButtons.Count - 1))) * (float)(this._currentButtons.Count - 1);
		}
		this._backGroundButton.transform.position = vector2;
		this._backGroundButton.transform.localPosition = new Vector3(0f, this._backGroundButton.transform.localPosition.y, 0f);
		this._backGroundButton.transform.position -= Vector3.up * this._offsetYBase;
		float num = vector2.y - this._buttonSize.y * 0.5f;
		vector2.Set(vector2.x, num, vector2.z);
		vector2 += Vector3.up * this._offsetYButtonCurve * (Mathf.Abs(x - vector2.x) + this._offsetYButton);
        GUIBigMapNodeButton button;
		Vector3 vector3 = vector;
		for (int i = 0; i < this._currentButtons.Count; i++)
		{
            button = this._buttons[this._currentButtons[i]];
			vector3 = vector;
            button.transform.position = vector3;
			vector3.Set(vector3.x - vector2.x, vector3.y - vector2.y, 0f);
			vector3.Set(vector3.x, vector3.y, 0f);
			button.show(bigMapNodeSel);

            if (button.getTypeButton() == TypeButton.MOVE_BASE)
            {
                updateMoveBaseButton(button);
            }
			Vector3 v = vector2;
			v.Set(v.x, v.y, v.z);
            v = button.transform.position - vector3 * button.transform.lossyScale.x;
			Singleton<CCActionManager>.Instance.AddAction(new CCMoveTo(0.1f, (Vector2)v), button.transform, false);
			Singleton<CCActionManager>.Instance.AddAction(new CCActionFadeInCanvasGroup(0.1f, 0f, 1f), button.GetComponent<CanvasGroup>(), false);
			vector2 += Vector3.right * (this._buttonSize.x + this._distanceBetweenButtons / (float)(this._currentButtons.Count - 1));
			vector2.Set(vector2.x, num, vector2.z);
			vector2 += Vector3.up * this._offsetYButtonCurve * (Mathf.Abs(x - vector2.x) + this._offsetYButton);
		}
	}

    private void updateMoveBaseButton(GUIBigMapNodeButton button)
    {
        MoveBaseSys moveBaseSys = Singleton<DataPersistent>.Instance.getMainPlayer().getBigMapMoveBaseSys();
        if (moveBaseSys.isAValidCellToMove())
        {
            button.GetComponent<Image>().color = Color.white;
        }
        else
        {
            button.GetComponent<Image>().color = new Color32(171, 171, 171, 255);
        }
    }
	
	public void hideButtons()
	{
		foreach (PVEBigMapNodeSelectedGUI.TypeButton current in this._currentButtons)
		{
			this._buttons[current].hide();
		}
        this._backGroundButton.gameObject.SetActive(value: false);
        CSTransform.setPosition(base.transform, new Vector2(-10f, -10f));
	}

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
