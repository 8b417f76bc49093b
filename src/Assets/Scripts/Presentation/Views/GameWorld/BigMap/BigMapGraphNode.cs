/*
 * Keeps one node on the big map in step with its BigMapNodeInfo record, turning record changes
 * into per-property events that views can subscribe to. init places the node, starts one delayed
 * telegram per pending completion time, loads its sprite or looping animations and subscribes to
 * quest events. handleMessage receives those telegrams when their times arrive, and updateNode
 * applies a fresh record by comparing it field by field with the stored one. The telegram handles
 * and the qStartReg/qClaimAndCancelReg flags are the shared state that finalize uses to cancel
 * pending messages and unsubscribe from the quest system when the node goes away.
 */
using UnityEngine;
using System;
using GarnoVik.Loading;

public class BigMapGraphNode : GraphNodeEntity
{
    public const float BIG_MAP_GRAP_NODE_BOUNDING_RAD = 0.6f;
    /// <summary>
    /// init passes this touch radius, not BIG_MAP_GRAP_NODE_BOUNDING_RAD, to the base entity.
    /// </summary>
    public const float BIG_MAP_GRAP_NODE_TOUCH_BOUNDING_RAD = 0.8f;
    #region delegates
    public delegate void NodeStateChanged(State state);
    public delegate void NodeColorChanged(Color color);
    public delegate void NodeRingChanged(bool show, Color color);
    public delegate void NodeBoolPropChanged(bool selected);
    public delegate void NodeIntPropChanged(int prop);
    public delegate void NodeDoublePropChanged(double prop);
    public delegate void NodeStringPropChanged(string name);
    public delegate void NodeTileChanged(Point newTile);
    public delegate void NodePropChanged();
    public delegate void NodeInfoChanged(BigMapNodeInfo nodeInfo);
    #endregion

    #region events
    public event NodeStringPropChanged OnNodeNameChanged;
    public event NodeIntPropChanged OnNodeLevelChanged;
    public event NodeIntPropChanged OnNodeCrownsChanged;
    public event NodeBoolPropChanged OnNodeSelectedChanged;
    public event NodeStringPropChanged OnNodeCapturedChanged;
    public event NodeBoolPropChanged OnNodeTargetedByTargetSys;
    public event NodeTileChanged OnNodeTileChanged;
    public event NodeDoublePropChanged OnNodeOnlineChanged;
    public event NodeDoublePropChanged OnShieldTimeChanged;
    public event NodeDoublePropChanged OnDeadTimeChanged;
    public event NodeDoublePropChanged OnFireTimeChanged;
    public event NodeDoublePropChanged OnUnderAttackTimeChanged;
    public event NodeDoublePropChanged OnNodeTimeChanged;
    public event NodePropChanged OnNodeModelChanged;
    public event NodeInfoChanged OnClanInfoChanged;
    public event NodeIntPropChanged OnNodeStarsChanged;
    #endregion

    #region variables
    
    /// <summary>
    /// Only NotDoingAQuest, DoingAQuest and ClaimAQuest are set by the code below; init starts
    /// every node at NotDoingAQuest.
    /// </summary>
    public enum NodeState
    {
        Normal,
        NotDoingAQuest,
        DoingAQuest,
        ClaimAQuest,
        waitForNextQuestAvaliable,
    }

    private NodeState state;

    /// <summary>
    /// Each value is a slot in telegramHandler, and Len sizes that array, so a new timer kind needs
    /// a value placed before Len.
    /// </summary>
    private enum TeleGramIndx : byte
    {
        ShieldCt = 0,
        FireCt = 1,
        DeadCt = 2,
        UnderAttack = 3,
        OnlineCt = 4,
        QuestAvaliable = 5,
        TransformTo = 6,
        Len = 7,
    }

    protected BigMapNodeInfo bigMapNodeInfo;
    private bool selected;
    private bool questBadgeTarget;

