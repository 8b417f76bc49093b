/*
 * Gives game code one static entry point to the server, reached through scene objects found by
 * name. The GameClient and GameClientSocket components are cached on first lookup. Request calls
 * go to GameClient and return a ClientAction that tracks one request. In each action, send()
 * issues a GET or POST, the handler passes the status line and body to setResponseWWW, and
 * onCmdComplete sets the done flag and raises OnActionComplete. The Local* actions build the same
 * responses without the server, from GUIDs, local files, a cached replay or BigMapReadAll.
 * GameUpdate holds socket-event handlers that apply moves, nodes, caravans and notifications to
 * BigMap and the main player's systems.
 */
using System;
using System.Net;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;
using GarnoVik.Replay;

namespace GarnoVik.Game
{
	/// <summary>
	/// Stateless facade apart from the two cached components; every method either forwards to
	/// GameClient, forwards to GameClientSocket, or changes GameClientStatus.
	/// </summary>
	public static class Client
	{
		/// <summary>
		/// Filled lazily by getClientSingleton; signUp reads this field directly, so something must
		/// have called getClientSingleton or init first.
		/// </summary>
		private static GameClient client;
		private static GameClientSocket socketClient;

        /// <summary>
        /// GameObject.Find runs only while the field is null, so the scene search happens once; if
        /// the object is missing, GetComponent is called on null and throws NullReferenceException.
        /// </summary>
        public static GameClient getClientSingleton()
        {
            if (client == null)
            {
                client = GameObject.Find ("GarnoVikGameClient").GetComponent<GameClient> ();
            }
			return client;
        }

        /// <summary>
        /// Unlike getClientSingleton this tolerates a missing GameObject and returns null, leaving
        /// the field unset so the next call searches again; the forwarding methods below
        /// dereference the result without a check.
        /// </summary>
        public static GameClientSocket getSocketClientSingleton ()
        {
            if (socketClient == null)
            {
                GameObject scGO = GameObject.Find ("GarnoVikGameSocketIOClient");
                if (scGO != null)
                {
                    socketClient = scGO.GetComponent<GameClientSocket> ();
                }
            }
            return socketClient;
        }

        /// <summary>
        /// Runs Awake by hand on the status, socket and client components, in that order, instead
        /// of waiting for Unity to call it.
        /// </summary>
        public static void init ()
        {
            GameClientStatus gcs = GameObject.Find ("GarnoVikGameClientStatus").GetComponent<GameClientStatus> ();
            gcs.Awake ();

            getSocketClientSingleton().Awake ();
            getClientSingleton().Awake ();
        }
        /// <summary>
        /// Uses the cached field rather than getClientSingleton, so it needs init or another lookup
        /// to have run earlier.
        /// </summary>
        public static ClientAction signUp (ClientAction.ActionComplete onCmdComplete)
        {
            return client.singUp (onCmdComplete);
		}

		public static bool hasCredentials ()
        {
			return getClientSingleton().hasCredentials ();
		}
        
		public static ClientAction login(ClientAction.ActionComplete onCmdComplete)
        {
			return getClientSingleton().login(onCmdComplete);
		}

		public static bool hasSessionID ()
		{
			return getClientSingleton().hasSessionId ();
		}

		public static ClientAction checkInternetConnection (ClientAction.ActionComplete onCmdComplete)
		{
			return getClientSingleton().checkInternetConnection(onCmdComplete);
		}

		public static ClientAction getGameVersion (ClientAction.ActionComplete onCmdComplete)
		{
			return getClientSingleton().getGameVersion(onCmdComplete);
		}

		public static ClientAction getServerStatus (ClientAction.ActionComplete onCmdComplete)
		{
			return getClientSingleton().getServerStatus(onCmdComplete);
		}

        public static ClientAction downloadBigMapTmpl(ClientAction.ActionComplete onCmdComplete)
        {
            return getClientSingleton().downloadBigMapTmpl(onCmdComplete);
        }

        /// <summary>
        /// Three overloads differ only in the extra argument handed on to GameClient.sendCmd; args
        /// may be empty because it is a params array.
        /// </summary>
        public static ClientAction sendCmd (CMD cmd, params String[] args)
        {
			return getClientSingleton().sendCmd(cmd, args);
		}

		public static ClientAction sendCmd(CMD cmd, ClientAction.ActionComplete onCmdComplete, params String[] args)
		{
			return getClientSingleton().sendCmd (cmd, onCmdComplete, args);
		}

		public static ClientAction sendCmd(CMD cmd, object objCheck, params String[] args)
		{
			return getClientSingleton().sendCmd (cmd, objCheck, args);
		}

        public static void emitCmd (CMD cmd, String jsonData)
        {
            // The socket event name is the enum member's identifier, because enum ToString returns
            // that name.
            emitCmd (cmd.ToString (), jsonData);
        }
        public static void emitCmd (String cmd, String jsonData)
        {
            getSocketClientSingleton ().Emit (cmd.ToString (), jsonData);
        }

        public static void emitCmd (CMD cmd)
        {
            emitCmd (cmd.ToString());
        }

        public static void emitCmd (String cmd)
        {
            getSocketClientSingleton ().Emit (cmd.ToString ());
        }

