/*
 * Resolves a clash between the credentials on this device and the save data in the signed-in
 * Google account. When the Google data belongs to a different ID, the task waits in Doing while a
 * two-button modal lets the player choose. One button adopts the Google credentials and reloads;
 * the other signs out of Google and continues. When the account has no data yet, the current game
 * is saved to the cloud instead.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Collections.Generic;

namespace GarnoVik.Loading
{
    public class GoogleClientChoiceCredentialsTask : Task
    {
        public GoogleClientChoiceCredentialsTask(params Task[] taskDependences): base(TaskState.GoogleClientChoiceCredentials, taskDependences) {}

        public override void execute() {
            // This is set first so that every path showing no modal finishes at once; only the ID
            // clash moves the task to Doing.
            state = Task.State.ReadyToComplete;
            if (GoogleSDKManager.Instance.isSignInSuccessful() && GoogleSDKManager.Instance.isOpenSaveDataSuccessful()) {
                if (GoogleSDKManager.Instance.hasGoogleData()) {
                    if (GoogleSDKManager.Instance.getGoogleDataID() != GarnoVik.Game.Client.getClientSingleton().getID()) {
                        string headMsg = TextModel.findByNameAndReplaceLbs(TID.TID_GOOGLE_DATA_HEAD);
                        KeyValuePair<string, string> name = new KeyValuePair<string, string>("<current>", GoogleSDKManager.Instance.getGoogleDataName());
                        KeyValuePair<string, string> level = new KeyValuePair<string, string>("<level>", GoogleSDKManager.Instance.getGoogleDataLevel());
                        string bodyMsg = TextModel.findByNameAndReplaceLbs(TID.TID_GOOGLE_DATA_BODY, name, level);
                        string okTxt = TextModel.findByNameAndReplaceLbs(TID.TID_WORD_OK);
                        string cancelTxt = TextModel.findByNameAndReplaceLbs(TID.TID_WORD_CANCEL);
                        state = Task.State.Doing;
                        ModalPanel.Instance.ChoiceTwoButton(headMsg, bodyMsg, okTxt, cancelTxt, () => {
                            string googleID = GoogleSDKManager.Instance.getGoogleDataID();
                            string googleFbToken = GoogleSDKManager.Instance.getGoogleDataFbToken();
                            // Accepting replaces the client's token and ID with the Google ones
                            // and saves them before the reload restarts the flow.
                            GarnoVik.Game.Client.getClientSingleton().setCredentials(googleFbToken, googleID);
                            GoogleSDKManager.Instance.saveDataGoogleInPlayerPref();
                            StartGameFlow.Instance.reload();
                        }, () => {
                            GoogleSDKManager.Instance.signOut();
                            // Declining turns the event system off again and lets the task finish.
                            StartGameFlow.Instance.eventSystemGo.SetActive(false);
                            state = Task.State.ReadyToComplete;
                        });
                        // The event system is turned on after the modal is built so the player can
                        // press its buttons; the cancel path switches it back off.
                        StartGameFlow.Instance.eventSystemGo.SetActive(true);
                    }
                }
                else {
                    GoogleSDKManager.Instance.cloudSaveGameData();
                }
            }
        }

        public override void executeComplete() {
            state = Task.State.Completed;
        }
    }
}
