/*
 * Replay end dialog whose disable step also has the GUI manager recheck open popups.
 */
using UnityEngine;

public class EndDialogReplay : EndDialog
{

	
	public EndDialogReplay()
	{

	}

	public override void updateData()
	{

	}

	protected override void onDisable()
    {
        base.onDisable();
		_GUIManager.checkSomePopUpOpen (this);
    }

}