        public static void emitCmd (CMD cmd, String jsonData, Action<JSONObject> action)
        {
            Debug.Log ("BECAREFULL, callback action doesnt work!");
            getSocketClientSingleton ().Emit (cmd.ToString (), jsonData, action);
        }

        public static void turnBigMapMovesNotificationsOn (bool on)
        {
            getSocketClientSingleton ().turnBigMapMovesNotificationsOn (on);
        }

        public static void turnBigMapNodeNotificationsOn (bool on)
        {
            getSocketClientSingleton ().turnBigMapNodeNotificationsOn (on);
        }

        public static void turnServerNotificationsOn (bool on)
        {
            getSocketClientSingleton ().turnServerNotificationsOn (on);
        }

        public static void connectSocketClient ()
        {
            getSocketClientSingleton ().connectEvent ();
        }

        public static void disconnectSocketClient ()
        {
            getSocketClientSingleton ().disconnectSocket ();
        }

        /// <summary>
        /// Only moves GameClientStatus to its disconnected state; closing the socket itself is done
        /// by disconnectSocketClient.
        /// </summary>
        public static void disconnect ()
        {
            GameClientStatus gcs = GameObject.Find ("GarnoVikGameClientStatus").GetComponent<GameClientStatus> ();
            gcs.setState (GameClientStatus.State.disconected);
        }
        public static void setWaitForReloalIfPauseLimitExceed (bool waitF)
        {
            GameClientStatus gcs = GameObject.Find ("GarnoVikGameClientStatus").GetComponent<GameClientStatus> ();
            gcs.setWaitForReloalIfPauseLimitExceed (waitF);
        }

        public static float getLatencyAvg ()
        {
            GameClient sc = getClientSingleton ();
            return sc.getLatencyAvgMS();
        }

        /// <summary>
        /// Subscribes to the socket's connect-state event; the same delegate instance must be
        /// passed to unRegisterOnSocketStateChanded to remove it.
        /// </summary>
        public static void registerOnSocketStateChanded (GameClientSocket.SocketConnectStateChanged socketStateChanged)
        {
            getSocketClientSingleton ().OnSocketConnectStateChanged += socketStateChanged;
        }
        public static void unRegisterOnSocketStateChanded (GameClientSocket.SocketConnectStateChanged socketStateChanged)
        {
            getSocketClientSingleton ().OnSocketConnectStateChanged -= socketStateChanged;
        }

        /// <summary>
        /// Returns the GameUpdate held by the socket component, whose handlers are driven by socket
        /// events.
        /// </summary>
        public static GameUpdate getGameUpates ()
        {
            return getSocketClientSingleton ().getGameUpdate ();
        }
    }

    public class Common
    {
        /// <summary>
        /// Built as three space-separated tokens so parseResponseCode reads the second one: "10.2.1
        /// 200 OK" yields 200, and the value on the next line yields 501.
        /// </summary>
        public const string HttpStatusOK = "10.2.1 200 OK";
        public const string HttpStatusNotImplemented = "10.5.2 501 Not Implemented";

        public Common ()
        {
        }

		/// <summary>
		/// Parses the text and narrows it with AsObject, so the result is meant to be a JSON object
		/// root.
		/// </summary>
		public static JSONNode str2JsonNode (string res)
		{
			JSONClass jData = JSONNode.Parse(res).AsObject;
			return jData;
		}

		public static string jsonNode2Str (JSONNode res)
		{
			return res.ToString ();
		}
    }

	/// <summary>
	/// One request's lifecycle: status and parsed body, a done flag, and the completion event that
	/// callers subscribe to through the constructor.
	/// </summary>
	public abstract class ClientAction
	{
		/// <summary>
		/// Set only when the content type does not contain "json", as with the big map template
		/// CSV.
		/// </summary>
		protected string responseStr;
		/// <summary>
		/// Set only when the status counts as success, the body is not empty and the content type
		/// contains "json"; otherwise it stays null.
		/// </summary>
		protected JSONNode response;
		protected bool done;
		protected GameClient client;
		private HttpStatusCode resStatus;

		/// <summary>
		/// A null onCmdComplete is harmless here, because adding a null delegate to an event leaves
		/// it unchanged.
		/// </summary>
		public ClientAction (GameClient client, ActionComplete onCmdComplete)
		{
			this.client = client;
			OnActionComplete += onCmdComplete;
		}

		public abstract void send ();

		public event ActionComplete OnActionComplete;

		public JSONNode getResponse ()
		{
			return response;
		}

		public string getResponseStr ()
		{
			return responseStr;
		}

		/// <summary>
		/// Returns success() rather than whether JSON was parsed. On a failed status the body is
		/// dropped entirely, and an empty body on success leaves both response fields unset. With
		/// the default "json" the body goes through Common.str2JsonNode; passing "text/csv" stores
		/// it raw in responseStr.
		/// </summary>
		public bool setResponseWWW (string resStatusStr, string responseStr, string contentType = "json")
		{
			resStatus = (HttpStatusCode)this.parseResponseCode (resStatusStr);
			bool res = success ();
			if (res) {
				if (! String.IsNullOrEmpty (responseStr)) {
					if (contentType.Contains ("json")) {
						response = Common.str2JsonNode (responseStr);
					} else {
						this.responseStr = responseStr;
					}
				}
			}
			return res;
		}

