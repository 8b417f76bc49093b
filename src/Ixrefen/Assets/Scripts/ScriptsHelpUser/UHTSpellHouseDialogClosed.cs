/*
 * Transition that fires while the spell dialog is not visible; the dialog is looked up from
 * GUIManager on the first check and cached.
 */
using UnityEngine;

public class UHTSpellHouseDialogClosed : UserHelperTransition
{
    private GUIElement _spellHouseDialog;

    public UHTSpellHouseDialogClosed(UserHelperStateMachine stateMachine)
        : base(stateMachine)
    {
    }

    public override bool checkChangeState()
    {
        if (_spellHouseDialog == null)
        {
            _spellHouseDialog = Singleton<GUIManager>.Instance.getGUIElementyByName(GUIManager.Dialogs.SpellDialog);
        }

        return !_spellHouseDialog.isVisible();
    }
}
