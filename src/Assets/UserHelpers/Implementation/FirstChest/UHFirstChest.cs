/*
 * Defines the first-chest helper, a state machine that points the player at an idle treasure
 * caravan and then at the inventory button until the items dialog is opened. From the empty start
 * state, an idle treasure caravan leads to the caravan arrow. An inventory item that contains an
 * item leads straight to the inventory arrow. Removing the caravan also leads to the inventory
 * arrow, and a visible items dialog ends the chain. finish saves CHEST_COLLECTED so the manager
 * does not create this machine again.
 */
using UnityEngine;

public class UHFirstChest : UserHelperStateMachine {

    public UHFirstChest() : base()
    {
	
	}

	/// <summary>
	/// Builds the graph by reusing the state and transition variables. Each transition's next state
	/// is set once that state is created, and the finishing transition gets no next state.
	/// base.init runs last, after the graph is complete.
	/// </summary>
	public override void init() {
        UserHelperState state = new UHSFirstChestInit (this);
		setFirstState (state);
        UserHelperTransition transition = new UHTFirstChestInit(this);
        state.addTransition(transition);

        UserHelperTransition transition1 = new UHTFirstChestWithTreasure(this);
        state.addTransition(transition1);

        state = new UHSFirstChestArrowCaravan(this);
        transition.setNextState(state);

        transition = new UHTFirstChestClickInCaravan(this);
        state.addTransition(transition);

        state = new UHSFirstChestArrowInventoryButton(this);
        transition1.setNextState(state);
        transition.setNextState(state);

        transition = new UHTFirstChestFinish(this);
        state.addTransition(transition);

        base.init();
    }

    public override void finish()
    {
        // A null current state is taken as having passed the last transition. It is read before
        // base.finish runs, and only in that case is the flag saved.
        bool collected = _currentState == null;
        base.finish();
        if (collected)
            SaveSys.setString("CHEST_COLLECTED", "1", SaveSys.Mode.LocalGoogleCloud);
    }
}

/// <summary>
/// Caravan arrow state; it uses the world-space arrow.
/// </summary>
public class UHSFirstChestArrowCaravan : UserHelperState
{
    private GUIArrow _arrow;

    public UHSFirstChestArrowCaravan(UserHelperStateMachine stateMachine) : base(stateMachine)
    {

    }

    public override void init()
    {
        CaravanManager cManager = Singleton<DataPersistent>.Instance.getMainPlayer().getCaravanM();
        System.Collections.Generic.List<Caravan> caravans = cManager.getCaravans();
        if (caravans.Count > 0)
        {
            for (int i = 0; i < caravans.Count; i++)
            {
                // The first transition is taken as the caravan-click transition, which matches the
                // order in UHFirstChest.init. Each idle treasure caravan receives the arrow, so
                // with several caravans the last one found keeps it, 0.8 units above and bobbing
                // 1.5 units.
                if (caravans[i].isTreasureCaravan() && !caravans[i].isMoving())
                {
                    Vector3 posOffset = Vector3.up * 0.8f;
                    Vector3 movOffset = Vector3.up * 1.5f;
                    (getTransitions()[0] as UHTFirstChestClickInCaravan).setCaravan(caravans[i]);                   
                    _arrow = Singleton<BothGUIManager>.Instance.getOtherGUIByName(BothGUIManager.GUIElements.GUIArrowWorld).GetComponent<GUIArrow>();
                    _arrow.setPosition(caravans[i].transform.position + posOffset);
                    _arrow.setMovements(movOffset);
                    _arrow.startAnimation();
                }
            }
        }
    }

	public override void finish () {
        _arrow.finishAnimation();
	}
}

public class UHSFirstChestArrowInventoryButton : UserHelperState
{
    private GUIArrow _arrow;

    public UHSFirstChestArrowInventoryButton(UserHelperStateMachine stateMachine) : base(stateMachine)
    {

    }

