/*
 * Does no work: it goes straight to ReadyToComplete in execute and to Completed in
 * executeComplete, so it contributes only its dependencies and TaskState.Empty to the base Task.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace GarnoVik.Loading
{
    public class EmptyTask : Task
    {
        public EmptyTask(params Task[] taskDependences): base(TaskState.Empty, taskDependences) {}

        public override void execute() {
            state = Task.State.ReadyToComplete;
        }

        public override void executeComplete() {
            state = Task.State.Completed;
        }
    }
}
