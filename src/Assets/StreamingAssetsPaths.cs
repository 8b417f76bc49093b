/// <summary>
/// Holds file and folder path strings in three forms. Some are project-relative and start with
/// "Assets/StreamingAssets/". Some start with '/' so they can be appended to a root path without a
/// separator. GamestatesFolderPath and ConfigFilePath have no leading slash. For example,
/// GamestatesFolderPathWithAssets equals "Assets/StreamingAssets/" followed by
/// GamestatesFolderPath.
/// </summary>
public static class StreamingAssetsPaths
{
	//Replays
	public const string ReplayFolderPathWithAssets = "Assets/StreamingAssets/replays/";

	//BaseFolderPath
	public const string BaseFolderPathWithAssets = "Assets/StreamingAssets/level/base/";

	//BigMap
	public const string BigMapsFolderPath = "/level/bigmap/";

    //LevelFolderPath
    public const string LevelFolderPath = "/level/";

	//GameStates
	public const string GamestatesFolderPath = "level/gamestates/";
	public const string GamestatesFolderPathWithAssets = "Assets/StreamingAssets/level/gamestates/";
	public const string ConfigFilePath = "config.txt";

	//ReplaysFolderPath
	public const string ReplaysFolderPath = "/replays/";
	public const string DefaultMapFolderPath = "/level/defaultMap/";

	public const string BigMapGraphNodesWindInfoFolderPath = "/BigMapGraphNodesWindInfo/";

	public const string EventLogFilePath = "Assets/StreamingAssets/event_log/log.csv";

	public const string PlayersFolderPath = "/Players/";

	public const string BattleMapsFilename = "/Levels/BattleMaps/battle_maps.json";
}