		/// <summary>
		/// Both 200 and 302 count as success.
		/// </summary>
		public bool success ()
		{
			return resStatus == HttpStatusCode.OK || resStatus == HttpStatusCode.Found;
		}

		public bool badGateway ()
		{
			return (resStatus == HttpStatusCode.BadGateway);
		}

		public bool notImplemented ()
		{
			return (resStatus == HttpStatusCode.NotImplemented);
		}

		public bool timeOut ()
		{
			return (resStatus == HttpStatusCode.RequestTimeout || resStatus == HttpStatusCode.GatewayTimeout);
		}

		public bool notFound ()
		{
			return (resStatus == HttpStatusCode.NotFound);
		}

		public bool internalServerError ()
		{
			return (resStatus == HttpStatusCode.InternalServerError);
		}

		public bool serviceUnavailable ()
		{
			return (resStatus == HttpStatusCode.ServiceUnavailable);
		}

		/// <summary>
		/// 418 has no named HttpStatusCode member, so the int is cast for the comparison.
		/// </summary>
		public bool teapot ()
		{
			return (resStatus == (HttpStatusCode)418);
		}

		/// <summary>
		/// Needs at least three space-separated tokens and takes the second as the code; "HTTP/1.1
		/// 404 Not Found" gives 404. A line with fewer tokens, or a non-numeric second token, logs
		/// an error and returns 0, so every status check on this action then reports false.
		/// </summary>
		public int parseResponseCode(string statusLine)
		{
			int code = 0;
			string[] components = statusLine.Split(' ');
			if (components.Length < 3) {
				Debug.LogError("invalid response status: " + statusLine);
			} else if (!int.TryParse(components[1], out code)) {
				Debug.LogError("invalid response code: " + components[1]);
			}
			return code;
		}

		public HttpStatusCode getResStatus ()
		{
			return resStatus;
		}

		/// <summary>
		/// done is set before the handlers run, so a handler that calls isDone already sees true.
		/// </summary>
		protected void onCmdComplete () {
			done = true;
			if (OnActionComplete != null) {
				OnActionComplete (this);
			}
		}

		/// <summary>
		/// Cancels on the shared GameClient, not on this action alone; SuccessClientAction has a
		/// null client, so cancel and getProgress cannot be used on it.
		/// </summary>
		public void cancel ()
		{
			client.cancel ();
		}

		public bool isDone ()
		{
			return done;
		}

		public float getProgress ()
		{
			return client.getProgress ();
		}

		public delegate void ActionComplete (ClientAction cl);
	}

	/// <summary>
	/// Already complete once constructed: the status is set to OK with an empty object body and
	/// done is set, so send does nothing. Its constructor passes a null callback and raises
	/// completion before returning, so a handler added afterwards is never called.
	/// </summary>
	public class SuccessClientAction : ClientAction
	{
		public SuccessClientAction () : base (null, null)
		{
			this.setResponseWWW(Common.HttpStatusOK, "{}");
			this.onCmdComplete ();
			this.done = true;
		}

		public override void send()
		{
		}
	}

	public class CheckInternetConnection : ClientAction
	{
		public CheckInternetConnection (GameClient client, ActionComplete onCmdComplete) : base (client, onCmdComplete) {}

		/// <summary>
		/// Targets an outside site rather than the game server; callers read the outcome from
		/// success() or the other status checks.
		/// </summary>
		public override void send ()
		{
			client.GET ("http://google.com", null, onRequestCompleteHandler);
		}
			
		private void onRequestCompleteHandler (string resStatus, string responseStr)
		{
			// The success flag is not used here; callers check the status themselves after
			// completion.
			bool isJson = this.setResponseWWW (resStatus, responseStr);
			onCmdComplete();
		}
	}

	public class GetGameVersion : ClientAction
	{
		public GetGameVersion (GameClient client, ActionComplete onCmdComplete) : base (client, onCmdComplete) {}

		public override void send ()
		{
			client.GET (GameClient.URI + "/game/version", null, onRequestCompleteHandler);
		}

		private void onRequestCompleteHandler (string resStatus, string responseStr)
		{
			bool isJson = this.setResponseWWW (resStatus, responseStr);
			onCmdComplete();
		}

		/// <summary>
		/// Reads the "v" field; response is null when the request failed or the body was empty, and
		/// this then throws.
		/// </summary>
		public string getVersion ()
		{
			return response ["v"].Value;
		}
	}


	public class GetServerStatus : ClientAction
	{
		public GetServerStatus (GameClient client, ActionComplete onCmdComplete) : base (client, onCmdComplete) {}

		public override void send ()
		{
			client.GET (GameClient.URI + "/game/status", null, onRequestCompleteHandler);
		}

		private void onRequestCompleteHandler (string resStatus, string responseStr)
		{
			bool isJsonWellDone = this.setResponseWWW (resStatus, responseStr);
			onCmdComplete();
		}

		/// <summary>
		/// The getters read fields "v", "mct", "s" and "tplv" of the status reply and need a
		/// successful reply, as getVersion does.
		/// </summary>
		public string getGameVersion ()
		{
			return response ["v"].Value;
		}

