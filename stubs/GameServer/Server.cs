// Stand-in for the game's server: HTTP endpoints of /api/v1 (status, sign-up, login, world-map template, /cmd) on loopback with Kestrel.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;

namespace GameServer
{
    public static class Server
    {
        // The version GetServerStatusTask accepts (GameInfo.gameVersion).
        public const string GameVersion = "0.0.9";
        public const string BigMapTemplateVersion = "1";

        static WebApplication app;
        static World world;
        static string bigMapTemplate;

        public static string Address { get; private set; }

        // The players and clans the running server keeps (for a test's setup of other players).
        public static World CurrentWorld
        {
            get { return world; }
        }

        // saveFile: where the players are kept between starts (null: in memory only).
        public static int Start(int port = 0, string dataDir = null, string saveFile = null)
        {
            if (app != null)
            {
                Stop();
            }
            dataDir = dataDir ?? Path.Combine(AppContext.BaseDirectory, "GameServerData");
            world = new World(dataDir, saveFile);
            bigMapTemplate = File.ReadAllText(Path.Combine(dataDir, "bigmap_tmpl.csv")).Replace("\r", "").TrimEnd('\n');

            WebApplicationBuilder builder = WebApplication.CreateSlimBuilder();
            builder.Logging.ClearProviders();
            builder.WebHost.UseKestrel(o => o.Listen(IPAddress.Loopback, port));
            app = builder.Build();
            app.UseWebSockets();
            app.Run(Handle);
            app.StartAsync().GetAwaiter().GetResult();

            string url = app.Urls.First();
            int bound = new Uri(url).Port;
            Address = "127.0.0.1:" + bound;
            return bound;
        }

        public static void Stop()
        {
            if (app == null)
            {
                return;
            }
            SocketIo.CloseAll();
            app.StopAsync().GetAwaiter().GetResult();
            ((IDisposable)app).Dispose();
            app = null;
            Address = null;
        }

        static async Task Handle(HttpContext context)
        {
            string path = context.Request.Path.Value ?? "";
            if (path.StartsWith("/socket.io"))
            {
                await SocketIo.Accept(context, world);
                return;
            }
            switch (path)
            {
                case "/servertime":
                    await Reply(context, 200, new JsonObject { ["s"] = World.NowSec() });
                    return;
                case "/api/v1/game/version":
                    await Reply(context, 200, new JsonObject { ["v"] = GameVersion });
                    return;
                case "/api/v1/game/status":
                    await Reply(context, 200, new JsonObject
                    {
                        ["v"] = GameVersion,
                        ["mct"] = 0,
                        ["s"] = World.NowSec(),
                        ["tplv"] = BigMapTemplateVersion
                    });
                    return;
                case "/api/v1/game/bigmaptmpl":
                    context.Response.StatusCode = 200;
                    context.Response.ContentType = "text/csv";
                    await context.Response.WriteAsync(bigMapTemplate);
                    return;
                case "/api/v1/leaderboard/players":
                    await Reply(context, 200, Commands.PlayerBoard(world));
                    return;
                case "/api/v1/leaderboard/clans":
                    await Reply(context, 200, Commands.ClanBoard(world));
                    return;
                case "/api/v1/users/signup":
                    Player created = world.SignUp();
                    await Reply(context, 200, new JsonObject { ["uid"] = created.Id, ["token"] = created.Token });
                    return;
                case "/api/v1/users/login":
                {
                    int status;
                    Player player = Authenticate(context, out status);
                    if (player == null)
                    {
                        await Reply(context, status, new JsonObject { ["error"] = "bad credentials" });
                        return;
                    }
                    player.Session = Guid.NewGuid().ToString("N");
                    await Reply(context, 200, new JsonObject { ["session"] = player.Session, ["uid"] = player.Id });
                    return;
                }
                case "/api/v1/cmd":
                {
                    int status;
                    Player player = Authenticate(context, out status);
                    if (player == null)
                    {
                        await Reply(context, status, new JsonObject { ["error"] = "bad credentials" });
                        return;
                    }
                    string body;
                    using (var reader = new StreamReader(context.Request.Body, Encoding.UTF8))
                    {
                        body = await reader.ReadToEndAsync();
                    }
                    JsonNode cmd = JsonNode.Parse(body)?["cmd"];
                    string name = Commands.NameOf(cmd?["c"]?.ToString() ?? "");
                    string args = cmd?["a"]?.ToString() ?? "";
                    JsonNode answer = Commands.Run(world, player, name, args, out status);
                    world.Save();
                    await Reply(context, status, answer);
                    return;
                }
            }
            await Reply(context, 404, new JsonObject { ["error"] = "no such endpoint: " + path });
        }

        // The client sends its credentials as the headers uid and token on login and on every command.
        static Player Authenticate(HttpContext context, out int status)
        {
            string uid = context.Request.Headers["uid"];
            string token = context.Request.Headers["token"];
            return world.Authenticate(uid, token, out status);
        }

        static Task Reply(HttpContext context, int status, JsonNode body)
        {
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/json";
            return context.Response.WriteAsync((body ?? new JsonObject()).ToJsonString());
        }
    }
}
