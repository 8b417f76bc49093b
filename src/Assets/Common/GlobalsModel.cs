/*
 * Holds named global tuning rows and the string keys used to look them up, and turns those rows
 * into gem prices and march speeds by piecewise-linear interpolation. getGemsForResource and
 * getGemsForTime choose a bracket between two anchor rows themselves. The march helpers instead
 * pass an ordered key list to TimeMonetizationFormula, which reads each key's trailing number as a
 * breakpoint. Every gem and speed lookup reads rows through findByProperty on the Name column, so
 * results depend on those rows existing. The loot percentage getters pick a PVE or regular key
 * from the battle map player's type.
 */
using System;
using UnityEngine;

[Serializable]
public class GlobalsModel : BaseModel<GlobalsModel>
{
	/// <summary>
	/// Anchor gem costs for getGemsForTime, used at 60, 3600, 86400 and 604800 seconds.
	/// </summary>
	public const string SPEED_UP_DIAMOND_COST_1_MIN = "SPEED_UP_DIAMOND_COST_1_MIN";
	public const string SPEED_UP_DIAMOND_COST_1_HOUR = "SPEED_UP_DIAMOND_COST_1_HOUR";
	public const string SPEED_UP_DIAMOND_COST_24_HOURS = "SPEED_UP_DIAMOND_COST_24_HOURS";
	public const string SPEED_UP_DIAMOND_COST_1_WEEK = "SPEED_UP_DIAMOND_COST_1_WEEK";

	/// <summary>
	/// getGemsGlobalFromValue picks these keys by exact powers of ten from 100 to 10000000, and
	/// getGemsForResource interpolates between their NumberValue costs.
	/// </summary>
	public const string RESOURCE_DIAMOND_COST_100 = "RESOURCE_DIAMOND_COST_100";
	public const string RESOURCE_DIAMOND_COST_1000 = "RESOURCE_DIAMOND_COST_1000";
	public const string RESOURCE_DIAMOND_COST_10000 = "RESOURCE_DIAMOND_COST_10000";
	public const string RESOURCE_DIAMOND_COST_100000 = "RESOURCE_DIAMOND_COST_100000";
	public const string RESOURCE_DIAMOND_COST_1000000 = "RESOURCE_DIAMOND_COST_1000000";
	public const string RESOURCE_DIAMOND_COST_10000000 = "RESOURCE_DIAMOND_COST_10000000";

	/// <summary>
	/// getGemsStonesFromValue picks these keys by exact powers of ten from 1 to 100000 when
	/// getGemsForResource is called with stones set.
	/// </summary>
	public const string STONES_DIAMOND_COST_1 = "STONES_DIAMOND_COST_1";
	public const string STONES_DIAMOND_COST_10 = "STONES_DIAMOND_COST_10";
	public const string STONES_DIAMOND_COST_100 = "STONES_DIAMOND_COST_100";
	public const string STONES_DIAMOND_COST_1000 = "STONES_DIAMOND_COST_1000";
	public const string STONES_DIAMOND_COST_10000 = "STONES_DIAMOND_COST_10000";
	public const string STONES_DIAMOND_COST_100000 = "STONES_DIAMOND_COST_100000";


	// big map

	public const string ATTACK_FAIL_LEVEL_DIFFERENCE_VALUE = "ATTACK_FAIL_LEVEL_DIFFERENCE_VALUE";

	public const string BIG_MAP_UNIT_RAD = "BIG_MAP_UNIT_RAD";
	public const string BIG_MAP_RESOURCE_RAD = "BIG_MAP_RESOURCE_RAD";
	public const string BIG_MAP_CHEST_RAD = "BIG_MAP_CHEST_RAD";

	public const string MAX_TREES_COUNT = "MAX_TREES_COUNT";

