/*
 * Tracks one map entity's selection, build permission and timed-work flags, and runs its upgrade
 * and removal jobs. A begin call adds a duration from the entity's model to the global time
 * planner's current time, then hands that completion time to the matching continue call. The
 * continue call sets the flags, creates a BarHelper holding the completion callback, puts a
 * builder to work and fires the start listeners. Update then advances the BarHelper each frame.
 * Finishing, cancelling or finishing now clears the BarHelper, releases the builder and notifies
 * listeners. Cancels and finish-now also send a command to the server.
 */
using GarnoVik.Game;
using UnityEngine;

// Per-entity village state: selection, placement, and the timed upgrade/removal jobs with their listeners.
public class BattleMapEntityController : MonoBehaviour
{
    private BattleMapGameEntity entity;
    private BuildingControllerListeners listeners;
    private BarHelper barHelper;
    private RangeController attackRangeRef;

    private bool selected;
    private bool creating;
    private bool preCreating;
    private bool upgrading;
    private bool removing;
    private bool buildable = true;

    private void Awake()
    {
        // Made in Awake so that other components can register listeners before init runs.
        listeners = new BuildingControllerListeners(this);
    }

    public void init()
    {
        // entity stays null until this lookup on the same object, so init must come before any job
        // or query call.
        entity = GetComponent<BattleMapGameEntity>();
        // Keeps the registry made in Awake, so registrations made before init survive; a new one
        // is made only if none exists.
        listeners = listeners ?? new BuildingControllerListeners(this);
        // Dropping the BarHelper abandons any running job: Update no longer advances it and its
        // completion callback cannot fire.
        barHelper = null;
        selected = creating = preCreating = upgrading = removing = false;
        buildable = true;
    }

    private void Update()
    {
        // Runs only while a job is active; the callback given to the BarHelper is what ends the
        // job.
        if (barHelper != null)
        {
            barHelper.update(Time.deltaTime);
        }
    }

    public BattleMapGameEntity getBattleMapGameEntity()
    {
        return entity;
    }

    public BuildingControllerListeners getListeners()
    {
        return listeners;
    }

    public BarHelper getBarHelper()
    {
        return barHelper;
    }

    public RangeController getAttackRangeRef()
    {
        return attackRangeRef;
    }

    public void setAttackRangeRef(RangeController range)
    {
        attackRangeRef = range;
    }

    public bool isSelected()
    {
        return selected;
    }

    public bool setSelected(bool selected, int priority = 0)
    {
        // The flag is set before the listeners run, so they see the new state through isSelected;
        // the listeners' result is returned.
        this.selected = selected;
        return listeners.executeSelectedListeners(selected);
    }

    public bool canBuild()
    {
        return buildable;
    }

    public void setCanBuild(bool canBuild, int priority = 0)
    {
        buildable = canBuild;
        listeners.executeCanBuildListeners(canBuild);
    }

    public bool isCreating()
    {
        return creating;
    }

    public void setCreating(bool creating)
    {
        this.creating = creating;
    }

    public bool isPreCreating()
    {
        return preCreating;
    }

    public void setPreCreating(bool preCreating)
    {
        this.preCreating = preCreating;
    }

    public bool isUpgrading()
    {
        return upgrading;
    }

    public void setUpgrading(bool upgrading)
    {
        this.upgrading = upgrading;
    }

    public bool isRemoving()
    {
        return removing;
    }

    public void beginUpgrade(bool creating)
    {
        // Example: nowSec() at 1000 and a 60 s job give a completion time of 1060.
        continueToUpgrade(SingletonEntity<GlobalTimePlanner>.Instance.nowSec() + upgradeSec(creating), creating);
    }

    // A new building takes its own level's time; an upgrade takes the next level's.
    private int upgradeSec(bool creating)
    {
        return creating ? entity.getCommonModel().getTotalUpgradeInSec() : entity.getCommonModel().getNextLevel().getTotalUpgradeInSec();
    }

    // The village's builders: one works on each upgrading entity of the main player's village.
    private void builder(bool toWork)
    {
        // Outside the village scene no builder is sent or recalled.
        if (Singleton<SceneManager>.Instance.isVillage())
        {
            WorkersManager workers = Singleton<BuildingManager>.Instance.getWorkersManager();
            if (toWork) workers.sentBuilderToWork(entity); else workers.stopBuilderFromWork(entity);
        }
    }

    /// <summary>
    /// Takes an absolute completion time, so a job can resume with part of its time already spent;
    /// the BarHelper also gets the full job length.
    /// </summary>
    public void continueToUpgrade(double completeTimeSec, bool startToConstruct)
    {
        upgrading = true;
        creating = startToConstruct;
        barHelper = new BarHelper(finishUpgrade, completeTimeSec, upgradeSec(startToConstruct));
        barHelper.setCreating(startToConstruct);
        builder(true);
        listeners.executeStartUpgradeListener();
    }

