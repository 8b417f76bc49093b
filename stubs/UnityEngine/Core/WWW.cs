// Stand-in for the Unity engine (UnityEngine.WWW/WWWForm): real HTTP requests through HttpClient. The exchange is made while the frame that
// sends it runs (a loopback server answers at once; a slow one is waited for a few seconds, then goes on in the background), and the
// answer is seen from the next frame on, as Unity never completes a request in the frame that starts it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWWForm
    {
        readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value)
        {
            fields.Add(new KeyValuePair<string, string>(fieldName, value ?? ""));
        }

        public void AddField(string fieldName, int i)
        {
            AddField(fieldName, i.ToString(System.Globalization.CultureInfo.InvariantCulture));
        }

        public Dictionary<string, string> headers
        {
            get { return new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } }; }
        }

        public byte[] data
        {
            get
            {
                string body = string.Join("&", fields.Select(f => Uri.EscapeDataString(f.Key) + "=" + Uri.EscapeDataString(f.Value)));
                return Encoding.UTF8.GetBytes(body);
            }
        }
    }

    public class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly System.Net.Http.HttpClient client = new System.Net.Http.HttpClient();
        readonly CancellationTokenSource cancel = new CancellationTokenSource();
        readonly Dictionary<string, string> received = new Dictionary<string, string>();
        volatile bool done;
        readonly int frame = Time.frameCount;
        byte[] body = new byte[0];
        string failure;

        public WWW(string url) : this(url, (byte[])null, null)
        {
        }

        public WWW(string url, WWWForm form) : this(url, form.data, form.headers)
        {
        }

        public WWW(string url, byte[] postData) : this(url, postData, null)
        {
        }

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            var request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
            string contentType = null;
            if (headers != null)
            {
                foreach (var h in headers)
                {
                    if (string.Equals(h.Key, "Content-Type", StringComparison.OrdinalIgnoreCase))
                    {
                        contentType = h.Value;
                    }
                    else
                    {
                        request.Headers.TryAddWithoutValidation(h.Key, h.Value);
                    }
                }
            }
            if (postData != null)
            {
                request.Content = new ByteArrayContent(postData);
                request.Content.Headers.TryAddWithoutValidation("Content-Type", contentType ?? "application/x-www-form-urlencoded");
            }
            Task.Run(() => Send(request)).Wait(TimeSpan.FromSeconds(5));
        }

        async Task Send(HttpRequestMessage request)
        {
            try
            {
                using (HttpResponseMessage response = await client.SendAsync(request, cancel.Token))
                {
                    lock (received)
                    {
                        received["STATUS"] = "HTTP/" + response.Version + " " + (int)response.StatusCode + " " + response.ReasonPhrase;
                        foreach (var h in response.Headers.Concat(response.Content.Headers))
                        {
                            received[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
                        }
                    }
                    body = await response.Content.ReadAsByteArrayAsync();
                    if (!response.IsSuccessStatusCode)
                    {
                        failure = (int)response.StatusCode + " " + response.ReasonPhrase;
                    }
                }
            }
            catch (Exception e)
            {
                failure = e is OperationCanceledException ? "Request aborted" : e.Message;
            }
            finally
            {
                done = true;
            }
        }

        public string url { get; }

        public bool isDone
        {
            get { return done && Time.frameCount > frame; }
        }

        public float progress
        {
            get { return isDone ? 1f : 0f; }
        }

        public string error
        {
            get { return isDone ? failure : null; }
        }

        public byte[] bytes
        {
            get { return isDone ? body : new byte[0]; }
        }

        public string text
        {
            get { return isDone ? Encoding.UTF8.GetString(body) : ""; }
        }

        public Dictionary<string, string> responseHeaders
        {
            get
            {
                lock (received)
                {
                    return isDone ? new Dictionary<string, string>(received) : new Dictionary<string, string>();
                }
            }
        }

        public override bool keepWaiting
        {
            get { return !isDone; }
        }

        public void Dispose()
        {
            if (!done)
            {
                cancel.Cancel();
            }
        }
    }
}
