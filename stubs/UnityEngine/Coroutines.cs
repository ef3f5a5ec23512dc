// Stand-in for Unity's coroutine yield instructions, AsyncOperation, and WWW/WWWForm (real HTTP through HttpClient).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    /// <summary>
    /// Yield instructions here are plain markers that Engine's coroutine loop tests by type; WWW
    /// sends a real HTTP request on a task as soon as it is built, shows error and text only after
    /// that task ends, and lists the task so the host can wait on it.
    /// </summary>
    public sealed class WaitForSeconds { internal float m_Seconds; public WaitForSeconds(float seconds) { m_Seconds = seconds; } }
    public sealed class WaitForEndOfFrame { }

    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        internal int yieldFrame, eofFrame;
        internal float until;
        internal object wait;
        internal Coroutine() { }
    }

    public class AsyncOperation
    {
        public bool isDone { get; internal set; }
    }

    public sealed class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> m_fields = new List<KeyValuePair<string, string>>();
        public void AddField(string fieldName, string value) => m_fields.Add(new KeyValuePair<string, string>(fieldName, value));
    }

    public class WWW
    {
        static readonly HttpClient s_http = new HttpClient(new HttpClientHandler { UseProxy = false, UseCookies = false }) { Timeout = TimeSpan.FromSeconds(30) };
        static readonly List<Task> s_pending = new List<Task>();
        volatile bool m_done;
        string m_error, m_text = "";

        public WWW(string url) : this(url, null) { }
        public WWW(string url, WWWForm form)
        {
            var req = new HttpRequestMessage(form == null ? HttpMethod.Get : HttpMethod.Post, url);
            if (form != null) req.Content = new FormUrlEncodedContent(form.m_fields);
            var t = Run(req);
            lock (s_pending) s_pending.Add(t);
        }

        async Task Run(HttpRequestMessage req)
        {
            try
            {
                using var resp = await s_http.SendAsync(req).ConfigureAwait(false);
                m_text = await resp.Content.ReadAsStringAsync().ConfigureAwait(false);
                if (!resp.IsSuccessStatusCode) m_error = (int)resp.StatusCode + " " + resp.ReasonPhrase;
            }
            catch (Exception e) { m_error = e is TaskCanceledException ? "Request timeout" : e.InnerException?.Message ?? e.Message; }
            finally { m_done = true; }
        }

        internal static bool Pending { get { lock (s_pending) return s_pending.Exists(t => !t.IsCompleted); } }

        internal static void WaitPending(int ms)
        {
            Task[] a;
            lock (s_pending) { s_pending.RemoveAll(t => t.IsCompleted); a = s_pending.ToArray(); }
            if (a.Length > 0) Task.WaitAny(a, ms); else Thread.Sleep(1);
        }

        public bool isDone => m_done;
        public string error => m_done ? m_error : null;
        public string text => m_done ? m_text : "";
    }
}