	public const string BIG_MAP_MOVE_BOOST = "BIG_MAP_MOVE_BOOST";
	public const string BIG_MAP_MOVE_SCOUT_BOOST_COST = "BIG_MAP_MOVE_SCOUT_BOOST_COST";
	/// <summary>
	/// TimeMonetizationFormula parses the text after the last underscore of each key in these
	/// groups as its breakpoint. Renaming a key therefore changes the curve, and the suffix must
	/// stay a plain integer.
	/// </summary>
	public const string MARCH_BOOST_HOUSING_SPACE_50 = "MARCH_BOOST_HOUSING_SPACE_50";
	public const string MARCH_BOOST_HOUSING_SPACE_100 = "MARCH_BOOST_HOUSING_SPACE_100";
	public const string MARCH_BOOST_HOUSING_SPACE_150 = "MARCH_BOOST_HOUSING_SPACE_150";
	public const string MARCH_BOOST_HOUSING_SPACE_250 = "MARCH_BOOST_HOUSING_SPACE_250";
	public const string MARCH_BOOST_RESOURCE_CARAVAN_10000 = "MARCH_BOOST_RESOURCE_CARAVAN_10000";
	public const string MARCH_BOOST_RESOURCE_CARAVAN_100000 = "MARCH_BOOST_RESOURCE_CARAVAN_100000";
	public const string MARCH_BOOST_RESOURCE_CARAVAN_1000000 = "MARCH_BOOST_RESOURCE_CARAVAN_1000000";
	public const string MARCH_BOOST_RESOURCE_CARAVAN_10000000 = "MARCH_BOOST_RESOURCE_CARAVAN_10000000";
	public const string MARCH_BOOST_REINFORCMENT_TROOPS_10 = "MARCH_BOOST_REINFORCMENT_TROOPS_10";
	public const string MARCH_BOOST_REINFORCMENT_TROOPS_20 = "MARCH_BOOST_REINFORCMENT_TROOPS_20";
	public const string MARCH_BOOST_REINFORCMENT_TROOPS_30 = "MARCH_BOOST_REINFORCMENT_TROOPS_30";
	public const string MARCH_BOOST_REINFORCMENT_TROOPS_50 = "MARCH_BOOST_REINFORCMENT_TROOPS_50";

	//item loot
	public const string ITEM_INITIAL_STORAGE = "ITEM_INITIAL_STORAGE";
	public const string ITEM_MAX_STORAGE = "ITEM_MAX_STORAGE";
	public const string ITEM_INCREMENT_TO_UNLOCK = "ITEM_INCREMENT_TO_UNLOCK";

	/// <summary>
	/// In seconds
	/// </summary>
	public const string BIG_MAP_MOVE_DEFAULT_SEC_PER_TILE = "BIG_MAP_MOVE_DEFAULT_SEC_PER_TILE";
	public const string BIG_MAP_MOVE_BASE_SEC_PER_TILE = "BIG_MAP_MOVE_BASE_SEC_PER_TILE";
	public const string BIG_MAP_MOVE_DONATE_SEC_PER_TILE = "BIG_MAP_MOVE_DONATE_SEC_PER_TILE";
	public const string BIG_MAP_MOVE_WAIT_SEC = "BIG_MAP_MOVE_WAIT_SEC";
	public const string BIG_MAP_MOVE_BASE_COLDDOWN_SEC = "BIG_MAP_MOVE_BASE_COLDDOWN_SEC";
	public const string BIG_MAP_MOVE_BASE_BOOST_COST = "BIG_MAP_MOVE_BASE_BOOST_COST";
	
	// battle

	public const string PRE_BATTLE_TIME_SECONDS = "PRE_BATTLE_TIME_SECONDS";
	public const string BATTLE_TIME_SECONDS = "BATTLE_TIME_SECONDS";

	/// <summary>
	/// from 0f to 1f
	/// </summary>
	public const string STORAGE_MEDIUM_START = "STORAGE_MEDIUM_START";
	public const string STORAGE_FULL_START = "STORAGE_FULL_START";

