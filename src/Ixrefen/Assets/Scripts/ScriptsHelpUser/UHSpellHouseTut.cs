/*
 * Builds the spell house tutorial graph. The arrow starts on the building and moves to the
 * building's button once the building is selected, going back if it is unselected. When the spell
 * dialog opens, the drag hand is shown. From the drag hand, a closed dialog returns to the button
 * arrow. Full mana with spells equipped has no next state, so it ends the tutorial. Otherwise
 * equipped spells lead to the recharge step, which ends on recharge or returns when the dialog
 * closes.
 */
using UnityEngine;

public class UHSpellHouseTut : UserHelperStateMachine
{
    public UHSpellHouseTut()
        : base()
    {
        UserHelperState first = new UHSpellHouseArrowOnBuilding(this);
        UserHelperState current;

        UserHelperTransition transition2;

        UserHelperTransition transition1 = new UHTSpellHouseSelected(this);
        this._currentState = first;
        first.addTransition(transition1);

        UserHelperState state1 = new UHSpellHouseArrowOnButton(this);

        transition1.setNextState(state1);

        transition1 = new UHTSpellHouseUnSelected(this);
        transition1.setNextState(first);
        state1.addTransition(transition1);

        transition1 = new UHTSpellHouseDialogOpen(this);
        state1.addTransition(transition1);

        current = new UHSpellHouseDragHand(this);
        transition1.setNextState(current);

        transition1 = new UHTSpellHouseDialogClosed(this);
        // This dialog-closed transition is kept so the recharge step below can share it.
        transition2 = transition1;
        current.addTransition(transition1);

        transition1.setNextState(state1);

        // Added before the equipped transition, so it wins when both hold, because the machine
        // takes the first true one.
        transition1 = new UHTSpellHouseSpellsEquippedCannotRecharge(this);
        current.addTransition(transition1);

        transition1 = new UHTSpellHouseSpellsEquipped(this);
        current.addTransition(transition1);

        current = new UHSpellHouseRechargeMana(this);
        transition1.setNextState(current);

        current.addTransition(transition2);

        transition1 = new UHTSpellHouseManaRecharged(this);
        current.addTransition(transition1);
    }
}
