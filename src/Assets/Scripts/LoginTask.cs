/*
 * Logs the client in and turns the outcome into either completion or a blocking modal. The
 * callback stores the ClientAction and marks the task ReadyToComplete; executeComplete sets
 * Completed on success and Fail otherwise.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace GarnoVik.Loading
{
    public class LoginTask : Task
    {
        /// <summary>
        /// Only the login callback fills this field, and executeComplete reads it, so
        /// executeComplete must not run before that callback.
        /// </summary>
        private GarnoVik.Game.ClientAction clientAction;

        public LoginTask(params Task[] taskDependences): base(TaskState.Login, taskDependences) {}

        public override void execute() {
            state = Task.State.Doing;
            GarnoVik.Game.Client.login(onActionComplete);
        }

        private void onActionComplete(GarnoVik.Game.ClientAction ca) {
            clientAction = ca;
            state = Task.State.ReadyToComplete;
        }

        public override void executeComplete() {
            if (!clientAction.success()) {
                state = Task.State.Fail;
                // An unknown user wipes everything in SaveSys before reloading, so the reload
                // starts from empty saved data.
                if (clientAction.notFound()) {
                    string  title = TextModel.findByNameAndReplaceLbs(TID.TID_NOTIFICATION_USER_NOT_FOUND_TITLE_TEXT);
                    string  body = TextModel.findByNameAndReplaceLbs(TID.TID_NOTIFICATION_USER_NOT_FOUND_BODY_TEXT);
                    string  button = TextModel.findByNameAndReplaceLbs(TID.TID_NOTIFICATION_USER_NOT_FOUND_BTN_TEXT);
                    ModalPanel.Instance.Choice(title, body, button, () => {
                        SaveSys.deleteAll();
                        StartGameFlow.Instance.reload();
                    }, false);
                }
                else {
                    // Any other failure only reloads and keeps the saved data.
                    string  title = TextModel.findByNameAndReplaceLbs(TID.TID_NOTIFICATION_CONNECTION_ERROR_TITLE_TEXT);
                    string  body = TextModel.findByNameAndReplaceLbs(TID.TID_NOTIFICATION_CONNECTION_ERROR_BODY_TEXT);
                    string  button = TextModel.findByNameAndReplaceLbs(TID.TID_NOTIFICATION_CONNECTION_ERROR_BTN_TEXT);
                    ModalPanel.Instance.Choice(title, body, button, () => {StartGameFlow.Instance.reload();}, false);
                }
            }
            else {
                state = Task.State.Completed;
            }
        }
    }
}
