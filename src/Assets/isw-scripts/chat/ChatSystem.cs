/*
 * Keeps global and clan chat message lists in step with a socket client and raises events when
 * history or new messages arrive. The constructor hooks scene and player-loaded events, then waits
 * for the socket to open. On connect, handlers for the global room are registered once and a
 * ChatOpened request asks for history. onChatConnected replaces the list with that history and
 * then removes itself. Clan chat uses the same handshake keyed by clan tag: onClanInfoChange
 * requests history, and onClanChatConnected then switches to live message, join, leave and
 * role-change handlers. _myDataInfo holds the local player's profile fields, which sendMessage
 * sends with each message.
 */
using System.Collections.Generic;
using GarnoVik.Game;
using GarnoVik.Loading;
using SimpleJSON;
using UnityEngine;

public class ChatSystem
{
    public delegate void MessageReceived(ChatMessageInfo newMessage);

    public delegate void ChatConnected(List<ChatMessageInfo> listMessages);

    /// <summary>
    /// Room name for public chat; socket event names are built as the CMD name, a colon, then the
    /// room.
    /// </summary>
    private const string GlobalChat = "global";

    private GameClientSocket _socketClient;

    /// <summary>
    /// Replaced wholesale when history arrives, so a list got earlier from getAllMessages stops
    /// seeing new messages after that.
    /// </summary>
    private List<ChatMessageInfo> _chatMessages;
    /// <summary>
    /// Reset to empty whenever the clan tag changes, so messages from a previous clan are not kept.
    /// </summary>
    private List<ChatMessageInfo> _chatClanMessages;
    /// <summary>
    /// Set once the global room handlers are registered; it also lets onLoadPlayer sync the clan
    /// room straight away.
    /// </summary>
    private bool _alreadyOn;
    /// <summary>
    /// Marks that onLoadPlayer ran after the socket was on, so onConnectSocket does not run it a
    /// second time.
    /// </summary>
    private bool _playerPropInit;
    /// <summary>
    /// Current clan room name; null at start and empty after leaving a clan.
    /// </summary>
    private string _clanTag;
    /// <summary>
    /// Reused send payload; sendMessage writes CT, CTi and room into it, and those keys stay until
    /// fillMyData builds a new dictionary. fillMyData must have run with a main player before
    /// sendMessage.
    /// </summary>
    private Dictionary<string, string> _myDataInfo;

    public ChatSystem()
    {
        _chatMessages = new List<ChatMessageInfo>();
        _chatClanMessages = new List<ChatMessageInfo>();
        Singleton<SceneManager>.Instance.OnBattleMapSceneWasLoaded += onBattleMapLoaded;
        Singleton<DataPersistent>.Instance.OnPlayerWasLoaded += onLoadPlayer;
        // If the player is already loaded, OnPlayerWasLoaded will not fire for it, so the handler
        // is called directly.
        if (Singleton<DataPersistent>.Instance.getMainPlayer() != null)
        {
            onLoadPlayer(Singleton<DataPersistent>.Instance.getMainPlayer(), true);
            fillMyData();
        }

        // Socket wiring comes last so the player's data and clan hooks are in place before any
        // connect callback runs.
        initSocketChat();
    }

    public event MessageReceived OnChatMessageReceived;
    public event MessageReceived OnClanChatMessageReceived;

    public event ChatConnected OnChatConnected;
    public event ChatConnected OnClanChatConnected;

    private void onBattleMapLoaded()
    {
        // Only big map and village scenes re-run player setup.
        if (Singleton<SceneManager>.Instance.isBigMapScene() || Singleton<SceneManager>.Instance.isVillage())
        {
            if (Singleton<DataPersistent>.Instance.getMainPlayer() != null)
            {
                onLoadPlayer(Singleton<DataPersistent>.Instance.getMainPlayer(), true);
            }
        }
    }

