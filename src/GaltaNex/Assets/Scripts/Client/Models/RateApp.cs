// The "rate us" window, made on the fly when the player first gets quest 3 of chapter 1: after a short delay it asks for a rating on the store.
using UnityEngine;

public class RateApp
{
    public RateApp(float delaySec)
    {
        SingletonEntity<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), delaySec, show, delaySec);
    }

    private void show()
    {
        ModalPanel.Instance.ChoiceTwoButton(
            TextModel.findByNameAndReplaceLbs(TID.TID_RATE_US_DIALOG_HEADER),
            TextModel.findByNameAndReplaceLbs(TID.TID_RATE_US_DIALOG),
            TextModel.findByNameAndReplaceLbs(TID.TID_TEXT_YES),
            TextModel.findByNameAndReplaceLbs(TID.TID_TEXT_NO_WILL_NOT),
            openStore, null);
    }

    private void openStore()
    {
        Application.OpenURL(GameInfo.Instance.marketDir);
    }
}