    /// <summary>
    /// Each entry is both the key passed to animSys.setAnim and the suffix appended to the model's
    /// ExportName when loadAnimations looks up sprite animations.
    /// </summary>
    private static readonly string[] nodeAnims = {
                                "not_doing_quest",
                                "doing_quest",
                                "claim_quest",
                                "wait_quest"
                                };

    private bool isAnimation;
    private BuildingAnimatorSystem animSys;

    private Color nameColor;
    private Color levelColor;

    /// <summary>
    /// Holds the pending dispatcher telegram for each TeleGramIndx slot, or null when nothing is
    /// pending. It stays null for environment models because setupCompleteTimes returns before
    /// allocating it.
    /// </summary>
    private C5.IPriorityQueueHandle<Telegram>[] telegramHandler;

    /// <summary>
    /// Node record that a generic node turns back into when its quest is claimed or cancelled, and
    /// that a destroyed PVE node turns into when its timer fires.
    /// </summary>
    private BigMapNodeInfo other;
    #endregion
    #region functions
    protected override void Awake()
    {
        base.Awake();
        // The animator is created here so that it already exists when init later calls
        // loadAnimations.
        var t = transform.Search("Sprite");
        animSys = new BuildingAnimatorSystem(t);
        animSys.setTransform(t);
    }

    public string getNodeID()
    {
        return bigMapNodeInfo.ID;
    }


    /// <summary>
    /// These flags record which quest events this node is subscribed to, so that finalize and the
    /// shield-finish handler remove only the subscriptions that setState actually added.
    /// </summary>
    bool qStartReg;
    bool qClaimAndCancelReg;
    public bool init( BigMap world,
                      BigMapNodeInfo bigMapNodeInfo,
                      bool questBadgeTarget,
                      BigMapNodeInfo other)
    {
        // The base entity must be set up before the entity is registered and before setupTimerFor
        // uses getID() to address its telegrams.
        base.init(world, BIG_MAP_GRAP_NODE_TOUCH_BOUNDING_RAD, AdminID.getNextValidID());
        this.bigMapNodeInfo = bigMapNodeInfo;

        // The grid cell is copied from the record and turned into a world position, so the node
        // appears where its record says.
        this.cell = bigMapNodeInfo.cell;
        var pos = this.cell.gridSpaceToWorldSpace(Constants.BIG_MAP_GRID_SPACE);
        this.setPos(pos);
        this.questBadgeTarget = questBadgeTarget;
        EntityManager.Instance.registerEntity(this);

        // other is stored before the timers are set up, because a destroyed PVE node schedules its
        // transform using other's shield time.
        this.other = other;
        setupCompleteTimes(other);
        loadAnimations();

        QuestSys questSys = DataPersistent.Instance.getMainPlayer().getChapterPerArea().getQuestSys();
        // The state is set directly here; setState then subscribes to quest events according to
        // questBadgeTarget.
        state = NodeState.NotDoingAQuest;
        setState(questSys);
        TouchController.Instance.getTouchOnBigMap().mayISelect(this);
        return true;
    }

