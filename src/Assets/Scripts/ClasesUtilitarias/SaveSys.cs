// The game's persistent key/value store over PlayerPrefs; LocalGoogleCloud values are also pushed to the Google saved game.
using UnityEngine;

public static class SaveSys
{
    public enum Mode
    {
        Local,
        LocalGoogleCloud
    }

    private const string GAME_STATE_SAVED_KEY = "GAME_STATE_SAVED";

    // Set while the debug menu resets the game: nothing is pushed to the cloud meanwhile.
    public static bool resetingTheGame;

    public static string getString(string key, string defaultValue = "", Mode mode = Mode.Local)
    {
        return PlayerPrefs.GetString(key, defaultValue);
    }

    public static bool setString(string key, string value, Mode mode = Mode.Local)
    {
        PlayerPrefs.SetString(key, value);
        PlayerPrefs.Save();
        if (mode == Mode.LocalGoogleCloud && !resetingTheGame)
        {
            GoogleSDKManager google = Singleton<GoogleSDKManager>.Instance;
            if (google != null)
            {
                google.cloudSaveGameData();
            }
        }
        return true;
    }

    // True when the key holds a value other than the given empty value.
    public static bool existKey(string key, string emptyValue)
    {
        return PlayerPrefs.HasKey(key) && PlayerPrefs.GetString(key, emptyValue) != emptyValue;
    }

    public static void setGameStateSaved(bool saved)
    {
        setString(GAME_STATE_SAVED_KEY, saved ? "1" : "0");
    }

    public static void deleteAll()
    {
        PlayerPrefs.DeleteAll();
        PlayerPrefs.Save();
    }
}