    private void onLoadPlayer(Player p, bool isMainPlayer)
    {
        if (isMainPlayer)
        {
            // Removing before adding keeps exactly one subscription even though this method can
            // run many times.
            p.OnPlayerLevelUp -= onPlayerChangeLevel;
            p.OnPlayerLevelUp += onPlayerChangeLevel;
            fillMyData();
            Singleton<DataPersistent>.Instance.getMainPlayer().getClanSys().OnClanInfoChangeEvent -= onClanInfoChange;
            Singleton<DataPersistent>.Instance.getMainPlayer().getClanSys().OnClanInfoChangeEvent += onClanInfoChange;
            // Outside the tutorial the handler removes itself after the first main player; during
            // the tutorial it stays subscribed, so later loads run this again.
            if (!Singleton<GameInfo>.Instance.playingTutorial)
            {
                Singleton<DataPersistent>.Instance.OnPlayerWasLoaded -= onLoadPlayer;
            }

            // Before the socket handlers exist, clan sync is left to onConnectSocket, which calls
            // this method again.
            if (_alreadyOn)
            {
                onClanInfoChange(p.getClanSys().getClanInfo());
                _playerPropInit = true;
            }
        }
    }

    private void onPlayerChangeLevel(int level)
    {
        fillMyData();
    }

    public void fillMyData()
    {
        Player mainPlayer = Singleton<DataPersistent>.Instance.getMainPlayer();
        if (mainPlayer == null) return;

        // A new dictionary each time keeps Add from throwing on duplicate keys.
        _myDataInfo = new Dictionary<string, string>();
        _myDataInfo.Add("CPID", mainPlayer.getPlayerInfo().getPlayerID());
        _myDataInfo.Add("CPN", mainPlayer.getPlayerInfo().getPlayerName());
        _myDataInfo.Add("CPL", mainPlayer.getPlayerInfo().getPlayerLevel().ToString());
        _myDataInfo.Add("CPH", mainPlayer.getHonor().getPoints().ToString());
        _myDataInfo.Add("CPC", mainPlayer.getPlayerInfo().getCrowns().ToString());
        // Both branches add the same six clan keys, so every payload has the same shape; clanless
        // players send empty strings.
        if (mainPlayer.getClanSys().hasClan())
        {
            ClanInfo ci = mainPlayer.getClanSys().getClanInfo();
            _myDataInfo.Add("CCID", ci.id);
            _myDataInfo.Add("CCHo", ci.honor.ToString());
            _myDataInfo.Add("CCTag", ci.tag);
            _myDataInfo.Add("CCBCo", ci.iconBannerColor.ToString());
            _myDataInfo.Add("CCIc", ci.iconSymbol.ToString());
            _myDataInfo.Add("CCCo", ci.iconSymbolColor.ToString());
        }
        else
        {
            _myDataInfo.Add("CCID", string.Empty);
            _myDataInfo.Add("CCHo", string.Empty);
            _myDataInfo.Add("CCTag", string.Empty);
            _myDataInfo.Add("CCBCo", string.Empty);
            _myDataInfo.Add("CCIc", string.Empty);
            _myDataInfo.Add("CCCo", string.Empty);
        }
    }

    private void initSocketChat()
    {
        _socketClient = Client.getSocketClientSingleton();
        // An open socket is handled at once; otherwise onConnectSocket waits for the state-change
        // callback.
        if (_socketClient.isOpened())
        {
            onConnectSocket(true);
        }
        else
        {
            Client.registerOnSocketStateChanded(onConnectSocket);
        }
    }