		public int getServerMaintenanceCT ()
		{
			return response ["mct"].AsInt;
		}

		public int getServerTimeSec ()
		{
			return response ["s"].AsInt;
		}

		public string getBigMapVersion()
		{
			return response["tplv"].Value;
		}
    }

    public class DownloadBigMapTmpl : ClientAction
    {
        public DownloadBigMapTmpl (GameClient client, ActionComplete onCmdComplete) : base (client, onCmdComplete) { }

        public override void send ()
        {
            client.GET (GameClient.URI + "/game/bigmaptmpl", null, onRequestCompleteHandler);
        }

        private void onRequestCompleteHandler (string resStatus, string responseStr)
        {
            // "text/csv" contains no "json", so the template is kept as text and read through
            // getResponseStr.
            bool isJsonWellDone = this.setResponseWWW (resStatus, responseStr, "text/csv");
            onCmdComplete();
        }
    }

    public class LatencyMeasureAction : ClientAction
    {
        /// <summary>
        /// Time in seconds from GlobalTimePlanner, recorded just before the GET goes out.
        /// </summary>
        private double sentReqTS = 0;
        private int latency = 0;

        public LatencyMeasureAction (GameClient client, ActionComplete onCmdComplete) : base (client, onCmdComplete) {}

        public override void send ()
        {
            
            sentReqTS = GlobalTimePlanner.Instance.nowSec();
            client.GET ("http://" + GameClient.SERVER + "/servertime", null, onRequestCompleteHandler);
        }

        private void onRequestCompleteHandler (string resStatus, string responseStr)
        {
            // The status is not checked, so a failed reply still records a round trip. For
            // example, sent at 100.25 s and answered at 100.40 s: 0.15 × 1000 = 150, floored to
            // 150 ms.
            latency = Mathf.FloorToInt((float)(GlobalTimePlanner.Instance.nowSec() - sentReqTS) * 1000f);
            onCmdComplete();
        }

        public int  getLatencyMS ()
        {
            return latency;
        }
    }

	public class SignUpAction: ClientAction
	{
		public SignUpAction (GameClient client, ActionComplete onCmdComplete) : base(client, onCmdComplete) {}
		public override void send ()
		{
			// On success, the reply's "token" and "uid" become the client's credentials; a failed
			// reply leaves the credentials unchanged.
			client.GET (GameClient.URI + "/users/signup", null, onRequestCompleteHandler);
		}

		private void onRequestCompleteHandler (string resStatus, string responseStr)
		{
			bool isJson = this.setResponseWWW (resStatus, responseStr);
			if (isJson) {
				client.setCredentials ((string)response ["token"], (string)response ["uid"]);
			}
			onCmdComplete ();
		}
	}

	public class LocalSignUpAction : ClientAction
	{
		public LocalSignUpAction (GameClient client, ActionComplete onCmdComplete) : base(client, onCmdComplete) {}

		/// <summary>
		/// Makes two fresh GUIDs as token and uid and passes them through setResponseWWW with an OK
		/// status, so response is filled as a server reply would fill it. The action then completes
		/// synchronously inside send.
		/// </summary>
		public override void send ()
		{
			JSONNode res = JSONNode.Parse ("{}").AsObject;
			res ["token"] = Guid.NewGuid ().ToString ();
			res ["uid"] = Guid.NewGuid ().ToString ();
			this.setResponseWWW(Common.HttpStatusOK, res.ToString());
			client.setCredentials ((string)response ["token"], (string)response ["uid"]);
			onCmdComplete ();
		}

		private void onRequestCompleteHandler (string responseStr)
		{
			onCmdComplete();
		}
	}

	public class LocalLogin : ClientAction
	{
		public LocalLogin (GameClient client, ActionComplete onCmdComplete) : base(client, onCmdComplete) {}

		/// <summary>
		/// Same local pattern as LocalSignUpAction, with one GUID stored as the session id.
		/// </summary>
		public override void send ()
		{
			JSONNode res = JSONNode.Parse ("{}").AsObject;
			res ["session"] = Guid.NewGuid ().ToString ();
			this.setResponseWWW(Common.HttpStatusOK, res.ToString());
			client.setSessionID ((string)response ["session"]);
			onCmdComplete ();
		}

		private void onRequestCompleteHandler (string responseStr)
		{
			onCmdComplete();
		}
	}

	public class Login : ClientAction
	{
		public Login (GameClient client, ActionComplete onCmdComplete) : base(client, onCmdComplete) {}

		public override void send ()
		{
			// Sends the client's headers, unlike the sign-up and status GETs, which pass null.
			client.GET (GameClient.URI + "/users/login", client.headers, onRequestCompleteHandler);
		}

		private void onRequestCompleteHandler (string resStatus, string responseStr)
		{
			bool isJson = this.setResponseWWW (resStatus, responseStr);
			if (isJson) {
				// On success the session id is set to the fixed value "2"; the parsed body is not
				// read.
				client.setSessionID ("2");
			}
			onCmdComplete ();
		}
	}

	public class SendCmd : ClientAction
	{
		private CMD cmdID;
		private string[] args;

