/*
 * Bundles one player's persistent data and game subsystems: the JSON-backed PlayerInfo plus the
 * unit, mana, quest, inventory, research, resource, replay, caravan, capture, honor and clan
 * systems passed to the constructor. Leagues is always created here, while Teleport and the
 * trigger system are created only for the main player. Getters and setters just swap those
 * references. Level changes run through PlayerInfo.setPlayerLevel, which also notifies the game
 * server, analytics, achievements and the local save, and dispose tears the subsystems down.
 */
using UnityEngine;

/**
 * Player singleton containing all the persistent information about the player.
 */
public class Player
{
	/// <summary>
	/// True only for the main player; decides whether teleport and triggerSys are built, otherwise
	/// they stay null.
	/// </summary>
	private bool mainP;
	private PlayerInfo playerInfo;

    private ClanSys clanSys;
 
	private AttackSys attackSys;
	private ScoutSys scoutSys;
	private SupportSys supportSys;
	private ManaSys	manaSys;
	private DailyQuestSys dailyQuestSys;
	private ChapterPerArea chPerArea;
	private ItemInventory itemInventory;
	private SpellEquipped spellEquipped;
	private ResearchInfo reserachInfo;
	private ResourceManager resourceManager;
	private MoveBaseSys moveBaseSys;
	private GarnoVik.Replay.ReplaySys replaySys;
	private CaravanManager caravanM;
	private CaptureManager captureManager;
	private Honor honor;
	private Leagues leagues;
    private GarnoVikTriggerSys triggerSys;
	private Teleport teleport;

	public delegate void PlayerLevelUp(int level);
	public event PlayerLevelUp OnPlayerLevelUp;

	/**
	 * Constructor for the player component.
	 */
	public Player(bool isMainP, PlayerInfo playerInfo, AttackSys attackSys, 
		ScoutSys scoutSys, SupportSys supportSys, MoveBaseSys moveBaseSys, 
		ManaSys manaSys, DailyQuestSys questSys, ChapterPerArea chPerArea, ItemInventory itemInventory, 
		SpellEquipped spellEquipped, ResearchInfo reserachInfo, ResourceManager resourceManager, 
		GarnoVik.Replay.ReplaySys replaySys, CaravanManager caravanM, CaptureManager captureMan, Honor honor,
        ClanSys clanSys)
	{
            
		this.mainP = isMainP;
		this.playerInfo = playerInfo;
		this.attackSys = attackSys;
		this.scoutSys = scoutSys;
		this.supportSys = supportSys;
		this.manaSys = manaSys;
		this.dailyQuestSys = questSys;
		this.chPerArea = chPerArea;
		this.itemInventory = itemInventory;
		this.spellEquipped = spellEquipped;
		this.reserachInfo = reserachInfo;
		this.resourceManager = resourceManager;
		this.moveBaseSys = moveBaseSys;
		this.replaySys = replaySys;
		this.caravanM = caravanM;
		this.captureManager = captureMan;
		this.honor = honor;
		this.leagues = new Leagues();
        this.clanSys = clanSys;
		if(isMainP)
		{
			this.teleport = new Teleport(this);
            this.triggerSys = new GarnoVikTriggerSys(this);
		}
	}
    public bool isMainPlayer() {
		return this.mainP;
	}

    public GarnoVikTriggerSys getTriggerSys() {
        return triggerSys;
    }

    public ItemInventory getItemInventory() {
        return this.itemInventory;
    }

    public SpellEquipped getSpellEquipped() {
        return this.spellEquipped;
    }

    public ResearchInfo getReserachInfo() {
        return this.reserachInfo;
    }

    public ResourceManager getResourceM() {
        return this.resourceManager;
    }

    public CaravanManager getCaravanM() {
        return this.caravanM;
    }

    public CaptureManager getCaptureMan() {
        return this.captureManager;
    }

	public PlayerInfo getPlayerInfo()
	{
		return this.playerInfo;
	}

	public AttackSys getAttackSys()
	{
		return this.attackSys;
	}

	/// <summary>
	/// Ignores this instance: the TID picks a subsystem of the main player from DataPersistent, so
	/// calling it on another Player still returns the main player's systems. Any other TID throws a
	/// UnityException.
	/// </summary>
	public UnitsSys getUnitSys(TID moveTID)
	{
		switch(moveTID) {
			case TID.TID_BIG_MAP_MOVABLE_UNIT_ARMY:
				return Singleton<DataPersistent>.Instance.getMainPlayer().getAttackSys();
			case TID.TID_BIG_MAP_MOVABLE_UNIT_SCOUT:
				return Singleton<DataPersistent>.Instance.getMainPlayer().getScoutSys();
			case TID.TID_BIG_MAP_MOVABLE_UNIT_SUPPORT:
				return Singleton<DataPersistent>.Instance.getMainPlayer().getSupportSys();
			case TID.TID_BIG_MAP_MOVABLE_BASE:
				return Singleton<DataPersistent>.Instance.getMainPlayer().getBigMapMoveBaseSys();
		}
		throw new UnityException("UnitSys for move TID: " + moveTID + "not instantiated!");
	}