    private void setupCompleteTimes(BigMapNodeInfo other)
    {
        if (bigMapNodeInfo.model.isEnv())
        {
            return;
        }
        // One slot per timer kind: seven handles, indexed by TeleGramIndx.
        telegramHandler = new C5.IPriorityQueueHandle<Telegram>[(byte)TeleGramIndx.Len];

        setupTimerFor(TeleGramIndx.ShieldCt, bigMapNodeInfo.shieldCompleteTime, MessageType.Msg_BMNodeShieldFinish);
        setupTimerFor(TeleGramIndx.FireCt, bigMapNodeInfo.fireCompleteTime, MessageType.Msg_BMNodeFireFinish);
        setupTimerFor(TeleGramIndx.DeadCt, bigMapNodeInfo.deadCompleteTime, MessageType.Msg_BMNodeDeadFinish);
        setupTimerFor(TeleGramIndx.OnlineCt, bigMapNodeInfo.online, MessageType.Msg_BMNodeOnlineFinish);
        setupTimerFor(TeleGramIndx.UnderAttack, bigMapNodeInfo.underAttack, MessageType.Msg_BMNodeUnderAttackFinish);
        // Only a destroyed PVE node gets the TransformTo timer. The record to become travels as
        // the telegram's extra info, so handleMessage can hand it to transformTo when the timer
        // fires.
        if (bigMapNodeInfo.model.TID == TID.TID_BIG_MAP_NODE_PVE_DESTROYED)
        {
            setupTimerFor(TeleGramIndx.TransformTo, other.shieldCompleteTime, MessageType.Msg_TransformTo, other);
        }
    }

    public void triggerAllVisuals()
    {
        // Nodes whose model is a quest guy get only the selection event, not the player, timer and
        // tile events.
        if (!bigMapNodeInfo.model.isQuestGuy())
        {
            OnNodeNameChanged(bigMapNodeInfo.playerName);
            OnNodeLevelChanged(bigMapNodeInfo.model.Level);
            OnNodeCrownsChanged(bigMapNodeInfo.crowns);
            OnNodeOnlineChanged(bigMapNodeInfo.online);
            OnNodeCapturedChanged(bigMapNodeInfo.capturedId);
            OnNodeTargetedByTargetSys(isQuestBadgeTarget());
            OnNodeTileChanged(bigMapNodeInfo.cell);
            OnShieldTimeChanged(bigMapNodeInfo.shieldCompleteTime);
            OnDeadTimeChanged(bigMapNodeInfo.deadCompleteTime);
            OnFireTimeChanged(bigMapNodeInfo.fireCompleteTime);
            OnUnderAttackTimeChanged(bigMapNodeInfo.underAttack);
        }
        OnNodeSelectedChanged(selected);
    }

    public BigMapNodeInfo getBigMapNodeInfo()
    {
        return bigMapNodeInfo;
    }

    public void setBigMapNodeInfo(BigMapNodeInfo bigMapNodeInfo)
    {
        this.bigMapNodeInfo = bigMapNodeInfo;
    }

    #region setters and getters
    public void setName(string name)
    {
        bigMapNodeInfo.playerName = name;
        if (OnNodeNameChanged != null)
        {
            OnNodeNameChanged(name);
        }
    }

    public void setLevel(int nodeLvl)
    {
        // The level is stored as a model, so this looks up the model with the same TID at the new
        // level.
        bigMapNodeInfo.model = BaseModel<BigMapNodeModel>.getByTID(bigMapNodeInfo.model.TID, nodeLvl);
        if (OnNodeLevelChanged!=null)
        {
            OnNodeLevelChanged(nodeLvl);
        }
    }

    public void setSelected(bool sel)
    {
        // Returning early on an unchanged value stops the pick-up effect, the event and the
        // PVEBigMapNodeSelected object from repeating.
        if (selected == sel)
        {
            return;
        }
        
        selected = sel;

        if (selected)
        {
            Singleton<BattleMap>.Instance.addEffectAndPlay("Generic Pick Up",0,0,0,0,0);
        }

        if (OnNodeSelectedChanged != null)
        {
            OnNodeSelectedChanged(selected);
        }

        // A PVEBigMapNodeSelected is constructed for this node on every real change, deselection
        // included.
        new PVEBigMapNodeSelected(this);
    }
    
    public void setCell(Point newCell)
    {
        // The entity's own cell and the record's cell are both updated so they do not drift apart.
        this.cell = newCell;
        bigMapNodeInfo.cell = newCell;
        if (OnNodeTileChanged != null)
        {
            OnNodeTileChanged(newCell);
        }
    }

    public bool isSelected()
    { 
        return selected;
    }