		public SendCmd (GameClient client, CMD cmdID, ActionComplete onCmdComplete, params string[] args) :
		base(client, onCmdComplete)
		{
			this.cmdID = cmdID;
			this.args = args;
		}

		/// <summary>
		/// For GetReplay, a cached long replay with the same id completes the action synchronously
		/// from the cache, and no POST is sent.
		/// </summary>
		public override void send ()
		{
			String uri = GameClient.URI + "/cmd";

            this.cmdID = cmdID;
            if (this.cmdID == CMD.GetReplay)
            {
                // GetReplay expects the replay id as the first argument; an empty args array
                // throws here.
                String rID = this.args[0];
                ReplayLog replayCached = DataPersistent.Instance.getMainPlayer().getReplaySys().getReplayCached();

                if(replayCached!=null && replayCached.getReplayID().Equals(rID) && replayCached.isLongReplay())
                {
                    onRequestCompleteHandler(Common.HttpStatusOK, replayCached.getReplayData().ToString());
                    return;
                }
            }
            // The body has the form {"cmd":{"c":"<numeric id>","a":"<args joined by commas>"}}, so
            // args "5" and "7" become "a":"5,7" and the command id goes out as its integer value
            // in string form.
            JSONNode cmdJSN = JSONNode.Parse("{}").AsObject;


            JSONNode rootJSN = JSONNode.Parse("{}").AsObject;
            cmdJSN.Add("c", ((int)this.cmdID).ToString());
            String argsStr = String.Join(",", this.args);
            cmdJSN.Add("a", argsStr);
            rootJSN.Add("cmd", cmdJSN);
            String req = rootJSN.ToString();
            client.POST(uri, client.headers, req, new HttpClient.RequestComplete(onRequestCompleteHandler));
        }

        protected void onRequestCompleteHandler (string resStatus, string resStr)
		{
			bool b = this.setResponseWWW (resStatus, resStr);
			onCmdComplete ();
		}

		public CMD getCmd ()
		{
			return this.cmdID;
		}
		/// <summary>
		/// Returns the same comma-joined form that was sent, whereas LocalSendCmd.getArgs returns
		/// the array.
		/// </summary>
		public String getArgs ()
		{
			return String.Join (",", this.args);
		}
	}

	/// <summary>
	/// Answers a few commands without the game server: game states and replays from local paths or
	/// the cache, and big map cells from BigMapReadAll. Any other command gets a 501 status.
	/// </summary>
	public class LocalSendCmd : ClientAction
	{
		private CMD cmdID;
		private string[] args;
		/// <summary>
		/// Holds cell ids waiting to be processed for GetBigMapCellState, built anew on each send.
		/// </summary>
		private Stack<String> argsStack;

		/// <summary>
		/// Static, so one BigMapReadAll is built lazily on first use and shared by every
		/// LocalSendCmd.
		/// </summary>
		private static BigMapReadAll bmReadAll;

		public LocalSendCmd (GameClient client, CMD cmdID, ActionComplete onCmdComplete, params string[] args) :
		base(client, onCmdComplete)
		{
			this.cmdID = cmdID;
			this.args = args;
		}
        public override void send()
        {
            switch (this.cmdID)
            {
                case CMD.GetPlayerGameState:
                    String uri = "";
                    // In debug testing the first argument is an NPC name; that NPC's level file is
                    // read from disk synchronously and passed straight to the handler.
                    if (GUIDebugMenu.debugTesting)
                    {
                        NPCModel npcM = NPCModel.FindByName(this.args[0], 1);
                        string abs = npcM.LevelFile;
                        string data = System.IO.File.ReadAllText(abs);
                        onRequestCompleteHandlerForGetPlayerGameState(Common.HttpStatusOK, data);
                    }
                    else
                    {
						String gsFileName = this.args [0];
						// Otherwise the first argument is a file name resolved under
						// "level/gamestates/" with ".json" appended, then fetched with a GET.
						uri = InputOutputString.getConcatPath("level/gamestates/") + gsFileName + ".json";
						client.GET(uri, null, new HttpClient.RequestComplete(this.onRequestCompleteHandlerForGetPlayerGameState));
                    }

                        break;

                case CMD.GetReplay:
                    String rID = this.args[0];
                    ReplayLog replayCached = DataPersistent.Instance.getMainPlayer().getReplaySys().getReplayCached();

                    // Same cache test as in SendCmd; a miss loads "replays/<id>.json" from the
                    // local path. Both outcomes go through the game-state handler, since it only
                    // stores the reply.
                    if (replayCached != null && replayCached.getReplayID().Equals(rID) && replayCached.isLongReplay())
                    {
                        onRequestCompleteHandlerForGetPlayerGameState(Common.HttpStatusOK, replayCached.getReplayData().ToString());
                    }else
                    { 
						uri = InputOutputString.getConcatPath("replays/" + rID + ".json");
						client.GET(uri, null, new HttpClient.RequestComplete(this.onRequestCompleteHandlerForGetPlayerGameState));
                    }
                    break;

              
                case CMD.GetBigMapCellState:

                    // Pushing from the last index down means Pop returns the ids in their original
                    // order: args "3","8" push "8" then "3", so cell 3 is handled first.
                    int pLen = this.args.Length;
                    argsStack = new Stack<String>(pLen);
                    //Loop from the end of the array, do not use size-1 because
                    //size might be 0!
                    while (pLen-- > 0)
                        argsStack.Push(this.args[pLen]);

                    if (argsStack.Count > 0)
                    {
                        this.processStackArg();
                    }
                    else
                    {
                        // With no cell ids the reply is an OK response holding an empty "c" array,
                        // completed at once.
                        setResponseWWW(Common.HttpStatusOK, "{\"c\":[]}");
                        onCmdComplete();
                    }

                    break;

                default:
                    // The 501 status fails success(), so response stays null and callers see
                    // notImplemented().
                    setResponseWWW(Common.HttpStatusNotImplemented, "{}");
                    onCmdComplete();
                    break;
            }
        }
        
