/*
 * These tests run the game's start through StartGameFlow against the local game server: a new
 * player, a returning player, and a start with the server stopped. Each test gets its own
 * temporary data directory and deletes it in finally. The static constructor reads Village.Port
 * before any test runs, so the no-server test can restart the server on the same port and later
 * tests can reach it again.
 */
using System;
using System.IO;
using System.Linq;
using GarnoVik.Loading;
using Xunit;

// The game's start, driven through StartGameFlow as the host does it: against the server stand-in, and with no server.
public class StartTests
{
    static StartTests()
    {
        port = Village.Port;
    }

    /// <summary>
    /// Assigned once in the static constructor; the port is read before any test stops the server.
    /// </summary>
    static readonly int port;

    static string tempDataDir()
    {
        return Village.TempDataDir();
    }

    [Fact]
    public void NewPlayerSignsUpAndTheVillageIsLoaded()
    {
        string dir = tempDataDir();
        try
        {
            var run = Village.Start(dir);
            Assert.True(Singleton<SceneManager>.Instance.isVillage());
            Assert.NotNull(Singleton<DataPersistent>.Instance.getMainPlayer());
            Assert.Contains(run.Buildings(), b => b.getCommonModel().getTID() == TID.TID_BUILDING_TOWN_HALL);
        }
        finally
        {
            Directory.Delete(dir, true);
        }
    }

    [Fact]
    public void ReturningPlayerLogsInAndDownloadsTheMoves()
    {
        string dir = tempDataDir();
        try
        {
            Village.Start(dir);
            // A second start on the same directory is a returning player: it must log in and
            // download moves without signing up, and the loading scene must be unloaded.
            var second = Village.Start(dir);
            Assert.True(second.Tasks.All(t => t.isCompleted()), string.Join("\n", second.Lines));
            Assert.DoesNotContain(second.Tasks, t => t.id == TaskState.SignUp);
            Assert.Contains(second.Tasks, t => t.id == TaskState.Login);
            Assert.Contains(second.Tasks, t => t.id == TaskState.DownloadMoves);
            Assert.True(Singleton<SceneManager>.Instance.isVillage());
            Assert.False(UnityEngine.SceneManagement.SceneManager.GetSceneByName("LoadingScene").isLoaded);
        }
        finally
        {
            Directory.Delete(dir, true);
        }
    }

    [Fact]
    public void StartWithNoServerEndsInTheGamesFailurePanel()
    {
        string dir = tempDataDir();
        // With the server stopped, the start's requests cannot be answered, so it ends in the
        // failure panel.
        GameServer.Server.Stop();
        try
        {
            var run = new StartRun(dir);
            // Run must return true within its 600 limit before Failed and ModalShown are checked;
            // run.Lines is the failure message if it does not.
            Assert.True(run.Run(600), string.Join("\n", run.Lines));
            Assert.True(run.Failed);
            Assert.True(run.ModalShown);
        }
        finally
        {
            // Restarting on the saved port brings back the server that the other tests use.
            GameServer.Server.Start(port, null);
            Directory.Delete(dir, true);
        }
    }
}
