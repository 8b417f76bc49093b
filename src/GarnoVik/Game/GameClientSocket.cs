/*
 * A Unity socket.io component that opens a websocket to the same game server host as GameClient
 * and passes server push events to one GameUpdate instance. connectEvent() builds the URL,
 * initialises and connects, then registers the connect, disconnect and authentication handlers.
 * The server's "authenticate" request is answered with the client headers, and the "authenticated"
 * reply marks the socket opened and tells listeners through OnSocketConnectStateChanged. The
 * turn...NotificationsOn methods add or remove GameUpdate handlers by command name. A disconnect
 * event, or a disconnected status from GameClientStatus, takes the socket down.
 */
using UnityEngine;
using SocketIO;
using GarnoVik.Loading;
using C5;

namespace GarnoVik.Game{
    public class GameClientSocket : SocketIOComponent
    {
        /// <summary>
        /// True from the first "authenticated" event until a disconnect; it stops repeat
        /// notifications and gates teardown in disconnectSocket.
        /// </summary>
        bool opened;
        public delegate void SocketConnectStateChanged(bool connected);
        public event SocketConnectStateChanged OnSocketConnectStateChanged;
        GameUpdate gameUpdate = new GameUpdate();



        public override void Awake()
        {
            base.Awake();
            opened = false;
            GameClientStatus gcS = GameObject.Find("GarnoVikGameClientStatus").GetComponent<GameClientStatus>();
            gcS.OnGameClientStatusChanged += onGameClientStatusChanged;
        }
        public void connectEvent(){
            // Uses Engine.IO protocol 4 over the websocket transport only.
            url = "ws://" + GameClient.SERVER + "/socket.io/?EIO=4&transport=websocket";

            base.init();
            Connect();

            On("connect", connectEvent);
            On("disconnect", disconnectEvent);
            On("authenticated", authenticatedEvent);
            On("authenticate", authenticateEvent);
        }


        #region BIGMAP
        /// <summary>
        /// Each CMD name is paired with the GameUpdate method of the same name, and the off branch
        /// removes exactly those delegates.
        /// </summary>
        public void turnBigMapMovesNotificationsOn(bool on){
            if (on){
                On(CMD.CreateMove.ToString(), gameUpdate.CreateMove);
                On(CMD.RecallMove.ToString(), gameUpdate.RecallMove);
                On(CMD.CancelMove.ToString(), gameUpdate.CancelMove);
                On(CMD.FinishNowMove.ToString(), gameUpdate.FinishNowMove);
                On(CMD.BoostMove.ToString(), gameUpdate.BoostMove);
                On(CMD.AllMoves.ToString(), gameUpdate.AllMoves);

                On(CMD.CaravanCreated.ToString(), gameUpdate.CaravanCreated);
            }
            else{
                Off(CMD.CreateMove.ToString(), gameUpdate.CreateMove);
                Off(CMD.RecallMove.ToString(), gameUpdate.RecallMove);
                Off(CMD.CancelMove.ToString(), gameUpdate.CancelMove);
                Off(CMD.FinishNowMove.ToString(), gameUpdate.FinishNowMove);
                Off(CMD.BoostMove.ToString(), gameUpdate.BoostMove);
                Off(CMD.AllMoves.ToString(), gameUpdate.AllMoves);

                Off(CMD.CaravanCreated.ToString(), gameUpdate.CaravanCreated);
            }
        }
        #endregion
        #region BIGMAP
        /// <summary>
        /// Registration depends on isAddedAndIsSingleOn for each command name. The off branch
        /// removes only the NodeUpdate and NodeRemoved handlers, so the GetBigMapCellState handler
        /// stays registered.
        /// </summary>
        public void turnBigMapNodeNotificationsOn(bool on){
            if (on){
                if(!isAddedAndIsSingleOn(CMD.NodeUpdate.ToString())){
                    On(CMD.NodeUpdate.ToString(), gameUpdate.NodeUpdate);
                    On(CMD.NodeRemoved.ToString(), gameUpdate.NodeRemoved);
                }

                if(!isAddedAndIsSingleOn(CMD.NodeUpdate.ToString())){
                    On(CMD.NodeUpdate.ToString(), gameUpdate.NodeUpdate);
                    On(CMD.NodeRemoved.ToString(), gameUpdate.NodeRemoved);
                }

                string cmdStr = CMD.GetBigMapCellState.ToString();
                if(!isAddedAndIsSingleOn(cmdStr)){
                    On(cmdStr, gameUpdate.GetBigMapCellState);
                }
            }
            else{
                Off(CMD.NodeUpdate.ToString(), gameUpdate.NodeUpdate);
                Off(CMD.NodeRemoved.ToString(), gameUpdate.NodeRemoved);
            }
        }
        #endregion
        #region SERVER
        public void turnServerNotificationsOn(bool on){
            if (on){
                On(CMD.Notification.ToString(), gameUpdate.Notification);
            }
            else{
                 Off(CMD.Notification.ToString(), gameUpdate.Notification);
            }
        }
        #endregion