        protected void onRequestCompleteHandlerForGetPlayerGameState (string resStatus, string resStr)
        {
            bool b = this.setResponseWWW (resStatus, resStr);
            onCmdComplete ();
        }

        //Sometimes game client part might be not implemented in game server
        //but we need the data
        //Here is the case of the requested big map cell data
        private void processStackArg ()
        {
            //Cell id
            int cellID = int.Parse (argsStack.Pop ());

            if (bmReadAll == null)
                bmReadAll = new BigMapReadAll ();

            // The key pads the id to five digits, so cell 42 becomes "bm_cell_id00042".
            string cellKey = "bm_cell_id" + cellID.ToString ("00000");
            // Runs synchronously: the handler calls processStackArg again while ids remain, so the
            // call depth grows with the number of cells requested.
            onRequestCompleteHandlerForGetBigMapCellState (Common.HttpStatusOK, bmReadAll.cellID[cellKey]);
        }

        /// <summary>
        /// Gathers every requested cell into a single {"c":[...]} reply and completes only after
        /// the stack is empty.
        /// </summary>
        protected void onRequestCompleteHandlerForGetBigMapCellState(string resStatus, string resStr)
        {
            JSONNode cellJson = Common.str2JsonNode(resStr);
            // A null response marks the first cell; that cell builds the wrapper object and stores
            // it through setResponseWWW. Later cells are appended to the stored array in place.
            if (this.response == null)
            {
                String tmpOnlyCellCarriedJSON = "{}";
                JSONNode resPermanentJSON = JSONNode.Parse(tmpOnlyCellCarriedJSON);

                JSONArray cells = new JSONArray();
                resPermanentJSON["c"] = cells;

                cells.Add(cellJson);

                this.setResponseWWW(resStatus, resPermanentJSON.ToString());
            }
            else
            {
                JSONArray res = this.response["c"].AsArray;
                res.Add(cellJson);
            }

            if (argsStack.Count > 0)
            {
                this.processStackArg();
            }
            else
            { 
                onCmdComplete();
            }
        }

        public CMD getCmd()
        {
            return this.cmdID;
        }

        /// <summary>
        /// Returns the array itself, not a joined string.
        /// </summary>
        public String[] getArgs()
        {
            return this.args;
        }

    }

    /// <summary>
    /// Socket-event handlers; each reads e.dataNode and updates BigMap's move controller, graph or
    /// refresh, or the main player's systems.
    /// </summary>
    public class GameUpdate
    {
        public GameUpdate()
        {
        }

        public delegate void MovesLoaded();
        /// <summary>
        /// Raised before and after AllMoves processes its batch; OnMovesLoaded fires even when an
        /// entry throws.
        /// </summary>
        public event MovesLoaded OnMovesStartLoading;
        public event MovesLoaded OnMovesLoaded;

        /// <summary>
        /// Looks for an existing move by type, origin, destination, player and completion time
        /// rather than by id; a match is updated in place, and no match creates a new movable item
        /// under the event's move id.
        /// </summary>
        public void CreateMove(SocketIO.SocketIOEvent e)
        {
            JSONNode entry = e.dataNode;
            BigMapMoveInfo bmMovInfo = GameStateVP400.getBigMapMoveInfoFromJSON(entry, BigMap.Instance.getMoveController());
            int moveIndx = BigMap.Instance.getMoveController().indxOfMoveInfo(bmMovInfo.moveTID, bmMovInfo.origin, bmMovInfo.dest, bmMovInfo.playerID, bmMovInfo.completeTime);

            if (moveIndx != -1)//If the object moved is created from other client
            {
                BigMap.Instance.getMoveController().updateMoveAt(moveIndx, bmMovInfo);
                return;
            }

            BigMap.Instance.getMoveController().createAndAddMovableItem(bmMovInfo, bmMovInfo.moveID);
        }

        /// <summary>
        /// Moves are matched by the id in "i"; ids the controller does not know are ignored.
        /// </summary>
        public void RecallMove(SocketIO.SocketIOEvent e)
        {
            JSONNode entry = e.dataNode;
            int moveID = entry["i"].AsInt;


            int moveIndx = BigMap.Instance.getMoveController().indxOfMoveInfo(moveID);

            if (moveIndx != -1)
            {
                BigMapMoveInfo bmMovInfo = GameStateVP400.getBigMapMoveInfoFromJSON(entry, BigMap.Instance.getMoveController());
                BigMap.Instance.getMoveController().updateMoveAt(moveIndx, bmMovInfo);
            }
        }