	public ScoutSys getScoutSys()
	{
		return this.scoutSys;
	}

	public SupportSys getSupportSys()
	{
		return this.supportSys;
	}

	public MoveBaseSys getBigMapMoveBaseSys()
	{
		return this.moveBaseSys;
	}

	public ManaSys getAvaliableManaSys()
	{
		return this.manaSys;
	}

	public DailyQuestSys getDailyQuestSys()
	{
		return this.dailyQuestSys;
	}

	public ChapterPerArea getChapterPerArea()
	{
		return this.chPerArea;
	}

	public GarnoVik.Replay.ReplaySys getReplaySys()
	{
		return this.replaySys;
	}

	public Honor getHonor()
	{
		return this.honor;
	}

    public ClanSys getClanSys() {
        return this.clanSys;
    }

	public bool isPlayerNode(string nodeIDOther)
	{
		return this.playerInfo.getPlayerID() == nodeIDOther;
	}

	/// <summary>
	/// Goes through PlayerInfo.setPlayerLevel, so the server update, level events and save happen
	/// there first. OnPlayerLevelUp then receives the already incremented level, e.g. 4 becomes 5
	/// and listeners get 5, before the level-up effect plays.
	/// </summary>
	public void levelUp()
	{
		this.playerInfo.setPlayerLevel(this.playerInfo.getPlayerLevel() + 1);
		if(OnPlayerLevelUp != null)
		{
			OnPlayerLevelUp(this.playerInfo.getPlayerLevel());
		}
		Singleton<BattleMap>.Instance.addEffectAndPlay("EXP Level Up", 0f, 0f, 0f, 0f, 0f);
	}

	public void setPlayerInfo(PlayerInfo pInfo)
	{
		this.playerInfo = pInfo;
	}

	public void setAvaliableUnitsForAttackSys(AttackSys pInfo)
	{
		this.attackSys = pInfo;
	}

	public void setAvaliableUnitsForScoutSys(ScoutSys pInfo)
	{
		this.scoutSys = pInfo;
	}

	public void setAvaliableManaForAttackSys(ManaSys pInfo)
	{
		this.manaSys = pInfo;
	}

	public void setItemInventory(ItemInventory pInfo)
	{
		this.itemInventory = pInfo;
	}

	public void setSpellEquipped(SpellEquipped pInfo)
	{
		this.spellEquipped = pInfo;
	}

	public void setResearchInfo(ResearchInfo pInfo)
	{
		this.reserachInfo = pInfo;
	}

	public void setResourceManager(ResourceManager pInfo)
	{
		this.resourceManager = pInfo;
	}

	public Leagues getLeagues()
	{
		return this.leagues;
	}

	public Teleport getTeleport()
	{
		return this.teleport;
	}

	/// <summary>
	/// Clears every OnPlayerLevelUp subscriber, then disposes each listed subsystem that is set;
	/// triggerSys is null for a non-main player and is skipped.
	/// </summary>
	public void dispose()
	{
		OnPlayerLevelUp = null;
		if(this.itemInventory != null)
		{
			this.itemInventory.dispose();
		}
		if(this.dailyQuestSys != null)
		{
			this.dailyQuestSys.dispose();
		}
		if(this.resourceManager != null)
		{
			this.resourceManager.dispose();
		}
		if(this.caravanM != null)
		{
			this.caravanM.onGameClose();
		}
		if(this.attackSys != null)
		{
			this.attackSys.dispose();
		}
		if(this.chPerArea != null)
		{
			this.chPerArea.dispose();
		}
		if(this.clanSys != null)
		{
			this.clanSys.dispose();
		}
		if(this.triggerSys != null)
		{
			this.triggerSys.dispose();
		}
	}

	/// <summary>
	/// Thin view over the player's JSON node: getters read the short keys on each call and setters
	/// write back into the same node, so getData returns the live, updated data.
	/// </summary>
	public class PlayerInfo
	{
		public delegate void PlayerCellChanged(Point cell);
		public delegate void TimeChanged(double cTime);
		/// <summary>
		/// Uses Player.PlayerLevelUp as its delegate type and fires at the end of setPlayerLevel.
		/// </summary>
		public event PlayerLevelUp OnPlayerLevelChanged;
		public event TimeChanged OnShieldTimeChanged;
		public event PlayerCellChanged OnPlayerCellChanged;


		private SimpleJSON.JSONNode data;

		public PlayerInfo( SimpleJSON.JSONNode data)
		{
			this.data = data;
		}

		public string getPlayerID()
		{
			return this.data["pid"].Value;
		}

		public string getPlayerName()
		{
			return this.data["pn"].Value;
		}

		public int getPlayerXP()
		{
			return this.data["xp"].AsInt;
		}

		public int getPlayerLevel()
		{
			return this.data["l"].AsInt;
		}

