// The ids of the start-up tasks StartGameFlow runs.
namespace GarnoVik.Loading
{
    /// <summary>
    /// Members take the values 0, 1, 2 and so on in the order they are declared. Inserting or
    /// reordering one changes the number of every later member wherever these ids are stored or
    /// compared as integers.
    /// </summary>
    public enum TaskState
    {
        /// <summary>
        /// Empty is value 0, the default of any TaskState field that is never assigned.
        /// </summary>
        Empty,
        PlayLogoScene,
        LoadLoadScene,
        UnLoadLoadScene,
        LoadPreDebug,
        LoadPostDebug,
        DebugConsole,
        LoadCSVAssets,
        LoadLanguageCSVAssets,
        LoadAssets,
        LoadScenes,
        ServerStatusCheck,
        GoogleClientChoiceCredentials,
        DecideToSignUpOrLoging,
        SignUp,
        SaveCretentialsToGoogleCloud,
        Login,
        SetupSocket,
        DownloadBigMapTmpl,
        DownloadPlayerGameState,
        LoadPlayerGameState,
        DownloadMoves,
        UpdateNodeProps,
        CheckTutorial
    }
}
