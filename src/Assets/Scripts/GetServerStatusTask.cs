/*
 * Asks the server for its status and decides whether start-up may continue. The callback keeps the
 * finished ClientAction and marks the task ReadyToComplete. executeComplete syncs
 * GlobalTimePlanner to server time, then fails with a modal when maintenance is running or the
 * server's game version differs. Otherwise it records the big map version and whether
 * DownloadBigMapTmplTask must download templates. Every failure modal has one button, and each one
 * reloads StartGameFlow.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using GarnoVik.Game;

namespace GarnoVik.Loading
{
    public class GetServerStatusTask : DownloadTask
    {
        public GetServerStatusTask(params Task[] taskDependences): base(TaskState.ServerStatusCheck, taskDependences) {}

        public override void execute() {
            state = Task.State.Doing;
            clientAction = GarnoVik.Game.Client.getServerStatus(onActionComplete);
            trackDownloadProgress();
        }

        private void onActionComplete(GarnoVik.Game.ClientAction ca) {
            clientAction = ca;
            state = Task.State.ReadyToComplete;
        }

        public override void executeComplete() {
            if (clientAction.success()) {
                // The cast assumes Client.getServerStatus hands back a GetServerStatus action.
                var gss = (GetServerStatus) clientAction;
                // The planner must be started with server time before remainingTimeSec is asked
                // about the maintenance end.
                SingletonEntity<GlobalTimePlanner>.Instance.startWithServerTimeSec(gss.getServerTimeSec());
                float remainingMT = SingletonEntity<GlobalTimePlanner>.Instance.remainingTimeSec(gss.getServerMaintenanceCT());
                if (remainingMT > 0) {
                    state = Task.State.Fail;
                    // Seconds are rounded up to whole minutes: 90 s gives 1.5, shown as 2, and 30
                    // s gives 0.5, shown as 1.
                    int remainingMinutes = Mathf.CeilToInt(remainingMT / 60);
                    remainingMinutes = remainingMinutes == 0 ? 1 : remainingMinutes;
                    string  title = TextModel.findByNameAndReplaceLbs(TID.TID_NOTIFICATION_MAINTENANCE_BREAK_TITLE_TEXT);
                    string  body = TextModel.findByNameAndReplaceLbs(TID.TID_NOTIFICATION_MAINTENANCE_BREAK_BODY_TEXT,
                                                                      new KeyValuePair<string, string>("<count>", remainingMinutes.ToString()));
                    string  button = TextModel.findByNameAndReplaceLbs(TID.TID_NOTIFICATION_MAINTENANCE_BREAK_BTN_TEXT);
                    ModalPanel.Instance.Choice(title, body, button, () => {StartGameFlow.Instance.reload();}, false);
                }
                else if (!gss.getGameVersion().Equals("0.0.9")) {
                    state = Task.State.Fail;
                    string title = TextModel.findByNameAndReplaceLbs(TID.TID_NOTIFICATION_UPDATE_TITLE_TEXT);
                    string body = TextModel.findByNameAndReplaceLbs(TID.TID_NOTIFICATION_UPDATE_BODY_TEXT);
                    string button = TextModel.findByNameAndReplaceLbs(TID.TID_NOTIFICATION_UPDATE_BTN_TEXT);
                    ModalPanel.Instance.Choice(title, body, button, () => {Application.OpenURL(GameInfo.Instance.marketDir);
                                                                           StartGameFlow.Instance.reload();}, false);
                }
                else {
                    StartGameFlow.Instance.bmVersion = gss.getBigMapVersion();
                    // Templates are downloaded only when the stored copy's version differs from
                    // the one the server just reported.
                    StartGameFlow.Instance.downloadBigMapTmpls = !new BigMapTmplLoader().isEqualVersion(StartGameFlow.Instance.bmVersion);
                    // Success sets Completed directly, while every other path sets Fail.
                    state = Task.State.Completed;
                }
            }
            else{
                state = Task.State.Fail;
                // A service-unavailable reply reuses the maintenance text with a fixed count of
                // 0.5 rather than a computed number of minutes; any other failure shows the
                // connection error text.
                if (clientAction.serviceUnavailable()) {
                    string  title = TextModel.findByNameAndReplaceLbs(TID.TID_NOTIFICATION_MAINTENANCE_BREAK_TITLE_TEXT);
                    string  body = TextModel.findByNameAndReplaceLbs(TID.TID_NOTIFICATION_MAINTENANCE_BREAK_BODY_TEXT,
                                                                     new KeyValuePair<string, string>("<count>", "0.5"));
                    string  button = TextModel.findByNameAndReplaceLbs(TID.TID_NOTIFICATION_MAINTENANCE_BREAK_BTN_TEXT);
                    ModalPanel.Instance.Choice(title, body, button, () => {StartGameFlow.Instance.reload();}, false);
                }
                else {
                    string  title = TextModel.findByNameAndReplaceLbs(TID.TID_NOTIFICATION_CONNECTION_ERROR_TITLE_TEXT);
                    string  body = TextModel.findByNameAndReplaceLbs(TID.TID_NOTIFICATION_CONNECTION_ERROR_BODY_TEXT);
                    string  button = TextModel.findByNameAndReplaceLbs(TID.TID_NOTIFICATION_CONNECTION_ERROR_BTN_TEXT);
                    ModalPanel.Instance.Choice(title, body, button, () => {StartGameFlow.Instance.reload();}, false);
                }
            }
        }
    }
}
