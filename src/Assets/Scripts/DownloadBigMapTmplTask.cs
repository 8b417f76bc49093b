/*
 * Fetches or restores the big map templates and hands them to BigMap. execute downloads only when
 * StartGameFlow.downloadBigMapTmpls is set, which GetServerStatusTask does when the stored version
 * differs from the server's. The callback stores the finished ClientAction and marks the task
 * ReadyToComplete. executeComplete then either saves a fresh download to player prefs under
 * bmVersion or reads the saved copy, and parses the result into grids.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace GarnoVik.Loading
{
    public class DownloadBigMapTmplTask : DownloadTask
    {
        public DownloadBigMapTmplTask(params Task[] taskDependences): base(TaskState.DownloadBigMapTmpl, taskDependences) {}

        public override void execute() {
            if (StartGameFlow.Instance.downloadBigMapTmpls) {
                state = Task.State.Doing;
                clientAction = GarnoVik.Game.Client.downloadBigMapTmpl(onActionComplete);
                trackDownloadProgress();
            }
            else {
                // There is nothing to fetch here; the saved templates are read later in
                // executeComplete.
                state = Task.State.ReadyToComplete;
            }
        }

        private void onActionComplete(GarnoVik.Game.ClientAction ca) {
            clientAction = ca;
            state = Task.State.ReadyToComplete;
        }

        public override void executeComplete() {
            // Completed is set first and is downgraded to Fail by any save or download error; the
            // check before parsing relies on that.
            state = Task.State.Completed;
            var helper = new BigMapTmplLoader();
            string dataStr = null;
            if (StartGameFlow.Instance.downloadBigMapTmpls) {
                if (clientAction.success()) {
                    dataStr = clientAction.getResponseStr();
                    // A failed save is treated as fatal, and the player's only option is to
                    // reload.
                    bool setResult = helper.saveBigMapTmplToPPref(StartGameFlow.Instance.bmVersion, dataStr);
                    if (!setResult) {
                        state = Task.State.Fail;
                        string title = TextModel.findByNameAndReplaceLbs(TID.TID_NOTIFICATION_SAVE_FILES_FAIL_TITLE_TEXT);
                        string body = TextModel.findByNameAndReplaceLbs(TID.TID_NOTIFICATION_SAVE_FILES_FAIL_BODY_TEXT);
                        string button = TextModel.findByNameAndReplaceLbs(TID.TID_NOTIFICATION_SAVE_FILES_FAIL_BTN_TEXT);
                        ModalPanel.Instance.Choice(title, body, button, () => {StartGameFlow.Instance.reload();}, false);
                    }
                }
                else {                    
                    state = Task.State.Fail;
                    string title = TextModel.findByNameAndReplaceLbs(TID.TID_NOTIFICATION_DOWNLOAD_FILES_FAIL_TITLE_TEXT);
                    string body = TextModel.findByNameAndReplaceLbs(TID.TID_NOTIFICATION_DOWNLOAD_FILES_FAIL_BODY_TEXT);
                    string button = TextModel.findByNameAndReplaceLbs(TID.TID_NOTIFICATION_DOWNLOAD_FILES_FAIL_BTN_TEXT);
                    ModalPanel.Instance.Choice(title, body, button, () => {StartGameFlow.Instance.reload();}, false);
                }
            }
            else {
                dataStr = helper.getBigMapTmplFromPPref();
            }
            if (state != Task.State.Fail) {
                Grid[] bigMapTmpls = helper.loadBigMapTmpls(dataStr);
                // Sector templates come from the first big map template, so the parsed array must
                // hold at least one grid.
                Grid[] sectorTmpls = helper.loadSectorTmpls(bigMapTmpls[0]);
                Singleton<BigMap>.Instance.setup(bigMapTmpls, sectorTmpls);
            }
        }
    }
}