	public const string MIN_PERCENTAGE_FOR_GETTING_ONE_STAR = "MIN_PERCENTAGE_FOR_GETTING_ONE_STAR";
	public const string MIN_PERCENTAGE_FOR_GETTING_TWO_STAR = "MIN_PERCENTAGE_FOR_GETTING_TWO_STAR";
	public const string LOOT_PERCENTAGE_FOR_STORAGE = "LOOT_PERCENTAGE_FOR_STORAGE";
	public const string LOOT_PERCENTAGE_FOR_COLLECTOR = "LOOT_PERCENTAGE_FOR_COLLECTOR";
	public const string PVE_LOOT_PERCENTAGE_FOR_STORAGE = "PVE_LOOT_PERCENTAGE_FOR_STORAGE";
	public const string PVE_LOOT_PERCENTAGE_FOR_COLLECTOR = "PVE_LOOT_PERCENTAGE_FOR_COLLECTOR";

	public const string BIG_MAP_SECTOR_NUM_BIG_TILES_COL = "BIG_MAP_SECTOR_NUM_BIG_TILES_COL";
	public const string BIG_MAP_SECTOR_NUM_BIG_TILES_ROW = "BIG_MAP_SECTOR_NUM_BIG_TILES_ROW";

	// sound

	public const string SOUND_CATEGORY_MELEE = "SOUND_CATEGORY_MELEE";
	public const string SOUND_CATEGORY_RANGE = "SOUND_CATEGORY_RANGE";
	public const string SOUND_CATEGORY_SPAWN = "SOUND_CATEGORY_SPAWN";

	public const string SOUND_MAX_VOLUME = "SOUND_MAX_VOLUME";

	// fire
	public const string BIG_MAP_NODE_FIRE_SEC = "BIG_MAP_NODE_FIRE_SEC";

	// pve
	public const string MAX_PVE_CAPTURE = "MAX_PVE_CAPTURE";

	// replay
	public const string REPLAY_EXPIRES_DAYS = "REPLAY_EXPIRES_DAYS";
	public const string MAX_REPLAYS_STORE = "MAX_REPLAYS_STORE";	

	//Notifications
	public const string COME_BACK_NOTIFICATION_DELAY_HOURS_SMALL = "COME_BACK_NOTIFICATION_DELAY_HOURS_SMALL";
	public const string COME_BACK_NOTIFICATION_DELAY_HOURS_MEDIUM = "COME_BACK_NOTIFICATION_DELAY_HOURS_MEDIUM";
	public const string COME_BACK_NOTIFICATION_DELAY_HOURS_LARGE = "COME_BACK_NOTIFICATION_DELAY_HOURS_LARGE";
	public const string ARMY_READY_NOTIFICATION_HOUSING_LEFT = "ARMY_READY_NOTIFICATION_HOUSING_LEFT";
	public const string ARMY_READY_NOTIFICATION = "ARMY_READY_NOTIFICATION";
	public const string CONSTRUCTION_FINISH_NOTIFICATION = "CONSTRUCTION_FINISH_NOTIFICATION";
	public const string RESEARCHLAB_FINISH_NOTIFICATION = "RESEARCHLAB_FINISH_NOTIFICATION";
	public const string NEXT_QUEST_AVAILABLE_NOTIFICATION = "NEXT_QUEST_AVAILABLE_NOTIFICATION";
	public const string NEXT_QUEST_AVAILABLE_HOURS = "NEXT_QUEST_AVAILABLE_HOURS";

	//Builder
	public const string BUILDER_PACKAGE_COST = "BUILDER_PACKAGE_COST";
	public const string MAX_BUILDERS = "MAX_BUILDERS";

