/*
 * Keeps the on-map visuals of one big-map node in step with its BigMapGraphNode: the base sprite,
 * name, level badge, league, tile coordinates, ring, quest badge, shield and fire effects, online
 * or under-attack icon, honor decorations, clan flag and stars. init subscribes handlers to the
 * node's events once, with a smaller set for quest-guy nodes. For other nodes it then calls each
 * handler with the current BigMapNodeInfo values, so the display is correct before any event
 * fires. Selection starts Cocos2D actions through the CCActionManager singleton. Deselecting, or
 * OnDestroy, removes those actions and restores the positions and scales the actions moved.
 * OnDestroy also unsubscribes the handlers, except while the game is reloading or quitting.
 */
using Cocos2D;
using GarnoVik;
using GarnoVik.Loading;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class BigMapGraphNodeGUI : MonoBehaviour
{
	/// <summary>
	/// Source of every value and event shown here; it must be assigned before init runs.
	/// </summary>
	public BigMapGraphNode node;

    public SpriteRenderer spriteR;
    public SpriteRenderer levelSpriteR; 
    public TextMeshPro levelText;

    public TextMeshPro nameText;

    public SpriteRenderer leagueSpriteR;
    public TextMeshPro tileText;

    public SpriteRenderer ringSprite;

    public SpriteRenderer questBadge;

    public Transform shieldT;
    public Transform fireT;

    public SpriteRenderer onlineUnderAttackSprite;

    public SpriteRenderer honorTHDecMiddleSprite;
    public SpriteRenderer honorTHDecBackSprite;
    public SpriteRenderer honorTHDecTopSprite;
    public TextMeshPro honorTitleText;

    /// <summary>
    /// Local Y positions written back to the three honor decoration sprites when their selection
    /// bob is removed, because the up/down action leaves them displaced.
    /// </summary>
    private const float HonorTHDecMiddleSpriteLocalY = 0.21f;
    private const float HonorTHDecBackSpriteLocalY = 0.88f;
    private const float HonorTHDecTopSpriteLocalY = 0.8f;
    
    public SpriteRenderer clanFlagBgSprite;
    public SpriteRenderer clanFlagBannerSprite;
    public SpriteRenderer clanFlagIconSprite;
    public TextMeshPro clanTagText;

    public SpriteRenderer[] starsSprites;

    /// <summary>
    /// Last selection state that was applied; compared against new states so animations are started
    /// or stopped only on a real change.
    /// </summary>
    bool oldSel;
    /// <summary>
    /// Set after the first init so that calling init again does not add the same handlers to the
    /// node's events a second time.
    /// </summary>
    bool registered = false;

    /// <summary>
    /// Base sprite's local Y, captured on the first init before any selection action has moved it;
    /// removeActionFrom restores spriteR to this height.
    /// </summary>
    float startLocalPosY;

    private const float HonorTHDecDefaultScale = 1;
    /// <summary>
    /// Honor model last applied by setupHonor, compared by reference so an unchanged model skips
    /// reloading sprites.
    /// </summary>
    private HonorModel lastHonorModel = null;

    public void init()
    {
        // Clearing both caches makes init a full refresh: setupHonor reapplies its sprites, and
        // the final selection call starts animations if the node is selected.
        lastHonorModel = null;
        oldSel = false;

        if (!registered)
        {
            // Quest-guy nodes only react to selection and to their countdown; none of the
            // player-style elements are wired up for them.
            if (node.getBigMapNodeInfo().model.isQuestGuy())
            {
                node.OnNodeSelectedChanged += onSelectedChangedHandler;
                node.OnNodeTimeChanged += onTimeChanged;
            } else
            { 
                node.OnNodeNameChanged += onNameChangedHandler;
                node.OnNodeTileChanged += onTileChangedHandler;
                node.OnNodeLevelChanged += onLevelChangedHandler;
                node.OnNodeSelectedChanged += onSelectedChangedHandler;
                node.OnNodeOnlineChanged += onNodeOnlineChanged;
                node.OnShieldTimeChanged += onShieldTimeChanged;
                node.OnDeadTimeChanged += onDeadTimeChanged;
                node.OnFireTimeChanged += onFireTimeChanged;
                node.OnUnderAttackTimeChanged += onUnderAttackTimeChanged;
                node.OnNodeCapturedChanged += onNodeCapturedChanged;
                node.OnNodeTargetedByTargetSys += onNodeTargetedByTargetSys;
                node.OnNodeCrownsChanged += onNodeCrownsChanged;
                node.OnNodeModelChanged += onNodeModelChanged;
                node.OnClanInfoChanged += onClanInfoChanged;
                node.OnNodeStarsChanged += onNodeStarsChanged;
            }

            // Read only once, together with subscribing, so a re-init while the sprite is mid-bob
            // does not record a displaced height.
            startLocalPosY = spriteR.transform.localPosition.y;

            registered = true;
        }

        BigMapNodeInfo bmni = node.getBigMapNodeInfo();

        if (!bmni.model.isQuestGuy())
        {
            // Replays the current state through the same handlers the events use, so initial
            // drawing and later updates share one code path.
            onNameChangedHandler(bmni.playerName);
            onLevelChangedHandler(bmni.model.Level);
            onNodeOnlineChanged(bmni.online);
            onNodeCapturedChanged(bmni.capturedId);
            onNodeTargetedByTargetSys(node.isQuestBadgeTarget());
            onTileChangedHandler(bmni.cell);
            onShieldTimeChanged(bmni.shieldCompleteTime);
            onDeadTimeChanged(bmni.deadCompleteTime);
            onFireTimeChanged(bmni.fireCompleteTime);
            onUnderAttackTimeChanged(bmni.underAttack);
            onRingChangedHandler();
            onNodeCrownsChanged(bmni.crowns);
            // Runs after the level handler has enabled the badge, and sets the badge sprite and
            // the honor decorations' enabled flags.
            setupHonor();
            onClanInfoChanged(node.getBigMapNodeInfo());
            onNodeStarsChanged(node.getBigMapNodeInfo().stars);
        }

        // Runs last for every node type because it animates only the honor decorations that
        // setupHonor has just enabled.
        onSelectedChangedHandler(node.isSelected());
    }

    /// <summary>
    /// The sprite info found under ExportNameBase supplies the atlas file name, and the frame named
    /// ExportName is then loaded from that atlas.
    /// </summary>
    void onNodeModelChanged()
    {
        BigMapNodeInfo bmni = node.getBigMapNodeInfo();

        SpriteInfo spriteInfo = SpriteCache<GarnoVikSpriteCache>.Instance.spriteInfo(bmni.model.ExportNameBase);
        Sprite sprite = SpriteCache<GarnoVikSpriteCache>.Instance.spriteFrameByName(bmni.model.ExportName, spriteInfo.fileName);
     
        spriteR.sprite = sprite;
    }

    void onNameChangedHandler(string newName)
    {
        string texttt = newName;

        // A captured node shows the captor's name in parentheses instead of its own, so a
        // capturedName of X is displayed as "(X)".
        bool isCapturedNode = !string.IsNullOrEmpty(node.getBigMapNodeInfo().capturedId);
        if (isCapturedNode)
        {
            texttt = "(" + node.getBigMapNodeInfo().capturedName + ")";
        }

        bool showTxt = node.getBigMapNodeInfo().model.ShowName || (isCapturedNode);

        var ct = nameText.transform;
      
        nameText.text = texttt;
        // Toggling the fitter off and on makes it lay the label out again for the new text.
        nameText.GetComponent<ContentSizeFitter>().enabled = false;
        nameText.GetComponent<ContentSizeFitter>().enabled = true;

        onColorNameChangedHandler();
    }

    /// <summary>
    /// Chooses the name colour and the name's visibility. The main player's colour comes first.
    /// Otherwise, if the model shows names, PVE, quest and PVP nodes use the same-clan or
    /// other-clan colour, and other nodes stay white.
    /// </summary>
    void onColorNameChangedHandler()
    {
        Color color = Color.white;

        BigMapNodeInfo bmni = node.getBigMapNodeInfo();

        Player player = Singleton<DataPersistent>.Instance.getMainPlayer();
        bool isMainPlayer = bmni.ID == player.getPlayerInfo().getPlayerID();
        bool isCapturedNode = !string.IsNullOrEmpty(node.getBigMapNodeInfo().capturedId);
        // Here the name is made visible only for the main player or a captured node;
        // onSelectedChangedHandler later sets the label's enabled flags on its own terms.
        bool showTxt = isMainPlayer || !string.IsNullOrEmpty(bmni.capturedId);

        if (isMainPlayer)
        {
            color = BigMapNodeLevelColorModel.FindByName(TID.TID_MAIN_PLAYER_TITLE_COLOR.ToString()).getColor();
        } else
        if (bmni.model.ShowName)
        {
            if (bmni.model.isPVE() || bmni.model.isQuestGuy() || bmni.model.isPVP())
            {
                TID colorTID = player.getClanSys().belongsToMyClan(bmni.clanId) ? TID.TID_PVE_SAME_CLAN_TITLE_COLOR : TID.TID_PVE_OTHER_CLAN_TITLE_COLOR;
                color = BigMapNodeLevelColorModel.FindByName(colorTID.ToString()).getColor();
            } else
            {
                color = Color.white;
            }
        }

        Transform nt = nameText.transform;
        SwapVisibilityHelper.setVisibleRecursive(nt, showTxt);

        nameText.color = color;
    }

    void onLevelChangedHandler(int level)
    {
        // The model's ShowLevel flag switches the level text, its badge sprite and the text
        // renderer together; text and colour are updated only while the level is shown.
        bool showLevel = node.getBigMapNodeInfo().model.ShowLevel;
        Transform t = levelText.transform;

        bool un = showLevel;
        levelText.enabled = un;
        levelSpriteR.enabled = un;
        levelText.renderer.enabled = un;

        if (un)
        {
            levelText.text = "" + level;
            onLevelColorChangedHandler();
        }
    }

    void onNodeCrownsChanged(int crowns)
    {
        // Move-base and PVE nodes hide the league icon with zero alpha as well as disabling it.
        // All other nodes take the sprite of the league that their crown count falls in, from the
        // Big_Map atlas.
        if (node.getBigMapNodeInfo().model.TID == TID.TID_BIG_MAP_NODE_MOVE_BASE || node.getBigMapNodeInfo().model.isPVE())
        {
            leagueSpriteR.color = new Color(1, 1, 1, 0);
            leagueSpriteR.enabled = false;

        }
        else
        {

            LeaguesModel model = LeaguesModel.getByCrowns(crowns);

            leagueSpriteR.sprite = SpriteCache<GarnoVikSpriteCache>.Instance.spriteFrameByName(model.ExportName, "FullAtlas/Big_Map");
            leagueSpriteR.color = new Color(1, 1, 1, 1);
            leagueSpriteR.enabled = true;
        }

    }

    void onLevelColorChangedHandler()
    {
        Color color = Color.white;

        BigMapNodeInfo bmni = node.getBigMapNodeInfo();

        // The main player's own node gets a fixed colour; any other node is coloured by its level
        // relative to the player.
        bool isMainPlayer = bmni.ID == Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getPlayerID();

        if (isMainPlayer)
        {
            color = BigMapNodeLevelColorModel.FindByName(TID.TID_MAIN_PLAYER_LEVEL_COLOR.ToString()).getColor();
        } else
        {
            int nodeLevel = bmni.model.Level;
            int playerLevel = Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getPlayerLevel();

            // Positive when the node is above the player, for example node level 12 against player
            // level 10 gives 2, which getLevelBadgeColor turns into a badge colour.
            int levelDiff = nodeLevel - playerLevel;

            // Nodes that hide their level keep white text.
            if (bmni.model.ShowLevel)
            {
                color = BigMapNodeLevelColorModel.getLevelBadgeColor(levelDiff);
            }
        }

        levelText.color = color;
    }

    void onSelectedChangedHandler(bool selected)
    {
        // This visibility part runs on every call, even when the selection has not changed. The
        // name shows for a selected non-quest node and always for PVP or captured nodes; the tile
        // text shows only when a non-quest node is selected.
        bool isCapturedNode = !string.IsNullOrEmpty(node.getBigMapNodeInfo().capturedId);
        bool showTxt = selected && !node.getBigMapNodeInfo().model.isQuestGuy();
        showTxt |= node.getBigMapNodeInfo().model.isPVP() || isCapturedNode;
        
        bool showCell = selected && !node.getBigMapNodeInfo().model.isQuestGuy();
        tileText.renderer.enabled = tileText.enabled = showCell;
        nameText.renderer.enabled = nameText.enabled = showTxt;
        nameText.GetComponent<ContentSizeFitter>().enabled = showTxt;
        
        // Refreshes the online or under-attack icon on every call; quest nodes return from it at
        // once.
        setupOnlineOrUnderAttack(node.getBigMapNodeInfo().underAttack, node.getBigMapNodeInfo().online);
        
        // Returning on an unchanged state keeps a second select event from stacking another set of
        // running actions on the same targets.
        if (oldSel == selected)
        {
            return;
        }
        if (selected)
        {
            // The bob, the colour pulse and the scale pulse are built once here and given to the
            // base sprite.
            CCSequence upDown = ActionAnimLibrary.selectUpDownAction();
            CCRepeatForever blackWhite = ActionAnimLibrary.selectLightDarkAction();
            CCSequence scaleUpDown = ActionAnimLibrary.selectScaleUpDownAction();

            addActionTo(spriteR, upDown, scaleUpDown, blackWhite);

            if (!node.getBigMapNodeInfo().model.isQuestGuy())
            {
                if (honorTHDecMiddleSprite.enabled)
                {
                    // Each decoration gets its own copies instead of the action instances already
                    // given to spriteR. Only decorations that setupHonor enabled are animated.
                    addActionTo(honorTHDecMiddleSprite, upDown.Copy() as CCSequence, scaleUpDown.Copy() as CCSequence, blackWhite.Copy() as CCRepeatForever);
                }

                if (honorTHDecBackSprite.enabled)
                {
                    addActionTo(honorTHDecBackSprite, upDown.Copy() as CCSequence, scaleUpDown.Copy() as CCSequence, blackWhite.Copy() as CCRepeatForever);
                }

                if (honorTHDecTopSprite.enabled)
                {
                    addActionTo(honorTHDecTopSprite, upDown.Copy() as CCSequence, scaleUpDown.Copy() as CCSequence, blackWhite.Copy() as CCRepeatForever);
                }
            } // end if quest guy
        }
        else if (oldSel)
        {
            // The base sprite goes back to the height captured in init. Decorations use the fixed
            // heights above, and the same enabled checks decide which of them get cleaned up.
            removeActionFrom(spriteR, startLocalPosY);

            if (!node.getBigMapNodeInfo().model.isQuestGuy())
            {
                if (honorTHDecMiddleSprite.enabled)
                {
                    removeActionFrom(honorTHDecMiddleSprite, HonorTHDecMiddleSpriteLocalY, HonorTHDecDefaultScale);
                }

                if (honorTHDecBackSprite.enabled)
                {
                    removeActionFrom(honorTHDecBackSprite, HonorTHDecBackSpriteLocalY, HonorTHDecDefaultScale);
                }

                if (honorTHDecTopSprite.enabled)
                {
                    removeActionFrom(honorTHDecTopSprite, HonorTHDecTopSpriteLocalY, HonorTHDecDefaultScale);
                }
            } // end if quest guy
        }

        oldSel = selected;
    }

    /// <summary>
    /// Position and scale actions target the transform, while the light/dark action targets the
    /// renderer itself, which is why removal has to clear both targets.
    /// </summary>
    void addActionTo(SpriteRenderer sp, CCAction upDownSeq, CCAction scaleUpDown, CCAction blackWhite)
    {
        Transform t = sp.transform;

        Singleton<CCActionManager>.Instance.AddAction(upDownSeq, t);
        Singleton<CCActionManager>.Instance.AddAction(scaleUpDown, t);
        Singleton<CCActionManager>.Instance.AddAction(blackWhite, sp);
    }

    /// <summary>
    /// Clears every action on both the renderer and its transform, then undoes what they changed:
    /// the colour goes back to white, the scale to defaultScale and the local Y to localPosy.
    /// </summary>
    void removeActionFrom(SpriteRenderer sp, float localPosy, float defaultScale = 1)
    {
        Transform t = sp.transform;

        Singleton<CCActionManager>.Instance.RemoveAllActionsFromTarget(sp);
        Singleton<CCActionManager>.Instance.RemoveAllActionsFromTarget(t);

        sp.color = Color.white;
        t.setLocalScaleXY(defaultScale);

        Vector2 localPos = t.getLocalPosition();
        localPos.y = localPosy;
        t.setLocalPosition(localPos);
    }

    /// <summary>
    /// A ring is shown for the main player's node, a quest-badge target or a captured node. The
    /// main player's ring colour takes precedence, and every other shown ring uses the PVE ring
    /// colour.
    /// </summary>
    void onRingChangedHandler()
    {
        BigMapNodeInfo bmni = node.getBigMapNodeInfo();
        bool isMainPlayer = bmni.ID == Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getPlayerID();
        bool isTargetBymunter = node.isQuestBadgeTarget();
        bool isCapturedNode = !string.IsNullOrEmpty(bmni.capturedId);

        bool showRing = isMainPlayer || isTargetBymunter || isCapturedNode;

        if (showRing)
        {
            if (isMainPlayer)
            {
                ringSprite.color = BigMapNodeLevelColorModel.FindByName(TID.TID_MAIN_PLAYER_RING_COLOR.ToString()).getColor();
            } else 
            {
                ringSprite.color = BigMapNodeLevelColorModel.FindByName(TID.TID_PVE_PLAYER_RING_COLOR.ToString()).getColor();
            }
        }

        ringSprite.enabled = showRing;
    }

    void onTileChangedHandler(Point newTile)
    {
        // Formats the cell as "(x,y)", for example "(3,7)".
        tileText.text = new StringBuilder().Append("(").Append(newTile.x).Append(",").Append(newTile.y).Append(")").ToString();
    }

    void onNodeTargetedByTargetSys(bool visible)
    {
        // Being targeted is one of the ring's conditions, so the ring is re-evaluated before the
        // badge is shown or hidden.
        onRingChangedHandler();
        Transform bTransform = questBadge.transform;
        SwapVisibilityHelper.setVisibleRecursive(bTransform, visible);
    }

    void onNodeOnlineChanged(double prop)
    {
        // Pairs the new online time with the stored under-attack time, because both feed the
        // single status icon.
        setupOnlineOrUnderAttack(node.getBigMapNodeInfo().underAttack, prop);
    }

    void onShieldTimeChanged(double prop)
    {
        // The sorting order is derived from the cell's layer plus fixed offsets, so the shield
        // draws over this tile's node.
        propChanged(prop, shieldT, TileUtils.calculateLayerSortingOrder(node.getBigMapNodeInfo().cell) + (int)CommonConfigs.layer23PixelFakeSteps.resty23_y1 + (int)CommonConfigs.layer23PixelFakeSteps.towerCircle);
    }

    void onDeadTimeChanged(double prop)
    {
    }

    void onFireTimeChanged(double prop)
    {
        // Uses the same order as the shield plus one, so fire draws above the shield when both are
        // visible.
        propChanged(prop, fireT, TileUtils.calculateLayerSortingOrder(node.getBigMapNodeInfo().cell) + (int)CommonConfigs.layer23PixelFakeSteps.resty23_y1 + (int)CommonConfigs.layer23PixelFakeSteps.towerCircle + 1);
    }

    void onNodeCapturedChanged(string capturedId)
    {
        // A capture changes the ring and also switches the name to the captor's, so both are
        // refreshed.
        onRingChangedHandler();
        onNameChangedHandler(node.getBigMapNodeInfo().playerName);
    }

    /// <summary>
    /// prop is passed to GlobalTimePlanner as a time to measure the remaining seconds from. With
    /// time left the effect's sorting order is set and it is shown; at zero or less it is hidden.
    /// </summary>
    void propChanged(double prop, Transform tempT, int sortingOrder)
    {
        double remaining = SingletonEntity<GlobalTimePlanner>.Instance.remainingTimeSec(prop);

        if (remaining > 0)
        {
            tempT.GetComponent<SpriteRenderer>().sortingOrder = sortingOrder;
        }

        SwapVisibilityHelper.setVisibleRecursive(tempT, remaining > 0);
    }

    void onUnderAttackTimeChanged(double prop)
    {
        setupOnlineOrUnderAttack(prop, node.getBigMapNodeInfo().online);
    }

    /// <summary>
    /// Both arguments are completion times checked with isComplete. Under attack takes precedence,
    /// online is shown only when not under attack, and with neither the icon is disabled.
    /// </summary>
    void setupOnlineOrUnderAttack(double underAttackCt, double onlineCt)
    {
        if (node.getBigMapNodeInfo().model.isQuestGuy())
        {
            return;
        }

        bool underAttack = !SingletonEntity<GlobalTimePlanner>.Instance.isComplete(underAttackCt);
        bool online = !underAttack && !SingletonEntity<GlobalTimePlanner>.Instance.isComplete(onlineCt);

        if (underAttack)
        {
            onlineUnderAttackSprite.enabled = true;
            onlineUnderAttackSprite.sprite = SpriteCache<GarnoVikSpriteCache>.Instance.spriteFrameByName("gui_node_underattack_icon", "FullAtlas/Big_Map");
        } else if (online)
        {
            onlineUnderAttackSprite.enabled = true;
            onlineUnderAttackSprite.sprite = SpriteCache<GarnoVikSpriteCache>.Instance.spriteFrameByName("gui_node_online_icon", "FullAtlas/Big_Map");
        } else
        {
            onlineUnderAttackSprite.enabled = false;
        }
    }

    void onTimeChanged(double remaining)
    {
        // Quest-guy countdown: the child label named NextAvaliableTime is searched for on every
        // update and shows the remaining time rounded down.
        transform.Search<TextMeshProUGUI>("NextAvaliableTime").text = TimeUtils.getTimeString(remaining, false, (int)RoundType.DOWN);
    }

    /// <summary>
    /// Maps honor points to an honor model and reapplies visuals only when the model reference
    /// changes; init clears the cache so its own call always applies.
    /// </summary>
    void setupHonor()
    {
        int honorPoints = node.getBigMapNodeInfo().honorPoints;

        HonorModel newHonorModel = HonorModel.getHonorModel(honorPoints);

        if (newHonorModel == lastHonorModel)
        {
            return;
        }
        lastHonorModel = newHonorModel;
        
        bool isPVP = node.getBigMapNodeInfo().model.isPVP();

        // The level badge sprite follows the honor model for every node type; only the title and
        // decorations are limited to PVP.
        levelSpriteR.sprite = SpriteCache<GarnoVikSpriteCache>.Instance.spriteFrameByName(newHonorModel.LevelBadgeExportName, "FullAtlas/Big_Map");

        if (isPVP)
        {
            // Each honor element is optional: an empty title or export name hides that piece, and
            // the rest still show.
            bool honorTextVisible = !string.IsNullOrEmpty(newHonorModel.TitleText);

            if (honorTextVisible)
            {
                honorTitleText.text = TextModel.findByNameAndReplaceLbs(newHonorModel.TitleText);
                honorTitleText.color = newHonorModel.getColor();
            }
            honorTitleText.renderer.enabled = honorTitleText.enabled = honorTextVisible;

            string atlasName = "FullAtlas/Big_Map";
            
            bool visible;

            visible = !string.IsNullOrEmpty(newHonorModel.THDecMiddleExportName);
            honorTHDecMiddleSprite.enabled = visible;
            if (visible)
            {
                honorTHDecMiddleSprite.sprite = SpriteCache<GarnoVikSpriteCache>.Instance.spriteFrameByName(newHonorModel.THDecMiddleExportName, atlasName);
                // Middle and top decorations use the preferred atlas layer and the back decoration
                // the preferred background layer, so the back draws behind the other two.
                honorTHDecMiddleSprite.sortingOrder = (int)CommonConfigs.Layers.prefered_atlas;
            }

            visible = !string.IsNullOrEmpty(newHonorModel.THDecBackExportName);
            honorTHDecBackSprite.enabled = visible;
            if (visible)
            {
                honorTHDecBackSprite.sprite = SpriteCache<GarnoVikSpriteCache>.Instance.spriteFrameByName(newHonorModel.THDecBackExportName, atlasName);
                honorTHDecBackSprite.sortingOrder = (int)CommonConfigs.Layers.prefered_background;
            }

            visible = !string.IsNullOrEmpty(newHonorModel.THDecTopExportName);
            honorTHDecTopSprite.enabled = visible;
            if (visible)
            {
                honorTHDecTopSprite.sprite = SpriteCache<GarnoVikSpriteCache>.Instance.spriteFrameByName(newHonorModel.THDecTopExportName, atlasName);
                honorTHDecTopSprite.sortingOrder = (int)CommonConfigs.Layers.prefered_atlas;
            }
        } else
        {
            // Non-PVP nodes hide every decoration, which also stops onSelectedChangedHandler from
            // animating them.
            honorTHDecTopSprite.enabled = false;
            honorTHDecBackSprite.enabled = false;
            honorTHDecMiddleSprite.enabled = false;
            honorTitleText.enabled = false;
        }
    }

    /// <summary>
    /// Having a clan id switches all clan flag elements on together. The background is then turned
    /// off again when no ClanHonorModel matches the clan's honor.
    /// </summary>
    public void onClanInfoChanged(BigMapNodeInfo info)
    {
        bool isInClan = !string.IsNullOrEmpty(info.clanId);
        SpriteRenderer bgRenderer = clanFlagBgSprite;
        clanTagText.enabled = clanTagText.renderer.enabled = clanFlagIconSprite.enabled = clanFlagBannerSprite.enabled = bgRenderer.enabled = isInClan;
        if (isInClan)
        {
            ClanHonorModel honor = ClanHonorModel.getHonorModel(info.clanHonor);
            bool isNull = honor == null;
            clanFlagBgSprite.enabled = !isNull;
            if(!isNull)
            {
                clanFlagBgSprite.sprite = SpriteCache<GarnoVikSpriteCache>.Instance.getBigMapSprite(honor.LevelBadgeExportName);
            }
            // The banner and icon colours come from stored colour indices through ClanFlagModel,
            // and the icon sprite from the flag entry for the clan's icon.
            clanFlagBannerSprite.color = ClanFlagModel.getColor(info.clanBannerColor);
            clanFlagIconSprite.sprite = SpriteCache<GarnoVikSpriteCache>.Instance.getBigMapSprite(ClanFlagModel.getByIcon(info.clanIcon).ExportName);
            clanFlagIconSprite.color = ClanFlagModel.getColor(info.clanIconColor);
            // TID_TAG_TEXT has its "<current>" placeholder replaced by the clan tag, and the
            // result is wrapped in a fixed rich-text colour.
            var pair = new System.Collections.Generic.KeyValuePair<string, string>("<current>", info.clanTag);
            clanTagText.text = "<color=#B77AC9FF>" + TextModel.findByNameAndReplaceLbs(TID.TID_TAG_TEXT, pair) + "</color>";
        }
    }

    void onNodeStarsChanged(int stars)
    {
        // Stars show only on PVP nodes, and a stars value of 0xFF hides them as well.
        bool visible = (stars != 0xFF) && node.getBigMapNodeInfo().model.isPVP();
        Sprite[] bgBL = null;
        if (visible)
        {
            SpriteInfo spriteInfo = SpriteCache<GarnoVikSpriteCache>.Instance.spriteInfo("Big_Map");

            bgBL = new Sprite[2];
            bgBL[0] = SpriteCache<GarnoVikSpriteCache>.Instance.spriteFrameByName("gui_full_star", spriteInfo.fileName);
            bgBL[1] = SpriteCache<GarnoVikSpriteCache>.Instance.spriteFrameByName(
                "gui_empty_star"
                , spriteInfo.fileName);
        }
        // Sprites fill in order: with stars = 2 and three sprites, indices 0 and 1 pass stars >= i
        // + 1 and show full stars, and index 2 shows an empty one.
        for (int i = 0; i < starsSprites.Length; i++)
        {
            starsSprites[i].enabled = visible;
            if (visible)
            {
                bool full = stars >= i + 1;
                starsSprites[i].sprite = bgBL[full ? 0 : 1];
            }
        }
    }

	void OnDestroy() 
    {
        // During a reload or application quit no unsubscribing or cleanup happens here.
        if(StartGameFlow.reLoading || GameApplication.quitting)
            return;
        
		// Handlers are removed from the BigMapGraphNode component on this same GameObject.
		BigMapGraphNode scr = GetComponent<BigMapGraphNode>();
		scr.OnNodeNameChanged -= onNameChangedHandler;
		scr.OnNodeLevelChanged -= onLevelChangedHandler;
		scr.OnNodeTileChanged -= onTileChangedHandler;
		scr.OnNodeSelectedChanged -= onSelectedChangedHandler;
		scr.OnNodeOnlineChanged -= onNodeOnlineChanged;
        scr.OnShieldTimeChanged -= onShieldTimeChanged;
        scr.OnDeadTimeChanged -= onDeadTimeChanged;
        scr.OnFireTimeChanged -= onFireTimeChanged;
        scr.OnUnderAttackTimeChanged -= onUnderAttackTimeChanged;

        scr.OnNodeCapturedChanged -= onNodeCapturedChanged;
        scr.OnNodeTargetedByTargetSys -= onNodeTargetedByTargetSys;

		scr.OnNodeCrownsChanged -= onNodeCrownsChanged;

        // A node destroyed while selected still has running actions; they are removed and the
        // sprites restored, again only on decorations that are enabled.
        if (oldSel)
        {
            removeActionFrom(spriteR, startLocalPosY);

            oldSel = false;
            lastHonorModel = null;

            if (!scr.getBigMapNodeInfo().model.isQuestGuy())
            {
                if (honorTHDecMiddleSprite.enabled)
                {
                    removeActionFrom(honorTHDecMiddleSprite, HonorTHDecMiddleSpriteLocalY, HonorTHDecDefaultScale);
                }

                if (honorTHDecBackSprite.enabled)
                {
                    removeActionFrom(honorTHDecBackSprite, HonorTHDecBackSpriteLocalY, HonorTHDecDefaultScale);
                }

                if (honorTHDecTopSprite.enabled)
                {
                    removeActionFrom(honorTHDecTopSprite, HonorTHDecTopSpriteLocalY, HonorTHDecDefaultScale);
                }
            } // end if quest guy
        }
	}
}
