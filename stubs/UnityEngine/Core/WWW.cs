// Stand-in for Unity's UnityEngine.WWW (engine core): real HTTP GET/POST on a background task; a coroutine yielding it blocks the frame until it completes.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly HttpClient s_Client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

        readonly string m_Url;
        readonly Task m_Task;
        byte[] m_Bytes = new byte[0];
        string m_Error;
        volatile bool m_Done;

        public WWW(string url) : this(url, null, null) { }

        public WWW(string url, byte[] postData) : this(url, postData, null) { }

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            m_Url = url;
            HttpRequestMessage req = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
            if (postData != null)
            {
                req.Content = new ByteArrayContent(postData);
                req.Content.Headers.ContentType = new MediaTypeHeaderValue("application/x-www-form-urlencoded");
            }
            if (headers != null)
            {
                foreach (KeyValuePair<string, string> h in headers)
                {
                    // Length and encoding come from the body itself.
                    if (h.Key.Equals("Content-Length", StringComparison.OrdinalIgnoreCase)) continue;
                    if (h.Key.Equals("Content-Encoding", StringComparison.OrdinalIgnoreCase)) continue;
                    if (h.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase))
                    {
                        if (req.Content != null && MediaTypeHeaderValue.TryParse(h.Value, out MediaTypeHeaderValue ct)) req.Content.Headers.ContentType = ct;
                        continue;
                    }
                    if (!req.Headers.TryAddWithoutValidation(h.Key, h.Value) && req.Content != null) req.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                }
            }
            m_Task = Task.Run(() => Send(req));
        }

        async Task Send(HttpRequestMessage req)
        {
            try
            {
                using (HttpResponseMessage resp = await s_Client.SendAsync(req).ConfigureAwait(false))
                {
                    m_Bytes = await resp.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                    if (!resp.IsSuccessStatusCode) m_Error = (int)resp.StatusCode + " " + resp.ReasonPhrase;
                }
            }
            catch (Exception e)
            {
                m_Error = e is TaskCanceledException ? "Request timeout" : e.Message;
            }
            finally
            {
                m_Done = true;
            }
        }

        // Blocks until the request completes (at most 30 s), so game time never runs ahead of the network.
        internal void WaitDone()
        {
            if (m_Done) return;
            if (!m_Task.Wait(TimeSpan.FromSeconds(31)) && !m_Done)
            {
                m_Error = "Request timeout";
                m_Done = true;
            }
        }

        public string url { get { return m_Url; } }
        public bool isDone { get { return m_Done; } }
        /// <summary>
        /// In this stub, progress and uploadProgress jump from 0 to 1 on completion; Unity reports
        /// intermediate values while transferring.
        /// </summary>
        public float progress { get { return m_Done ? 1f : 0f; } }
        public float uploadProgress { get { return m_Done ? 1f : 0f; } }
        public string error { get { return m_Done ? m_Error : null; } }
        public byte[] bytes { get { return m_Done ? m_Bytes : new byte[0]; } }
        public string text { get { return m_Done ? Encoding.UTF8.GetString(m_Bytes) : ""; } }
        /// <summary>
        /// Always null in this stub; Unity builds the bundle from the downloaded bytes.
        /// </summary>
        public AssetBundle assetBundle { get { return null; } }
        public override bool keepWaiting { get { return !m_Done; } }

        public static string EscapeURL(string s) { return Uri.EscapeDataString(s); }
        public static string UnEscapeURL(string s) { return Uri.UnescapeDataString(s); }

        /// <summary>
        /// Empty in this stub; Unity's Dispose also aborts a download still in progress.
        /// </summary>
        public void Dispose() { }
    }
}