    // The player stops the work: an upgrade keeps its level, a building not yet built is taken down.
    public void cancelUpgrade()
    {
        // Does nothing when no upgrade runs, so a repeated cancel sends no second command.
        if (!upgrading)
        {
            return;
        }
        // Read before it is cleared, because it decides both the command's entity argument and
        // whether the entity is destroyed.
        bool wasCreating = creating;
        barHelper = null;
        upgrading = false;
        creating = false;
        builder(false);
        // Listeners get false: the work ended without completing.
        listeners.executeFinishUpgradeListener(false);
        // A building still under construction is sent with a null entity and then destroyed; an
        // upgrade sends its entity, which stays.
        Client.sendCmd(CMD.CancelConstruction, wasCreating ? null : entity, entity.getID().ToString());
        if (wasCreating)
        {
            Singleton<BuildingManager>.Instance.destroyEntity(entity);
        }
    }

    private void finishUpgrade()
    {
        // A new building is already at its level, matching upgradeSec, so only an upgrade raises
        // it.
        if (!creating)
        {
            // Runs before the experience grant below, so the model read there is the level just
            // reached.
            entity.entityLevelUp();
        }
        builder(false);
        barHelper = null;
        upgrading = false;
        creating = false;
        // The built level's experience, as the upgrade dialog shows it and the load grants it for upgrades done away.
        if (Singleton<SceneManager>.Instance.isVillage())
        {
            Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().modifyCurrentValue(EResource.EXPERIENCE, entity.getCommonModel().getConstructionXP(), entity);
        }
        // Listeners run last, after the flags are cleared, so they see the entity idle.
        listeners.executeFinishUpgradeListener(true);
    }

    public void beginRemove()
    {
        // Example: a 30 s removal started at 500 completes at 530.
        int totalSec = entity.getCommonModel().getTotalRemoveInSec();
        continueToRemove(SingletonEntity<GlobalTimePlanner>.Instance.nowSec() + totalSec);
    }

    // Clearing an obstacle takes a builder, as the building manager asks for a free one before it starts.
    public void continueToRemove(double completeTimeSec)
    {
        removing = true;
        barHelper = new BarHelper(finishRemove, completeTimeSec, entity.getCommonModel().getTotalRemoveInSec());
        builder(true);
        listeners.executeStartRemoveListener();
    }

    public void cancelRemove()
    {
        // Runs whether or not a removal is active, always sends CancelClearing and fires no
        // finish-remove listener.
        barHelper = null;
        removing = false;
        builder(false);
        Client.sendCmd(CMD.CancelClearing, entity, entity.getID().ToString());
    }

    // The obstacle is cleared: it leaves the village.
    private void finishRemove()
    {
        barHelper = null;
        removing = false;
        builder(false);
        // Listeners run before the entity is destroyed, while it still exists.
        listeners.executeFinishRemoveListener();
        Singleton<BuildingManager>.Instance.destroyEntity(entity);
    }

    // Finished now for gems (the caller has taken them); the server is told which work ended.
    public void finishNow()
    {
        if (barHelper != null)
        {
            // Chosen before the job completes, because completing a removal clears the removing
            // flag.
            CMD finished = removing ? CMD.FinishNowClearing : CMD.FinishNowBuilding;
            barHelper.finishNow();
            // Moving the completion time to now and updating with zero time makes the BarHelper
            // reach its end at once and run the completion callback.
            barHelper.setCompleteTimeSec(SingletonEntity<GlobalTimePlanner>.Instance.nowSec());
            barHelper.update(0f);
            // Only a finished building is sent with its entity; a finished clearing sends null,
            // since finishRemove has destroyed the entity.
            Client.sendCmd(finished, finished == CMD.FinishNowBuilding ? entity : null, entity.getID().ToString());
        }
    }

    public float getRemainingTime()
    {
        // Zero when no job runs, which prices the gem cost for zero time.
        return barHelper != null ? barHelper.getRemainingTime() : 0f;
    }

    public int getCostToFinishNow()
    {
        return Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().gemsForTime(getRemainingTime());
    }

    public void finishLoadFromServer()
    {
        listeners.executeFinishLoadListener(true);
    }

    public void destroy()
    {
        selected = false;
        // Dropped before the entity is destroyed, so no job callback can run on it.
        barHelper = null;
        if (entity != null)
        {
            entity.destroy();
        }
        Destroy(gameObject);
    }
}
