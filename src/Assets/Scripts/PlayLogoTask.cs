/*
 * Takes no dependencies and finishes once StartGameFlow calls logoEnd back after a wait of 0,
 * moving from Doing to ReadyToComplete and then to Completed.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace GarnoVik.Loading
{
    public class PlayLogoTask : Task
    {
        public PlayLogoTask(): base(TaskState.PlayLogoScene, null) {}

        public override void execute() {
            state = Task.State.Doing;
            Singleton<StartGameFlow>.Instance.waitThenCallFunc(0, logoEnd);
        }

        public override void executeComplete() {
            this.state = Task.State.Completed;
        }

        private void logoEnd() {
            state = Task.State.ReadyToComplete;
        }
    }
}