	//March speed and cost handling
	public const string ARMY_MARCH_SEC_PER_TILE_HOUSING_40 = "ARMY_MARCH_SEC_PER_TILE_HOUSING_40";
	public const string ARMY_MARCH_SEC_PER_TILE_HOUSING_80 = "ARMY_MARCH_SEC_PER_TILE_HOUSING_80";
	public const string ARMY_MARCH_SEC_PER_TILE_HOUSING_90 = "ARMY_MARCH_SEC_PER_TILE_HOUSING_90";
	public const string DONATION_MARCH_SEC_PER_TILE_HOUSING_6 = "DONATION_MARCH_SEC_PER_TILE_HOUSING_6";
	public const string DONATION_MARCH_SEC_PER_TILE_HOUSING_14 = "DONATION_MARCH_SEC_PER_TILE_HOUSING_14";
	public const string DONATION_MARCH_SEC_PER_TILE_HOUSING_21 = "DONATION_MARCH_SEC_PER_TILE_HOUSING_21";
	public const string CREATE_CLAN_COST = "CREATE_CLAN_COST";
	public const string CLAN_MAX_MEMBERS = "CLAN_MAX_MEMBERS";
	public const string MARCH_TIME_FINISH_NOW_COST_10 = "MARCH_TIME_FINISH_NOW_COST_10";
	public const string MARCH_TIME_FINISH_NOW_COST_30 = "MARCH_TIME_FINISH_NOW_COST_30";
	public const string MARCH_TIME_FINISH_NOW_COST_60 = "MARCH_TIME_FINISH_NOW_COST_60";
	public const string MARCH_TIME_FINISH_NOW_COST_180 = "MARCH_TIME_FINISH_NOW_COST_180";
	public const string MARCH_TIME_FINISH_NOW_COST_600 = "MARCH_TIME_FINISH_NOW_COST_600";
	

	public const string ARMY_MARCH_FINISH_NOW_COST_HOUSING_40 = "ARMY_MARCH_FINISH_NOW_COST_HOUSING_40";
	public const string ARMY_MARCH_FINISH_NOW_COST_HOUSING_80 = "ARMY_MARCH_FINISH_NOW_COST_HOUSING_80";
	public const string ARMY_MARCH_FINISH_NOW_COST_HOUSING_90 = "ARMY_MARCH_FINISH_NOW_COST_HOUSING_90";
	public const string DONATION_MARCH_FINISH_NOW_COST_HOUSING_6 = "DONATION_MARCH_FINISH_NOW_COST_HOUSING_6";
	public const string DONATION_MARCH_FINISH_NOW_COST_HOUSING_14 = "DONATION_MARCH_FINISH_NOW_COST_HOUSING_14";
	public const string DONATION_MARCH_FINISH_NOW_COST_HOUSING_21 = "DONATION_MARCH_FINISH_NOW_COST_HOUSING_21";
	public const string BASE_MARCH_FINISH_NOW_MULTIPLIER = "BASE_MARCH_FINISH_NOW_MULTIPLIER";
	public const string TID_UNLOCK_CLANS_LEVEL  = "TID_UNLOCK_CLANS_LEVEL";
	public const string DAILY_QUEST_UNLOCK_PLAYER_LEVEL  = "DAILY_QUEST_UNLOCK_PLAYER_LEVEL";

	/// <summary>
	/// Name is the lookup key. Callers choose which value field to read: NumberValue for gem costs
	/// and multipliers, and FloatValue for seconds per tile and loot percentages.
	/// </summary>
	public string Name;
	public int NumberValue;
	public float FloatValue;
	public bool BoolValue;

	public GlobalsModel ()
	{
	}

	/// <summary>
	/// Describes one linear segment: min..max is the input range, and minValue and maxValue are the
	/// outputs at its two ends.
	/// </summary>
	public struct ValueComparator{
		public float min;
		public float max;
		public float minValue;
		public float maxValue;

		public ValueComparator(float min, float max, float minValue, float maxValue){
			this.min = min;
			this.max = max;
			this.minValue = minValue;
			this.maxValue = maxValue;
		}
		
		/// <summary>
		/// Same assignments as the constructor, so an existing struct can be reshaped in place
		/// while getResult walks its keys.
		/// </summary>
		public void set(float min,float max, float minValue, float maxValue){
			this.min = min;
			this.max = max;
			this.minValue = minValue;
			this.maxValue = maxValue;
		}
	}