    private void onConnectSocket(bool connected)
    {
        Debug.Log("On connect socket in clan : " + connected);
        if (connected)
        {
            // This guard stops duplicate handlers on reconnect, but the history request below runs
            // on every connect.
            if (!_alreadyOn)
            {
                _socketClient.On(CMD.ChatConnection.ToString() + ":" + GlobalChat, onChatConnected);
                _socketClient.On(CMD.ChatMessage.ToString() + ":" + GlobalChat, onMessageReceive);

                _alreadyOn = true;
                fillMyData();
                // Runs player setup now if it was skipped because the socket was not ready.
                if (!_playerPropInit && Singleton<DataPersistent>.Instance.getMainPlayer() != null)
                {
                    onLoadPlayer(Singleton<DataPersistent>.Instance.getMainPlayer(), true);
                }

                // Joins the clan room when the player already has a clan at connect time.
                if (Singleton<DataPersistent>.Instance.getMainPlayer() != null
                    && Singleton<DataPersistent>.Instance.getMainPlayer().getClanSys().hasClan())
                {
                    onClanInfoChange(Singleton<DataPersistent>.Instance.getMainPlayer().getClanSys().getClanInfo());
                }
            }

            //get chat history
            JSONNode jsonNode = JSONNode.Parse("{}");
            // The server's reply comes back as ChatConnection for this room and is handled by
            // onChatConnected.
            jsonNode["room"] = GlobalChat;
            Client.emitCmd(CMD.ChatOpened, jsonNode.ToString());
        }
    }

    public void sendMessage(string message, bool clanMsg)
    {
        _myDataInfo["CT"] = message;
        _myDataInfo["CTi"] = SingletonEntity<GlobalTimePlanner>.Instance.nowSec().ToString();
        if (clanMsg)
        {
            // Sends to the clan room named by the current tag; this relies on onClanInfoChange
            // having set it.
            _myDataInfo["room"] = _clanTag;
        }
        else
        {
            _myDataInfo["room"] = GlobalChat;
        }

        // The whole profile dictionary plus text, time and room goes as one JSON object.
        JSONObject obj = new JSONObject(_myDataInfo);
        Client.emitCmd(CMD.ChatMessage, obj.ToString());
    }

    private void onChatConnected(SocketIO.SocketIOEvent socketMsg)
    {
        // History is read from last to first, so a server array [a, b, c] becomes the list [c, b,
        // a].
        JSONArray messageArray = socketMsg.dataNode["msgs"].AsArray;
        _chatMessages = new List<ChatMessageInfo>();
        for (int i = messageArray.Count - 1; i >= 0; i--)
        {
            JSONNode node = messageArray[i];
            ChatMessageInfo msg = newMessage(node);
            // Entries whose playerId is null are dropped from the global history only.
            if (msg.playerId != null)
            {
                _chatMessages.Add(msg);
            }
        }

        if (OnChatConnected != null)
        {
            OnChatConnected(_chatMessages);
        }

        // One-shot handler: after history is delivered it unsubscribes from the connection event.
        _socketClient.Off(CMD.ChatConnection.ToString() + ":" + GlobalChat, onChatConnected);
    }

    /// <summary>
    /// Builds a message from either the long keys used by sendMessage or short fallback keys,
    /// trying the long key first.
    /// </summary>
    private ChatMessageInfo newMessage(JSONNode node)
    {
        ChatMessageInfo chatMessageInfo = new ChatMessageInfo();
        chatMessageInfo.playerId = node["CPID"].Value;
        if (string.IsNullOrEmpty(chatMessageInfo.playerId))
        {
            chatMessageInfo.playerId = node["pid"].Value;
        }

        chatMessageInfo.level = node["CPL"].AsInt;
        chatMessageInfo.playerName = node["CPN"];
        if (string.IsNullOrEmpty(chatMessageInfo.playerName))
        {
            chatMessageInfo.playerName = node["pn"].Value;
        }

        chatMessageInfo.honor = node["CPH"].AsInt;
        chatMessageInfo.crown = node["CPC"].AsInt;
        chatMessageInfo.clanId = node["CCID"].Value;
        if (string.IsNullOrEmpty(chatMessageInfo.clanId))
        {
            chatMessageInfo.clanId = node["ci"].Value;
        }

        chatMessageInfo.clanHonor = node["CCHo"].AsInt;
        chatMessageInfo.clanTag = node["CCTag"].Value;
        chatMessageInfo.clanBannerColor = node["CCBCo"].AsInt;
        chatMessageInfo.clanIcon = node["CCIc"].AsInt;
        chatMessageInfo.clanColor = node["CCCo"].AsInt;
        chatMessageInfo.clanRole = node["cro"].AsInt;
        chatMessageInfo.text = node["CT"].Value;
        chatMessageInfo.timeMsg = node["CTi"].AsDouble;
        // A missing or zero timestamp becomes the current time, so every message has a positive
        // time.
        if (chatMessageInfo.timeMsg <= 0)
        {
            chatMessageInfo.timeMsg = SingletonEntity<GlobalTimePlanner>.Instance.nowSec();
        }

        chatMessageInfo.room = node["room"].Value;
        return chatMessageInfo;
    }

