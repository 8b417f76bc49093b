/*
 * Sets StartGameFlow.Instance.hasToSignUp from the Google sign-in state and finishes without
 * waiting: it reports ReadyToComplete from execute and becomes Completed in executeComplete.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace GarnoVik.Loading
{
    public class DecideToSignUpOrLogingTask : Task
    {
        public DecideToSignUpOrLogingTask(params Task[] taskDependences): base(TaskState.DecideToSignUpOrLoging, taskDependences) {}

        public override void execute() {
            // Sign-up is skipped only when both checks pass; a successful sign-in with no Google
            // data still means sign-up.
            if (GoogleSDKManager.Instance.isSignInSuccessful() && GoogleSDKManager.Instance.hasGoogleData()) {
                StartGameFlow.Instance.hasToSignUp = false;
            }
            else {
                StartGameFlow.Instance.hasToSignUp = true;
            }
            state = Task.State.ReadyToComplete;
        }

        public override void executeComplete() {
            state = Task.State.Completed;
        }
    }
}