	/// <summary>
	/// Prices a resource amount by its decimal digit count. The amount falls between 10^(digits-1)
	/// and 10^digits, and the gem cost is interpolated linearly between the anchor rows for those
	/// two powers of ten.
	/// </summary>
	public static int getGemsForResource(int amount, bool stones = false ) {
		int gems = 1;
		
		float minGems = 0;
		float maxGems = 0;
		float lowerValue = 0;
		float higherValue = 0;

		// The cap of 7 means any amount of ten million or more still uses the 1000000 to 10000000
		// bracket. The line then extends past its upper anchor instead of clamping.
		int digits = Mathf.Min(amount.ToString().Length, 7);

		// Amounts of one or two digits get a flat line with slope 0, so the result is always 1
		// gem.
		if (digits <= 2) {
			minGems = maxGems = 1;
			lowerValue = 0;
			higherValue = 1;
		}
		else {
			// Example: 5500 has 4 digits, giving a bracket from 1000 to 10000. If those rows cost
			// 10 and 50, then 40/9000 × 4500 + 10 = 30 gems.
			higherValue = (int)(Mathf.Pow(10, digits));
			lowerValue = (int)(Mathf.Pow(10, digits - 1));
			if (!stones) {
				minGems = GlobalsModel.findByProperty("Name", getGemsGlobalFromValue((int)lowerValue), 1).NumberValue;
				maxGems = GlobalsModel.findByProperty("Name", getGemsGlobalFromValue((int)higherValue), 1).NumberValue;
			}
			else {
				minGems = GlobalsModel.findByProperty("Name", getGemsStonesFromValue((int)lowerValue), 1).NumberValue;
				maxGems = GlobalsModel.findByProperty("Name", getGemsStonesFromValue((int)higherValue), 1).NumberValue;
			}
		}

		float slope = (maxGems - minGems) / (higherValue - lowerValue);
		gems = Mathf.RoundToInt(slope * (amount - lowerValue) + minGems);
		
		return gems;
	}

	/// <summary>
	/// Maps a power of ten to its RESOURCE_DIAMOND_COST key for the non-stones branch of
	/// getGemsForResource.
	/// </summary>
	private static string getGemsGlobalFromValue(int value) {
		string globalName = "1";

		switch (value) {
			case 100:
				globalName = RESOURCE_DIAMOND_COST_100;
				break;
			case 1000:
				globalName = RESOURCE_DIAMOND_COST_1000;
				break;
			case 10000:
				globalName = RESOURCE_DIAMOND_COST_10000;
				break;
			case 100000:
				globalName = RESOURCE_DIAMOND_COST_100000;
				break;
			case 1000000:
				globalName = RESOURCE_DIAMOND_COST_1000000;
				break;
			case 10000000:
				globalName = RESOURCE_DIAMOND_COST_10000000;
				break;
		}

		return globalName;
	}

	/// <summary>
	/// Same mapping for the STONES_DIAMOND_COST keys, covering 1 through 100000.
	/// </summary>
	private static string getGemsStonesFromValue(int value) {
		string globalName = "1";

		switch (value) {
			case 1:
				globalName = STONES_DIAMOND_COST_1;
				break;
			case 10:
				globalName = STONES_DIAMOND_COST_10;
				break;
			case 100:
				globalName = STONES_DIAMOND_COST_100;
				break;
			case 1000:
				globalName = STONES_DIAMOND_COST_1000;
				break;
			case 10000:
				globalName = STONES_DIAMOND_COST_10000;
				break;
			case 100000:
				globalName = STONES_DIAMOND_COST_100000;
				break;
			}

		return globalName;
	}

