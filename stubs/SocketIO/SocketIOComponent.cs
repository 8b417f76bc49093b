// Stand-in for the SocketIO for Unity client (SocketIOComponent): Socket.IO v2 over Engine.IO v3 (v4 understood) on a WebSocket.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net.WebSockets;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;
using SimpleJSON;
using UnityEngine;

namespace SocketIO
{
    public class SocketIOComponent : MonoBehaviour
    {
        /// <summary>
        /// The url has no default here and autoConnect defaults to false, while the library sets a
        /// local default url and turns autoConnect on, so a scene relying on those defaults has to
        /// set both fields or call Connect itself.
        /// </summary>
        public string url;
        public bool autoConnect = false;
        /// <summary>
        /// Pending acks expire after 30 seconds here, far sooner than the library default of 1800
        /// seconds, so a slow reply can arrive after its callback has been dropped and is then
        /// ignored.
        /// </summary>
        public float ackExpirationTime = 30f;

        private readonly object sync = new object();
        private Dictionary<string, List<Action<SocketIOEvent>>> handlers;
        private ConcurrentQueue<SocketIOEvent> eventQueue;
        private ConcurrentQueue<KeyValuePair<Action<JSONObject>, JSONObject>> ackQueue;
        private Dictionary<int, Ack> acks;
        private List<string> pendingFrames;
        private int packetId;
        private volatile Session session;

        public string sid { get; private set; }

        public bool IsConnected
        {
            get
            {
                Session s = session;
                return s != null && s.Connected;
            }
        }

        public virtual void Awake()
        {
            init();
        }

        public virtual void Start()
        {
            if (autoConnect)
            {
                Connect();
            }
        }

        public virtual void Update()
        {
            if (eventQueue == null)
            {
                return;
            }
            SocketIOEvent ev;
            while (eventQueue.TryDequeue(out ev))
            {
                Dispatch(ev);
            }
            KeyValuePair<Action<JSONObject>, JSONObject> answer;
            while (ackQueue.TryDequeue(out answer))
            {
                try
                {
                    answer.Key(answer.Value);
                }
                catch (Exception e)
                {
                    Debug.LogError(e.ToString());
                }
            }
            lock (sync)
            {
                DateTime now = DateTime.UtcNow;
                List<int> expired = new List<int>();
                foreach (KeyValuePair<int, Ack> ack in acks)
                {
                    if ((now - ack.Value.Time).TotalSeconds > ackExpirationTime)
                    {
                        expired.Add(ack.Key);
                    }
                }
                foreach (int id in expired)
                {
                    acks.Remove(id);
                }
            }
        }

        public virtual void OnDestroy()
        {
            Close();
        }

        public virtual void OnApplicationQuit()
        {
            Close();
        }

        public void init()
        {
            if (handlers != null)
            {
                return;
            }
            handlers = new Dictionary<string, List<Action<SocketIOEvent>>>();
            eventQueue = new ConcurrentQueue<SocketIOEvent>();
            ackQueue = new ConcurrentQueue<KeyValuePair<Action<JSONObject>, JSONObject>>();
            acks = new Dictionary<int, Ack>();
            pendingFrames = new List<string>();
        }

        public void Connect()
        {
            init();
            if (session != null)
            {
                return;
            }
            if (string.IsNullOrEmpty(url))
            {
                Debug.LogError("SocketIOComponent: no url to connect to");
                return;
            }
            Uri uri;
            try
            {
                uri = new Uri(url);
            }
            catch (UriFormatException e)
            {
                Debug.LogError("SocketIOComponent: bad url " + url + ": " + e.Message);
                return;
            }
            Session s = new Session();
            s.Socket = new ClientWebSocket();
            s.Cts = new CancellationTokenSource();
            s.Outbox = Channel.CreateUnbounded<string>();
            s.ServerPings = url.Contains("EIO=4");
            session = s;
            Task.Run(() => Run(s, uri));
        }

        public void Close()
        {
            Session s = session;
            if (s == null)
            {
                return;
            }
            session = null;
            lock (sync)
            {
                if (s.Connected)
                {
                    s.Outbox.Writer.TryWrite("41");
                }
            }
            s.Outbox.Writer.TryComplete();
            s.Cts.CancelAfter(2000);
        }

        public void abort()
        {
            Session s = session;
            session = null;
            if (s != null)
            {
                s.Aborted = true;
                s.Cts.Cancel();
                s.Socket.Abort();
            }
            if (eventQueue != null)
            {
                SocketIOEvent ignored;
                while (eventQueue.TryDequeue(out ignored))
                {
                }
            }
        }