    private void onMessageReceive(SocketIO.SocketIOEvent socketMsg)
    {
        ChatMessageInfo msg = newMessage(socketMsg.dataNode);
        // Live messages are appended after the reversed history.
        _chatMessages.Add(msg);
        if (OnChatMessageReceived != null)
        {
            OnChatMessageReceived(msg);
        }
    }

    public void onGameFinish()
    {
        _chatMessages.Clear();
        // The socket state callback is kept while StartGameFlow is reloading, so the next connect
        // still reaches this object.
        if (Singleton<StartGameFlow>.Instance != null && !StartGameFlow.reLoading)
        {
            Client.unRegisterOnSocketStateChanded(onConnectSocket);
        }

        _socketClient.Off(CMD.ChatMessage.ToString() + ":" + GlobalChat, onMessageReceive);
        _socketClient.Off(CMD.ChatConnection.ToString() + ":" + GlobalChat, onChatConnected);
        // Clan handlers are removed only if a clan room was set.
        if (!string.IsNullOrEmpty(_clanTag))
        {
            _socketClient.Off(CMD.ChatMessage.ToString() + ":" + _clanTag, onClanMessageReceive);
            _socketClient.Off(CMD.ChatConnection.ToString() + ":" + _clanTag, onClanChatConnected);
        }
    }

    public List<ChatMessageInfo> getAllMessages()
    {
        return _chatMessages;
    }

    public List<ChatMessageInfo> getAllClanMessages()
    {
        return _chatClanMessages;
    }

    private void onClanInfoChange(ClanInfo clanInfo)
    {
        // With the socket closed nothing happens; onConnectSocket repeats the clan sync once
        // connected.
        if (!_socketClient.isOpened()) return;

        // A null clan means the player has no clan: live handlers for the old tag are removed
        // before the tag is cleared.
        if (clanInfo == null)
        {
            _socketClient.Off(CMD.ChatMessage.ToString() + ":" + _clanTag, onClanMessageReceive);
            _socketClient.Off(CMD.JoinClan.ToString() + ":" + _clanTag, onClanJoinMessage);
            _socketClient.Off(CMD.LeaveClan.ToString() + ":" + _clanTag, onClanLeaveMessage);
            _socketClient.Off(CMD.ChangeClanRole.ToString() + ":" + _clanTag, onClanRoleChangeMessage);
            _clanTag = string.Empty;
        }
        else
        {
            // The same tag means nothing to change, and fillMyData is skipped too.
            if (clanInfo.tag == _clanTag) return;
            _chatClanMessages = new List<ChatMessageInfo>();
            _clanTag = clanInfo.tag;
            // Only the connection event is heard at first; live handlers are added once history
            // arrives.
            _socketClient.On(CMD.ChatConnection.ToString() + ":" + _clanTag, onClanChatConnected);

            //get clan chat history
            JSONNode jsonNode = JSONNode.Parse("{}");
            jsonNode["room"] = _clanTag;
            Client.emitCmd(CMD.ChatOpened, jsonNode.ToString());
        }

        // Refreshes the profile payload so its clan fields match the new state.
        fillMyData();
    }

