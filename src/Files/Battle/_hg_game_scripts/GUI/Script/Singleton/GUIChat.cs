/*
 * Runs an in-game chat panel with three display states (full scroll, a short list of the latest
 * messages, or hidden) and two channels, global and clan. Start hooks scene and player load
 * events, and init looks up the child UI by path, creates a ChatSystem and subscribes to its
 * connect and message events. Incoming messages either rotate a row in the short list or keep the
 * full scroll pinned to the bottom. State changes start tweens on CCActionManager and register a
 * callback on GlobalTimePlanner that finishes the switch after _timeAnimation. The _globalChat
 * flag decides which message list every refresh reads and which ChatSystem events are handled at
 * all.
 */
using Cocos2D;
using GarnoVik.Loading;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GUIChat : MonoBehaviour
{
    /// <summary>
    /// OPEN_FULL shows the scrollable full list with input field and send button, OPEN_HALF shows
    /// the short list of latest messages, HIDE slides the content down and switches off both lists.
    /// </summary>
    public enum EChatStatus
    {
        OPEN_FULL,
        OPEN_HALF,
        HIDE,
    }

    private int _test;
    [Header("Movement Vars")]
    public int _maxInputCharacter = 150;
    [Header("Movement Vars")]
    public float _timeAnimation = 0.2f;
    /// <summary>
    /// Scaled by the content's lossyScale.y; hideAll moves down by this amount and openHalf from
    /// HIDE moves up by the same amount, so the two moves cancel out.
    /// </summary>
    public float _distanceGoingDown = 0.2f;
    public float _charBoxMoveUp = 0.2f;

    /// <summary>
    /// The short list shows up to this many newest messages; initChat gives the short scroll one
    /// more element, e.g. 7 + 1 = 8.
    /// </summary>
    private int _numMsgsSmallChat = 7;

    /// <summary>
    /// init ends with hideAll, so after init the status is HIDE regardless of this initial value.
    /// </summary>
    public EChatStatus _chatStatus = EChatStatus.OPEN_HALF;

    /// <summary>
    /// True selects the global message list, false the clan list; also used by the four ChatSystem
    /// handlers to drop events for the channel not shown.
    /// </summary>
    private bool _globalChat = true;

    /// <summary>
    /// Guards init, which can be reached both from the scene-load event and from onPlayerLoad.
    /// </summary>
    public bool _init;

    // references
    public int _fullSize;
    /// <summary>
    /// Target heights: openFull grows _chatFull to _fullSize and _chatBG to _fullSize + 120,
    /// openHalf shrinks _chatBG to _halfSize and _chatFull to _halfSize - 100.
    /// </summary>
    public int _halfSize;

    private GameObject _content;
    private GameObject _contentBG;

    private Image _closeButton;

    private RectTransform _chatSmall;
    private UIInfiniteScroll _chatSmallScroll;

    private RectTransform _chatFull;
    private UIInfiniteScroll _chatFullScroll;
    private UIInfiniteScroll _currentChat;

    private RectTransform _chatBG;

    private InputField _textInput;
    private Image _sendButton;

    private GameObject _enableArea;

    private TextFilter _textFilter;

    private ChatSystem _chatSystem;
    private List<GUIChatFullMessage> _allChatGUIMessages;

    private GUIChatBubble _chatBubble;

    private Image _tabGlobal;
    private Image _tabClan;

    // colors
    public static string CHAT_PLAYER_COLOR = "#00AAFFFF";
    public static string CHAT_CLAN_COLOR = "#B87BCBFF";
    public static string CHAT_CLAN_STATUS_COLOR = "#D7C82FFF";

    public void Start()
    {
        // init unsubscribes itself on its first call, while onBattleMapLoaded stays subscribed
        // until OnDestroy.
        SceneManager.Get.OnBattleMapSceneWasLoaded += init;
        SceneManager.Get.OnBattleMapSceneWasLoaded += onBattleMapLoaded;
        DataPersistent.Get.OnPlayerWasLoaded += onPlayerLoad;
        // If the main player already exists, onPlayerLoad runs init right away instead of waiting
        // for a scene event.
        if (DataPersistent.Get.getMainPlayer() != null)
        {
            onPlayerLoad(DataPersistent.Get.getMainPlayer(), true);
        }
    }

    public void init()
    {
        // Removed before the _init check so the subscription is dropped on every call, even when
        // init already ran.
        SceneManager.Get.OnBattleMapSceneWasLoaded -= init;
        if (_init)
        {
            return;
        }

        _init = true;

        // Every lookup below expects these child paths to exist; a missing child makes the
        // following .gameObject or GetComponent call throw.
        _content = transform.Find("Content").gameObject;
        _contentBG = transform.Find("BG").gameObject;

        _chatBG = transform.Find("Content/ChatBg").GetComponent<RectTransform>();
        _closeButton = transform.Find("Content/ChatBg/ReduceChat/ReduceChatGraphic/Arrow").GetComponent<Image>();

        _textInput = transform.Find("Content/InputField").GetComponent<InputField>();
        _textInput.characterLimit = _maxInputCharacter;
        _textInput.shouldHideMobileInput = true;
        _sendButton = transform.Find("Content/SendButton").GetComponent<Image>();

        _chatSmall = transform.Find("Content/ChatContentSmall").GetComponent<RectTransform>();
        _chatSmallScroll = _chatSmall.GetComponent<UIInfiniteScroll>();

        _chatFull = transform.Find("Content/ChatContentFull").GetComponent<RectTransform>();
        _chatFullScroll = _chatFull.GetComponent<UIInfiniteScroll>();

        _enableArea = transform.Find("Content/EnableArea").gameObject;

        _allChatGUIMessages = new List<GUIChatFullMessage>();

        _textFilter = new TextFilter();

        // The four ChatSystem handlers attached here are detached in OnDestroy.
        _chatSystem = new ChatSystem();
        _chatSystem.OnChatMessageReceived += onMessageReceive;
        _chatSystem.OnChatConnected += onChatConnected;

        _chatBubble = transform.Find("Content/GUIChatBubble").GetComponent<GUIChatBubble>();
        _chatBubble.init(this);

        _chatSystem.OnClanChatMessageReceived += onClanMessageReceive;
        _chatSystem.OnClanChatConnected += onClanChatConnected;

        _tabGlobal = transform.Find("Content/ChatBg/GlobalChat/Graphic").GetComponent<Image>();
        _tabClan = transform.Find("Content/ChatBg/ClanChat/Graphic").GetComponent<Image>();
        // Clan tab starts grey, matching _globalChat being true.
        _tabClan.color = Color.grey;

        // Rows are given their back-reference before hideAll collapses the panel into the HIDE
        // state.
        initAllChatMsgs();
        hideAll();
    }

    private void onBattleMapLoaded()
    {
        // Player setup is re-run only when the loaded scene is the big map or the village.
        if (SceneManager.Get.isBigMapScene() || SceneManager.Get.isVillage())
        {
            if (DataPersistent.Get.getMainPlayer() != null)
            {
                onPlayerLoad(DataPersistent.Get.getMainPlayer(), true);
            }
        }
    }

    /// <summary>
    /// Only the main player is handled. The clan handler is removed then added so repeated calls
    /// leave one subscription, and onClanInfoChange runs immediately with the current info. Outside
    /// the tutorial this handler removes itself after the first main-player load; during the
    /// tutorial it keeps reacting to later loads.
    /// </summary>
    private void onPlayerLoad(Player p, bool mainP)
    {
        if (mainP)
        {
            init();
            DataPersistent.Get.getMainPlayer().getClanSys().OnClanInfoChangeEvent -= onClanInfoChange;
            DataPersistent.Get.getMainPlayer().getClanSys().OnClanInfoChangeEvent += onClanInfoChange;
            onClanInfoChange(DataPersistent.Get.getMainPlayer().getClanSys().getClanInfo());
            if (!GameInfo.Get.playingTutorial)
            {
                DataPersistent.Get.OnPlayerWasLoaded -= onPlayerLoad;
            }

            if (p.getClanSys().hasClan())
            {
                onClanInfoChange(p.getClanSys().getClanInfo());
            }
        }
    }

    /// <summary>
    /// Having a clan makes clan chat the selected channel; having none forces global.
    /// </summary>
    private void onClanInfoChange(ClanInfo clanInfo)
    {
        //when there is no clan hide the chat tabs
        if (clanInfo == null)
        {
            _tabClan.transform.parent.gameObject.SetActive(false);
            _tabGlobal.transform.parent.gameObject.SetActive(false);
            // Without force this returns at once when global is already selected.
            clickInGlobalChat();
        }
        else
        {
            // Tabs fade in only when the panel is visible; from HIDE they are shown later by
            // openHalf.
            if (_chatStatus != EChatStatus.HIDE)
            {
                _tabClan.transform.parent.gameObject.SetActive(true);
                CCActionManager.Get.AddAction(new CCActionFadeInCanvasGroup(_timeAnimation, 0.0f, 1f), _tabClan.GetComponent<CanvasGroup>());

                _tabGlobal.transform.parent.gameObject.SetActive(true);
                CCActionManager.Get.AddAction(new CCActionFadeInCanvasGroup(_timeAnimation, 0.0f, 1f), _tabGlobal.GetComponent<CanvasGroup>());
            }

            clickInClanChat();
        }
    }

    /// <summary>
    /// Every child of the full scroll's content must carry a GUIChatFullMessage component.
    /// </summary>
    private void initAllChatMsgs()
    {
        foreach (Transform messageElement in _chatFullScroll.content)
        {
            messageElement.GetComponent<GUIChatFullMessage>().init(this);
        }
    }

    //Functions
    public void clickInSend()
    {
        // Empty input is ignored.
        if (string.IsNullOrEmpty(_textInput.text))
        {
            return;
        }

        // The full view is scrolled to the bottom before sending, so the user's own message will
        // be in view.
        _chatFullScroll.moveBot();

        string text = _textInput.text;
        // Backslashes are doubled before quotes are escaped; reversed, the backslash added for a
        // quote would be doubled too. Example: a"b\ becomes a"b\\ and then a\"b\\.
        text = text.Replace("\\", "\\\\");
        text = text.Replace("\"", "\\\"");
        // Second argument is true while the clan tab is selected, so the message goes to the
        // channel shown.
        _chatSystem.sendMessage(text ,!_globalChat);

        _textInput.text = string.Empty;
        _textInput.DeactivateInputField();
        activateInput();
        _chatBubble.hide();
    }

    /// <summary>
    /// Full scroll gets one element per message; the short scroll always gets _numMsgsSmallChat + 1
    /// elements, whatever the count.
    /// </summary>
    private void initChat(List<ChatMessageInfo> listMessages)
    {
        _chatFullScroll.SetNumElements(listMessages.Count);
        _chatSmallScroll.SetNumElements(_numMsgsSmallChat + 1);
    }

    private void initClanChat(List<ChatMessageInfo> listMessages)
    {
        initChat(listMessages);
        // Forced so the clan views refresh even when clan is already selected.
        clickInClanChat(true);
    }

    // move all messages one down
    public void messageReceive(ChatMessageInfo message)
    {
        // In OPEN_HALF the oldest row (child 0) is moved to the end and refilled, so the fixed set
        // of rows is reused: the new message appears at the bottom and the oldest one drops off.
        // In HIDE nothing changes here; updateAllSingleMsgs rebuilds the list when the panel opens
        // half.
        if (_chatStatus == EChatStatus.OPEN_HALF)
        {
            //Move the first down to the last
            Transform firstMessage = _chatSmallScroll.content.transform.GetChild(0);
            firstMessage.SetAsLastSibling();
            if (!firstMessage.gameObject.activeSelf)
            {
                firstMessage.gameObject.SetActive(true);
            }
            firstMessage.GetComponent<GUIChatSimpleMessage>().updateData(message);

            Debug.Log(TimeUtils.getTimeString(SingletonEntity<GlobalTimePlanner>.Instance.nowSec() - message.timeMsg, false, 2));
        }
        else if (_chatStatus == EChatStatus.OPEN_FULL)
        {
            // Follows new messages only if the user is already at the bottom, so reading older
            // messages is not interrupted; the bubble is moved a frame later because rows shift.
            if (_chatFullScroll.isInBotBorder())
            {
                _chatFullScroll.moveBot();

                if (_chatBubble.isOpen())
                {
                    _chatBubble.updatePosNextFrame();
                }
            }
        }
    }

    /// <summary>
    /// Fills rows from the last child upwards, newest first. Example with 3 messages and 8 rows:
    /// children 7, 6, 5 get messages 2, 1, 0, and children 4 to 1 are switched off; child 0 is not
    /// touched.
    /// </summary>
    private void updateAllSingleMsgs()
    {
        double now = SingletonEntity<GlobalTimePlanner>.Instance.nowSec();
        List<ChatMessageInfo> listMsgs;
        if (_globalChat)
        {
            listMsgs = _chatSystem.getAllMessages();
        }
        else
        {
            listMsgs = _chatSystem.getAllClanMessages();
        }

        // A null list leaves all rows as they are.
        if (listMsgs == null)
        {
            return;
        }
        int listMsgsPos = listMsgs.Count - 1;
        int i;
        for (i = 0; i < _numMsgsSmallChat; ++i)
        {
            if (i < listMsgs.Count)
            {
                _chatSmallScroll.content.GetChild(_chatSmallScroll.content.childCount - i - 1).gameObject.SetActive(true);
                GUIChatSimpleMessage message = _chatSmallScroll.content.GetChild(_chatSmallScroll.content.childCount - i - 1).GetComponent<GUIChatSimpleMessage>();
                message.updateData(listMsgs[listMsgsPos - i]);
            }
            else
            {
                _chatSmallScroll.content.GetChild(_chatSmallScroll.content.childCount - i - 1).gameObject.SetActive(false);
            }
        }

        if (i < _numMsgsSmallChat)
        {
            Debug.Log("less " + (_numMsgsSmallChat - i));
        }
    }

    /// <summary>
    /// Switches off rows counting from the end for indices past the message count, then resets the
    /// element count and jumps to the bottom. Example with 10 rows and 4 messages: i = 4..9
    /// switches off children 5 down to 0.
    /// </summary>
    private void updateAllFullMsgs()
    {
        List<ChatMessageInfo> listMsgs;
        if (_globalChat)
        {
            listMsgs = _chatSystem.getAllMessages();
        }
        else
        {
            listMsgs = _chatSystem.getAllClanMessages();
        }

        if (listMsgs == null)
        {
            return;
        }
        for (int i = 0; i < _chatFullScroll.content.childCount; ++i)
        {
            if (i >= listMsgs.Count)
            {
                _chatFullScroll.content.GetChild(_chatFullScroll.content.childCount - i - 1).gameObject.SetActive(false);
            }
        }

        _chatFullScroll.SetNumElements(listMsgs.Count);
        _chatFullScroll.moveBot();
    }

    /// <summary>
    /// Maps a row position to a message index: pos + 1, or pos when all elements fit on screen
    /// (addPos = -1). Example with more messages than fit: pos 3 shows message 4. Rows past the end
    /// of the list are switched off.
    /// </summary>
    public void moveScroll(GameObject message, int pos)
    {
        List<ChatMessageInfo> listMsgs;
        if (_globalChat)
        {
            listMsgs = _chatSystem.getAllMessages();
        }
        else
        {
            listMsgs = _chatSystem.getAllClanMessages();
        }

        int addPos = _chatFullScroll.getNumElements() <= _chatFullScroll.getScreenElements() ? -1 : 0;
        if (listMsgs.Count > pos + 1 + addPos)
        {
            if (!message.activeSelf)
            {
                message.SetActive(true);
            }
            message.GetComponent<GUIChatFullMessage>().updateData(listMsgs[pos + 1 + addPos], _textFilter);
        }
        else
        {
            if (message.activeSelf)
            {
                message.SetActive(false);
            }
        }
    }

    public void activateInput()
    {
    }

    /// <summary>
    /// The full view is grown only when shorter than _fullSize, and the background only when below
    /// _fullSize + 100; it then goes to _fullSize + 120.
    /// </summary>
    public void openFull()
    {
        _chatBG.GetComponent<Image>().enabled = true;

        if (_chatFull.sizeDelta.y < _fullSize)
        {
            Singleton<CCActionManager>.Instance.AddAction(new CCResizeTo(_timeAnimation, _chatFull.sizeDelta.x, _fullSize), _chatFull);
        }

        if (!_contentBG.activeSelf)
        {
            _contentBG.SetActive(true);
        }

        if (_enableArea.activeSelf)
        {
            _enableArea.SetActive(false);
        }

        if (_chatBG.sizeDelta.y < _fullSize + 100)
        {
            Singleton<CCActionManager>.Instance.AddAction(new CCResizeTo(_timeAnimation, _chatBG.sizeDelta.x, _fullSize + 120), _chatBG);
        }

        if (!_chatFull.gameObject.activeSelf)
        {
            _chatFull.gameObject.SetActive(true);
        }

        // Alpha reset to 0 so the fade always starts from invisible, even if a previous fade was
        // still running.
        _chatFull.GetComponent<CanvasGroup>().alpha = 0.0f;
        CCActionManager.Get.AddAction(new CCActionFadeInCanvasGroup(_timeAnimation, 0.0f, 1f), _chatFull.GetComponent<CanvasGroup>());
        foreach (Transform messageElement in _chatFullScroll.content)
        {
            CCActionManager.Get.AddAction(new CCActionFadeInCanvasGroup(_timeAnimation, 0.0f, 1f), messageElement.GetComponent<CanvasGroup>());
        }
        CCActionManager.Get.AddAction(new CCActionFadeOutCanvasGroup(_timeAnimation, 1.0f, 0.0f), _chatSmall.GetComponent<CanvasGroup>());
        CCActionManager.Get.AddAction(new CCActionFadeInCanvasGroup(_timeAnimation, 0.0f, 1f), _textInput.GetComponent<CanvasGroup>());
        CCActionManager.Get.AddAction(new CCActionFadeInCanvasGroup(_timeAnimation, 0.0f, 1f), _sendButton.GetComponent<CanvasGroup>());

        activateInput();

        // Tells GUIManager a popup is open while the full chat is shown; openHalf clears it.
        GUIManager.Get.setSomePopUpOpen(true);
        _chatStatus = EChatStatus.OPEN_FULL;
        // The short list is switched off only after its fade-out has run for _timeAnimation.
        SingletonEntity<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), _timeAnimation, new InvokeTimeFinish(new Battle(openFullDelayed)), _timeAnimation);

        // Runs last so rows are refilled for the selected channel and scrolled to the bottom.
        updateAllFullMsgs();
    }

    private void openFullDelayed()
    {
        if (_chatSmall.gameObject.activeSelf)
        {
            _chatSmall.gameObject.SetActive(false);
        }
    }

    public void openHalf()
    {
        _chatBG.GetComponent<Image>().enabled = true;

        // From HIDE the content slides back up by the distance hideAll moved it down and the arrow
        // sprite replaces the bubble icon; from OPEN_FULL the full view, its rows, input and send
        // button fade out instead.
        if (_chatStatus == EChatStatus.HIDE)
        {
            CCActionManager.Get.AddAction(new CCMoveBy(_timeAnimation, Vector2.up * _distanceGoingDown * _content.transform.lossyScale.y), _content.transform);
            _closeButton.sprite = SpriteCache<GarnoVikSpriteCache>.Instance.getGUISprite("gui_chat_arrow");
        }
        else
        {
            if (_contentBG.activeSelf)
            {
                _contentBG.SetActive(false);
            }

            CCActionManager.Get.AddAction(new CCActionFadeOutCanvasGroup(_timeAnimation, 1f, 0.0f), _chatFull.GetComponent<CanvasGroup>());
            foreach (Transform messageElement in _chatFullScroll.content)
            {
                CCActionManager.Get.AddAction(new CCActionFadeOutCanvasGroup(_timeAnimation, 1f, 0.0f), messageElement.GetComponent<CanvasGroup>());
            }
            CCActionManager.Get.AddAction(new CCActionFadeOutCanvasGroup(_timeAnimation, 1f, 0.0f), _textInput.GetComponent<CanvasGroup>());
            CCActionManager.Get.AddAction(new CCActionFadeOutCanvasGroup(_timeAnimation, 1f, 0.0f), _sendButton.GetComponent<CanvasGroup>());
        }

        // The +100 margin skips the resize when the view is already close to half size.
        if (_chatBG.sizeDelta.y > _halfSize + 100)
        {
            CCActionManager.Get.AddAction(new CCResizeTo(_timeAnimation, _chatBG.sizeDelta.x, _halfSize), _chatBG);
        }

        if (_chatFull.sizeDelta.y > _halfSize + 100)
        {
            CCActionManager.Get.AddAction(new CCResizeTo(_timeAnimation, _chatFull.sizeDelta.x, _halfSize - 100), _chatFull);
        }

        if (!_chatSmall.gameObject.activeSelf)
        {
            _chatSmall.gameObject.SetActive(true);
        }

        _chatSmall.GetComponent<CanvasGroup>().alpha = 0.0f;
        CCActionManager.Get.AddAction(new CCActionFadeInCanvasGroup(_timeAnimation, 0.0f, 1f), _chatSmall.GetComponent<CanvasGroup>());

        if (!_enableArea.activeSelf)
        {
            _enableArea.SetActive(true);
        }

        // Clears the popup flag set by openFull.
        GUIManager.Get.setSomePopUpOpen(false);
        _chatStatus = EChatStatus.OPEN_HALF;
        SingletonEntity<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), _timeAnimation, new InvokeTimeFinish(new Battle(openHalfDelayed)), _timeAnimation);

        // Resets the full scroll to the bottom for its next opening.
        _chatFullScroll.verticalNormalizedPosition = 0.0f;
        updateAllSingleMsgs();

        if (!_chatBubble.isFading() && !_chatBubble.isHidden())
        {
            _chatBubble.hide();
        }

        // Tabs are shown only when the main player has a clan.
        if (DataPersistent.Get.getMainPlayer().getClanSys().hasClan())
        {
            _tabClan.transform.parent.gameObject.SetActive(true);
            CCActionManager.Get.AddAction(new CCActionFadeInCanvasGroup(_timeAnimation, 0.0f, 1f), _tabClan.GetComponent<CanvasGroup>());

            _tabGlobal.transform.parent.gameObject.SetActive(true);
            CCActionManager.Get.AddAction(new CCActionFadeInCanvasGroup(_timeAnimation, 0.0f, 1f), _tabGlobal.GetComponent<CanvasGroup>());
        }
    }

    /// <summary>
    /// Switches the full view off once its fade-out has finished.
    /// </summary>
    private void openHalfDelayed()
    {
        if (_chatFull.gameObject.activeSelf)
        {
            _chatFull.gameObject.SetActive(false);
        }
    }

    public void hideAll()
    {
        // Moves the content down by the same scaled distance that openHalf from HIDE moves it up.
        CCActionManager.Get.AddAction(new CCMoveBy(_timeAnimation, -Vector2.up * _distanceGoingDown * _content.transform.lossyScale.y), _content.transform);

        if (_contentBG.activeSelf)
        {
            _contentBG.SetActive(false);
        }

        if (_enableArea.activeSelf)
        {
            _enableArea.SetActive(false);
        }

        // The status changes at once, but background, both lists and tabs are switched off only
        // after _timeAnimation by hideAllDelayed.
        SingletonEntity<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), _timeAnimation, new InvokeTimeFinish(new Battle(hideAllDelayed)), _timeAnimation);

        _chatStatus = EChatStatus.HIDE;

        if (!_chatBubble.isFading() && !_chatBubble.isHidden())
        {
            _chatBubble.hide();
        }

        CCActionManager.Get.AddAction(new CCActionFadeOutCanvasGroup(_timeAnimation, 1f, 0.0f), _tabGlobal.GetComponent<CanvasGroup>());
        CCActionManager.Get.AddAction(new CCActionFadeOutCanvasGroup(_timeAnimation, 1f, 0.0f), _tabClan.GetComponent<CanvasGroup>());
    }

    private void hideAllDelayed()
    {
        // Swaps the arrow for the bubble icon, the sprite the collapsed panel shows.
        _chatBG.GetComponent<Image>().enabled = false;
        _closeButton.sprite = SpriteCache<GarnoVikSpriteCache>.Instance.getGUISprite("gui_chat_bubble_icon");

        _chatFull.gameObject.SetActive(false);
        _chatSmall.gameObject.SetActive(false);

        _tabClan.transform.parent.gameObject.SetActive(false);
        _tabGlobal.transform.parent.gameObject.SetActive(false);
    }

    public void clickInHalfArea()
    {
        // Expanding to full is only possible from the half state.
        if (_chatStatus == EChatStatus.OPEN_HALF)
        {
            openFull();
        }
    }

    public void clickInDownArrowButton()
    {
        // The arrow cycles HIDE to OPEN_HALF, OPEN_FULL to OPEN_HALF and OPEN_HALF to HIDE; it
        // never opens full directly.
        if (_chatStatus == EChatStatus.HIDE)
        {
            openHalf();
        }
        else if (_chatStatus == EChatStatus.OPEN_FULL)
        {
            openHalf();
        }
        else if (_chatStatus == EChatStatus.OPEN_HALF)
        {
            hideAll();
        }
    }

    public void clickInChatElement(GUIChatFullMessage messageClicked)
    {
        _chatBubble.updateData(messageClicked);
    }

    public void onScrollMove(Vector2 move)
    {
        // Scroll deltas within ±0.001 are ignored, so the bubble hides only on real vertical
        // scrolling.
        if (move.y > 0.001f || move.y < -0.001f)
        {
            if (!_chatBubble.isFading() && !_chatBubble.isHidden())
            {
                _chatBubble.hide();
            }
        }
    }

    private void OnDestroy()
    {
        // No cleanup while the game reloads or quits.
        if (StartGameFlow.reLoading || GameApplication.quitting)
        {
            return;
        }

        _chatSystem.onGameFinish();
        _chatSystem.OnChatMessageReceived -= onMessageReceive;
        _chatSystem.OnChatConnected -= onChatConnected;
        _chatSystem.OnClanChatMessageReceived -= onClanMessageReceive;
        _chatSystem.OnClanChatConnected -= onClanChatConnected;

        // The singletons are checked for null since they may already be gone during teardown.
        if (SceneManager.Get != null)
        {
            SceneManager.Get.OnBattleMapSceneWasLoaded -= onBattleMapLoaded;
        }

        if (DataPersistent.Get != null)
        {
            DataPersistent.Get.OnPlayerWasLoaded -= onPlayerLoad;
            if (DataPersistent.Get.getMainPlayer() != null)
            {
                DataPersistent.Get.getMainPlayer().getClanSys().OnClanInfoChangeEvent -= onClanInfoChange;
            }
        }

        _allChatGUIMessages.Clear();
    }

    public TextFilter getTextFilter()
    {
        return _textFilter;
    }

    public void clickInViewInMap(string id)
    {
        // The panel collapses to half only after the move succeeds.
        BigMapExtensions.idToCellThenMove(id, onSuccessfulMoveTo);
    }

    private void onSuccessfulMoveTo(Point obj)
    {
        openHalf();
    }

    public void clickInPos(Point cell)
    {
        TouchController.Get.getTouchOnBigMap().selectNodeAt(cell);

        // From the village or quest scene the target cell is stored and the big map is loaded;
        // elsewhere the camera moves straight to the cell.
        if (SceneManager.Get.isVillage() || SceneManager.Get.isQuestGuy())
        {
            BigMap.Get.gotoCellWhenBigMapOpens(cell);
            SceneManager.Get.loadBigMapScene();
        }
        else
        {
            cell.moveToCell();
        }

        openHalf();
    }

    public void clickInViewClan(string clanId)
    {
        var el = GUIManager.Get.getGUIElementyByName("ClanDialog");
        // If no dialog element is found, no dialog opens, but the panel still collapses to half.
        if (el != null)
        {
            el.GetComponent<GUIClanDialog>().setClanIdToRequest(clanId);
            GUIManager.Get.openDialog("ClanDialog");
        }
        openHalf();
    }

    public void clickInGlobalChat(bool force = false)
    {
        // Without force, selecting the already active channel does nothing.
        if (!force && _globalChat)
        {
            return;
        }

        _tabGlobal.color = Color.white;
        _tabClan.color = Color.grey;
        _globalChat = true;

        // Refreshes both views even while hidden, unlike clickInClanChat, which skips the refresh
        // in HIDE.
        updateAllSingleMsgs();
        updateAllFullMsgs();
    }

    public void clickInClanChat(bool force = false)
    {
        if (!force && !_globalChat)
        {
            return;
        }

        _tabGlobal.color = Color.grey;
        _tabClan.color = Color.white;
        _globalChat = false;

        if (_chatStatus != EChatStatus.HIDE)
        {
            updateAllSingleMsgs();
            updateAllFullMsgs();
        }
    }

    private void onChatConnected(List<ChatMessageInfo> listMessages)
    {
        // Global history is applied only while the global tab is selected.
        if (!_globalChat)
        {
            return;
        }

        initChat(listMessages);
    }

    public void onMessageReceive(ChatMessageInfo message)
    {
        if (!_globalChat)
        {
            return;
        }

        // The element count is updated before messageReceive so the full scroll matches the list
        // when it moves to the bottom.
        _chatFullScroll.SetNumElements(_chatSystem.getAllMessages().Count);
        messageReceive(message);
    }

    private void onClanChatConnected(List<ChatMessageInfo> listMessages)
    {
        // Clan history is applied only while the clan tab is selected.
        if (_globalChat)
        {
            return;
        }

        initClanChat(listMessages);
    }

    public void onClanMessageReceive(ChatMessageInfo message)
    {
        if (_globalChat)
        {
            return;
        }

        // Same order as onMessageReceive, using the clan list's count.
        _chatFullScroll.SetNumElements(_chatSystem.getAllClanMessages().Count);
        messageReceive(message);
    }

    public ChatSystem getChatSys()
    {
        return _chatSystem;
    }
}
