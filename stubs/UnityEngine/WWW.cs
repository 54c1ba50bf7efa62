// Stand-in for Unity's WWW and WWWForm (the engine is not rebuilt): a real HTTP request through HttpClient on a background task.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        // No automatic decompression: the game reads Content-Encoding itself and unzips the body.
        static readonly HttpClient s_Client = new HttpClient(new HttpClientHandler
        {
            AutomaticDecompression = System.Net.DecompressionMethods.None,
            UseCookies = false,
            AllowAutoRedirect = true,
        }) { Timeout = TimeSpan.FromSeconds(60) };
        static readonly List<WWW> s_InFlight = new List<WWW>();

        readonly string m_Url;
        readonly CancellationTokenSource m_Cancel = new CancellationTokenSource();
        readonly DateTime m_Started = DateTime.UtcNow;
        volatile bool m_Done;
        byte[] m_Bytes = new byte[0];
        string m_Error;
        Dictionary<string, string> m_Headers = new Dictionary<string, string>();
        Task m_Task;

        public WWW(string url) : this(url, null, null) { }
        public WWW(string url, WWWForm form) : this(url, form?.data, form?.headers) { }
        public WWW(string url, byte[] postData) : this(url, postData, null) { }
        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            m_Url = url;
            lock (s_InFlight) s_InFlight.Add(this);
            m_Task = Task.Run(() => Send(postData, headers));
        }

        async Task Send(byte[] postData, Dictionary<string, string> headers)
        {
            try
            {
                var req = new HttpRequestMessage(postData != null ? HttpMethod.Post : HttpMethod.Get, m_Url);
                if (postData != null)
                {
                    req.Content = new ByteArrayContent(postData);
                    req.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
                }
                if (headers != null)
                    foreach (var h in headers)
                    {
                        if (h.Key.StartsWith("Content-", StringComparison.OrdinalIgnoreCase) && req.Content != null)
                        {
                            req.Content.Headers.Remove(h.Key);
                            req.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                        }
                        else req.Headers.TryAddWithoutValidation(h.Key, h.Value);
                    }
                using var resp = await s_Client.SendAsync(req, m_Cancel.Token).ConfigureAwait(false);
                var bytes = await resp.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                var hd = new Dictionary<string, string>();
                string status = "HTTP/" + resp.Version.ToString(2) + " " + (int)resp.StatusCode + " " + resp.ReasonPhrase;
                hd["STATUS"] = status;
                foreach (var h in resp.Headers.Concat(resp.Content.Headers)) hd[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
                m_Headers = hd;
                m_Bytes = bytes;
                if (!resp.IsSuccessStatusCode) m_Error = (int)resp.StatusCode + " " + resp.ReasonPhrase;
            }
            catch (HttpRequestException e) when (e.InnerException is SocketException se && se.SocketErrorCode == SocketError.ConnectionRefused)
            {
                m_Error = "couldn't connect to host";
            }
            catch (HttpRequestException e) { m_Error = e.InnerException?.Message ?? e.Message; }
            catch (TaskCanceledException) { m_Error = m_Cancel.IsCancellationRequested ? "aborted" : "timed out"; }
            catch (Exception e) { m_Error = e.Message; }
            finally
            {
                m_Done = true;
                lock (s_InFlight) s_InFlight.Remove(this);
            }
        }

        public string url => m_Url;
        public bool isDone => m_Done;
        public override bool keepWaiting => !m_Done;
        /// <summary>
        /// Unity reports partial progress while a request runs; this stub gives 0 until the request
        /// is done and 1 after.
        /// </summary>
        public float progress => m_Done ? 1f : 0f;
        /// <summary>
        /// This is fixed at 0.5 while a request is pending, whereas Unity tracks the real upload.
        /// </summary>
        public float uploadProgress => m_Done ? 1f : 0.5f;
        public int bytesDownloaded => m_Done ? m_Bytes.Length : 0;
        public string error => m_Done ? m_Error : null;
        public byte[] bytes => m_Done ? m_Bytes : new byte[0];
        public string text => m_Done ? Encoding.UTF8.GetString(m_Bytes) : "";
        public Dictionary<string, string> responseHeaders => m_Done ? m_Headers : new Dictionary<string, string>();
        public Texture2D texture { get { var t = new Texture2D(2, 2); if (m_Done) t.LoadImage(m_Bytes); return t; } }
        public Texture2D textureNonReadable => texture;
        /// <summary>
        /// Unity decodes the downloaded audio into the clip; this stub ignores the bytes and
        /// returns an empty clip named after the URL's file name.
        /// </summary>
        public AudioClip GetAudioClip() => new AudioClip { name = Path.GetFileNameWithoutExtension(m_Url) };
        public AudioClip GetAudioClip(bool threeD) => GetAudioClip();
        public AudioClip GetAudioClip(bool threeD, bool stream) => GetAudioClip();
        public ThreadPriority threadPriority { get; set; }
        public void LoadImageIntoTexture(Texture2D tex) { if (m_Done) tex.LoadImage(m_Bytes); }

        public void Dispose() { if (!m_Done) m_Cancel.Cancel(); }

        public static string EscapeURL(string s) => EscapeURL(s, Encoding.UTF8);
        // Form encoding as Unity does it: spaces become '+', other reserved bytes %XX.
        public static string EscapeURL(string s, Encoding e) => s == null ? null : System.Web.HttpUtility.UrlEncode(s, e);
        public static string UnEscapeURL(string s) => UnEscapeURL(s, Encoding.UTF8);
        public static string UnEscapeURL(string s, Encoding e) => s == null ? null : System.Web.HttpUtility.UrlDecode(s, e);
        /// <summary>
        /// This stub ignores the version and caches nothing, so every call downloads again; Unity
        /// keeps the bundle in its cache by version.
        /// </summary>
        public static WWW LoadFromCacheOrDownload(string url, int version) => new WWW(url);

        // Before a frame: let requests started earlier finish (at most 10 s each), so frames see replies as they would on a device.
        internal static void WaitForInFlight()
        {
            WWW[] pending;
            lock (s_InFlight) pending = s_InFlight.ToArray();
            foreach (var w in pending)
            {
                var left = TimeSpan.FromSeconds(10) - (DateTime.UtcNow - w.m_Started);
                if (left > TimeSpan.Zero) try { w.m_Task.Wait(left); } catch (Exception) { }
            }
        }

        internal static void ResetAll()
        {
            lock (s_InFlight) { foreach (var w in s_InFlight) w.m_Cancel.Cancel(); s_InFlight.Clear(); }
        }
    }

    public class WWWForm
    {
        readonly List<KeyValuePair<string, string>> m_Fields = new List<KeyValuePair<string, string>>();
        readonly Dictionary<string, string> m_Headers = new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } };

        public void AddField(string fieldName, string value) => m_Fields.Add(new KeyValuePair<string, string>(fieldName, value ?? ""));
        /// <summary>
        /// This stub drops the encoding and always sends the value as UTF-8, whereas Unity's
        /// WWWForm encodes the value with the encoding given.
        /// </summary>
        public void AddField(string fieldName, string value, Encoding e) => AddField(fieldName, value);
        public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString());
        /// <summary>
        /// Unity sends binary fields as multipart form data that carries the file name and MIME
        /// type; this stub base64-encodes the bytes into an ordinary url-encoded field, and the two
        /// overloads below drop the name and the type.
        /// </summary>
        public void AddBinaryData(string fieldName, byte[] contents) => AddField(fieldName, Convert.ToBase64String(contents ?? new byte[0]));
        public void AddBinaryData(string fieldName, byte[] contents, string fileName) => AddBinaryData(fieldName, contents);
        public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType) => AddBinaryData(fieldName, contents);
        public Dictionary<string, string> headers => new Dictionary<string, string>(m_Headers);
        public byte[] data => Encoding.UTF8.GetBytes(string.Join("&", m_Fields.Select(f => WWW.EscapeURL(f.Key) + "=" + WWW.EscapeURL(f.Value))));
    }
}
