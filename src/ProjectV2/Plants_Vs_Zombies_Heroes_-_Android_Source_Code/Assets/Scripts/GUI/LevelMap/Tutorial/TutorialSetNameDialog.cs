/*
 * A dialog whose show and hide defer to GUIDialog. Its own work is in OnDestroy, which asks
 * GUIManager to recheck open pop-ups and then removes the dialog from its elements.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Rendering;
using System.Linq.Expressions;

public class TutorialSetNameDialog : GUIDialog
{

    //////////////////////////////////////////////////////////////////////////
    // FUNCTIONS  
    //////////////////////////////////////////////////////////////////////////
    public override void show(bool addToPopUpOpen = true)
    {
        base.show(addToPopUpOpen);
    }

    public override void hide()
    {
        base.hide();
    }

    void OnDestroy()
    {
       // we do not do this in restarts to not mess with system things
        if (GarnoVik.Loading.StartGameFlow.reLoading || GameApplication.quitting)
            return;
        // The pop-up check runs before the element is removed from the manager.
        Singleton<GUIManager>.Instance.checkSomePopUpOpen(this);
        Singleton<GUIManager>.Instance.removeGUIElement(this);
    }
}
