using System;
using System.IO;
using Xunit;

// The game started to the village against the server stand-in, as the host starts it; for the tests of the village's jobs.
public static class Village
{
    public static readonly int Port = StartServer();

    // An explicit static constructor, so that the server is started before any member is used, Start() included.
    static Village()
    {
    }

    static int StartServer()
    {
        int port = GameServer.Server.Start(0, null);
        StartRun.PointAtServer(GameServer.Server.Address);
        return port;
    }

    public static string TempDataDir()
    {
        return Path.Combine(Path.GetTempPath(), "village-test-" + Guid.NewGuid().ToString("N"));
    }

    // Signs up a new player and runs the start until the village is shown.
    public static StartRun Start()
    {
        var run = new StartRun(TempDataDir());
        Assert.True(run.Run(1500), string.Join("\n", run.Lines));
        Assert.False(run.Failed, string.Join("\n", run.Lines));
        return run;
    }
}