        public void On(string ev, Action<SocketIOEvent> handler)
        {
            init();
            List<Action<SocketIOEvent>> list;
            if (!handlers.TryGetValue(ev, out list))
            {
                list = new List<Action<SocketIOEvent>>();
                handlers[ev] = list;
            }
            list.Add(handler);
        }

        public void Off(string ev, Action<SocketIOEvent> handler)
        {
            List<Action<SocketIOEvent>> list;
            if (handlers == null || !handlers.TryGetValue(ev, out list))
            {
                return;
            }
            list.Remove(handler);
            if (list.Count == 0)
            {
                handlers.Remove(ev);
            }
        }

        public bool isAddedAndIsSingleOn(string ev)
        {
            List<Action<SocketIOEvent>> list;
            return handlers != null && handlers.TryGetValue(ev, out list) && list.Count == 1;
        }

        public void Emit(string ev)
        {
            EmitFrame(ev, null, null);
        }

        public void Emit(string ev, string data)
        {
            EmitFrame(ev, data, null);
        }

        public void Emit(string ev, JSONObject data)
        {
            EmitFrame(ev, data == null ? null : data.ToString(), null);
        }

        public void Emit(string ev, string data, Action<JSONObject> action)
        {
            EmitFrame(ev, data, action);
        }

        private void EmitFrame(string ev, string data, Action<JSONObject> action)
        {
            init();
            StringBuilder frame = new StringBuilder("42");
            lock (sync)
            {
                if (action != null)
                {
                    int id = ++packetId;
                    acks[id] = new Ack { Callback = action, Time = DateTime.UtcNow };
                    frame.Append(id);
                }
                frame.Append('[').Append(new JSONData(ev).ToString());
                if (data != null)
                {
                    frame.Append(',').Append(AsJson(data));
                }
                frame.Append(']');
                Session s = session;
                if (s != null && s.Connected)
                {
                    s.Outbox.Writer.TryWrite(frame.ToString());
                }
                else
                {
                    pendingFrames.Add(frame.ToString());
                }
            }
        }

        private static string AsJson(string data)
        {
            try
            {
                using (JsonDocument.Parse(data))
                {
                }
                return data;
            }
            catch (JsonException)
            {
                return new JSONData(data).ToString();
            }
        }

        private void Dispatch(SocketIOEvent ev)
        {
            List<Action<SocketIOEvent>> list;
            if (!handlers.TryGetValue(ev.name, out list))
            {
                return;
            }
            foreach (Action<SocketIOEvent> handler in list.ToArray())
            {
                try
                {
                    handler(ev);
                }
                catch (Exception e)
                {
                    Debug.LogError(e.ToString());
                }
            }
        }

        private void Enqueue(Session s, string name, string json)
        {
            if (!s.Aborted)
            {
                eventQueue.Enqueue(new SocketIOEvent(name, json));
            }
        }

        private async Task Run(Session s, Uri uri)
        {
            CancellationToken token = s.Cts.Token;
            try
            {
                await s.Socket.ConnectAsync(uri, token);
                s.LastReceived = DateTime.UtcNow;
                Task sender = SendLoop(s);
                await ReceiveLoop(s);
            }
            catch (Exception e)
            {
                if (!token.IsCancellationRequested)
                {
                    Enqueue(s, "error", new JSONData(e.Message).ToString());
                }
            }
            finally
            {
                // When the socket ends for any reason, this stub clears the session and stops, and
                // it never reconnects; the library instead retries after its reconnect delay until
                // Close is called, so here a caller must call Connect again to get a new session.
                s.Outbox.Writer.TryComplete();
                s.Cts.Cancel();
                bool wasConnected;
                lock (sync)
                {
                    wasConnected = s.Connected;
                    s.Connected = false;
                    if (session == s)
                    {
                        session = null;
                    }
                }
                Enqueue(s, "close", null);
                if (wasConnected)
                {
                    Enqueue(s, "disconnect", null);
                }
                s.Socket.Dispose();
            }
        }

        private async Task SendLoop(Session s)
        {
            CancellationToken token = s.Cts.Token;
            ChannelReader<string> reader = s.Outbox.Reader;
            try
            {
                while (await reader.WaitToReadAsync(token))
                {
                    string frame;
                    while (reader.TryRead(out frame))
                    {
                        byte[] bytes = Encoding.UTF8.GetBytes(frame);
                        await s.Socket.SendAsync(new ArraySegment<byte>(bytes), WebSocketMessageType.Text, true, token);
                    }
                }
                await s.Socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "", token);
            }
            catch (Exception)
            {
                s.Socket.Abort();
            }
        }