        /// <summary>
        /// A plain socket connect does not mark the socket opened; only "authenticated" does.
        /// </summary>
        void connectEvent(SocketIOEvent e){
            if (opened){return;}

        }
        void authenticatedEvent(SocketIOEvent e){
            if (opened){return;}
            opened = true;
            if (OnSocketConnectStateChanged != null){
                OnSocketConnectStateChanged(true);
            }
        }
        void authenticateEvent(SocketIOEvent e){
            // Sends the headers dictionary of the Client singleton as a JSON object, which carries
            // the uid, token and session values when they are set.
            Emit("authenticate", new JSONObject(Client.getClientSingleton().headers));
        }

        /// <summary>
        /// Disables the component and aborts, then calls Client.disconnect only if the socket had
        /// been authenticated. Listeners are always told false, and opened is cleared last so the
        /// earlier check still sees the old value.
        /// </summary>
        void disconnectEvent(SocketIOEvent e){
            enabled = false;

            abort();


            if (opened){
                Client.disconnect();
            }
            if (OnSocketConnectStateChanged != null){
                OnSocketConnectStateChanged(false);
            }
            opened =false;
        }
        public GameUpdate getGameUpdate(){
            return gameUpdate;
        }
        public void disconnectSocket(){
            // Runs only while opened. It removes every notification handler, closes the socket,
            // unhooks the connect and disconnect handlers, and then calls OnDestroy to detach from
            // the status object and drop all listeners.
            if (opened)
            {
                turnBigMapMovesNotificationsOn(false);
                turnBigMapNodeNotificationsOn(false);
                turnServerNotificationsOn(false);

                Close();

                Off("connect", connectEvent);
                Off("disconnect", disconnectEvent);


                OnDestroy();
            }
            
        }
        void onGameClientStatusChanged(GameClientStatus.State state){
            switch (state){
                case GameClientStatus.State.disconected:

                    disconnectSocket();
                    break;
            }

        }
        public override void OnDestroy()
        {
            // During a reload or while quitting it returns before base.OnDestroy, so neither the
            // base cleanup nor the unsubscription runs.
            if (StartGameFlow.reLoading || GameApplication.quitting) {return;}
            base.OnDestroy();
            GameObject gcStatusGO = GameObject.Find("GarnoVikGameClientStatus");
            if (gcStatusGO != null){
                GameClientStatus gcS = gcStatusGO.GetComponent<GameClientStatus>();
                gcS.OnGameClientStatusChanged -= onGameClientStatusChanged;
            }
            // Drops every subscriber, so a reused instance starts with no listeners.
            OnSocketConnectStateChanged = null;

        }
        #region GETTERS_SETTERS
        public bool isOpened(){
            return opened;
        }
        #endregion
    }
}
