/*
 * Turns a few message types into text labels. Every unlisted type gives "Undefined message!".
 */
using UnityEngine;

public class Messages {
    
    public Messages() {}

    public string MessageToString(MessageType msg) {
        switch (msg) {
        case MessageType.Msg_PathReady:
            return "Msg_PathReady";
        case MessageType.Msg_NoPathAvailable:
            return "Msg_NoPathAvailable";
        // Several labels differ from the enum member name, so searching text by the enum name will
        // not find them.
        case MessageType.Msg_TakeHitPoints:
            return "Msg_TakeThatMF";
        case MessageType.Msg_YouKillMe:
            return "Msg_YouGotMeYouSOB";
        case MessageType.Msg_GoalQueueEmpty:
            return "Msg_GoalQueueEmpty";
        case MessageType.Msg_OpenSesame:
            return "Msg_OpenSesame";
        case MessageType.Msg_GunshotSound:
            return "Msg_GunshotSound";
        case MessageType.Msg_UnitRemoved:
            return "Msg_UserHasRemovedBot";
        default:
            return "Undefined message!";
        }
    }
}