    public bool isQuestBadgeTarget()
    {
        return questBadgeTarget;
    }
    #endregion //setters/getters

    private void setNotDoingAQuest()
    {
        state = NodeState.NotDoingAQuest;
        animSys.setAnim(nodeAnims[0]);
    }

    private void setDoingAQuest()
    {
        state = NodeState.DoingAQuest;
        animSys.setAnim(nodeAnims[1]);
    }

    private void setClaimAQuest()
    {
        state = NodeState.ClaimAQuest;
        animSys.setAnim(nodeAnims[2]);
    }

    public bool isNormal() { return state == NodeState.Normal; }

    public bool isNotDoingAQuest() { return state == NodeState.NotDoingAQuest; }

    public bool isDoingAQuest() { return state == NodeState.DoingAQuest; }

    public bool isClaimAQuest() { return state == NodeState.ClaimAQuest; }

    /// <summary>
    /// Runs once per subscription: it removes itself first, and setState then subscribes again
    /// according to whether the started quest targets this node. Delegates compare by target and
    /// method, so a fresh delegate removes the earlier one.
    /// </summary>
    private void onQuestStart(Quest quest)
    {
        QuestSys questSys = DataPersistent.Instance.getMainPlayer().getChapterPerArea().getQuestSys();
        questSys.OnQuestStart -= new QuestSys.QuestStateChanged(onQuestStart);
        questBadgeTarget = questSys.isNodeATargetOfQuestSys(bigMapNodeInfo);
        setState(questSys);

        // A generic node takes on the look of the quest's model for as long as the quest runs. It
        // builds a copy of its record with the model found by the quest's ActionData name and
        // level, and hands that copy to the graph.
        if (bigMapNodeInfo.model.IsGenericNode)
        {
            QuestModel dm = questSys.getCurQuest().getQuestModel();
            if (dm.UsesGenericNode)
            {
                var transformInfo = new BigMapNodeInfo(bigMapNodeInfo);
                transformInfo.model = BigMapNodeModel.findByNameAndLevel(dm.ActionData,dm.ActionDataFromLevel);
                transformTo(transformInfo);
            }
        }
    }

    /// <summary>
    /// A cancelled quest follows the same path as a claimed one.
    /// </summary>
    private void onQuestCancel(Quest quest)
    {
        onQuestClaimed(quest);        
    }

    /// <summary>
    /// Both claim and cancel handlers are removed together because setState added them as a pair.
    /// With questBadgeTarget cleared, setState then subscribes to quest start again.
    /// </summary>
    private void onQuestClaimed(Quest quest)
    {
        QuestSys questSys = DataPersistent.Instance.getMainPlayer().getChapterPerArea().getQuestSys();
        questSys.OnQuestClaimed -= new QuestSys.QuestStateChanged(onQuestClaimed);
        questSys.OnQuestCancel -= new QuestSys.QuestStateChanged(onQuestCancel);
        questBadgeTarget = false;
        setState(questSys);

        // The generic node reverts to the record it was created with.
        if (bigMapNodeInfo.model.IsGenericNode)
        {
            transformTo(other);
        }
    }

    /// <summary>
    /// setState only adds subscriptions, so callers that subscribed earlier remove the old handlers
    /// first; otherwise each call would add another handler. A quest target waits for claim or
    /// cancel, and any other node waits for a quest to start.
    /// </summary>
    public void setState(QuestSys questSys)
    {
        qStartReg = false;
        qClaimAndCancelReg = false;
        if (questBadgeTarget)
        {
            questSys.OnQuestClaimed += new QuestSys.QuestStateChanged(onQuestClaimed);
            questSys.OnQuestCancel += new QuestSys.QuestStateChanged(onQuestCancel);
            qClaimAndCancelReg = true;
        }
        else
        {
            qStartReg = true;
            questSys.OnQuestStart += new QuestSys.QuestStateChanged(onQuestStart);
        }
        if (OnNodeTargetedByTargetSys != null)
        {
            OnNodeTargetedByTargetSys(questBadgeTarget);
        }
    }