	/// <summary>
	/// Converts a remaining time in seconds into a speed-up gem cost. It picks one of four brackets
	/// (up to 1 minute, 1 hour, 24 hours, or beyond) and interpolates between the two bracket
	/// anchor costs.
	/// </summary>
	public static int getGemsForTime(float time) {
		int gems = 1;
		float minGems = 0;
		float maxGems = 0;
		float lowerValue = 0;
		float higherValue = 0;

		// Hardcoded formulas algorithm 
		if (time <= 60f) {
			minGems = maxGems = 1;
			lowerValue = 0;
			higherValue = 1;
		}
		else if (time <= 3600f) {
			minGems = GlobalsModel.findByProperty("Name", SPEED_UP_DIAMOND_COST_1_MIN, 1).NumberValue;
			maxGems = GlobalsModel.findByProperty("Name", SPEED_UP_DIAMOND_COST_1_HOUR, 1).NumberValue;
			lowerValue = 60f;
			higherValue = 3600f;
		}
		else if (time <= 86400f) {
			minGems = GlobalsModel.findByProperty("Name", SPEED_UP_DIAMOND_COST_1_HOUR, 1).NumberValue;
			maxGems = GlobalsModel.findByProperty("Name", SPEED_UP_DIAMOND_COST_24_HOURS, 1).NumberValue;
			lowerValue = 3600f;
			higherValue = 86400f;
		}
		else {
			minGems = GlobalsModel.findByProperty("Name", SPEED_UP_DIAMOND_COST_24_HOURS, 1).NumberValue;
			maxGems = GlobalsModel.findByProperty("Name", SPEED_UP_DIAMOND_COST_1_WEEK, 1).NumberValue;
			lowerValue = 86400f;
			higherValue = 604800f;
		}

		// Example: if 1_MIN costs 1 and 1_HOUR costs 60, the slope is 59/3540 = 1/60. A time of
		// 1860 s then gives 1800/60 + 1 = 31 gems.
		float slope = (maxGems - minGems) / (higherValue - lowerValue);
		gems = Mathf.RoundToInt(slope * (time - lowerValue) + minGems);

		return gems;
	}

	/// <summary>
	/// Gem cost of a march boost for a given housing space, interpolated over the 50, 100, 150 and
	/// 250 breakpoints. The float result is rounded to the nearest int.
	/// </summary>
	public static int getGemsForMarchHousingSpace(int housingSpace)
	{
		var computedValue = new TimeMonetizationFormula().getResult(housingSpace, "int",
										new string[] { GlobalsModel.MARCH_BOOST_HOUSING_SPACE_50,
											GlobalsModel.MARCH_BOOST_HOUSING_SPACE_100, 
											GlobalsModel.MARCH_BOOST_HOUSING_SPACE_150, 
											GlobalsModel.MARCH_BOOST_HOUSING_SPACE_250});
		return Mathf.RoundToInt(computedValue);

	}

	/// <summary>
	/// Seconds per tile for a move. Army and support moves interpolate over their housing
	/// breakpoints. Base moves and every other TID read a single fixed row.
	/// </summary>
	public static float getSecPerTileForMarchHousingSpace(TID moveTID, int hs)
	{
		switch(moveTID)
		{
			case TID.TID_BIG_MAP_MOVABLE_UNIT_ARMY:
			
				return new TimeMonetizationFormula().getResult(hs, "float", new string[] {
					GlobalsModel.ARMY_MARCH_SEC_PER_TILE_HOUSING_40, GlobalsModel.ARMY_MARCH_SEC_PER_TILE_HOUSING_80,
					GlobalsModel.ARMY_MARCH_SEC_PER_TILE_HOUSING_90});
				
			case TID.TID_BIG_MAP_MOVABLE_UNIT_SUPPORT:
			
				return new TimeMonetizationFormula().getResult(hs, "float", new string[] {
					GlobalsModel.DONATION_MARCH_SEC_PER_TILE_HOUSING_6, GlobalsModel.DONATION_MARCH_SEC_PER_TILE_HOUSING_14,
					GlobalsModel.DONATION_MARCH_SEC_PER_TILE_HOUSING_21});
				
			case TID.TID_BIG_MAP_MOVABLE_BASE:
				return GlobalsModel.findByProperty("Name", GlobalsModel.BIG_MAP_MOVE_BASE_SEC_PER_TILE, 1).FloatValue;
			default:
				return GlobalsModel.findByProperty("Name", GlobalsModel.BIG_MAP_MOVE_DEFAULT_SEC_PER_TILE, 1).FloatValue;
		}
	}	
	
