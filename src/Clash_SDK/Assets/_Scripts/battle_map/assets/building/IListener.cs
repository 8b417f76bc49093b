// The listener registry of an entity's controller, as entities see it.
public interface IListener
{
    /// <summary>
    /// Listeners of this type are called with the new value each time the controller's setCanBuild
    /// runs, even when the value has not changed.
    /// </summary>
    void addCanBuildListener(BuildingControllerListeners.CanBuildListener newListener, int priority = 1);

    void removeCanBuildListener(BuildingControllerListeners.CanBuildListener listener);

    /// <summary>
    /// The listeners' result is what the controller's setSelected returns.
    /// </summary>
    void addSelectedListener(BuildingControllerListeners.SelectedListener newListener, int priority = 1);

    void removeSelectedListener(BuildingControllerListeners.SelectedListener listener);

    void addStartUpgradeListener(BuildingControllerListeners.StartUpgradeListener newListener);

    void removeStartUpgradeListener(BuildingControllerListeners.StartUpgradeListener listener);

    /// <summary>
    /// Finish-upgrade listeners get true when the work completes and false when it is cancelled.
    /// </summary>
    void addFinishUpgradeListener(BuildingControllerListeners.FinishUpgradeListener newListener);

    void removeFinishUpgradeListener(BuildingControllerListeners.FinishUpgradeListener listener);

    void addBuildingLeftInARightPositionListener(BuildingControllerListeners.BuildingLeftInARightPosition newListener, int priority = 1);

    void removeBuildingLeftInARightPositionListener(BuildingControllerListeners.BuildingLeftInARightPosition listener);

    void addStartRemoveListener(BuildingControllerListeners.StartRemoveListener newListener);

    void removeStartRemoveListener(BuildingControllerListeners.StartRemoveListener listener);

    /// <summary>
    /// Finish-remove listeners run only for a completed removal, before the entity is destroyed; a
    /// cancelled clearing calls none.
    /// </summary>
    void addFinishRemoveListener(BuildingControllerListeners.FinishRemoveListener listener);

    void removeFinishRemoveListener(BuildingControllerListeners.FinishRemoveListener listener);
}