    void OnDestroy()
    {
        // While the game is reloading or quitting, teardown of the dispatcher and quest objects is
        // skipped.
        if ((GarnoVik.Loading.StartGameFlow.reLoading) || (GameApplication.quitting))
        {
            return;
        }
        this.finalize();
    }

    public void finalize()
    {
        // Pending telegrams are deleted so that none is delivered to a destroyed node. Failures
        // from DeleteMsg are swallowed so the remaining slots and the quest unsubscription still
        // run.
        if ((telegramHandler != null) && (MessageDispatcher.Instance != null))
        {
            for (int i = 0; i < telegramHandler.Length; i++)
            {
                if (telegramHandler[i] != null)
                {
                    try
                    {
                        MessageDispatcher.Instance.DeleteMsg(telegramHandler[i], false);
                    }
                    catch (Exception)
                    {
                        // Do nothing in this case
                    }
                }
            }
            telegramHandler = null;
        }

        if (qStartReg || qClaimAndCancelReg)
        {
            QuestSys questSys = DataPersistent.Instance.getMainPlayer().getChapterPerArea().getQuestSys();
            if (qStartReg)
            {
                questSys.OnQuestStart -= new QuestSys.QuestStateChanged(onQuestStart);
            }
            if (qClaimAndCancelReg)
            {
                questSys.OnQuestCancel -= new QuestSys.QuestStateChanged(onQuestCancel);
                questSys.OnQuestClaimed -= new QuestSys.QuestStateChanged(onQuestClaimed);
            }
        }
        // The animator is finalized only if loadAnimations found at least one animation and
        // scheduled its updates.
        if (isAnimation)
        {
            animSys.finalize();
        }
    }

    public bool loadAnimations()
    {
        // The animator is initialised for every node, even if no animation is found and a static
        // sprite is used instead.
        animSys.init(this);

        SpriteInfo _spInfo = SpriteCache<GarnoVikSpriteCache>.Instance.spriteInfo(bigMapNodeInfo.model.ExportNameBase);
        string buildingName = bigMapNodeInfo.model.ExportName;
        bool retVal = true;
        string buildingName_anim = null;

        isAnimation = false;

        Transform childSprite = transform.Find("Sprite").transform;
        SpriteInfo.AnimationInfo _ai;

        for (int i =0;i < nodeAnims.Length ;i ++)
        {
            // An ExportName of "tower" gives "tower_not_doing_quest", "tower_doing_quest" and so
            // on, each looked up in the sprite info's animation dictionary.
            buildingName_anim = buildingName + "_" + nodeAnims[i];
            if (_spInfo.animationsDic.TryGetValue(buildingName_anim, out _ai))
            {
                retVal = loadAnimation(buildingName_anim, nodeAnims[i], _spInfo);

                // Only the first suffix is made active and updated by zero time, which shows its
                // first frame at once. If that animation is missing, none is active until a state
                // setter picks one.
                if (i == 0 && retVal)
                {
                    animSys.setAnim(nodeAnims[0]);
                    animSys.update(0f);
                }
                isAnimation = true;
            }
        }

        // Updates are scheduled only for animated nodes. Other nodes get the single frame named by
        // ExportName, which is placed in the child's SpriteRenderer.
        if (isAnimation)
        {
            animSys.scheduleUpdate();
        }
        else
        {
            Sprite spriteFrame = SpriteCache<GarnoVikSpriteCache>.Instance.spriteFrameByName(buildingName, _spInfo.fileName);
            SpriteRenderer spriteRenderer = childSprite.GetComponent<SpriteRenderer>();
            spriteRenderer.sprite = spriteFrame;
        }
        
        return retVal;
    }

