// Stand-in for UnityEngine.WWW (plain C#, no Unity): real HTTP through one shared HttpClient, started at construction.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    /// <summary>GET without post data, POST with it; `yield return www` waits until isDone.</summary>
    public class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly HttpClient s_client = new HttpClient();

        readonly CancellationTokenSource m_cancel = new CancellationTokenSource();
        volatile bool m_done;
        byte[] m_bytes = new byte[0];
        string m_error;
        Dictionary<string, string> m_headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public WWW(string url) : this(url, null, null) { }
        public WWW(string url, WWWForm form) : this(url, form.data, form.headers) { }
        public WWW(string url, byte[] postData) : this(url, postData, null) { }
        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            var request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
            string contentType = "application/x-www-form-urlencoded";
            if (headers != null)
                foreach (var h in headers)
                {
                    if (h.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase)) contentType = h.Value;
                    else request.Headers.TryAddWithoutValidation(h.Key, h.Value);
                }
            if (postData != null)
            {
                request.Content = new ByteArrayContent(postData);
                request.Content.Headers.TryAddWithoutValidation("Content-Type", contentType);
            }
            Task.Run(() => Send(request));
        }

        async Task Send(HttpRequestMessage request)
        {
            var headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            try
            {
                using (HttpResponseMessage response = await s_client.SendAsync(request, m_cancel.Token).ConfigureAwait(false))
                {
                    m_bytes = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                    foreach (var h in response.Headers.Concat(response.Content.Headers)) headers[h.Key] = string.Join(", ", h.Value);
                    int code = (int)response.StatusCode;
                    string reason = string.IsNullOrEmpty(response.ReasonPhrase) ? response.StatusCode.ToString() : response.ReasonPhrase;
                    headers["STATUS"] = "HTTP/1.1 " + code + " " + reason;
                    if (code >= 400) m_error = code + " " + reason;
                }
            }
            catch (OperationCanceledException) when (m_cancel.IsCancellationRequested) { m_error = "Request aborted"; }
            catch (TaskCanceledException) { m_error = "Request timeout"; }
            catch (HttpRequestException ex)
            {
                var socket = ex.InnerException as SocketException;
                m_error = socket != null && (socket.SocketErrorCode == SocketError.HostNotFound || socket.SocketErrorCode == SocketError.NoData || socket.SocketErrorCode == SocketError.TryAgain)
                    ? "Cannot resolve destination host" : "Cannot connect to destination host";
            }
            catch (Exception ex) { m_error = ex.Message; }
            finally
            {
                request.Dispose();
                m_headers = headers;
                m_done = true;
            }
        }

        public string url { get; }
        public bool isDone { get { return m_done; } }
        public override bool keepWaiting { get { return !m_done; } }
        /// <summary>Null on success; "404 Not Found" and the like for a status of 400 or more (text is still filled); the reason for a failed connection.</summary>
        public string error { get { return m_done ? m_error : null; } }
        public byte[] bytes { get { return m_done ? m_bytes : new byte[0]; } }
        public string text { get { return m_done ? Encoding.UTF8.GetString(m_bytes) : ""; } }
        /// <summary>The response's headers plus "STATUS" = "HTTP/1.1 code reason"; empty until done or when no response came.</summary>
        public Dictionary<string, string> responseHeaders { get { return m_done ? m_headers : new Dictionary<string, string>(); } }

        public void Dispose() { if (!m_done) m_cancel.Cancel(); }

        // ---- escaping as Unity's WWW does: UTF-8, '+' for space, lowercase %xx ----
        const string Forbidden = "@&;:<>=?\"'/\\!#%+$,{}|^[]`";

        public static string EscapeURL(string s) { return Escape(s, "+"); }

        /// <summary>Form data escapes the same way but writes a space as "%20".</summary>
        internal static string Escape(string s, string space)
        {
            if (s == null) return null;
            var sb = new StringBuilder();
            foreach (byte b in Encoding.UTF8.GetBytes(s))
            {
                if (b == (byte)' ') sb.Append(space);
                else if (b < 32 || b > 126 || Forbidden.IndexOf((char)b) >= 0) sb.Append('%').Append(b.ToString("x2"));
                else sb.Append((char)b);
            }
            return sb.ToString();
        }
    }
}
