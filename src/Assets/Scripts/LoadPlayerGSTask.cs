/*
 * Loads the main player's game state and waits for SceneManager to report the battle map scene
 * before letting the task finish.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace GarnoVik.Loading
{
    public class LoadPlayerGSTask : Task
    {
        public LoadPlayerGSTask(params Task[] taskDependences): base(TaskState.LoadPlayerGameState, taskDependences) {}

        public override void execute() {
            state = Task.State.Doing;
            // The handler is subscribed before the load starts so a load that reports at once is
            // not missed; it unsubscribes itself, making this a one-shot wait.
            Singleton<SceneManager>.Instance.OnBattleMapSceneWasLoaded += this.onActionComplete;
            Singleton<SceneManager>.Instance.loadMainPlayerGameState();
        }

        private void onActionComplete() {
            Singleton<SceneManager>.Instance.OnBattleMapSceneWasLoaded -= this.onActionComplete;
            this.state = Task.State.ReadyToComplete;
        }

        public override void executeComplete() {
            this.state = Task.State.Completed;
        }
    }
}
