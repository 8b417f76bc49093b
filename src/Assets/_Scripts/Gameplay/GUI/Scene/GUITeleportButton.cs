/*
 * Teleport button shown only while the main player's teleport is active. Each main-player load
 * swaps the subscription to the new teleport's state changes, and each state change reruns
 * sceneLoaded. A click opens a two-button confirmation. Its accept callback teleports only if
 * ActionConstraints allows it, using the teleport kept from the last load.
 */
using UnityEngine;
using GarnoVik.Loading;

public class GUITeleportButton : GUISceneActivation
{
    /// <summary>
    /// Set on each main-player load and used by confirmTeleport and OnDestroy.
    /// </summary>
    private Teleport teleport;

    protected override void Awake()
    {
        base.Awake();
        Singleton<DataPersistent>.Instance.OnPlayerWasLoaded += onPlayerLoad;
    }

    public override void sceneLoaded()
    {
        base.sceneLoaded();
        if (this.gameObject.activeSelf)
        {
            // Only checked when the base left the button active, so an inactive teleport can hide
            // it but never show it.
            this.gameObject.SetActive(Singleton<DataPersistent>.Instance.getMainPlayer().getTeleport().isActive());
        }
    }

    public void onClick()
    {
        Player player = Singleton<DataPersistent>.Instance.getMainPlayer();
        // This local shadows the field; confirmTeleport still uses the field set at player load.
        Teleport teleport = player.getTeleport();

        GUIConfirmationDialogInfo _info = new GUIConfirmationDialogInfo();
        _info.headerText = TID.TID_CONFIRMATION_TELEPORT_HEADER;
        _info.mainText = TID.TID_CONFIRMATION_TELEPORT;
        _info.oneButton = false;
        _info.acceptMethod += confirmTeleport;

        Singleton<BothGUIManager>.Instance.showConfirmationDialog(_info);     
    }

    private void confirmTeleport()
    {
        if (ActionConstraints.checkCanTeleport(teleport))
        {
            teleport.teleport();
        }
    }

    private void onPlayerLoad(Player p, bool mainP)
    {
        if (mainP)
        {
            // Unhooks the previous player's teleport before switching, so old state changes stop
            // refreshing the button.
            if (teleport != null)
            {
                teleport.OnStateChanged -= handleOnStateChanged;
            }

            teleport = p.getTeleport();
            teleport.OnStateChanged += handleOnStateChanged;
        }
    }

    private void handleOnStateChanged(bool active)
    {
        // A state change reruns the full visibility check.
        sceneLoaded();
    }

    protected override void OnDestroy()
    {
        if (StartGameFlow.reLoading || GameApplication.quitting)
        {
            return;
        }
        
        base.OnDestroy();
        Singleton<DataPersistent>.Instance.OnPlayerWasLoaded -= onPlayerLoad;
        teleport.OnStateChanged -= handleOnStateChanged;
    }
}