    public override void init()
    {
        GameObject arrowInventoryButton = GameObject.Find("InventoryButton");
        Vector3 position = arrowInventoryButton.transform.position;
        RectTransform buttonRect = arrowInventoryButton.GetComponent<RectTransform>();
        // Places the screen arrow half the button's scaled width to the left of its position and
        // one scaled height above it. A 100 by 80 button at scale 0.5 shifts it 25 left and 40 up.
        position -= Vector3.right * buttonRect.lossyScale.x * (buttonRect.sizeDelta.x / 2);
        position += Vector3.up * buttonRect.lossyScale.y * buttonRect.sizeDelta.y;

        Vector3 motion = Vector3.up * 20;
        _arrow = Singleton<BothGUIManager>.Instance.getOtherGUIByName(BothGUIManager.GUIElements.GUIArrowScreen).GetComponent<GUIArrow>();
        _arrow.setPosition(position);
        _arrow.setMovements(motion);
        _arrow.startAnimation();
    }

	public override void finish () {
        _arrow.finishAnimation();
	}
}

/// <summary>
/// Empty start state; it only holds the two entry transitions.
/// </summary>
public class UHSFirstChestInit : UserHelperState
{
    public UHSFirstChestInit(UserHelperStateMachine stateMachine) : base(stateMachine)
    {

    }

    public override void init()
    {

    }

    public override void finish()
    {
    }
}

public class UHTFirstChestClickInCaravan : UserHelperTransition
{
    private Caravan _caravan;
    public UHTFirstChestClickInCaravan(UserHelperStateMachine stateMachine) : base(stateMachine)
    {

    }

    /// <summary>
    /// Fires once the caravan is gone or being removed; a destroyed caravan compares equal to null
    /// under Unity's equality.
    /// </summary>
    public override bool checkChangeState()
    {
        bool caravanDestroy = _caravan == null || _caravan.isBeingRemoved();
        return caravanDestroy;
    }

    public void setCaravan(Caravan caravan)
    {
        _caravan = caravan;
    }
}

public class UHTFirstChestFinish : UserHelperTransition
{
    public UHTFirstChestFinish(UserHelperStateMachine stateMachine) : base(stateMachine)
    {

    }

    public override bool checkChangeState()
    {
        // GameObject.Find returns only active objects, so an inactive dialog reads as not open.
        GameObject obj = GameObject.Find("ItemsDialog");
        if (obj != null)
        {
            return obj.GetComponent<GUIItemDialog>().isVisible();
        }
        return false;
    }
}

public class UHTFirstChestInit : UserHelperTransition
{
    public UHTFirstChestInit(UserHelperStateMachine stateMachine) : base(stateMachine)
    {

    }

    /// <summary>
    /// Same test as the caravan arrow state: any treasure caravan that is not moving.
    /// </summary>
    public override bool checkChangeState()
    {
        CaravanManager cManager = Singleton<DataPersistent>.Instance.getMainPlayer().getCaravanM();
        System.Collections.Generic.List<Caravan> caravans = cManager.getCaravans();
        if (caravans.Count > 0)
        {
            for (int i = 0; i < caravans.Count; i++)
            {
                if (caravans[i].isTreasureCaravan() && !caravans[i].isMoving())
                {
                    return true;
                }
            }
        }
        return false;
    }
}

public class UHTFirstChestWithTreasure : UserHelperTransition
{
    public UHTFirstChestWithTreasure(UserHelperStateMachine stateMachine) : base(stateMachine)
    {

    }

    /// <summary>
    /// Fires when any inventory item's model has ContainsItem set.
    /// </summary>
    public override bool checkChangeState()
    {
        System.Collections.Generic.List<Item> items = Singleton<DataPersistent>.Instance.getMainPlayer().getItemInventory().getAllItems();

        for (int i = 0; i < items.Count; i++)
        {
            if(items[i]._model.ContainsItem)
            {
                return true;
            }
        }
        return false;
    }
}
