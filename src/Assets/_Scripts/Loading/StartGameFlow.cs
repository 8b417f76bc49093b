/*
 * Runs game startup as a graph of Task objects. StartGameFlow builds the tasks and their
 * dependencies when it starts. Its Update then polls the pending tasks each frame, moving each one
 * from NotStarted through Doing and ReadyToComplete to Completed, and halting the whole flow on
 * Fail. Each Task subclass sets its own state: inside execute, from a coroutine run on the
 * StartGameFlow instance, or from a Client or Google SDK callback. Several failures show a modal
 * whose button calls reload, which resets shared static state, unloads the known scenes and loads
 * Z.LogoScene.
 */
using GarnoVik.Game;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace GarnoVik.Loading {
    /// <summary>
    /// Singleton component that owns the startup task list. Update only runs while the component is
    /// enabled: prepareForLoad switches it on, and it switches itself off when the last task
    /// completes or one fails.
    /// </summary>
    public class StartGameFlow : Singleton<StartGameFlow> {

        /// <summary>
        /// Set by DownloadPlayerGSTask when its server command returns, so other code can read that
        /// response here.
        /// </summary>
        public GarnoVik.Game.ClientAction clientAction;

        public delegate void TaskChanged( Task state );
        public event TaskChanged OnTaskCompleted;
        public event TaskChanged OnTaskStarted;
        /// <summary>
        /// Despite these parameter names, Update passes the done count first and the total second.
        /// </summary>
        public delegate void TaskCountChanged( short tasksTodoCount, short tasksDoneCount );
        public event TaskCountChanged OnTaskCountChanged;

        /// <summary>
        /// Read by CheckPlayTutorialTask. When false, a tutorial that is needed is skipped and
        /// stored as finished.
        /// </summary>
        public bool _playTutorialIfNecesary = true;
        /// <summary>
        /// Holds only pending tasks; Update removes each one once it is counted as completed. The
        /// 15 is only the starting capacity.
        /// </summary>
        IList<Task> tasks = new List<Task>( 15 );

        /// <summary>
        /// Fixed when prepareForLoad builds the list; addTask does not change it.
        /// </summary>
        short totalTasksToDoCount;
        short taskDoneCount;

        System.Diagnostics.Stopwatch stopwatch = new System.Diagnostics.Stopwatch();

        /// <summary>
        /// Public static flag, true while clearAndReload runs and cleared again when a run
        /// finishes.
        /// </summary>
        public static bool reLoading;

        public GameObject logoAndLoadingScreenCamera;

        /// <summary>
        /// Activated when the flow ends, whether every task completed or one failed.
        /// </summary>
        public GameObject eventSystemGo;
        /// <summary>
        /// Read by SignUpTask and SaveCretentialsToGoogleCloudTask to choose between the sign-up
        /// and the login path.
        /// </summary>
        public bool hasToSignUp = false;

        public string bmVersion;
        public bool downloadBigMapTmpls;

        bool reqCancel;

        void Start() {
            prepareForLoad();
        }

        /// <summary>
        /// Builds the task graph for the current situation and starts polling it. The graph depends
        /// on two inputs: whether the Client already holds credentials and whether the tutorial
        /// still has to be played.
        /// </summary>
        void prepareForLoad() {

            // The tutorial branch is decided once, from the locally stored step. This
            // CheckPlayTutorialTask has no dependencies and is only used for the read; it is never
            // added to the list.
            var needToPlayTutorial = new CheckPlayTutorialTask().needToPlayTutorial();

            tasks.Clear();

            var loadLoadingSceneTask = new LoadLoadingSceneTask();
            // The Google credentials load and the CSV load both wait for the loading scene, and
            // the server status waits for the CSV data.
            var loadGoogleCredentials = new LoadGoogleCredentials( loadLoadingSceneTask );

            var loadCSVAssetsTask = new LoadCSVAssetsTask( loadLoadingSceneTask );

            var getServerStatusTask = new GetServerStatusTask( loadCSVAssetsTask );

            Task loginTask = null;

            // With stored credentials, login waits for the Google account choice and the server
            // status. Otherwise login follows the chain decide, sign up, save credentials. Sign-up
            // also waits for the server status.
            if( Client.hasCredentials() ) {
                var googleClientChoiceCredentialsTask = new GoogleClientChoiceCredentialsTask( loadGoogleCredentials );
                tasks.Add( googleClientChoiceCredentialsTask );
                loginTask = new LoginTask( googleClientChoiceCredentialsTask, getServerStatusTask );
            } else {
                var decideToSignUpOrLogingTask = new DecideToSignUpOrLogingTask( loadGoogleCredentials );
                var signUp = new SignUpTask( getServerStatusTask, decideToSignUpOrLogingTask );
                var savingCredentialsToGoogle = new SaveCretentialsToGoogleCloudTask( signUp );
                loginTask = new LoginTask( savingCredentialsToGoogle );
                tasks.Add( decideToSignUpOrLogingTask );
                tasks.Add( savingCredentialsToGoogle );
                tasks.Add( signUp );
            }

            // Assets load after the CSV data, and scenes load after the assets. PostDebugTask then
            // waits for the scenes.
            var loadAssetsTask = new LoadAssetsTask( loadCSVAssetsTask );
            var loadScenesTask = new LoadScenesTask( loadAssetsTask );      
            tasks.Add( new PostDebugTask( loadScenesTask ) );

            // The big-map template download, the socket connection and the player game state all
            // wait for LoadScenesTask. The game state also waits for login and for the template
            // download.
            var downloadBigMapTmplTask = new DownloadBigMapTmplTask( getServerStatusTask, loadScenesTask );
            var socketConnectionTask = new ConnectSocketTask( loginTask, loadScenesTask );
            var loadPlayerGSTask = new LoadPlayerGSTask( loginTask, loadScenesTask, downloadBigMapTmplTask ); 

            // Both branches end with UnLoadLoadingSceneTask. In the tutorial case it waits through
            // CheckPlayTutorialTask. Otherwise it waits directly on the moves download, the node
            // update and the player state.
            if( needToPlayTutorial ) {
                var checkPlayTutoralTask = new CheckPlayTutorialTask( socketConnectionTask, loadPlayerGSTask );
                var unLoadLoadingSceneTask = new UnLoadLoadingSceneTask( checkPlayTutoralTask );
                tasks.Add( checkPlayTutoralTask );
                tasks.Add( unLoadLoadingSceneTask );
            } else {                                                        
                var downLoadMovesTask = new DownLoadMovesTask(socketConnectionTask, loadPlayerGSTask);
                var updateNodeProps = new UpdateNodeProps( socketConnectionTask, loadPlayerGSTask );
                var unloadLoadingSceneTask = new UnLoadLoadingSceneTask( updateNodeProps, downLoadMovesTask, loadPlayerGSTask );
                tasks.Add( downLoadMovesTask );
                tasks.Add( updateNodeProps );
                tasks.Add( unloadLoadingSceneTask );
            }

            // These ten tasks are added on every path. Every dependency used above ends up in the
            // list, which matters because Update only advances tasks that are listed.
            tasks.Add( loadPlayerGSTask );
            tasks.Add( loadCSVAssetsTask );
            tasks.Add( loadAssetsTask );
            tasks.Add(getServerStatusTask);
            tasks.Add( downloadBigMapTmplTask );
            tasks.Add( loadLoadingSceneTask );
            tasks.Add( loadScenesTask );
            tasks.Add( loadGoogleCredentials );
            tasks.Add( loginTask );
            tasks.Add( socketConnectionTask );

            taskDoneCount = 0;
            // The total ranges from 14 to 17. With stored credentials (1 task) and the tutorial (2
            // tasks): 1 + 2 + PostDebugTask + 10 = 14. With no credentials (3 tasks) and no
            // tutorial (3 tasks): 3 + 3 + 1 + 10 = 17.
            totalTasksToDoCount = (short)tasks.Count;

            // Both the end-of-run path and the failure path disable the component, so enabling it
            // here is what starts the polling.
            enabled = true;
        }
        int frameCount = 0;

        /// <summary>
        /// Applies at most one step per pending task per frame: start it, finish it, count and drop
        /// it, or halt everything. Tasks in Doing are left alone; their callbacks or coroutines
        /// move them on. A task that becomes ready inside execute still needs two more frames, one
        /// for executeComplete and one to be removed.
        /// </summary>
        void Update() {

            frameCount++;
            int taskToDoCount = tasks.Count;
            // Walking from the end lets RemoveAt drop the current entry without shifting the
            // entries still to visit.
            while (taskToDoCount-- > 0) {
                Task task = tasks[taskToDoCount];

                // A task that is NotStarted but still waiting on a dependency matches none of the
                // branches and is skipped this frame.
                if (task.canExecute()) {
                    task.execute();
                    if (OnTaskStarted != null) OnTaskStarted(task);

                } else if (task.isReadyToComplete()) {
                    task.executeComplete();

                } else if (task.isCompleted()) {
                    // Adding to a short yields an int, hence the cast back. The count is raised
                    // before the comparison, so with a total of 14 the fourteenth removal makes 14
                    // >= 14 true.
                    bool allTasksAreCompleted = (taskDoneCount = (short)(taskDoneCount + 1)) >= totalTasksToDoCount;
                    if (OnTaskCompleted != null) {
                        OnTaskCompleted(task);
                    }

                    if (OnTaskCountChanged != null) {
                        OnTaskCountChanged(taskDoneCount, totalTasksToDoCount);
                    }

                    tasks.RemoveAt(taskToDoCount);
                    if (allTasksAreCompleted) {
                        reLoading = false;
                        enabled = false;
                        var eventSystemIsActive = eventSystemGo.activeSelf;
                        eventSystemGo.SetActive(true); //UI Button might be pressed when StartGameFlow is Loading
                    }
                } else if (task.isFail()) {
                    // This also stops the coroutines that tasks started through this component:
                    // timeouts, progress trackers and scene loads. The break skips the remaining
                    // tasks this frame, and disabling the component stops later frames.
                    StopAllCoroutines();
                    enabled = false;
                    eventSystemGo.SetActive(true);
                    break; //Si falla no seguimos
                }

            }

        }




        /// <summary>
        /// The added task is counted as done when removed, but the total set by prepareForLoad does
        /// not include it.
        /// </summary>
        public void addTask(Task task) {
            tasks.Add(task);
        }


        //
        // Progress Data
        //
        public short getTotalTasksToDoCount() {
            return totalTasksToDoCount;
        }

        public short getTaskDoneCount() {
            return taskDoneCount;
        }


        /// <summary>
        /// The task failure dialogs call this from their button to restart startup from the logo
        /// scene.
        /// </summary>
        public void reload() {
            StartCoroutine(clearAndReload());
        }

        /// <summary>
        /// Clears battle state, pools and IDs, then unloads every listed scene that is loaded.
        /// After one frame it loads Z.LogoScene in single mode, which replaces all loaded scenes.
        /// </summary>
        IEnumerator clearAndReload() {
            reLoading = true;
            BattleController.BATTLE_STARTED = false;
            BattleMapGameEntity.resetListeners();

            PoolSystem.clear();
            AdminID.resetNextValidID();

            // The batch update is only cleared when an instance is returned.
            if( Singleton<BattleBatchUpdate>.Instance != null ) {
                Singleton<BattleBatchUpdate>.Instance.clear();
            }

            string[] scenes = { "LoadingScene", "PostDebugScene", "PreDebugScene", "BattleMapScene", "BigMapScene", "QuestGuyScene", "StartScene", "TutorialScene", "VillageScene", "ReplayScene", "AttackScene" };
            for (int i = 0; i < scenes.Length; i++) {
                UnityEngine.SceneManagement.Scene s = UnityEngine.SceneManagement.SceneManager.GetSceneByName(scenes[i]);
                // For a name that is not loaded, GetSceneByName gives a scene whose isLoaded is
                // false, so that name is skipped.
                if (s.isLoaded) UnityEngine.SceneManagement.SceneManager.UnloadScene(scenes[i]);
            }
            // reLoading stays true through this frame and is false by the time the logo scene load
            // is issued.
            yield return null;
            reLoading = false;
            UnityEngine.SceneManagement.SceneManager.LoadScene("Z.LogoScene");
        }

        /// <summary>
        /// Runs callFunc after waitSec seconds of scaled time. StopAllCoroutines in Update cancels
        /// a call that is still pending.
        /// </summary>
        public void waitThenCallFunc(float waitSec, Action callFunc) {
            StartCoroutine(waitThenCallFuncCo(waitSec, callFunc));
        }

        public void waitFramesThenCallFunc(float waitFrames, Action callFunc) {
            StartCoroutine(waitFramesThenCallFuncCo(waitFrames, callFunc));
        }

        public IEnumerator waitThenCallFuncCo(float waitSec, Action callFunc) {
            yield return new WaitForSeconds(waitSec);
            callFunc();
        }

        /// <summary>
        /// Yields one frame per loop while the counter stays above zero. A value of 1 calls on the
        /// next frame. A value of 1.5 yields twice (1.5, then 0.5) before calling. Zero or less
        /// calls at once, inside StartCoroutine.
        /// </summary>
        public IEnumerator waitFramesThenCallFuncCo(float waitFrames, Action callFunc) {
            while (waitFrames-- > 0) {
                yield return null;
            }
            callFunc();
        }

        /// <summary>
        /// LoadScenesTask turns this camera off before loading the game scenes.
        /// </summary>
        public void logoAndLoadingSceneCameraActive(bool active) {
            logoAndLoadingScreenCamera.SetActive(active);
        }
    }

    /// <summary>
    /// Base of every startup step: a state that Update reads and subclasses write, plus the tasks
    /// to wait for. execute must move state off NotStarted, or canExecute stays true and Update
    /// calls execute again on the next frame. executeComplete must set Completed or Fail.
    /// </summary>
    public abstract class Task {

        /// <summary>
        /// Seconds that ConnectSocketTask and DownLoadMovesTask wait before showing a connection
        /// error.
        /// </summary>
        public const float SOCKET_TIME_OUT = 60f;

        /// <summary>
        /// Ids are not unique: LoadGoogleCredentials and LoadLoadingSceneTask both pass
        /// TaskState.LoadLoadScene.
        /// </summary>
        public TaskState id;
        Task[] taskDependences;
        public enum State { NotStarted, Doing, ReadyToComplete, Completed, Fail };
        /// <summary>
        /// Starts at NotStarted, which is the enum's first value and therefore the field's default.
        /// </summary>
        public State state;

        public event TaskProgressChanged OnTaskProgressChanged;

        public float progress;

        public delegate void TaskProgressChanged( float progress );

        /// <summary>
        /// Called with no dependencies, params supplies an empty array, so the dependency loops do
        /// nothing. Null only arrives if it is passed explicitly.
        /// </summary>
        public Task(TaskState id, params Task[] taskDependences) {
            this.id = id;
            this.taskDependences = taskDependences;
        }

        /// <summary>
        /// True only when this task has not started and every dependency is Completed. The loop
        /// starts at the last dependency and stops at the first one that is not Completed.
        /// </summary>
        public bool canExecute() {
            bool canExe = (state == State.NotStarted);

            if (canExe && taskDependences != null) {
                int dependeciesCheckCount = taskDependences.Length;
                while (canExe && dependeciesCheckCount-- > 0)
                    canExe = taskDependences[dependeciesCheckCount].state == State.Completed;
            }
            return canExe;
        }

        public abstract void execute();

        /// <summary>
        /// A Completed task is not reported as completed, and so stays in Update's list, until all
        /// its dependencies are Completed too.
        /// </summary>
        public bool isCompleted() {
            bool isCompleted = (state == State.Completed);

            if (isCompleted && taskDependences != null) {
                int dependenciesCheckCount = taskDependences.Length;
                while (isCompleted && dependenciesCheckCount-- > 0)
                    isCompleted = taskDependences[dependenciesCheckCount].state == State.Completed;
            }

            return isCompleted;
        }

        public bool isReadyToComplete() {
            return (state == State.ReadyToComplete);
        }

        public bool isFail() {
            return (state == State.Fail);
        }

        public abstract void executeComplete();

        /// <summary>
        /// Notifies listeners on every call, even when the value has not changed.
        /// </summary>
        public void setProgress(float progress) {
            this.progress = progress;
            if (OnTaskProgressChanged != null) OnTaskProgressChanged(this.progress);
        }

    }

    /// <summary>
    /// Requests the player's game state from the server and tracks the download. On failure it
    /// shows a dialog whose button restarts the flow.
    /// </summary>
    public class DownloadPlayerGSTask : DownloadTask {

        public DownloadPlayerGSTask( params Task[] taskDependences )
            : base( TaskState.DownloadPlayerGameState, taskDependences ) {
        }

        public override void execute() {
            state = State.Doing;
            // clientAction must be assigned from sendCmd before trackDownloadProgress, whose
            // coroutine reads the action's progress immediately.
            clientAction = Client.sendCmd( CMD.GetPlayerGameState, onActionComplete, string.Empty );
            trackDownloadProgress();
        }

        /// <summary>
        /// Swaps in the action handed to the callback and publishes it on StartGameFlow; Update
        /// calls executeComplete on a later frame.
        /// </summary>
        void onActionComplete(ClientAction ca) {
            clientAction = ca;

            Singleton<StartGameFlow>.Instance.clientAction = ca;
            state = State.ReadyToComplete;
        }

        public override void executeComplete() {
            // Any unsuccessful result fails the task, which makes Update halt the flow. The dialog
            // only decides how the restart happens.
            if( clientAction.success() == false )  {

                state = State.Fail;

                // For a not-found or internal-server-error result, all saved data is deleted
                // before reloading; any other failure reloads and keeps the data.
                if( clientAction.notFound() || clientAction.internalServerError() ) {
                    string alertTitleText = TextModel.findByNameAndReplaceLbs( TID.TID_NOTIFICATION_USER_NOT_FOUND_TITLE_TEXT );
                    string alertBodyText = TextModel.findByNameAndReplaceLbs( TID.TID_NOTIFICATION_USER_NOT_FOUND_BODY_TEXT );
                    string alertButtonText = TextModel.findByNameAndReplaceLbs( TID.TID_NOTIFICATION_USER_NOT_FOUND_BTN_TEXT );
                    Singleton<ModalPanel>.Instance.Choice( alertTitleText, alertBodyText, alertButtonText
                        , () => {
                            SaveSys.deleteAll();
                            StartGameFlow.Instance.reload();
                        }, false
                    );
                } else {
                    string alertTitleText = TextModel.findByNameAndReplaceLbs( TID.TID_NOTIFICATION_CONNECTION_ERROR_TITLE_TEXT );
                    string alertBodyText = TextModel.findByNameAndReplaceLbs( TID.TID_NOTIFICATION_CONNECTION_ERROR_BODY_TEXT );
                    string alertBtnText = TextModel.findByNameAndReplaceLbs( TID.TID_NOTIFICATION_CONNECTION_ERROR_BTN_TEXT );
                    Singleton<ModalPanel>.Instance.Choice( alertTitleText, alertBodyText, alertBtnText
                        , () => {
                            StartGameFlow.Instance.reload();
                        }, false
                    );
                }
            } else {
                state = State.Completed;
            }
        }
    }

    /// <summary>
    /// Base for tasks driven by a Client command. A subclass sets clientAction first, then
    /// trackDownloadProgress mirrors the action's progress into the task.
    /// </summary>
    public abstract class DownloadTask : Task {

        protected ClientAction clientAction;

        public DownloadTask( TaskState taskState, params Task[] taskDependences )
            : base( taskState, taskDependences ) {
        }

        public void trackDownloadProgress() {
            StartGameFlow.Instance.StartCoroutine( trackProgress() );
        }

        /// <summary>
        /// Reports only increases and finishes at exactly 1. For readings of 0.3, 0.2 and 0.6, it
        /// reports 0.3, skips 0.2 and reports 0.6. If the first reading is already 1 or more, it
        /// sets 1 at once.
        /// </summary>
        IEnumerator trackProgress() {
            var progress = clientAction.getProgress();
            while (progress < 1) {
                if (progress > this.progress) {
                    setProgress(progress);
                }
                yield return null;
                progress = clientAction.getProgress();
            }
            setProgress(1);
        }
    }


    /// <summary>
    /// Creates a new account through the Client when hasToSignUp is set; otherwise it passes
    /// straight through.
    /// </summary>
    public class SignUpTask : Task {
        ClientAction clientAction;

        public SignUpTask( params Task[] taskDependences )
            : base( TaskState.SignUp, taskDependences ) {
        }

        public override void execute() {
            // When hasToSignUp is false, the task goes straight to ReadyToComplete without
            // contacting the server.
            if( StartGameFlow.Instance.hasToSignUp ) {
                state = State.Doing;
                SaveSys.deleteAll();
                Client.signUp( onActionComplete );
                
            } else state = State.ReadyToComplete;
        }

        void onActionComplete(ClientAction ca) {
            clientAction = ca;
            state = State.ReadyToComplete;
        }

        public override void executeComplete() {
            // Completed is set first and replaced with Fail only for a failed sign-up. hasToSignUp
            // is tested before clientAction, so the action is never read in the pass-through case,
            // where it stays null.
            state = State.Completed;

            if( StartGameFlow.Instance.hasToSignUp && clientAction.success() == false ) {
                string alertTitleText = TextModel.findByNameAndReplaceLbs( TID.TID_NOTIFICATION_SIGNUP_ERROR_TITLE_TEXT );
                string alertBodyText = TextModel.findByNameAndReplaceLbs( TID.TID_NOTIFICATION_SIGNUP_ERROR_BODY_TEXT );
                string alertButtonText = TextModel.findByNameAndReplaceLbs( TID.TID_NOTIFICATION_SIGNUP_ERROR_BTN_TEXT );
                Singleton<ModalPanel>.Instance.Choice( alertTitleText, alertBodyText, alertButtonText
                    , () => { StartGameFlow.Instance.reload(); }, false
                );
                state = State.Fail;
            }
        }
    }

    /// <summary>
    /// Loads PreDebugScene additively one frame after starting; it has no dependencies.
    /// </summary>
    public class PreDebugTask : Task {

        public PreDebugTask()
            : base( TaskState.LoadPreDebug ) {
        }

        public override void execute() {
            state = State.Doing;
            Singleton<StartGameFlow>.Instance.StartCoroutine( loadPreDebugCo() );
        }

        public override void executeComplete() {
            state = State.Completed;
        }

        IEnumerator loadPreDebugCo() {
            yield return null;
            Application.LoadLevelAdditive( "PreDebugScene" );
            state = State.ReadyToComplete;
        }
    }

    public class DebugConsoleTask : Task {

        public DebugConsoleTask()
            : base( TaskState.DebugConsole ) {
        }

        /// <summary>
        /// Update only sees the new state on a later frame, so setting it before spawning the
        /// DebugConsole prefab changes nothing for the flow.
        /// </summary>
        public override void execute() {
            state = State.ReadyToComplete;
            GameObject go = Resources.Load<GameObject>( "debug/DebugConsole" );
            UnityEngine.Object.Instantiate( go );
        }

        public override void executeComplete() {
            state = State.Completed;
        }
    }

    public class LoadAssetsTask : Task {

        public LoadAssetsTask( params Task[] taskDependences )
            : base( TaskState.LoadAssets, taskDependences ) {
        }

        /// <summary>
        /// Both loads are called directly rather than through a coroutine, and the task is ready as
        /// soon as they return.
        /// </summary>
        public override void execute() {
            var loadAssetsHelper = new AssetLoaderHelper();
            loadAssetsHelper.loadTextures();
            loadAssetsHelper.loadSounds();

            state = State.ReadyToComplete;
        }

        public override void executeComplete() {
            state = State.Completed;
        }
    }

    public class LoadCSVAssetsTask : Task {

        public LoadCSVAssetsTask( params Task[] taskDependences )
            : base( TaskState.LoadCSVAssets, taskDependences ) {
        }

        public override void execute() {
            state = State.Doing;

            var loadAssetsHelper = new AssetLoaderHelper();
            // The CSV loader runs as a coroutine on StartGameFlow and reports its progress through
            // csvProgress.
            Singleton<StartGameFlow>.Instance.StartCoroutine( loadAssetsHelper.loadCSV( csvProgress ) );
        }

        void csvProgress(float progress) {
            setProgress(progress);
            // Only a reported value of exactly 1 ends the task. For example, 0.5 updates the
            // progress and leaves the task Doing.
            if (progress == 1) state = State.ReadyToComplete;
        }

        public override void executeComplete() {
            state = State.Completed;
        }
    }

    public class LoadLanguageCSVAssetsTask : Task {

        public LoadLanguageCSVAssetsTask( params Task[] taskDependences )
            : base( TaskState.LoadLanguageCSVAssets, taskDependences ) {
        }

        /// <summary>
        /// Loads only the language CSV, directly, and is ready once that call returns.
        /// </summary>
        public override void execute() {
            var loadAssetsHelper = new AssetLoaderHelper();
            loadAssetsHelper.loadLanguageCSVOnly();

            state = State.ReadyToComplete;
        }

        public override void executeComplete() {
            state = State.Completed;
        }
    }

    /// <summary>
    /// Works like PreDebugTask but for PostDebugScene and with dependencies; in the flow it waits
    /// for LoadScenesTask.
    /// </summary>
    public class PostDebugTask : Task {
        public PostDebugTask( params Task[] taskDependences )
            : base( TaskState.LoadPostDebug, taskDependences ) {
        }

        public override void execute() {
            state = State.Doing;
            Singleton<StartGameFlow>.Instance.StartCoroutine( loadPostDebugCo() );
        }

        public override void executeComplete() {
            state = State.Completed;
        }

        IEnumerator loadPostDebugCo() {
            yield return null;
            Application.LoadLevelAdditive( "PostDebugScene" );
            state = State.ReadyToComplete;
        }
    }

    public class ConnectSocketTask : Task {
        public ConnectSocketTask( params Task[] taskDependences )
            : base( TaskState.SetupSocket, taskDependences ) {
        }

        /// <summary>
        /// Registers for socket state changes, starts the connection and arms a timeout.
        /// </summary>
        public override void execute() {
            state = State.Doing;
            Client.registerOnSocketStateChanded( socketStateChanged );
            Client.connectSocketClient();

            // The timer always fires after SOCKET_TIME_OUT seconds, unless Update has stopped all
            // coroutines; failIfDoing only acts if the task is still Doing at that moment.
            Singleton<StartGameFlow>.Instance.waitThenCallFunc( SOCKET_TIME_OUT, failIfDoing );
        }

        /// <summary>
        /// After a connection the state is ReadyToComplete or Completed, so the timer does nothing.
        /// Otherwise the task fails and the dialog offers a reload.
        /// </summary>
        void failIfDoing() {
            if( state == State.Doing ) {
                state = State.Fail;
                string alertTitleText = TextModel.findByNameAndReplaceLbs( TID.TID_NOTIFICATION_CONNECTION_ERROR_TITLE_TEXT );
                string alertBodyText = TextModel.findByNameAndReplaceLbs( TID.TID_NOTIFICATION_CONNECTION_ERROR_BODY_TEXT );
                string alertBtnText = TextModel.findByNameAndReplaceLbs( TID.TID_NOTIFICATION_CONNECTION_ERROR_BTN_TEXT );

                Singleton<ModalPanel>.Instance.Choice( alertTitleText, alertBodyText,  alertBtnText
                    , () => { Singleton<StartGameFlow>.Instance.reload(); }, false
                );
            }
        }

        public override void executeComplete() {
            state = State.Completed;
        }

        /// <summary>
        /// Disconnect reports are ignored. The first connect turns server notifications on and
        /// unregisters this handler, so later socket changes no longer touch the task.
        /// </summary>
        void socketStateChanged(bool connected) {
            if (!connected) return;
            Client.turnServerNotificationsOn(true);
            Client.unRegisterOnSocketStateChanded(socketStateChanged);
            state = State.ReadyToComplete;
        }
    }

    public class DownLoadMovesTask : Task {
        public DownLoadMovesTask( params Task[] taskDependences )
            : base( TaskState.DownloadMoves, taskDependences ) {
        }

        /// <summary>
        /// Subscribes to the moves events before asking for all moves, so the handlers are attached
        /// when the reply events are raised.
        /// </summary>
        public override void execute() {
            state = State.Doing;

            Client.getGameUpates().OnMovesStartLoading += movesStartLoadingFunc;
            Client.getGameUpates().OnMovesLoaded += movesLoadedFunc;

            Client.turnBigMapMovesNotificationsOn(true);
            Client.emitCmd(CMD.AllMoves);

            Singleton<StartGameFlow>.Instance.waitThenCallFunc(SOCKET_TIME_OUT, failIfDoing);
        }

        /// <summary>
        /// Set by the start-of-moves event. The timeout checks this flag, not the state, so once
        /// moves start arriving the timer never fails the task, however long the loading takes.
        /// </summary>
        bool movesStartLoading = false;
        void failIfDoing() {
            if( movesStartLoading == false )  {
                state = State.Fail;
                string alertTitleText = TextModel.findByNameAndReplaceLbs( TID.TID_NOTIFICATION_CONNECTION_ERROR_TITLE_TEXT );
                string alertBodyText = TextModel.findByNameAndReplaceLbs( TID.TID_NOTIFICATION_CONNECTION_ERROR_BODY_TEXT );
                string alertBtnText = TextModel.findByNameAndReplaceLbs( TID.TID_NOTIFICATION_CONNECTION_ERROR_BTN_TEXT );

                Singleton<ModalPanel>.Instance.Choice( alertTitleText, alertBodyText, alertBtnText
                    , () => { Singleton<StartGameFlow>.Instance.reload(); }, false
                );
            }
        }

        public override void executeComplete() {
            state = State.Completed;
        }

        /// <summary>
        /// Each handler unsubscribes itself, so it runs at most once per subscription.
        /// </summary>
        public void movesStartLoadingFunc() {
            Client.getGameUpates().OnMovesStartLoading -= movesStartLoadingFunc;
            movesStartLoading = true;
        }

        public void movesLoadedFunc() {
            Client.getGameUpates().OnMovesLoaded -= movesLoadedFunc;
            state = State.ReadyToComplete;
        }

    }

    public class UpdateNodeProps : Task {
        public UpdateNodeProps( params Task[] taskDependences )
            : base( TaskState.UpdateNodeProps, taskDependences ) {
        }

        /// <summary>
        /// Nothing is done here; the node update is sent from executeComplete when Update next
        /// reaches this task.
        /// </summary>
        public override void execute() {
            state = State.ReadyToComplete;
        }

        /// <summary>
        /// Builds a JSON payload from the main player's data and emits NodeUpdate. In the flow this
        /// runs only after the socket has connected and the player game state has loaded, since the
        /// task depends on both.
        /// </summary>
        public override void executeComplete() {
            var playerMapCell = Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getMapCell();
            // Starting from an empty object, SimpleJSON creates the nested m and n objects on the
            // first assignment to their keys.
            var data = SimpleJSON.JSONNode.Parse("{}").AsObject;
            data["i"] = Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getPlayerID();
            data["m"]["x"] = playerMapCell.x.ToString();
            data["m"]["y"] = playerMapCell.y.ToString();
            // The seconds value is truncated before 120 is added: a nowSec of 1000.7 gives 1000 +
            // 120 = 1120, sent as "1120".
            data["n"]["o"] = ((int)SingletonEntity<GlobalTimePlanner>.Instance.nowSec() + 120).ToString();
            data["n"]["l"] = Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getPlayerLevel().ToString();
            Client.emitCmd( CMD.NodeUpdate, data.ToString() );
            state = State.Completed;
        }
    }

    public class LoadLoadingSceneTask : Task {

        public LoadLoadingSceneTask( params Task[] taskDependences )
            : base( TaskState.LoadLoadScene, taskDependences ) {
        }

        public override void execute() {
            state = State.Doing;
            Singleton<StartGameFlow>.Instance.StartCoroutine( loadLoadingSceneAdditiveCo() );
        }

        public override void executeComplete() {
            state = State.Completed;
        }

        /// <summary>
        /// Loads LoadingScene additively and waits one frame before becoming ready, so the scene
        /// has loaded before its dependents start.
        /// </summary>
        IEnumerator loadLoadingSceneAdditiveCo() {
            Application.LoadLevelAdditive( "LoadingScene" );
            yield return null;
            state = State.ReadyToComplete;
        }
    }

    public class SaveCretentialsToGoogleCloudTask : Task {

        public SaveCretentialsToGoogleCloudTask( params Task[] taskDependences )
            : base( TaskState.SaveCretentialsToGoogleCloud, taskDependences ) {
        }

        public override void execute() {

            // This runs only on the login path (hasToSignUp false), and only when Google sign-in,
            // save-data opening and Google data all succeed. In that case the client credentials
            // are replaced with the Google token and ID.
            if( !Singleton<StartGameFlow>.Instance.hasToSignUp ) {
                if( Singleton<GoogleSDKManager>.Instance.isSignInSuccessful() && Singleton<GoogleSDKManager>.Instance.isOpenSaveDataSuccessful() && Singleton<GoogleSDKManager>.Instance.hasGoogleData() ) {
                    Debug.Log( "@G::: Saving credentials to Google: " + Singleton<GoogleSDKManager>.Instance.getGoogleDataID() );
                    Client.getClientSingleton().setCredentials( Singleton<GoogleSDKManager>.Instance.getGoogleDataFbToken(), Singleton<GoogleSDKManager>.Instance.getGoogleDataID() );
                    Singleton<GoogleSDKManager>.Instance.saveDataGoogleInPlayerPref();
                }
            }

            // The task becomes ready whatever the outcome; it never fails.
            state = State.ReadyToComplete;
        }

        public override void executeComplete() {
            state = State.Completed;
        }
    }

    public class LoadGoogleCredentials : Task {

        public LoadGoogleCredentials( params Task[] taskDependences )
            : base( TaskState.LoadLoadScene, taskDependences ) {
        }

        /// <summary>
        /// Each step appends a marker to DEBUG_STATUS so the path taken can be traced. Every path
        /// ends in ReadyToComplete, and none sets Fail.
        /// </summary>
        public override void execute() {
            Singleton<GoogleSDKManager>.Instance.DEBUG_STATUS += "0";
            state = State.Doing;

            string expectedGoogleCloudFile = "SaveDataTrue";
            string attemptedSaveDataFile = SaveSys.getString("CLOUD_SAVE_DATA_FILE", expectedGoogleCloudFile, SaveSys.Mode.Local);      //Si es True recargamos, si no inicializamos (nunca se accedio a Google).
            
            // The stored value is compared with the same string that serves as the default. A
            // device with nothing stored therefore attempts sign-in; only a different stored value
            // skips it.
            if ( attemptedSaveDataFile == expectedGoogleCloudFile) {
                Singleton<GoogleSDKManager>.Instance.DEBUG_STATUS += "1";
                Singleton<GoogleSDKManager>.Instance.signIn( finishSignIn, true );
                Singleton<GoogleSDKManager>.Instance.DEBUG_STATUS += " 1.5 ";
            } else {
                state = State.ReadyToComplete;
                Singleton<GoogleSDKManager>.Instance.DEBUG_STATUS += "2";
            }
        }

        /// <summary>
        /// A successful sign-in chains into a cloud read; a failed one ends the task.
        /// </summary>
        void finishSignIn( bool success ) {
            if( success ) {
                Singleton<GoogleSDKManager>.Instance.DEBUG_STATUS += "4";
                Singleton<GoogleSDKManager>.Instance.cloudReadGameData( invokeWhenReadCredentials );
            } else {
                Singleton<GoogleSDKManager>.Instance.DEBUG_STATUS += "5";
                state = State.ReadyToComplete;
            }
        }

        /// <summary>
        /// The read result is only logged; both outcomes end the task.
        /// </summary>
        void invokeWhenReadCredentials( bool success ) {
            if (success) {
                Debug.LogError("Credentials Read From Google: ID:" + Singleton<GoogleSDKManager>.Instance.getGoogleDataID());
                Singleton<GoogleSDKManager>.Instance.DEBUG_STATUS += "7";
            } else {
                Debug.LogError("NOT Credentials Read From Google");
                Singleton<GoogleSDKManager>.Instance.DEBUG_STATUS += "8";
            }
            state = State.ReadyToComplete;
        }

        public override void executeComplete() {
            Singleton<GoogleSDKManager>.Instance.DEBUG_STATUS += " 9";
            state = State.Completed;
        }
    }

    public class UnLoadLoadingSceneTask : Task {

        public UnLoadLoadingSceneTask( params Task[] taskDependences )
            : base( TaskState.UnLoadLoadScene, taskDependences ) {
        }

        /// <summary>
        /// Doing is overwritten with ReadyToComplete in the same call, so the task never stays
        /// Doing. The cloud transition opens now, and LoadingScene is unloaded one frame later.
        /// </summary>
        public override void execute() {
            state = State.Doing;

            // Singleton<SceneManager> is the game's own SceneManager, not
            // UnityEngine.SceneManagement.SceneManager, which unload uses.
            Singleton<SceneManager>.Instance.getTransition().getCloudsController().openClouds();
            Singleton<StartGameFlow>.Instance.waitFramesThenCallFunc(1, unload);
            state = State.ReadyToComplete;
        }

        void unload() {
            UnityEngine.SceneManagement.SceneManager.UnloadScene( "LoadingScene" );
        }

        public override void executeComplete() {
            state = State.Completed;
        }
    }

    public class CheckPlayTutorialTask : Task {
        public CheckPlayTutorialTask( params Task[] taskDependences )
            : base( TaskState.CheckTutorial, taskDependences ) {
        }

        public override void execute() {
            state = State.Doing;
            checkTutorial();
        }

        public override void executeComplete() {
            state = State.Completed;
        }

        void checkTutorial() {
            // Re-reads the step at run time, independent of the branch chosen in prepareForLoad.
            var needToPlayTutorial = this.needToPlayTutorial();
            if (StartGameFlow.Instance._playTutorialIfNecesary) {
                if( needToPlayTutorial ) {
                    Application.LoadLevelAdditive( "TutorialScene" );
                }
            } else {
                if( needToPlayTutorial ) {
                    // Storing 5 marks the tutorial as played, since needToPlayTutorial then tests
                    // 5 < 5, which is false.
                    SaveSys.setString("TUTURIAL_STEPS", 5.ToString(), SaveSys.Mode.LocalGoogleCloud);

                    var st = UnityEngine.Object.FindObjectOfType<ScenesTransition>();
                    st.onBattleMapSceneWasLoaded();
                }
            }
            // Both outcomes end the task, whether the tutorial is loaded, skipped or not needed.
            state = State.ReadyToComplete;

        }

        /// <summary>
        /// Reads the locally stored step, defaulting to "0". "3" gives true; "5" or more gives
        /// false. int.Parse throws if the stored text is not an integer.
        /// </summary>
        public bool needToPlayTutorial() {
            int step = int.Parse(SaveSys.getString("TUTURIAL_STEPS", "0", SaveSys.Mode.Local));
            return step < 5;            
        }

    }

    /// <summary>
    /// Loads the four main game scenes additively over several frames, then stores references to
    /// their roots for the game's SceneManager.
    /// </summary>
    public class LoadScenesTask : Task {

        public LoadScenesTask( params Task[] taskDependences )
            : base( TaskState.LoadScenes, taskDependences ) {
        }

        public override void execute() {
            state = State.Doing;
            Singleton<StartGameFlow>.Instance.StartCoroutine( loadScenes() );
        }

        public override void executeComplete() {
            state = State.Completed;
        }

        IEnumerator loadScenes() {
            Singleton<StartGameFlow>.Instance.logoAndLoadingSceneCameraActive( false );
            Application.LoadLevelAdditive( "StartScene" );
            setProgress( 0.20f );
            // An additive load of this kind completes on the next frame, so the yield after each
            // load makes that scene's objects exist before later steps use them.
            yield return null;

            Application.LoadLevelAdditive( "BattleMapScene" );
            setProgress( 0.40f );
            yield return null;

            Application.LoadLevelAdditive( "BigMapScene" );
            setProgress( 0.60f );
            yield return null;

            // BigMapScene was loaded a frame earlier, so its BigMap can be closed and its first
            // child hidden before the village loads.
            Singleton<BigMap>.Instance.onClose();
            Singleton<BigMap>.Instance.transform.GetChild( 0 ).gameObject.SetActive( false );

            Application.LoadLevelAdditive( "VillageScene" );
            setProgress( 0.80f );
            yield return null;

            // Progress goes 0.2, 0.4, 0.6 and 0.8 as each scene is queued, and reaches 1 once all
            // four have had a frame.
            setProgress( 1f );

            // The references are stored after all loads so each lookup finds its scene.
            // GameObject.Find returns null if no active object named VillageObjects exists.
            Singleton<SceneManager>.Instance.bigMapScene = Singleton<BigMap>.Instance.gameObject;
            Singleton<SceneManager>.Instance.battleMapScene = Singleton<BattleMap>.Instance.gameObject;
            Singleton<SceneManager>.Instance.villageScene = GameObject.Find( "VillageObjects" );

            state = State.ReadyToComplete;
        }
    }
}
