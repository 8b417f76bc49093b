/*
 * Fetches the battle map's game state before that scene loads, unless a cached copy in the same
 * open mode exists. request picks a server command from the scene: a replay, the first tutorial
 * load, a quest on a generic node fetched by type and level, or else the node's player state. The
 * answer is kept in clientAction, reqArrived and reqSucceeded report on it, and loadBattleMapSync
 * hands it to JSONManager and clears it, so each answer is loaded once.
 */
using SimpleJSON;
using GarnoVik.Game;

public class BattleMapRefresh
{
	public delegate void ReqComplete (JSONNode reqComplete);
	public event ReqComplete OnReqArrived = null;

	JSONNode gameState = null;

	private ClientAction clientAction = null;

	bool tutDownloaded = false;

	public BattleMapRefresh()
	{
		SceneManager.Instance.OnPreLoadingScene += new SceneManager.PrePosLoading (request);
	}

	public void request (IScene scene)
	{
		if (scene.getTID () == TID.TID_SCENE_BATTLEMAP) {
			SceneManager sceneMgr = SceneManager.Instance;
			bool cached = sceneMgr.isBattleMapSceneCached (scene) && sceneMgr.isBattleMapSceneCachedOpenMode (scene.getOpenMode());
			string nodeID = scene.getPlayerID ();
			if (!cached) {
				// Clearing here keeps reqArrived false until the new answer arrives.
				clientAction = null;
				bool isReplay = scene.getOpenMode () == EScene.Replay;
				// With no main player, no quest is assumed.
				bool isAMainPlayerQuest = Singleton<DataPersistent>.Instance.getMainPlayer() == null ? false : Singleton<DataPersistent>.Instance.getMainPlayer().getChapterPerArea().getQuestSys().isDoingAQuest();
				// tutDownloaded lets only the first tutorial load fetch the tutorial template;
				// later loads fall to the other branches.
				bool isTutorial = Singleton<GameInfo>.Instance.playingTutorial && !tutDownloaded;
				if (isReplay) {
					Client.sendCmd (CMD.GetReplay, reqComplete, nodeID);
				} else if (isTutorial || isAMainPlayerQuest) {
					TID tidNodeType = TID.TID_NONE;
					int levelNodeType = 0;
					if(isTutorial) {
						tidNodeType = TID.TID_BIG_MAP_NODE_PVE_TUTORIAL;
						levelNodeType = 1;
						tutDownloaded = true;
						Client.sendCmd (CMD.GetGameStateByTypeAndLevel, reqComplete, tidNodeType.ToStringAsInt(), levelNodeType.ToString ());
					} else {
						string currNodeId = scene.getPlayerID();
						BigMapGraphNode localBmgn = BigMap.Instance.getGraph().getNode(currNodeId);
						// Only generic nodes are fetched by TID and level; other quest nodes use
						// the player state by node ID.
						if (localBmgn != null && localBmgn.getBigMapNodeInfo ().model.IsGenericNode) { // Antike city, Generic forest for now
							tidNodeType = localBmgn.getBigMapNodeInfo ().model.TID;
							levelNodeType = localBmgn.getBigMapNodeInfo ().model.Level;
							UnityEngine.Debug.Log("Request: " + tidNodeType + " lvl: " + levelNodeType);
							Client.sendCmd (CMD.GetGameStateByTypeAndLevel, reqComplete, tidNodeType.ToStringAsInt(), levelNodeType.ToString ());
						} else {
							Client.sendCmd (CMD.GetPlayerGameState, reqComplete, nodeID);
						}
					}
				} else {
					Client.sendCmd (CMD.GetPlayerGameState, reqComplete, nodeID);
				}
			}
		}
	}

	private void reqComplete (ClientAction clientAction)
	{
		// Stored even on failure, so reqArrived turns true for failed answers too, while listeners
		// hear only of successes.
		this.clientAction = clientAction;
		if (clientAction.success ()) {
			if (OnReqArrived != null) {
				OnReqArrived (clientAction.getResponse());
			}
		} 
	}

	public void loadBattleMapSync ()
	{
		// Needs an arrived answer; clientAction is cleared afterwards, so a second load needs a
		// new request.
		Singleton<JSONManager>.Instance.loadPlayerGameState (clientAction.getResponse());
		clientAction = null;
	}

	public bool reqArrived ()
	{
		return clientAction != null;
	}

	// An answer that came (at once or later) and can be loaded: a failed request's body is not a game state.
	public bool reqSucceeded ()
	{
		return clientAction != null && clientAction.success ();
	}
}
