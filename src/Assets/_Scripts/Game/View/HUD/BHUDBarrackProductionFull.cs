/*
 * Decides whether the signal is visible again each time something relevant changes: selection,
 * upgrade start and finish, production start, finish or pause for this building, and changes to
 * the POBLATION resource. registerAllListeners hooks in only for barracks, through the
 * battle-map-loaded event. battleMapLoaded first removes earlier hooks and then adds them, so
 * repeated loads don't stack handlers. setSelected holds the rule and setShow applies it.
 * Listeners are removed in unRegisterAllListeners and on destroy, except while the game reloads or
 * quits.
 */
using UnityEngine;
using UnityEngine.UI;

// "Full" signal over a barrack: shown while its production is paused because the army camps are full.
public class BHUDBarrackProductionFull : BHUD
{
    /// <summary>
    /// The tint given to the Image in init.
    /// </summary>
    public Color _defaultColor = Color.white;

    public override void init()
    {
        base.init();
        // Starts hidden; the first check in battleMapLoaded decides whether to show it.
        hide();
        setPositionInMiddleTop();
        GetComponent<Image>().color = _defaultColor;
    }

    protected override void registerAllListeners()
    {
        SceneManager sm = Singleton<SceneManager>.Instance;
        // Only barracks hook up listeners; for any other building the signal stays hidden.
        if (_bmEntity.getCommonModel().getTID() == TID.TID_BUILDING_BARRACK)
        {
            // Unsubscribing before subscribing keeps a single handler if registration runs more
            // than once.
            sm.OnBattleMapSceneWasLoaded -= battleMapLoaded;
            sm.OnBattleMapSceneWasLoaded += battleMapLoaded;
            // In the village the setup runs at once, without waiting for the next load event.
            if (sm.isVillage())
            {
                battleMapLoaded();
            }
        }
    }

    private void battleMapLoaded()
    {
        // Clearing first means each call leaves exactly one set of these hooks.
        onRemoveListenersHandler();

        _bmEntity.getListenersInterface().addSelectedListener(new BuildingControllerListeners.SelectedListener(setSelected), 1);
        _bmEntity.getListenersInterface().addStartUpgradeListener(new BuildingControllerListeners.StartUpgradeListener(startUpgrade));
        _bmEntity.getListenersInterface().addFinishUpgradeListener(new BuildingControllerListeners.FinishUpgradeListener(finishUpgrade));

        UnitProductionManager upm = Singleton<UnitProductionManager>.Instance;
        upm.OnProductionStart += onProductionChanged;
        upm.OnProductionFinish += onProductionChanged;
        upm.OnProductionPaused += onProductionChanged;
        Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().addListener(EResource.POBLATION, onChangeInPoblation);

        // Applies the rule once with the current state, so the signal is right before any event
        // arrives.
        setSelected(_bmEntity.getController().isSelected());
    }

    private void onRemoveListenersHandler()
    {
        _bmEntity.getListenersInterface().removeSelectedListener(new BuildingControllerListeners.SelectedListener(setSelected));
        _bmEntity.getListenersInterface().removeStartUpgradeListener(new BuildingControllerListeners.StartUpgradeListener(startUpgrade));
        _bmEntity.getListenersInterface().removeFinishUpgradeListener(new BuildingControllerListeners.FinishUpgradeListener(finishUpgrade));

        UnitProductionManager upm = Singleton<UnitProductionManager>.Instance;
        // The null checks let removal run during teardown, when the singletons may already be
        // gone.
        if (upm != null)
        {
            upm.OnProductionStart -= onProductionChanged;
            upm.OnProductionFinish -= onProductionChanged;
            upm.OnProductionPaused -= onProductionChanged;
        }
        if (Singleton<DataPersistent>.Instance != null && Singleton<DataPersistent>.Instance.getMainPlayer() != null)
        {
            Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().removeListener(EResource.POBLATION, onChangeInPoblation);
        }
    }

    public override void unRegisterAllListeners()
    {
        base.unRegisterAllListeners();
        if (_bmEntity != null)
        {
            onRemoveListenersHandler();
        }
        Singleton<SceneManager>.Instance.OnBattleMapSceneWasLoaded -= battleMapLoaded;
    }

    /// <summary>
    /// Production events come for every building; only those carrying this barrack's ID are acted
    /// on.
    /// </summary>
    private void onProductionChanged(int buildingID, Productions.Production production)
    {
        if (buildingID == _bmEntity.getID())
        {
            setSelected(_bmEntity.getController().isSelected());
        }
    }

    /// <summary>
    /// A population change can make the resource full or not full, so the rule runs again; the two
    /// counts themselves are unused.
    /// </summary>
    private void onChangeInPoblation(int currentPoblation, int maxPoblation)
    {
        setSelected(_bmEntity.getController().isSelected());
    }

    /// <summary>
    /// Hidden at once; setSelected would also keep it hidden while isUpgrading is true.
    /// </summary>
    public void startUpgrade()
    {
        setShow(false);
    }

    public void finishUpgrade(bool ok)
    {
        setSelected(_bmEntity.getController().isSelected());
    }

    /// <summary>
    /// Hidden while the building is selected, upgrading or being created. Otherwise it shows only
    /// when this barrack has a production, that production is paused, and POBLATION is full. No
    /// production counts as not paused. Always returns true.
    /// </summary>
    public bool setSelected(bool selected)
    {
        if (selected || _bmEntity.getController().isUpgrading() || _bmEntity.getController().isCreating())
        {
            setShow(false);
            return true;
        }
        Productions.Production production = Singleton<UnitProductionManager>.Instance.getProduction(_bmEntity.getID());
        bool isPaused = production != null && production.isPaused();
        setShow(isPaused && Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().isFull(EResource.POBLATION));
        return true;
    }

    /// <summary>
    /// show runs only when the signal isn't already visible, while hide runs every time.
    /// </summary>
    public void setShow(bool showGraphic)
    {
        if (showGraphic)
        {
            if (!isVisible())
            {
                show();
            }
        }
        else
        {
            hide();
        }
    }

    /// <summary>
    /// While the game reloads or quits, neither the listeners are removed nor base.OnDestroy runs.
    /// </summary>
    protected override void OnDestroy()
    {
        if (GarnoVik.Loading.StartGameFlow.reLoading || GameApplication.quitting)
        {
            return;
        }
        unRegisterAllListeners();
        base.OnDestroy();
    }
}