		public TID getType()
		{
			return (TID)this.data["t"].AsInt;
		}

		public Point getMapCell()
		{
			return new Point(this.data["m"]["x"].AsInt, this.data["m"]["y"].AsInt);
		}

		public int getHonor()
		{
			return this.data["h"].AsInt;
		}

		/// <summary>
		/// Coordinates are stored as strings in the JSON; the event fires after both are written,
		/// so listeners reading getMapCell see the new cell.
		/// </summary>
		public void setMapCell(Point mapCell)
		{
			this.data["m"]["x"] = mapCell.x.ToString();
			this.data["m"]["y"] = mapCell.y.ToString();
			if(OnPlayerCellChanged != null)
			{
				OnPlayerCellChanged(mapCell);
			}
		}

		/// <summary>
		/// Converts the cell from big-map grid space into sector grid space, then flattens that
		/// sector point to a single index within the sector grid.
		/// </summary>
		public int getMapCellID()
		{
			Point mapCell = getMapCell();
			Point sectorPoint = mapCell.gridSpaceToGridSpace (Constants.BIG_MAP_GRID_SPACE, Constants.BIG_MAP_SECTOR_GRID_SPACE);
			int idMapSector = sectorPoint.cellToIndx (Constants.BIG_MAP_SECTOR_GRID_SPACE);

			return idMapSector;
		}

        public double getShieldCT()
        {
            return this.data["sct"].AsDouble;
        }

		/// <summary>
		/// The ua value is a time handed to GlobalTimePlanner; the player counts as under attack
		/// until the planner reports that time complete.
		/// </summary>
		public bool isUnderAttack()
		{
            return SingletonEntity<GlobalTimePlanner>.Instance.isComplete(data["ua"].AsDouble) == false;
		}

		public int getCrowns()
		{
			return data["cr"].AsInt;
		}

		/**
		 * Gets the JSON data from the player.
		 */
		public SimpleJSON.JSONNode getData()
		{
			return this.data;
		}

		public void setPlayerID(int pid)
		{
			this.data["pid"].AsInt = pid;
		}

		public void setPlayerName(string pn)
		{
			this.data["pn"].Value = pn;
		}

		public void setPlayerXP(int pxp)
		{
			this.data["xp"].AsInt = pxp;
		}

		/// <summary>
		/// The level is written first so the server payload and the events below see it.
		/// OnPlayerLevelChanged fires last, after the save.
		/// </summary>
		public void setPlayerLevel(int level)
		{
			this.data["l"].AsInt = level;

			// Update the Player Node on the game server.
			try {
				// The payload always uses the main player's id and cell, not this instance's. Any
				// exception here is swallowed, so a failed send does not stop the level events and
				// the save below.
				Point playerCell = Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getMapCell();
				SimpleJSON.JSONNode playerNodeUpdate = SimpleJSON.JSONNode.Parse("{}").AsObject;
				playerNodeUpdate["i"] = Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getPlayerID();
				playerNodeUpdate["m"]["x"] = playerCell.x.ToString();
				playerNodeUpdate["m"]["y"] = playerCell.y.ToString();
				playerNodeUpdate["n"]["l"] = level.ToString();
				
				GarnoVik.Game.Client.emitCmd(global::GarnoVik.Game.CMD.NodeUpdate, playerNodeUpdate.ToString());
			} catch (System.Exception) {
			}

			// Each level between the saved one and the new one gets its own analytics event and,
			// when Google sign-in succeeded, an achievement, e.g. saved 3 and level 5 report 4 and
			// 5. With no saved value the default 1 is used; an equal or lower level reports
			// nothing.
			int lastLevel = int.Parse(SaveSys.getString("CURRENT_LEVEL", "1", SaveSys.Mode.Local));

			if (lastLevel < level) {
				for (int i = lastLevel; i < level; i++) {
					CustomEventsSystem.sendEvent_player_reach_level(i+1);

					if(GoogleSDKManager.Instance != null && GoogleSDKManager.Instance.isSignInSuccessful()){
						GoogleSDKManager.Instance.getAchievementMan().reachLevel(i+1);
					}
				}
			}

			// Saved even when the level went down, so the next call compares against this value.
			SaveSys.setString("CURRENT_LEVEL", level.ToString(), SaveSys.Mode.LocalGoogleCloud);

			if(OnPlayerLevelChanged != null)
			{
				OnPlayerLevelChanged(level);
			}
		}

		public void setShieldCT(double sh)
		{
			this.data["sct"].AsDouble = sh;

			if(this.OnShieldTimeChanged != null)
			{
				this.OnShieldTimeChanged(sh);
			}
		}

		public void setCrowns(int crowns)
		{
			// Crowns and the TID are written as strings; the getters read them back with AsInt.
			this.data["cr"] = crowns.ToString();
		}

		public void setPlayerTID(TID tid)
		{
			this.data["t"] = tid.ToStringAsInt();
		}
	}
}