        /// <summary>
        /// Tells the main player's base-move system about the cancel before removing the move from
        /// the controller; unknown ids are ignored.
        /// </summary>
        public void CancelMove(SocketIO.SocketIOEvent e)
        {
            JSONNode entry = e.dataNode;
            int moveID = entry["i"].AsInt;

            int moveIndx = BigMap.Instance.getMoveController().indxOfMoveInfo(moveID);

            if (moveIndx != -1)
            {
                DataPersistent.Instance.getMainPlayer().getBigMapMoveBaseSys().moveIsBeingToCancel(moveID);
                BigMap.Instance.getMoveController().cancelMoveAt(moveIndx);
                return;
            }
        }

        /// <summary>
        /// The index only confirms the move exists; finishNowMove takes the move id.
        /// </summary>
        public void FinishNowMove(SocketIO.SocketIOEvent e)
        {
            JSONNode entry = e.dataNode;
            int moveID = entry["i"].AsInt;

            int moveIndx = BigMap.Instance.getMoveController().indxOfMoveInfo(moveID);

            if (moveIndx != -1)
            {
                BigMap.Instance.getMoveController().finishNowMove(moveID);
            }
        }

        public void BoostMove(SocketIO.SocketIOEvent e)
        {
            JSONNode entry = e.dataNode;
            int moveID = entry["i"].AsInt;

            int moveIndx = BigMap.Instance.getMoveController().indxOfMoveInfo(moveID);

            if (moveIndx != -1)
            {
                BigMapMoveInfo bmMovInfo = GameStateVP400.getBigMapMoveInfoFromJSON(entry, BigMap.Instance.getMoveController());
                BigMap.Instance.getMoveController().updateMoveAt(moveIndx, bmMovInfo);
            }
        }

        /// <summary>
        /// Loads the full "m" list of moves. For each of the main player's moves, the matching unit
        /// or base system gets the move info only if it has none yet. Each move is then updated in
        /// the controller if known and created if not.
        /// </summary>
        public void AllMoves(SocketIO.SocketIOEvent e)
        {
			if (OnMovesStartLoading != null) {
				OnMovesStartLoading.Invoke ();
			}

            // The try wraps the whole loop, so one bad entry (including a failed cast to
            // BigMapUnitMoveInfo) stops the remaining entries and is only logged.
            try
            {
                JSONArray moves = e.dataNode["m"].AsArray;

                foreach (JSONNode entry in moves)
                {
                    BigMapMoveInfo bmMovInfo = GameStateVP400.getBigMapMoveInfoFromJSON(entry, BigMap.Instance.getMoveController());

                    bool isItMyPlayer = bmMovInfo.playerID == DataPersistent.Instance.getMainPlayer().getPlayerInfo().getPlayerID();

                    int moveIndx = BigMap.Instance.getMoveController().indxOfMoveInfo(bmMovInfo.moveID);
                    
                    if (isItMyPlayer)
                    {
                        switch (bmMovInfo.moveTID)
                        {
                            case TID.TID_BIG_MAP_MOVABLE_UNIT_SCOUT:
                                UnitsSys scoutSys = DataPersistent.Instance.getMainPlayer().getScoutSys();
                                if (scoutSys.getMoveInfo() == null)
                                {
                                    scoutSys.setBigMapMoveInfo((BigMapUnitMoveInfo)bmMovInfo);
                                }
                                break;

                            case TID.TID_BIG_MAP_MOVABLE_UNIT_ARMY:
                                AttackSys attSys = DataPersistent.Instance.getMainPlayer().getAttackSys();

                                bool isNull = attSys.getMoveInfo() == null;

                                if (isNull)
                                {
                                    attSys.setBigMapMoveInfo((BigMapUnitMoveInfo)bmMovInfo);
                                }

                                // Army units are recomputed only while the army is away from the
                                // base.
                                if (!attSys.isAtMyBase())
                                {
                                    attSys.identifyWhichUnitsAreSentToAttack();
                                }
                               
                                break;

							case TID.TID_BIG_MAP_MOVABLE_UNIT_SUPPORT:
								SupportSys suppSys = DataPersistent.Instance.getMainPlayer().getSupportSys();

								bool isNullS = suppSys.getMoveInfo() == null;
								
								if (isNullS)
								{
									suppSys.setBigMapMoveInfo((BigMapUnitMoveInfo)bmMovInfo);
								}

								if (!suppSys.isAtMyBase())
								{
									// Support units are identified through AttackSys, not
									// SupportSys.
									AttackSys attS = DataPersistent.Instance.getMainPlayer().getAttackSys();						
									attS.identifyWhichUnitsAreSentToSupport();
								}

								break;

                            case TID.TID_BIG_MAP_MOVABLE_BASE:
                                MoveBaseSys mbSys = DataPersistent.Instance.getMainPlayer().getBigMapMoveBaseSys();
                                bool isBaseMoveNull = mbSys.getMoveInfo() == null;
                                if (isBaseMoveNull)
                                {
                                    mbSys.setBigMapMoveInfo((BigMapUnitMoveInfo)bmMovInfo);
                                }
                                break;
                        }

                    }

                    if (moveIndx != -1)//If the object moved is created from other client
                    {
                        BigMap.Instance.getMoveController().updateMoveAt(moveIndx, bmMovInfo);
                        continue;
                    }

                    BigMap.Instance.getMoveController().createAndAddMovableItem(bmMovInfo, bmMovInfo.moveID);

                }
            }
            catch (Exception ex)
            {
                Debug.LogError("Error In moves. Check WHY " + ex);
            }

			if (OnMovesLoaded != null) {
				OnMovesLoaded.Invoke ();
			}
        }