        private async Task PingLoop(Session s)
        {
            CancellationToken token = s.Cts.Token;
            try
            {
                while (!token.IsCancellationRequested)
                {
                    await Task.Delay(s.PingInterval, token);
                    if ((DateTime.UtcNow - s.LastReceived).TotalMilliseconds > s.PingInterval + s.PingTimeout)
                    {
                        Enqueue(s, "error", new JSONData("ping timeout").ToString());
                        s.Socket.Abort();
                        return;
                    }
                    if (!s.ServerPings)
                    {
                        s.Outbox.Writer.TryWrite("2");
                    }
                }
            }
            catch (OperationCanceledException)
            {
            }
        }

        private async Task ReceiveLoop(Session s)
        {
            byte[] buffer = new byte[16384];
            MemoryStream message = new MemoryStream();
            while (s.Socket.State == WebSocketState.Open || s.Socket.State == WebSocketState.CloseSent)
            {
                WebSocketReceiveResult r = await s.Socket.ReceiveAsync(new ArraySegment<byte>(buffer), s.Cts.Token);
                if (r.MessageType == WebSocketMessageType.Close)
                {
                    return;
                }
                message.Write(buffer, 0, r.Count);
                if (!r.EndOfMessage)
                {
                    continue;
                }
                string text = Encoding.UTF8.GetString(message.GetBuffer(), 0, (int)message.Length);
                message.SetLength(0);
                if (r.MessageType == WebSocketMessageType.Text && text.Length > 0)
                {
                    s.LastReceived = DateTime.UtcNow;
                    if (!HandlePacket(s, text))
                    {
                        return;
                    }
                }
            }
        }

        private bool HandlePacket(Session s, string packet)
        {
            string rest = packet.Substring(1);
            switch (packet[0])
            {
                case '0':
                    using (JsonDocument doc = JsonDocument.Parse(rest))
                    {
                        JsonElement root = doc.RootElement;
                        JsonElement value;
                        if (root.TryGetProperty("sid", out value))
                        {
                            sid = value.GetString();
                        }
                        if (root.TryGetProperty("pingInterval", out value))
                        {
                            s.PingInterval = value.GetInt32();
                        }
                        if (root.TryGetProperty("pingTimeout", out value))
                        {
                            s.PingTimeout = value.GetInt32();
                        }
                    }
                    Enqueue(s, "open", rest);
                    if (s.ServerPings)
                    {
                        s.Outbox.Writer.TryWrite("40");
                    }
                    Task pinger = PingLoop(s);
                    return true;
                case '1':
                    return false;
                case '2':
                    s.Outbox.Writer.TryWrite("3" + rest);
                    return true;
                case '4':
                    return HandleMessage(s, rest);
                default:
                    return true;
            }
        }

        private bool HandleMessage(Session s, string m)
        {
            if (m.Length == 0)
            {
                return true;
            }
            char type = m[0];
            int i = 1;
            if (i < m.Length && m[i] == '/')
            {
                int comma = m.IndexOf(',', i);
                i = comma < 0 ? m.Length : comma + 1;
            }
            int start = i;
            while (i < m.Length && char.IsDigit(m[i]))
            {
                i++;
            }
            int id = i > start ? int.Parse(m.Substring(start, i - start)) : -1;
            string payload = i < m.Length ? m.Substring(i) : null;
            switch (type)
            {
                case '0':
                    lock (sync)
                    {
                        s.Connected = true;
                        foreach (string frame in pendingFrames)
                        {
                            s.Outbox.Writer.TryWrite(frame);
                        }
                        pendingFrames.Clear();
                    }
                    Enqueue(s, "connect", payload);
                    return true;
                case '1':
                    return false;
                case '2':
                    using (JsonDocument doc = JsonDocument.Parse(payload))
                    {
                        JsonElement arr = doc.RootElement;
                        if (arr.ValueKind == JsonValueKind.Array && arr.GetArrayLength() > 0)
                        {
                            string data = arr.GetArrayLength() > 1 ? arr[1].GetRawText() : null;
                            Enqueue(s, arr[0].GetString(), data);
                        }
                    }
                    return true;
                case '3':
                    lock (sync)
                    {
                        Ack ack;
                        if (acks.TryGetValue(id, out ack))
                        {
                            acks.Remove(id);
                            ackQueue.Enqueue(new KeyValuePair<Action<JSONObject>, JSONObject>(ack.Callback, new JSONObject(payload)));
                        }
                    }
                    return true;
                case '4':
                    Enqueue(s, "error", payload);
                    return true;
                default:
                    return true;
            }
        }

        private class Session
        {
            public ClientWebSocket Socket;
            public CancellationTokenSource Cts;
            public Channel<string> Outbox;
            public bool ServerPings;
            public volatile bool Aborted;
            public volatile bool Connected;
            public int PingInterval = 25000;
            public int PingTimeout = 20000;
            public DateTime LastReceived;
        }

        private class Ack
        {
            public Action<JSONObject> Callback;
            public DateTime Time;
        }
    }
}