	/// <summary>
	/// Finish-now price is a time-based gem amount times a type-based factor. Each part is rounded
	/// separately before the multiplication.
	/// </summary>
	public static int getGemsPerMarchFinisNow(BigMapMoveInfo moveInfo)
	{
		TID moveTID = moveInfo.moveTID;
		// The move's durationMove is interpolated over the 10, 30, 60, 180 and 600 breakpoints of
		// the MARCH_TIME_FINISH_NOW_COST keys.
		var gemsPerRemainingTime = Mathf.RoundToInt(new TimeMonetizationFormula().getResult(moveInfo.durationMove, "int",
										new string[] { GlobalsModel.MARCH_TIME_FINISH_NOW_COST_10,
											GlobalsModel.MARCH_TIME_FINISH_NOW_COST_30, 
											GlobalsModel.MARCH_TIME_FINISH_NOW_COST_60, 
											GlobalsModel.MARCH_TIME_FINISH_NOW_COST_180,
											GlobalsModel.MARCH_TIME_FINISH_NOW_COST_600}));
		
		
		
		int factor = 0;
		switch(moveTID)
		{
			case TID.TID_BIG_MAP_MOVABLE_UNIT_ARMY:
			    // Army and support moves are cast to BigMapUnitMoveInfo to read housing space. The
			    // cast throws InvalidCastException if moveInfo is a different type.
			    BigMapUnitMoveInfo armyInfo = (BigMapUnitMoveInfo)moveInfo;
				factor = Mathf.RoundToInt(new TimeMonetizationFormula().getResult(armyInfo.getHousingSpace(), "int",
						new string[] {GlobalsModel.ARMY_MARCH_FINISH_NOW_COST_HOUSING_40,
							GlobalsModel.ARMY_MARCH_FINISH_NOW_COST_HOUSING_80, 
							GlobalsModel.ARMY_MARCH_FINISH_NOW_COST_HOUSING_90})); 
				break;
				
			case TID.TID_BIG_MAP_MOVABLE_UNIT_SUPPORT:
				BigMapUnitMoveInfo supportInfo = (BigMapUnitMoveInfo)moveInfo;
				factor = Mathf.RoundToInt(new TimeMonetizationFormula().getResult(supportInfo.getHousingSpace(), "int",
						new string[] {GlobalsModel.DONATION_MARCH_FINISH_NOW_COST_HOUSING_6,
							GlobalsModel.DONATION_MARCH_FINISH_NOW_COST_HOUSING_14, 
							GlobalsModel.DONATION_MARCH_FINISH_NOW_COST_HOUSING_21})); 
				break;
			default:
				// Moves other than army or support use one fixed multiplier row instead of a
				// housing-based factor.
				factor = GlobalsModel.findByProperty("Name", GlobalsModel.BASE_MARCH_FINISH_NOW_MULTIPLIER, 1).NumberValue;
				break;
		}
		
		return gemsPerRemainingTime * factor;	
	}


	/// <summary>
	/// Gem cost for a caravan carrying resLoot resources, interpolated over the 10000 to 10000000
	/// breakpoints and rounded.
	/// </summary>
	public static int getGemsForMarchCaravanResourceLoot(int resLoot)
	{
		return Mathf.RoundToInt(new TimeMonetizationFormula().getResult(resLoot, "int",
										new string[] { GlobalsModel.MARCH_BOOST_RESOURCE_CARAVAN_10000,
											GlobalsModel.MARCH_BOOST_RESOURCE_CARAVAN_100000, 
											GlobalsModel.MARCH_BOOST_RESOURCE_CARAVAN_1000000, 
											GlobalsModel.MARCH_BOOST_RESOURCE_CARAVAN_10000000}));
	}

	/// <summary>
	/// Returns the first comparator whose max is at least value, so the array must be in ascending
	/// max order. A value above every max gets a zeroed ValueComparator.
	/// </summary>
	private static ValueComparator getComparator(float value, ValueComparator[] comparators){

		for(int i = 0; i < comparators.Length; i++){

			if (value <= comparators[i].max){
				return comparators[i];
			}
		}

		return new ValueComparator();
	}

