/*
 * Describes an effect row: a sprite sheet or particle emitter, camera shake, layering, attachment
 * and looping, plus a sound with volume and pitch and a low-end alternative. The constants collect
 * fixed effect names in one place.
 */
using UnityEngine;

[System.Serializable]
public class EffectModel : BaseModel<EffectModel> {
	/// <summary>
	/// The values mix spaced and unspaced forms, and their case does not always follow the
	/// identifiers (for example "Open treasure Box"). Each value must therefore be copied exactly;
	/// it cannot be derived from the identifier.
	/// </summary>
	public const string TrainingFinished = "TrainingFinished";
	public const string ManaTrainingFinished = "ManaTrainingFinished";
	public const string BuildingComplete = "Building Complete";
	public const string BoostStart = "Boost Start";
	public const string EXPGain = "EXP Gain";
	public const string EXPLevelUp = "EXP Level Up";
	public const string GenericPickUp = "Generic Pick Up";
	public const string ScoutPickUp = "Scout Pick Up";
	public const string GenericPlacing = "Generic Placing";
	public const string StartBuilding = "Start Building";
	public const string BuildingDestroyed = "Building Destroyed";
	public const string Moving = "Moving";
	public const string IllegalPosition = "Illegal Position";
	public const string GenericHit = "Generic Hit";
	public const string GUIButtonEffect = "GUIButtonEffect";
	public const string CollectCaravanTreasure = "CollectCaravanTreasure";
	public const string WinBattle = "WinBattle";
	public const string LostBattle = "LostBattle";
	public const string PreBattle = "PreBattle";
	public const string Battle = "Battle";
	public const string Village = "Village";
	public const string CaravanArrived = "Caravan Arrived";
	public const string ErrorMsg = "Error Msg";
	public const string UnitMarch = "Unit March";
	public const string UnitArrived = "Unit Arrived";
	public const string QuestPickUp = "Quest Pick Up";
	public const string QuestComplete = "Quest Complete";
	public const string OpenTreasureBox = "Open treasure Box";
	public const string RouletteSpin = "Roulette Spin";
	public const string WinItem = "Win Item";

	public string Name;
	public string SpriteSheet;
	public string ExportName;
	public string ParticleEmitter;
	public int CameraShake;
	public bool AttachToParent;
	public bool Looping;
	public string IsoLayer;
	public bool Targeted;
	public int SoundMaxCount;
	public string Sound;
	public int Volume;
	public int Pitch;
	/// <summary>
	/// The LowEnd fields mirror Sound, Volume and Pitch as a second set of sound settings.
	/// </summary>
	public string LowEndSound;
	public int LowEndVolume;
	public int LowEndPitch;
	public string SoundCategory;
	public bool IsLoadedStream;

	public EffectModel () {}
}
