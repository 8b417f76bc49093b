/*
 * A Unity component, built on HttpClient, that sends requests to the game server's REST API and
 * keeps the headers those requests carry. Awake sets up the headers with a JSON content type and
 * restores saved uid and token values if both exist; setSessionID adds a session header later.
 * Each request helper builds its own ClientAction, and sendAction records it in the actions list,
 * hooks its completion, and sends it. When the scene's GameClientStatus object reports a
 * disconnect, all pending actions are cancelled. Awake must run before any request, because it
 * creates both the headers and the actions list.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using GarnoVik.Loading;

namespace GarnoVik.Game
{
    public class GameClient : HttpClient
    {
        private const short TIME_OUT_REQ_SEC = 5;
        private const short AUTO_DISCONECT_SEC = 5;
        private const short AUTO_ARE_YOU_HERE_SEC = 5;
        // Game server (host:port) from the GAME_SERVER environment variable; this machine by default.
        public static readonly string SERVER = System.Environment.GetEnvironmentVariable("GAME_SERVER") ?? "127.0.0.1:18001";
        public static readonly string URI = "http://" + SERVER + "/api/v1";
        /// <summary>
        /// Phase of the client, written only through setState: waitForReq after Awake, peekReq
        /// after an accepted completion, disconected after a status change.
        /// </summary>
        private enum State : byte
        {
            waitForReq,
            peekReq,
            waitForRes,
            disconected

        }
        
        /// <summary>
        /// When _useFakeCredentials is set, setCredentials ignores the token and id it is given and
        /// uses these inspector values instead.
        /// </summary>
        [Header("Fake Credentials")]
        public bool _useFakeCredentials;
        public string _userID, _fbToken;

        State state;
        public bool newClientPerSessionDebug;
        /// <summary>
        /// The keys used here are Content-Type, uid, token and session; getID and getFbToken index
        /// it directly, so they throw KeyNotFoundException if credentials were never set.
        /// </summary>
        public Dictionary<string,string> headers;
        bool hasCredentialsSet;
        LatencyMeasure latencyMeasure;

        /// <summary>
        /// Actions in flight: sendAction adds them, removeAction drops them, and clear cancels
        /// them.
        /// </summary>
        IList<ClientAction> actions;

        public GameClient(){


        }
        public void Awake(){
            hasCredentialsSet = false;
            state = State.waitForReq;
            // The capacity of 1 is only a starting size, since uid, token and session are added
            // later.
            headers = new Dictionary<string, string>(1);
            headers.Add("Content-Type", "application/json");

            // hasCredentials requires both saved values to be non-empty, so the restored pair
            // passes the same check in setCredentials.
            if (hasCredentials()){
                string fbToken =  SaveSys.getString("LOGIN_FB_TOKEN", string.Empty);
                string userID =  SaveSys.getString("LOGIN_USER_ID", string.Empty);
                setCredentials(fbToken, userID);
            }
            actions = new List<ClientAction>(2);
            // GameObject.Find returns null if no object with this exact name is in the scene, and
            // GetComponent would then throw.
            GameClientStatus gcS = GameObject.Find("GarnoVikGameClientStatus").GetComponent<GameClientStatus>();

            gcS.OnGameClientStatusChanged += onGameClientStatusChanged;

        }
        /// <summary>
        /// A null or empty id leaves any earlier session header in place and only logs the failure.
        /// </summary>
        public void setSessionID(string sessionID){
            if (!string.IsNullOrEmpty(sessionID)){
                headers["session"] = sessionID.ToString();
            }
            else{
                Debug.Log("Client Login  , Fail");
            }
        }
        
        public void setCredentials(string fbToken, string userID){
            if (_useFakeCredentials){
                fbToken =  _fbToken;
                userID =  _userID;
                Debug.LogWarning("Using fake Credentials, be sure that the user \"" + userID + "\" Exist");
            }
            // Both values must be non-empty. For example, token "abc" with an empty id gives
            // false, the headers and saved values stay unchanged, and an error is logged.
            hasCredentialsSet = !string.IsNullOrEmpty(fbToken) && !string.IsNullOrEmpty(userID);
            if(hasCredentialsSet){
                headers["uid"] = userID.ToString();
                headers["token"] = fbToken.ToString();

                //Save useful login credentials
                SaveSys.setString("LOGIN_FB_TOKEN", fbToken);
                SaveSys.setString("LOGIN_USER_ID", userID);
            }
            else{
                Debug.LogError("Client has credentials: NOT OK");
            }
        }
        /// <summary>
        /// Reads the persisted values, not the headers, so it reflects what setCredentials last
        /// saved.
        /// </summary>
        public bool hasCredentials(){
            string userID =  SaveSys.getString("LOGIN_USER_ID", string.Empty);
            string fbToken =  SaveSys.getString("LOGIN_FB_TOKEN", string.Empty);

            return !string.IsNullOrEmpty(userID) && !string.IsNullOrEmpty(fbToken);
        }
        /// <summary>
        /// True once setSessionID has received a non-empty id.
        /// </summary>
        public bool hasSessionId(){
            return headers.ContainsKey("session");
        }


        /// <summary>
        /// The LatencyMeasure is created on the first call and bound to this client; later calls
        /// reuse it.
        /// </summary>
        public int getLatencyAvgMS(){
            if(latencyMeasure==null){
                latencyMeasure = new LatencyMeasure(this);
            }
            int lAvg = 0;
            if(latencyMeasure!=null){
                lAvg = latencyMeasure.getLatencyAvgMS();
            }

            return lAvg;
        }
        /// <summary>
        /// Like the other helpers, it builds the action, sends it through sendAction, and returns
        /// it so the caller can keep a reference.
        /// </summary>
        public ClientAction singUp(ClientAction.ActionComplete onCmdComplete){
            ClientAction cAction = null;
            cAction = new SignUpAction(this, onCmdComplete);
            sendAction(cAction);
            return cAction;
        }
        public ClientAction login(ClientAction.ActionComplete onCmdComplete){
            ClientAction cAction = null;
            cAction = new Login(this, onCmdComplete);
            sendAction(cAction);
            return cAction;

        }
        public ClientAction sendCmd(CMD cmd, params string[] args)
        {
            ClientAction cAction = null;
            // Without a callback the action is created with a null completion handler.
            cAction = new SendCmd(this, cmd, null, args);
            sendAction(cAction);
            return cAction;
        }
        public ClientAction sendCmd(CMD cmd, ClientAction.ActionComplete onCmdComplete, params string[] args){
            ClientAction cAction = null;
            cAction = new SendCmd(this, cmd, onCmdComplete, args);
            sendAction(cAction);
            return cAction;
        }
        public ClientAction sendCmd(CMD cmd, object objCheck, params string[] args)
        {
            ClientAction cAction = null;
            // The completion callback is the resHandler of a CMDCheck built from the command and
            // objCheck.
            cAction = new SendCmd(this, cmd, new ClientAction.ActionComplete(new CMDCheck(cmd, objCheck).resHandler), args);
            sendAction(cAction);
            return cAction;
        }
        /// <summary>
        /// The action is recorded and subscribed before send, so a completion raised during send
        /// still finds the action in the list and its handler attached.
        /// </summary>
        public void sendAction(ClientAction cAction){
            actions.Add(cAction);
            cAction.OnActionComplete += removeAction;
            cAction.send();
        }
        void removeAction(ClientAction action){
            // Only these four outcomes unhook the handler and move the state to peekReq; any other
            // outcome only drops the action from the list.
            if (action.success() || action.notImplemented() || action.notFound() || action.teapot()){
                action.OnActionComplete -= removeAction;
                actions.Remove(action);
                setState(State.peekReq);
            }
            else{
                actions.Remove(action);
            }
        }
        /// <summary>
        /// Cancels each pending action in list order, then empties the list.
        /// </summary>
        void clear(){
            for (int i = 0; i < actions.Count; i++){
                actions[i].cancel();
            }
            actions.Clear();
        }
        public ClientAction checkInternetConnection(ClientAction.ActionComplete onCmdComplete){
            ClientAction cAction = null;
            cAction = new CheckInternetConnection(this, onCmdComplete);
            sendAction(cAction);
            return cAction;
        }
        public ClientAction getGameVersion(ClientAction.ActionComplete onCmdComplete){
            ClientAction cAction = null;
            cAction = new GetGameVersion(this, onCmdComplete);
            sendAction(cAction);
            return cAction;
        }
        public ClientAction getServerStatus(ClientAction.ActionComplete onCmdComplete){
            ClientAction cAction = null;
            cAction = new GetServerStatus(this, onCmdComplete);
            sendAction(cAction);
            return cAction;
        }
        
        public ClientAction downloadBigMapTmpl(ClientAction.ActionComplete onCmdComplete){
            ClientAction cAction = null;
            cAction = new DownloadBigMapTmpl(this, onCmdComplete);
            sendAction(cAction);
            return cAction;
        }
        
        void setState(State newState){
            state = newState;
        }
        /// <summary>
        /// Only the disconnected status is handled; any other status is ignored.
        /// </summary>
        void onGameClientStatusChanged(GameClientStatus.State state){
            switch (state){
                case GameClientStatus.State.disconected:

                clear();
                setState(State.disconected);

                break;
            }

        }

        void OnDestroy()
        {
            // Unsubscribing is skipped during a reload or while quitting, and the null check
            // covers a status object that is already gone.
            if (StartGameFlow.reLoading || GameApplication.quitting) {return;}
            GameObject gcStatusGO = GameObject.Find("GarnoVikGameClientStatus");
            if (gcStatusGO != null){
                GameClientStatus gcS = gcStatusGO.GetComponent<GameClientStatus>();
                gcS.OnGameClientStatusChanged -= onGameClientStatusChanged;
            }


        }
        #region SETTER_GETTERS
        public string getID(){
            return headers["uid"];
        }
        public string getFbToken(){
            return headers["token"];
        }
        #endregion
    }
}