	/// <summary>
	/// Straight line through (min, minValue) and (max, maxValue). Inputs outside min..max are
	/// extrapolated, not clamped.
	/// </summary>
	private static float applyFormula(float value, ValueComparator comp){
			
		float slope = (comp.maxValue - comp.minValue) / (comp.max - comp.min);
		return slope * (value - comp.min) + comp.minValue;
	}	

	/// <summary>
	/// The battle map player's type decides between the PVE and the regular collector loot
	/// percentage.
	/// </summary>
	public static float getLootPercentageCollector(){

		bool isPVE = BigMapNodeModel.isPVE(DataPersistent.Instance.getPlayerOfTheBattleMap().getPlayerInfo().getType());
		return FindByName(isPVE ? PVE_LOOT_PERCENTAGE_FOR_COLLECTOR : LOOT_PERCENTAGE_FOR_COLLECTOR).FloatValue;
	}
	
	public static float getLootPercentageStorage(){

		bool isPVE = BigMapNodeModel.isPVE( DataPersistent.Instance.getPlayerOfTheBattleMap().getPlayerInfo().getType());
		return FindByName(isPVE ? PVE_LOOT_PERCENTAGE_FOR_STORAGE : LOOT_PERCENTAGE_FOR_STORAGE).FloatValue;
	}

	/// <summary>
	/// Builds a piecewise-linear curve from an ordered list of global keys. Each key supplies a
	/// breakpoint (its numeric suffix) and an output value (its row's int or float value).
	/// </summary>
	internal class TimeMonetizationFormula
	{
		/// <summary>
		/// Walks the keys in the given order, which must be ascending by suffix, and stops at the
		/// first segment whose upper breakpoint is at least value. That segment is then applied to
		/// value.
		/// </summary>
		public float getResult(float value, string globalValuesPropType, params string[] globalValuesKeys)
		{
			float minValue = 0f;
			float minValueResult = 0f;
			ValueComparator comp = new ValueComparator();
			for (var i = 0; i < globalValuesKeys.Length; i++)
			{
				var globalQueryKey = globalValuesKeys[i];
				var globalValue = GlobalsModel.findByProperty("Name", globalQueryKey, 1);

				float keyValue = 0f;
				// Only "int" and "float" are handled. Any other type string throws
				// NotImplementedException on the first key.
				switch(globalValuesPropType)
				{
					case "int":
						keyValue = globalValue.NumberValue;
						break;
					case "float":
						keyValue = globalValue.FloatValue;
						break;
					default:
						throw new NotImplementedException();
				}

				// A suffix that is not an integer leaves compareValue at 0.
				var splitedKey = globalQueryKey.Split(new char[] { '_' });
				int compareValue = 0;
				int.TryParse(splitedKey[splitedKey.Length - 1], out compareValue);
				// The first segment runs from 0 to the first breakpoint with equal end values.
				// Anything at or below that breakpoint gets exactly the first key's value.
				if (i == 0)
					comp.set(0f, compareValue, keyValue, keyValue);
				else
					comp.set(minValue, compareValue, minValueResult, keyValue);

				// Example with breakpoints 50, 100, 150 and 250: a value of 120 passes 50 and 100
				// and stops at 150. It then interpolates between the _100 and _150 values, so 10
				// and 20 give 0.2 × 20 + 10 = 14.
				if (value <= comp.max)
					break;

				// The previous breakpoint and its value become the start of the next segment.
				minValue = compareValue;
				minValueResult = keyValue;
			}

			// If value exceeds every breakpoint, comp still holds the last segment, so the result
			// extrapolates along it. With a single key this stays flat.
			return applyFormula(value, comp);
		}

		private ValueComparator getComparator(float value, ValueComparator[] comparators)
		{
			for (int i = 0; i < comparators.Length; i++)
			{
				if (value <= comparators[i].max)
				{
					return comparators[i];
				}
			}

			return new ValueComparator();
		}

		private float applyFormula(float value, ValueComparator comp)
		{
			float slope = (comp.maxValue - comp.minValue) / (comp.max - comp.min);
			return slope * (value - comp.min) + comp.minValue;
		}
	}
}
