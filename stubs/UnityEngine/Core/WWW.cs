// Stand-in for the Unity engine: WWW, a real HTTP request; an empty or unreachable address ends in an error.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        readonly Task task;
        public string url { get; }
        public string error { get; private set; }
        public byte[] bytes { get; private set; } = new byte[0];
        public string text => System.Text.Encoding.UTF8.GetString(bytes);
        public bool isDone => task.IsCompleted;
        /// <summary>
        /// Progress is only 0 or 1 here; Unity's rises during the download.
        /// </summary>
        public float progress => isDone ? 1f : 0f;
        public override bool keepWaiting => !isDone;

        public WWW(string url) : this(url, null, null) { }
        public WWW(string url, byte[] postData) : this(url, postData, null) { }
        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            task = Send(url, postData, headers);
        }

        async Task Send(string address, byte[] postData, Dictionary<string, string> headers)
        {
            try
            {
                if (string.IsNullOrEmpty(address)) throw new InvalidOperationException("Cannot resolve destination host");
                var req = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, address);
                if (postData != null) req.Content = new ByteArrayContent(postData);
                if (headers != null)
                    foreach (var h in headers)
                        if (!req.Headers.TryAddWithoutValidation(h.Key, h.Value)) req.Content?.Headers.TryAddWithoutValidation(h.Key, h.Value);
                var resp = await client.SendAsync(req).ConfigureAwait(false);
                bytes = await resp.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                if (!resp.IsSuccessStatusCode) error = (int)resp.StatusCode + " " + resp.ReasonPhrase;
            }
            catch (Exception e) { error = e.Message; }
        }

        /// <summary>
        /// Disposing does nothing here; Unity's Dispose aborts a running request and frees it.
        /// </summary>
        public void Dispose() { }
    }
}
