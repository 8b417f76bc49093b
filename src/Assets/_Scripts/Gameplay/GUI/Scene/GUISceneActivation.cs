/*
 * Shows a GameObject only in the scenes listed in the inspector, and the subclasses below add
 * further conditions. Awake hooks sceneLoaded to three scene-load events. sceneLoaded does nothing
 * during the tutorial; otherwise it sets the active state from showInCurrentScene. Each subclass
 * calls the base first and then only hides further on its own condition: the battle log needs
 * saved replays, the mana counter needs a spell house, and the stones counter needs a positive
 * stone capacity. The mana and stones counters can also show themselves later from building or
 * resource events.
 */
using UnityEngine;
using System.Collections.Generic;

public class GUISceneActivation : MonoBehaviour
{
    /// <summary>
    /// Open modes in which the object is shown.
    /// </summary>
    public List<EScene> _whereActive;
    /// <summary>
    /// Consulted only when the open mode is Scout and the scene is the quest-guy scene; it then
    /// replaces the list check.
    /// </summary>
    public bool inQuest;

    virtual protected void Awake()
    {
        Singleton<SceneManager>.Instance.OnBattleMapSceneWasLoaded += sceneLoaded;
        Singleton<SceneManager>.Instance.OnMapSceneWasLoaded += sceneLoaded;
        Singleton<SceneManager>.Instance.OnQuestGuySceneWasLoaded += sceneLoaded;
    }

    virtual public void sceneLoaded()
    {
        // During the tutorial the current active state is left as it is.
        if (Singleton<GameInfo>.Instance.playingTutorial)
        {
            return;
        }

        this.gameObject.SetActive(showInCurrentScene());
    }

    virtual protected bool showInCurrentScene()
    {
        bool show = false;
        EScene escene = Singleton<SceneManager>.Instance.getCurScene().getOpenMode();
        // Scout mode shares one EScene value, so the quest-guy case is split out by asking the
        // scene manager.
        if (escene == EScene.Scout)
        {
            if (Singleton<SceneManager>.Instance.isQuestGuy())
            {
                show = inQuest;
            }
            else
            {
                show = _whereActive.Contains(escene);
            }
        }
        else
        {
            show = _whereActive.Contains(escene);
        }

        return show;
    }

    virtual protected void OnDestroy()
    {
        // During a reload or quit the scene events are left subscribed.
        if (GarnoVik.Loading.StartGameFlow.reLoading || GameApplication.quitting)
        {
            return;
        }
        
        Singleton<SceneManager>.Instance.OnBattleMapSceneWasLoaded -= sceneLoaded;
        Singleton<SceneManager>.Instance.OnMapSceneWasLoaded -= sceneLoaded;
        Singleton<SceneManager>.Instance.OnQuestGuySceneWasLoaded -= sceneLoaded;
    }
}

/// <summary>
/// battle log activator
/// </summary>
public class GUISceneActivationBattleLog : GUISceneActivation
{
    protected override void Awake()
    {
        base.Awake();
    }

    override public void sceneLoaded()
    {
        base.sceneLoaded();
        // Replays are only checked when the base left the object active, so this step can hide it
        // but never show it.
        if (this.gameObject.activeSelf)
        {
            bool show = Singleton<DataPersistent>.Instance.getMainPlayer().getReplaySys().getReplays().Count > 0;
            if (!show)
            {
                this.gameObject.SetActive(show);
            }
        }
    }
}

/// <summary>
/// mana counter activator
/// </summary>
public class GUISceneActivationManaCounter : GUISceneActivation
{
    protected override void Awake()
    {
        base.Awake();
        // A static event, so every spawned building is reported here, including those spawned
        // before the scene check runs.
        BattleMapGameEntity.BuildingSpawnEvent += onBuildingSpawn;
    }

    override public void sceneLoaded()
    {
        base.sceneLoaded();
        if (this.gameObject.activeSelf)
        {
            // The counter is hidden while the battle map has no spell house.
            IList<Building> buildings = Singleton<BattleMap>.Instance.getAllBuidingsByType(TID.TID_BUILDING_SPELL_HOUSE);
            this.gameObject.SetActive(buildings.Count > 0);
        }
    }

    void onBuildingSpawn(Building building)
    {
        // Waits for the spell house's build or upgrade to finish before showing the counter.
        if (building.getCommonModel().getTID() == TID.TID_BUILDING_SPELL_HOUSE)
        {
            building.getController().getListeners().addFinishUpgradeListener(onFinishBuildSpellHouse);
        }
    }

    void onFinishBuildSpellHouse(bool finishOk)
    {
        // finishOk is not checked; any finish shows the counter. It then listens on the first
        // spell house found and stops listening for new spawns.
        if (!this.gameObject.activeSelf)
        {
            this.gameObject.SetActive(true);
        }
        Building spellHouse = Singleton<BattleMap>.Instance.getAllBuidingsByType(TID.TID_BUILDING_SPELL_HOUSE)[0];
        spellHouse.getController().getListeners().addFinishUpgradeListener(onFinishBuildSpellHouse);

        BattleMapGameEntity.BuildingSpawnEvent -= onBuildingSpawn;
    }
}

/// <summary>
/// stones counter activator
/// </summary>
public class GUISceneActivationStonesCounter : GUISceneActivation
{
    protected override void Awake()
    {
        base.Awake();
        // Stone listening is set up only outside attack scenes; remove-then-add keeps a single
        // subscription.
        if (!Singleton<SceneManager>.Instance.isAttack())
        {
            Singleton<DataPersistent>.Instance.OnPlayerWasLoaded -= onPlayerLoaded;
            Singleton<DataPersistent>.Instance.OnPlayerWasLoaded += onPlayerLoaded;
        }
    }

    private void onPlayerLoaded(Player p, bool mainP)
    {
        // Listens only while the stone capacity is zero, so the counter can appear as soon as
        // capacity becomes positive.
        if (mainP && Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().getMaxValue(EResource.STONES) <= 0)
        {
            p.getResourceM().removeListener(EResource.STONES, onChangeInStones);
            p.getResourceM().addListener(EResource.STONES, onChangeInStones);
        }
    }

    override public void sceneLoaded()
    {
        base.sceneLoaded();
        
        if (this.gameObject.activeSelf)
        {
            // The counter is visible only when the stone capacity is above zero.
            bool show = Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().getMaxValue(EResource.STONES) > 0;
            this.gameObject.SetActive(show);
        }
    }

    void onChangeInStones(int currentValue, int maxValue)
    {
        bool show = maxValue > 0;

        // Uses Unity's null check, so a callback that arrives after destruction does nothing.
        if (this.gameObject != null)
        {
            this.gameObject.SetActive(show);
        }
    }

    /// <summary>
    /// Removes the stone listener only when both the persistent data and the main player still
    /// exist, then runs the base unsubscription.
    /// </summary>
    void OnDestroy()
    {
        if (Singleton<DataPersistent>.Instance != null && Singleton<DataPersistent>.Instance.getMainPlayer() != null)
        {
            Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().removeListener(EResource.STONES, onChangeInStones);
        }
        base.OnDestroy();
    }
}
