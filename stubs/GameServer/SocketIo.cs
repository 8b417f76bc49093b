// Stand-in for the game's server: its socket.io side (Engine.IO v4 over WebSocket): authentication, world-map moves and node updates.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.WebSockets;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;

namespace GameServer
{
    public partial class SocketIo
    {
        const int PingIntervalMs = 25000;
        const int PingTimeoutMs = 20000;
        // TID_START_SECTOR_TAG: the sector TID of every cell of the world-map template (data/bigmap_tmpl.csv).
        const int SectorTid = 300001;

        static readonly List<SocketIo> connections = new List<SocketIo>();

        readonly WebSocket socket;
        readonly World world;
        readonly SemaphoreSlim sending = new SemaphoreSlim(1, 1);
        readonly CancellationTokenSource cts = new CancellationTokenSource();
        readonly string sid = Guid.NewGuid().ToString("N");
        Player player;
        readonly List<(string Name, JsonNode Data)> early = new List<(string, JsonNode)>();

        SocketIo(WebSocket socket, World world)
        {
            this.socket = socket;
            this.world = world;
        }

        public static async Task Accept(HttpContext context, World world)
        {
            // Only the WebSocket transport is accepted, and any other request gets 400; an
            // Engine.IO v4 server by default also serves HTTP long-polling, which a Socket.IO
            // client uses to open its connection unless it is told to use WebSocket only.
            if (!context.WebSockets.IsWebSocketRequest)
            {
                context.Response.StatusCode = 400;
                await context.Response.WriteAsync("websocket transport only");
                return;
            }
            var connection = new SocketIo(await context.WebSockets.AcceptWebSocketAsync(), world);
            settle(world);
            lock (connections)
            {
                connections.Add(connection);
            }
            try
            {
                await connection.Run();
            }
            finally
            {
                lock (connections)
                {
                    connections.Remove(connection);
                }
                connection.cts.Cancel();
            }
        }

        public static void CloseAll()
        {
            List<SocketIo> all;
            lock (connections)
            {
                all = connections.ToList();
            }
            settling = null;
            foreach (SocketIo connection in all)
            {
                connection.cts.Cancel();
                connection.socket.Abort();
            }
        }

        async Task Run()
        {
            var open = new JsonObject
            {
                ["sid"] = sid,
                ["upgrades"] = new JsonArray(),
                ["pingInterval"] = PingIntervalMs,
                ["pingTimeout"] = PingTimeoutMs,
                ["maxPayload"] = 1000000
            };
            await Send("0" + open.ToJsonString());
            Task pinger = Ping();
            var buffer = new byte[16384];
            var message = new MemoryStream();
            while (socket.State == WebSocketState.Open)
            {
                WebSocketReceiveResult r;
                try
                {
                    r = await socket.ReceiveAsync(new ArraySegment<byte>(buffer), cts.Token);
                }
                catch (Exception)
                {
                    return;
                }
                if (r.MessageType == WebSocketMessageType.Close)
                {
                    return;
                }
                message.Write(buffer, 0, r.Count);
                if (!r.EndOfMessage)
                {
                    continue;
                }
                string packet = Encoding.UTF8.GetString(message.GetBuffer(), 0, (int)message.Length);
                message.SetLength(0);
                if (packet.Length == 0)
                {
                    continue;
                }
                switch (packet[0])
                {
                    case '1':
                        return;
                    // A ping from the client is answered with a pong here; in Engine.IO v4 it is
                    // the server that sends pings and the client that answers them.
                    case '2':
                        await Send("3" + packet.Substring(1));
                        break;
                    case '4':
                        if (!await OnMessage(packet.Substring(1)))
                        {
                            return;
                        }
                        break;
                }
            }
        }

        async Task Ping()
        {
            try
            {
                // Pings go out every PingIntervalMs, but nothing here watches for the client's
                // pong, so a silent client stays connected. An Engine.IO v4 server closes a
                // connection whose pong does not arrive within pingTimeout.
                while (!cts.IsCancellationRequested)
                {
                    await Task.Delay(PingIntervalMs, cts.Token);
                    await Send("2");
                }
            }
            catch (Exception)
            {
            }
        }

        // One Socket.IO packet: "0" connect, "1" disconnect, "2[event,data]" event (with an optional ack id before the array).
        async Task<bool> OnMessage(string m)
        {
            if (m.Length == 0)
            {
                return true;
            }
            switch (m[0])
            {
                case '0':
                    await Send("40" + new JsonObject { ["sid"] = sid }.ToJsonString());
                    await Emit("authenticate", null);
                    return true;
                case '1':
                    return false;
                case '2':
                    int i = 1;
                    while (i < m.Length && char.IsDigit(m[i]))
                    {
                        i++;
                    }
                    string ackId = m.Substring(1, i - 1);
                    JsonArray frame = JsonNode.Parse(m.Substring(i)) as JsonArray;
                    if (frame == null || frame.Count == 0)
                    {
                        return true;
                    }
                    await OnEvent(frame[0].ToString(), frame.Count > 1 ? frame[1] : null);
                    if (ackId != "")
                    {
                        // The acknowledgement always carries an empty argument list; in Socket.IO
                        // the ack packet carries whatever arguments the server's handler passes
                        // back.
                        await Send("43" + ackId + "[]");
                    }
                    return true;
            }
            return true;
        }

