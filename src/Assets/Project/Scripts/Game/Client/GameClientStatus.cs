/*
 * Tracks whether the player is still present and connected, through an idle check, an online
 * heartbeat and pause handling. Awake leaves the component disabled until the start flow reports
 * every task done; setup then sets deadlines against GlobalTimePlanner and starts a
 * once-per-second tick. That tick runs a state machine: idling too long brings up an are-you-here
 * modal, and leaving it unanswered leads to disconnect and a reload prompt. Separately, a long
 * application pause stops the tick and forces a reload once the reload-wait flag is cleared.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Events;

namespace GarnoVik.Game
{
    public class GameClientStatus : MonoBehaviour{
        /// <summary>
        /// Seconds without a game touch before the are-you-here question is asked.
        /// </summary>
        const short AUTO_ARE_YOU_HERE_SEC = 180;
        const short AUTO_DISCONECT_SEC = 30;
        /// <summary>
        /// The node update is resent every 110 seconds but announces an expiry 120 seconds ahead,
        /// so each send is due before the previous expiry passes.
        /// </summary>
        public const float ONLINE_TIME_REFRESH = 120;
        const float ONLINE_TIME_REFRESH_INTERVAL = 110;
        /// <summary>
        /// Pauses longer than this force a reload instead of shifting the planner clock.
        /// </summary>
        const float MAX_ALLOWED_PAUSED_SEC = 60;
        double  questionUserHereAt, timerCT, setOnlineCt;
        public enum State:byte{
            waitForUserInput,
            waitUserAnswerHere,
            questionUserHere,
            disconected
        }
        public delegate void GameClientIsAboutToDisconnect();
        public event GameClientIsAboutToDisconnect OnGameClientIsAboutToDisconnect;

        public delegate void GameClientStatusChanged(State newState);
        public event GameClientStatusChanged OnGameClientStatusChanged;

        float pausedTime;
        bool waitForReloadSignal;

        State state;
        public void Awake(){
            // Drops any subscribers left on the events before other code subscribes.
            this.OnGameClientStatusChanged = null;
            this.OnGameClientIsAboutToDisconnect = null;
            state = State.waitForUserInput;
            paused = pausedBefore = false;
            questionUserHereAt = timerCT = setOnlineCt = 0;
            enabled = false;
            Singleton<Loading.StartGameFlow>.Instance.OnTaskCountChanged += delegate (short tasksTodoCount, short tasksDoneCount){
                if(tasksTodoCount==tasksDoneCount){
                    setup();
                }
            };

        }
        private void setup(){
            double nowSecT = SingletonEntity<GlobalTimePlanner>.Instance.nowSec();
            questionUserHereAt = nowSecT + AUTO_ARE_YOU_HERE_SEC;
            setOnlineCt = nowSecT + ONLINE_TIME_REFRESH_INTERVAL;
            StartCoroutine(updatePerSecCo());

            enabled = true;
        }
        IEnumerator updatePerSecCo(){
            // The first tick comes 5 seconds after setup, then one per second until
            // StopAllCoroutines ends the loop.
            yield return new WaitForSeconds(5);
            while(true){
                yield return new WaitForSeconds(1);
                updatePerSec();
            }
        }
        void updatePerSec(){
            switch(state){
                case State.waitForUserInput:
                double lastGameTouchTS = Singleton<TouchController>.Instance.getLastGameTouchTS();
                // With no touch recorded (timestamp 0), questionUserHereAt stands in, so the first
                // prompt is due 180 + 180 = 360 seconds after setup; otherwise it is due 180
                // seconds after the last touch, e.g. a touch at 1000 gives 1180.
                double nowSec = lastGameTouchTS > 0 ? lastGameTouchTS : questionUserHereAt;
                double timeDistance = nowSec + AUTO_ARE_YOU_HERE_SEC;
                if(SingletonEntity<GlobalTimePlanner>.Instance.isComplete(timeDistance)){
                    setState(State.questionUserHere);
                }

                // Heartbeat: once the setOnlineCt deadline has passed, schedule the next one and
                // send the player id, map cell and expiry as a NodeUpdate command.
                double remSec = SingletonEntity<GlobalTimePlanner>.Instance.remainingTimeSec(setOnlineCt);
                if(remSec < 0){
                    // The (int) cast drops fractional seconds from the planner time before the
                    // offsets are added.
                    setOnlineCt = (int)SingletonEntity<GlobalTimePlanner>.Instance.nowSec() + ONLINE_TIME_REFRESH_INTERVAL;
                    double expires_at = (int)SingletonEntity<GlobalTimePlanner>.Instance.nowSec() + ONLINE_TIME_REFRESH;
                    Point playerPos = Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getMapCell();
                    SimpleJSON.JSONNode jObj = SimpleJSON.JSONNode.Parse("{}").AsObject;
                    jObj["i"] = Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getPlayerID();
                    jObj["m"]["x"] = playerPos.x.ToString();
                    jObj["m"]["y"] = playerPos.y.ToString();
                    jObj["n"]["o"] = expires_at.ToString();

                    Client.emitCmd(CMD.NodeUpdate, jObj.ToString() );
                }
                break;
                case State.questionUserHere:

                string title = TextModel.findByNameAndReplaceLbs(TID.TID_NOTIFICATION_ARE_YOU_HERE_TITLE_TEXT );
                string body  = TextModel.findByNameAndReplaceLbs(TID.TID_NOTIFICATION_ARE_YOU_HERE_BODY_TEXT);
                string btnYes = TextModel.findByNameAndReplaceLbs(TID.TID_NOTIFICATION_ARE_YOU_HERE_BTN_TEXT);
                // The Yes handler resets the touch time and sets state directly, so no
                // OnGameClientStatusChanged event is raised for the return to waiting.
                Singleton<ModalPanel>.Instance.Choice(title,body,btnYes
                ,delegate{
                    Singleton<TouchController>.Instance.setLastGameTouchTS(SingletonEntity<GlobalTimePlanner>.Instance.nowSec());
                    state = State.waitForUserInput;
                });
                // The user has 30 seconds from the modal appearing before a later tick moves on to
                // disconnect.
                timerCT = SingletonEntity<GlobalTimePlanner>.Instance.nowSec() + AUTO_DISCONECT_SEC;
                setState(State.waitUserAnswerHere);
                break;
                case State.waitUserAnswerHere:
                bool isUp = SingletonEntity<GlobalTimePlanner>.Instance.isComplete(timerCT);
                if (isUp)
                {
                    setState(State.disconected);
                }
                break;
                case State.disconected:

                string titleDisc = TextModel.findByNameAndReplaceLbs(TID.TID_NOTIFICATION_DISCONNECT_TITLE_TEXT );
                string bodyDisc  = TextModel.findByNameAndReplaceLbs(TID.TID_NOTIFICATION_DISCONNECT_BODY_TEXT);
                string btnYesDisc = TextModel.findByNameAndReplaceLbs(TID.TID_NOTIFICATION_DISCONNECT_BTN_TEXT);
                // Shows the disconnect notice, then stops the tick and disables the component; the
                // reload waits for the button.
                Singleton<ModalPanel>.Instance.Choice(titleDisc,bodyDisc,btnYesDisc
                ,delegate{
                    Singleton<GarnoVik.Loading.StartGameFlow>.Instance.reload();
                });
                StopAllCoroutines();
                enabled = false;


                break;
            }
        }

        public void setState(State newState){
            // Disconnect happens in two steps: the warning event fires now, while the state change
            // and status event follow three frames later.
            if(newState==State.disconected){
                if(OnGameClientIsAboutToDisconnect!=null){
                    OnGameClientIsAboutToDisconnect();
                }
                StartCoroutine(waitFramesThenDisconect(3));
            }else{
                state = newState;
                if(OnGameClientStatusChanged!=null){
                    OnGameClientStatusChanged(newState);
                }
                
            }
        }
        IEnumerator waitFramesThenDisconect(int waitFrames){
            // The post-decrement loop yields exactly waitFrames frames, e.g. 3 yields three nulls.
            while(waitFrames-- >0){
                yield return null;
            }
            state = State.disconected;
            if(OnGameClientStatusChanged!=null){
                OnGameClientStatusChanged(state);
            }
        }
        #region PAUSED_GAME
        bool paused, pausedBefore;
        /// <summary>
        /// pausedBefore keeps a resume with no earlier pause from measuring against an unset
        /// pausedTime.
        /// </summary>
        void OnApplicationPause(bool pauseStatus) {
            paused = pauseStatus;
            if(paused){

                pausedTime = Time.realtimeSinceStartup;
                pausedBefore = true;
            }else{
                if(pausedBefore){
                    float timePausedSec = Time.realtimeSinceStartup - pausedTime;
                    Debug.Log("timePausedSec " + timePausedSec);
                    // Over 60 seconds the tick is stopped and the reload is handed to
                    // waitForReloadSignalCo; otherwise the planner clock is advanced, e.g. a
                    // 45-second pause restarts it at nowSec() + 45.
                    if(timePausedSec>MAX_ALLOWED_PAUSED_SEC){
                        StopAllCoroutines();
                        StartCoroutine(waitForReloadSignalCo());    
                    }else{
                        SingletonEntity<GlobalTimePlanner>.Instance.startWithServerTimeSec(SingletonEntity<GlobalTimePlanner>.Instance.nowSec() + timePausedSec);
                        SingletonEntity<GlobalTimePlanner>.Instance.Update();
                    }
                }
            }
        }
        IEnumerator waitForReloadSignalCo(){
            // Polls every 0.1 seconds while setWaitForReloalIfPauseLimitExceed(true) holds the
            // flag; with the flag false the reload runs at once.
            while(waitForReloadSignal){
                yield return new WaitForSeconds(0.1f);;
            }
            StopAllCoroutines();
            Client.disconnect();
            enabled = false;
            Singleton<GarnoVik.Loading.StartGameFlow>.Instance.reload();
        }
        public void setWaitForReloalIfPauseLimitExceed(bool waitF){
            this.waitForReloadSignal = waitF;
        }
        #endregion
    }
}