    public bool loadAnimation(string buildingName_anim, string buildingAnim, SpriteInfo spInfo)
    {
        // 60 frames at 1/30 s each give a two-second cycle for every quest-state animation.
        float singleFrameTime = 1.0f / 30.0f;
        short nbFrames = 60;
        short nbLoops = -1;
        try
        {
            if (animSys.loadAnimation(buildingName_anim, buildingAnim, spInfo, singleFrameTime, nbFrames, nbLoops))
            {
            }
        }
        catch (UnityException e)
        {
            Debug.LogError(e);
        }

        return true;
    }
    
    //dispatch
    public override bool handleMessage(Telegram msg)
    {
        switch (msg.msg)
        {
            // When the shield ends, the node's current quest subscriptions are removed and
            // setState rebuilds them from questBadgeTarget.
            case MessageType.Msg_BMNodeShieldFinish:
                QuestSys questSys = DataPersistent.Instance.getMainPlayer().getChapterPerArea().getQuestSys();
                if (qStartReg)
                {
                    questSys.OnQuestStart -= new QuestSys.QuestStateChanged(onQuestStart);
                }
                if (qClaimAndCancelReg)
                {
                    questSys.OnQuestCancel -= new QuestSys.QuestStateChanged(onQuestCancel);
                    questSys.OnQuestClaimed -= new QuestSys.QuestStateChanged(onQuestClaimed);
                }
                setState(questSys); // this will set up quest start up, triggering a node will trigger a quest of sorts
                if (OnShieldTimeChanged != null)
                {
                    OnShieldTimeChanged(bigMapNodeInfo.shieldCompleteTime);
                }
                // Each case clears its slot after the telegram has been delivered, so finalize and
                // setupTimerFor do not try to delete a message that is already gone.
                telegramHandler[(byte)TeleGramIndx.ShieldCt] = null;
                break;
            case MessageType.Msg_BMNodeFireFinish:
                if (OnFireTimeChanged != null)
                {
                    OnFireTimeChanged(bigMapNodeInfo.fireCompleteTime);
                }
                telegramHandler[(byte)TeleGramIndx.FireCt] = null;
                break;
            case MessageType.Msg_BMNodeDeadFinish:
                // A finished dead timer removes the node through the graph rather than updating
                // it.
                Singleton<BigMap>.Instance.getGraph().removeRepresentationOrDestroyNode(getNodeID(), true);
                telegramHandler[(byte)TeleGramIndx.DeadCt] = null;
                break;
            case MessageType.Msg_BMNodeOnlineFinish:
                if (OnNodeOnlineChanged != null)
                {
                    OnNodeOnlineChanged(bigMapNodeInfo.online);
                }
                telegramHandler[(byte)TeleGramIndx.OnlineCt] = null;
                break;
            case MessageType.Msg_BMNodeUnderAttackFinish:
                if (OnUnderAttackTimeChanged != null)
                {
                    OnUnderAttackTimeChanged(bigMapNodeInfo.underAttack);
                }
                telegramHandler[(byte)TeleGramIndx.UnderAttack] = null;
                break;

            case MessageType.Msg_TransformTo:
                telegramHandler[(byte)TeleGramIndx.TransformTo] = null;
                var targetInfo = (BigMapNodeInfo)msg.extraInfo;
                transformTo(targetInfo);
                break;

        }
        return true;
    }

    /// <summary>
    /// The update goes through the graph under the target record's ID, which passes it to
    /// updateNode of the node registered for that ID.
    /// </summary>
    private void transformTo(BigMapNodeInfo other)
    {
        Singleton<BigMap>.Instance.getGraph().updateNodeById(other.ID, other);
    }