    private void onClanChatConnected(SocketIO.SocketIOEvent socketMsg)
    {
        JSONArray messageArray = socketMsg.dataNode["msgs"].AsArray;
        _chatClanMessages = new List<ChatMessageInfo>();
        // Reversed like the global history, but with no filtering of null player ids.
        for (int i = messageArray.Count - 1; i >= 0; i--)
        {
            JSONNode node = messageArray[i];
            ChatMessageInfo msg = newMessage(node);
            _chatClanMessages.Add(msg);
        }

        if (OnClanChatConnected != null)
        {
            OnClanChatConnected(_chatClanMessages);
        }

        // After history, the one-shot connection handler is swapped for the four live clan
        // handlers.
        _socketClient.Off(CMD.ChatConnection.ToString() + ":" + _clanTag, onClanChatConnected);
        _socketClient.On(CMD.ChatMessage.ToString() + ":" + _clanTag, onClanMessageReceive);
        _socketClient.On(CMD.JoinClan.ToString() + ":" + _clanTag, onClanJoinMessage);
        _socketClient.On(CMD.LeaveClan.ToString() + ":" + _clanTag, onClanLeaveMessage);
        _socketClient.On(CMD.ChangeClanRole.ToString() + ":" + _clanTag, onClanRoleChangeMessage);
    }

    private void onClanJoinMessage(SocketIO.SocketIOEvent socketMsg)
    {
        ChatMessageInfo msg = newMessage(socketMsg.dataNode);
        // Join, leave and role-change events become special messages carrying a TID.
        msg.setSpecial(true, TID.TID_CHAT_MSG_CLAN_JOIN);
        _chatClanMessages.Add(msg);
        if (OnClanChatMessageReceived != null)
        {
            OnClanChatMessageReceived(msg);
        }
    }

    private void onClanLeaveMessage(SocketIO.SocketIOEvent socketMsg)
    {
        ChatMessageInfo msg = newMessage(socketMsg.dataNode);
        msg.setSpecial(true, TID.TID_CHAT_MSG_CLAN_LEAVE);
        _chatClanMessages.Add(msg);
        if (OnClanChatMessageReceived != null)
        {
            OnClanChatMessageReceived(msg);
        }
    }

    private void onClanRoleChangeMessage(SocketIO.SocketIOEvent socketMsg)
    {
        ChatMessageInfo msg = newMessage(socketMsg.dataNode);
        msg.setSpecial(true, TID.TID_CHAT_MSG_CLAN_ROLE_CHANGE);
        _chatClanMessages.Add(msg);
        if (OnClanChatMessageReceived != null)
        {
            OnClanChatMessageReceived(msg);
        }
    }

    private void onClanMessageReceive(SocketIO.SocketIOEvent socketMsg)
    {
        ChatMessageInfo msg = newMessage(socketMsg.dataNode);
        _chatClanMessages.Add(msg);
        if (OnClanChatMessageReceived != null)
        {
            OnClanChatMessageReceived(msg);
        }
    }
}

/// <summary>
/// Plain data for one chat entry filled by newMessage; the special flag and TID mark clan system
/// events instead of typed text.
/// </summary>
public class ChatMessageInfo
{
    public string playerId;
    public int level;
    public int honor;
    public int crown;
    public string clanId;
    public int clanHonor;
    public string clanTag;
    public int clanBannerColor;
    public int clanIcon;
    public int clanColor;
    public int clanRole;
    public string playerName;
    public string text;
    public double timeMsg;
    public string room;
    /// <summary>
    /// Defaults to false, so only messages passed to setSpecial count as special.
    /// </summary>
    private bool _special;
    private TID _tid;

    public bool isSpecial()
    {
        return _special;
    }

    public void setSpecial(bool special, TID tid)
    {
        _special = special;
        _tid = tid;
    }

    public TID getTID()
    {
        return _tid;
    }
}