        async Task OnEvent(string name, JsonNode data)
        {
            if (name == "authenticate")
            {
                int status;
                player = world.Authenticate(data?["uid"]?.ToString(), data?["token"]?.ToString(), out status);
                if (player == null)
                {
                    await Emit("unauthorized", new JsonObject { ["message"] = "bad credentials", ["status"] = status });
                    return;
                }
                await Emit("authenticated", new JsonObject { ["uid"] = player.Id });
                foreach (var ev in early)
                {
                    await OnEvent(ev.Name, ev.Data);
                }
                early.Clear();
                return;
            }
            if (player == null)
            {
                // Events sent before the authentication are answered once it is done.
                early.Add((name, data));
                return;
            }
            switch (name)
            {
                case "AllMoves":
                    Commands.SettleMoves(world);
                    await Emit("AllMoves", new JsonObject { ["m"] = new JsonArray(world.Moves().ToArray()) });
                    break;
                case "NodeUpdate":
                {
                    JsonObject update = data as JsonObject;
                    Player owner = world.Find(update?["i"]?.ToString());
                    if (owner == null)
                    {
                        return;
                    }
                    world.UpdateNode(owner, update);
                    JsonObject node = world.Nodes().First(n => n["_id"]?.ToString() == owner.Id);
                    await Broadcast("NodeUpdate", new JsonObject { ["n"] = node });
                    break;
                }
                case "GetBigMapCellState":
                    await Emit("GetBigMapCellState", CellStates(data as JsonArray));
                    break;
                case "CreateMove":
                case "RecallMove":
                case "BoostMove":
                case "CancelMove":
                case "FinishNowMove":
                    if (data is JsonObject move)
                    {
                        await Broadcast(name, Commands.MoveEvent(world, player, name, move));
                    }
                    break;
                case "ChatOpened":
                case "ChatMessage":
                    await OnChat(name, data as JsonObject);
                    break;
                case "DebugCreateMove":
                    // A march the client makes itself, as the daily quest's reward from the quest giver (ClaimQuestReward).
                    if (data is JsonObject made)
                    {
                        await Broadcast("CreateMove", Commands.MoveEvent(world, player, "CreateMove", made));
                    }
                    break;
            }
        }

        // The asked world-map sectors with the player nodes that stand in them, the template's PVE bases and the quest giver: {"c":[{"i":sectorId,"t":sectorTid,"n":[node...]}]}.
        JsonObject CellStates(JsonArray ids)
        {
            IList<JsonObject> nodes = world.Nodes();
            var cells = new JsonArray();
            foreach (JsonNode idNode in ids ?? new JsonArray())
            {
                int id;
                if (!int.TryParse(idNode?.ToString(), out id))
                {
                    continue;
                }
                var inCell = nodes.Where(n => SectorOf(n) == id).Concat(world.SectorNodes(id)).Select(n => (JsonNode)n.DeepClone()).Append(Commands.QuestGuyNode(id)).ToArray();
                cells.Add(new JsonObject { ["i"] = id, ["t"] = SectorTid, ["n"] = new JsonArray(inCell) });
            }
            return new JsonObject { ["c"] = cells };
        }

        // As the client's GridExtensions.gridSpaceToGridSpace(Point, BIG_MAP, BIG_MAP_SECTOR) and cellToIndx: 37x37 cells per sector, 37 sectors a row.
        static int SectorOf(JsonObject node)
        {
            int x, y;
            int.TryParse(node["m"]?["x"]?.ToString(), out x);
            int.TryParse(node["m"]?["y"]?.ToString(), out y);
            return (y / 37) * 37 + x / 37;
        }

        Task Emit(string name, JsonNode data)
        {
            var frame = new JsonArray(JsonValue.Create(name));
            if (data != null)
            {
                frame.Add(data.DeepClone());
            }
            return Send("42" + frame.ToJsonString());
        }

        // To every other authenticated client, as the game's server tells the world of a change.
        async Task Broadcast(string name, JsonNode data)
        {
            List<SocketIo> others;
            lock (connections)
            {
                others = connections.Where(c => c != this && c.player != null).ToList();
            }
            foreach (SocketIo other in others)
            {
                await other.Emit(name, data);
            }
        }

        async Task Send(string text)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            await sending.WaitAsync();
            try
            {
                if (socket.State == WebSocketState.Open)
                {
                    await socket.SendAsync(new ArraySegment<byte>(bytes), WebSocketMessageType.Text, true, CancellationToken.None);
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                sending.Release();
            }
        }
    }
}