    public void updateNode(BigMapNodeInfo newNodeInfo)
    {
        //replace/update all this guy's data... with data from node Info
        //order of updates here is important
        if (bigMapNodeInfo.model != newNodeInfo.model)
        {
            //calls finalize which kills some stuff used in node visual updates
            Singleton<BigMap>.Instance.getGraph().removeRepresentationOrDestroyNode(bigMapNodeInfo.ID, true);
            Singleton<BigMap>.Instance.createAndAddBigMapNode(newNodeInfo);
            return;
        }

        // The graph's ID mapping changes now, while the stored ID is copied only at the end of the
        // method.
        if (bigMapNodeInfo.ID != newNodeInfo.ID)
        {
            Singleton<BigMap>.Instance.getGraph().replaceNodeID(bigMapNodeInfo.ID, newNodeInfo.ID);
        }

        // Every comparison below runs against the old stored record, so each event fires only for
        // fields that really differ. The copy at the end must stay after them, or nothing would
        // look changed; handlers that read getBigMapNodeInfo during these events still see the old
        // values.
        if (!bigMapNodeInfo.playerName.Equals(newNodeInfo.playerName))
        {
            if (OnNodeNameChanged != null)
            {
                OnNodeNameChanged(newNodeInfo.playerName);
            }            
        }

        if (bigMapNodeInfo.model.Level != newNodeInfo.model.Level)
        {
            if (OnNodeLevelChanged != null)
            {
                OnNodeLevelChanged(newNodeInfo.model.Level);
            }            
        }

        // A changed completion time replaces the pending telegram for that slot, and a time
        // already past leaves the slot empty.
        if (bigMapNodeInfo.shieldCompleteTime != newNodeInfo.shieldCompleteTime)
        {
            setupTimerFor(TeleGramIndx.ShieldCt, newNodeInfo.shieldCompleteTime, MessageType.Msg_BMNodeShieldFinish);
            if (OnShieldTimeChanged != null)
            {
                OnShieldTimeChanged(newNodeInfo.shieldCompleteTime);
            }
        }

        if (bigMapNodeInfo.deadCompleteTime != newNodeInfo.deadCompleteTime)
        {
            setupTimerFor(TeleGramIndx.DeadCt, newNodeInfo.deadCompleteTime, MessageType.Msg_BMNodeDeadFinish);
            if (OnDeadTimeChanged != null)
            {
                OnDeadTimeChanged(newNodeInfo.deadCompleteTime);
            }
        }

        if (bigMapNodeInfo.fireCompleteTime != newNodeInfo.fireCompleteTime)
        {
            setupTimerFor(TeleGramIndx.FireCt, newNodeInfo.fireCompleteTime, MessageType.Msg_BMNodeFireFinish);

            if (OnFireTimeChanged != null)
            {
                OnFireTimeChanged(newNodeInfo.fireCompleteTime);
            }
        }

        if (bigMapNodeInfo.online != newNodeInfo.online)
        {
            setupTimerFor(TeleGramIndx.OnlineCt, newNodeInfo.online, MessageType.Msg_BMNodeOnlineFinish);
            if (OnNodeOnlineChanged != null)
            {
                OnNodeOnlineChanged(newNodeInfo.online);
            }
        }


        if (bigMapNodeInfo.underAttack != newNodeInfo.underAttack)
        {
            setupTimerFor(TeleGramIndx.UnderAttack, newNodeInfo.underAttack, MessageType.Msg_BMNodeUnderAttackFinish);
            if (OnUnderAttackTimeChanged != null)
            {
                OnUnderAttackTimeChanged( newNodeInfo.underAttack);
            }
        }

        if (bigMapNodeInfo.crowns != newNodeInfo.crowns)
        {
            if (OnNodeCrownsChanged != null)
            {
                OnNodeCrownsChanged(newNodeInfo.crowns);
            }
        }

        if (bigMapNodeInfo.capturedId != newNodeInfo.capturedId)
        {
            if (OnNodeCapturedChanged != null)
            {
                OnNodeCapturedChanged(newNodeInfo.capturedId);
            }
        }

        // A change in any of the six clan fields raises one event carrying the whole new record.
        if (bigMapNodeInfo.clanId != newNodeInfo.clanId ||
            bigMapNodeInfo.clanTag != newNodeInfo.clanTag ||
            bigMapNodeInfo.clanHonor != newNodeInfo.clanHonor ||
            bigMapNodeInfo.clanBannerColor != newNodeInfo.clanBannerColor ||
            bigMapNodeInfo.clanIcon != newNodeInfo.clanIcon ||
            bigMapNodeInfo.clanIconColor != newNodeInfo.clanIconColor)
        {
            if (OnClanInfoChanged != null)
            {
                OnClanInfoChanged(newNodeInfo);
            }
        }

        if (bigMapNodeInfo.stars != newNodeInfo.stars)
        {
            if (OnNodeStarsChanged != null)
            {
                OnNodeStarsChanged(newNodeInfo.stars);
            }
        }

        //when all teh stuff has been replaced and attached.. the vary basic stuff
        this.bigMapNodeInfo.ID = newNodeInfo.ID;
        // Only the fields listed here are copied; other fields of newNodeInfo are not transferred
        // to the stored record.
        bigMapNodeInfo.cell = newNodeInfo.cell;
        bigMapNodeInfo.playerName = newNodeInfo.playerName;
        bigMapNodeInfo.area = newNodeInfo.area;
        bigMapNodeInfo.shieldCompleteTime = newNodeInfo.shieldCompleteTime;
        bigMapNodeInfo.deadCompleteTime = newNodeInfo.deadCompleteTime;
        bigMapNodeInfo.fireCompleteTime = newNodeInfo.fireCompleteTime;
        bigMapNodeInfo.online = newNodeInfo.online;
        bigMapNodeInfo.underAttack = newNodeInfo.underAttack;
        bigMapNodeInfo.crowns = newNodeInfo.crowns;
        bigMapNodeInfo.model = newNodeInfo.model;
        bigMapNodeInfo.capturedId = newNodeInfo.capturedId;
        bigMapNodeInfo.capturedName = newNodeInfo.capturedName;
        bigMapNodeInfo.freeCt = newNodeInfo.freeCt;
        bigMapNodeInfo.clanId = newNodeInfo.clanId;
        bigMapNodeInfo.clanTag = newNodeInfo.clanTag;
        bigMapNodeInfo.clanHonor = newNodeInfo.clanHonor;
        bigMapNodeInfo.clanBannerColor = newNodeInfo.clanBannerColor;
        bigMapNodeInfo.clanIcon = newNodeInfo.clanIcon;
        bigMapNodeInfo.clanIconColor = newNodeInfo.clanIconColor;
        bigMapNodeInfo.stars = newNodeInfo.stars;
    }

    /// <summary>
    /// The telegram already in the slot is deleted first, so each kind has at most one pending.
    /// With 12.5 s left before ct, a telegram is dispatched with 12.5 and this node's own ID twice,
    /// so it returns here for handleMessage to match by type. With 0 or less left, the slot stays
    /// null and the method returns false.
    /// </summary>
    private bool setupTimerFor(TeleGramIndx indx, double ct, MessageType msgType, object extraInfo = null)
    {
        int ti = (byte)indx;
        if (telegramHandler[ti] != null)
        {
            MessageDispatcher.Instance.DeleteMsg(telegramHandler[ti], false);
            telegramHandler[ti] = null;
        }

        double remaining = GlobalTimePlanner.Instance.remainingTimeSec(ct);
        if (remaining > 0)
        {
            telegramHandler[ti] = MessageDispatcher.Instance.DispatchMsg(remaining, getID(), getID(), msgType, extraInfo, false, true);
            return true;
        }
        return false;
    }

    private void onTimeChanged(double remaining)
    {
        if (OnNodeTimeChanged != null)
        {
            OnNodeTimeChanged(remaining);
        }
    }

    #endregion
}
