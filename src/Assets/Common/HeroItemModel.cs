/*
 * Holds one row of hero item data. This covers the slot and type, the hero level needed, build and
 * decompose times and per-material amounts, which hero variants it fits, and min/max ranges for
 * hero stat and unit bonuses.
 */
using System;

[Serializable]
public class HeroItemModel : BaseModel<HeroItemModel>
{
	public string Name;
	public string ExportName;
	public SlotName Slot;
	public string ItemType;
	public int HeroLevelReq;

	public int BuildTimeD;
	public int BuildTimeH;
	public int BuildTimeM;
	public int BuildCostMaterialA;
	public int BuildCostMaterialB;
	public int BuildCostMaterialC;
	public int BuildCostMaterialD;
	public int BuildCostMaterialE;
	public int BuildCostMaterialF;
	public int DecomposeTimeD;
	public int DecomposeTimeH;
	public int DecomposeTimeM;
	public int DecomposeMaterialA;
	public int DecomposeMaterialB;
	public int DecomposeMaterialC;
	public int DecomposeMaterialD;
	public int DecomposeMaterialE;
	public int DecomposeMaterialF;

	public bool FitHeroA;
	public bool FitHeroB;
	public bool FitHeroC;

	public int MinHeroHitpoints;
	public int MaxHeroHitpoints;
	public int MinHeroAttackSpeedPercent;
	public int MaxHeroAttackSpeedPercent;
	public int MinHeroDamage;
	public int MaxHeroDamage;
	public int MinCriticalHitProbPercent;
	public int MaxCriticalHitProbPercent;
	public int MinAbility;
	public int MaxAbility;

	public string AffectUnit;
	public int MinHitpoints;
	public int MaxHitpoints;
	public int MinAttackSpeedPercent;
	public int MaxAttackSpeedPercent;
	public int MinDamage;
	public int MaxDamage;
	public string SpecialEffect;
	public int MinSpecialEffectLevel;
	public int MaxSpecialEffectLevel;

	/// <summary>
	/// Each second-block name is an alias with the same underlying byte as the name above it. For
	/// example, None and EMPTY compare equal, and Size and NUM_SLOT_NAMES are both 7.
	/// </summary>
	public enum SlotName : byte
	{
		None = 0,
		Helmet = 1,
		Body = 2,
		Boots = 3,
		Necklace = 4,
		Gloves = 5,
		Ring = 6,
		Size =7,

		// The hero equipment's slots, by the same positions.
		EMPTY = 0,
		WAR_AXE = 1,
		ROUND_SHIELD = 2,
		WALL_STRUCTURE = 3,
		DEFENCE_TOWER = 4,
		VEHICLE = 5,
		PLANE = 6,
		NUM_SLOT_NAMES = 7
	}
}