        /// <summary>
        /// Changes the node's cell from big-map grid space to sector grid space to get a sector
        /// index. The node is applied only if that sector is already loaded; otherwise the event is
        /// dropped. An existing node at the cell is updated, and a new node is created when
        /// updateNodeByCell reports no match.
        /// </summary>
        public void NodeUpdate(SocketIO.SocketIOEvent e)
        {
            JSONNode loc = e.dataNode["n"];

            BigMapNodeInfo bmNI = new BigMapNodeInfo();
            GameStateVP400.setBigMapNodeInfoFromJSON(bmNI, loc);

            Point cell = GridExtensions.gridSpaceToGridSpace(bmNI.cell, Constants.BIG_MAP_GRID_SPACE, Constants.BIG_MAP_SECTOR_GRID_SPACE);
            int cellInd = cell.cellToIndx(Constants.BIG_MAP_SECTOR_GRID_SPACE);

            bool areTheseCellsLoaded = BigMap.Instance.getBigMapRefresh().areTheseCellsLoaded(new int[] { cellInd });
            if (areTheseCellsLoaded)
            {
                bool updated = BigMap.Instance.getGraph().updateNodeByCell(bmNI.cell, bmNI);

                if (!updated)
                    BigMap.Instance.createAndAddBigMapNode(bmNI);
            }
        }

        /// <summary>
        /// Looks the node up by its "x","y" cell and removes it only if the graph knows it.
        /// </summary>
        public void NodeRemoved(SocketIO.SocketIOEvent e) {
			JSONNode loc = e.dataNode ["n"];

			Point cell = new Point (loc ["x"].AsInt, loc ["y"].AsInt);

			BigMapNodeInfo bmNI = BigMap.Instance.getGraph().getNodeInfo (cell);
			if (bmNI != null) {
				BigMap.Instance.getGraph().removeRepresentationOrDestroyNode (bmNI.ID, true);
			}
		}

		/// <summary>
		/// Hands the cell payload to the big map refresh, which completes its pending cell request.
		/// </summary>
		public void GetBigMapCellState(SocketIO.SocketIOEvent e)
        {
            BigMap.Instance.getBigMapRefresh().reqDone(e.dataNode);
        }

        /// <summary>
        /// Caravans are loaded only when they belong to the main player and that player's battle
        /// map scene is cached; anything else is skipped.
        /// </summary>
        public void CaravanCreated(SocketIO.SocketIOEvent e)
		{
			JSONNode entry = e.dataNode;
			String playerID = entry["i"].Value;

			//If the caravan is from other player... skip.
			if(!playerID.Equals(DataPersistent.Instance.getMainPlayer().getPlayerInfo().getPlayerID()))
				return;

			if (!SceneManager.Instance.isMainPlayerBattleMapSceneCached ())
				return;
			
			JSONArray caravans = entry ["c"].AsArray;
			GameStateVP400.loadCaravans (caravans);
		}

		/// <summary>
		/// Dispatches on the notification type in "t"; types other than the two cases are ignored.
		/// </summary>
		public void Notification (SocketIO.SocketIOEvent e)
		{
			JSONNode entry = e.dataNode;
			TID notificationTID = (TID)entry["t"].AsInt;

			switch (notificationTID)
			{
                case TID.TID_NOTIFICATION_SERVER_SHUTTING_DOWN:
                    int maintenanceCT = entry["ct"].AsInt;
                    // "ct" is converted to remaining seconds, and the message is shown only when
                    // time is still left. Minutes are rounded up: 61 s gives 61 / 60 ≈ 1.02, which
                    // becomes 2.
                    float maintenanceCTinSec = GlobalTimePlanner.Instance.remainingTimeSec(maintenanceCT);
                    if (maintenanceCTinSec > 0f)
                    {
                        int mctInMin = Mathf.CeilToInt(maintenanceCTinSec / 60);

                        KeyValuePair<string, string> nodeNameCount = new KeyValuePair<string, string>("<count>", mctInMin.ToString());
                        string msg = TextModel.findByNameAndReplaceLbs(TID.TID_NOTIFICATION_SERVER_SHUTTING_DOWN_TEXT, nodeNameCount);

                        BothGUIManager.Instance.showMessage(msg, Color.white);
                    }
                    break;

                case TID.TID_NOTIFICATION_SERVER_SHUT_DOWN:
                    // A shutdown notice moves the client status to disconnected through the static
                    // facade.
                    Client.disconnect();
                    break;
            }
		}

        private void disconnect()
        {
            Client.disconnect();
        }
		
    }
}
