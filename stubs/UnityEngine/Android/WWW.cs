// Stand-in for Unity's UnityEngine.WWW: reads file:// and jar:file://…!/entry URLs from this machine's disk, and http(s) through System.Net.Http.
using System;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    /// <summary>
    /// A download a coroutine waits on (yield it, or loop on isDone). A file or an entry of an archive
    /// is read at once; an http(s) URL is fetched on the thread pool and is done when its whole body
    /// has arrived. On failure error holds the reason (an http status other than 2xx keeps its body
    /// in text, as Unity's does).
    /// </summary>
    public class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly HttpClient client = new HttpClient(new SocketsHttpHandler
        {
            UseProxy = false,
            AutomaticDecompression = DecompressionMethods.All,
        }) { Timeout = Timeout.InfiniteTimeSpan };

        readonly CancellationTokenSource cancel = new CancellationTokenSource();
        volatile bool done;
        byte[] data;
        string failure;

        public WWW(string url)
        {
            this.url = url;
            if (url == null) { Finish(null, "URL is null"); return; }
            try
            {
                if (url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || url.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
                    Task.Run(() => Fetch(url));
                else if (url.StartsWith("jar:", StringComparison.OrdinalIgnoreCase))
                    ReadArchiveEntry(url);
                else if (url.StartsWith("file:", StringComparison.OrdinalIgnoreCase))
                    ReadFile(url);
                else
                    Finish(null, "Unsupported URL: " + url);
            }
            catch (Exception e)
            {
                Finish(null, e.Message);
            }
        }

        public string url { get; private set; }

        public bool isDone { get { return done; } }

        /// <summary>Null while loading and after success; the reason of a failure.</summary>
        public string error { get { return done ? failure : null; } }

        /// <summary>The body as UTF-8 text; empty while loading or when nothing was read.</summary>
        public string text
        {
            get
            {
                var bytes = done ? data : null;
                return bytes == null ? "" : Encoding.UTF8.GetString(bytes);
            }
        }

        public override bool keepWaiting { get { return !done; } }

        public void Dispose()
        {
            cancel.Cancel();
        }

        void Finish(byte[] body, string reason)
        {
            data = body ?? new byte[0];
            failure = reason;
            done = true;
        }

        static string LocalPath(string fileUrl)
        {
            // "file://" + path, as Unity takes it (unescaped); an escaped URL is read as a URI.
            string raw = fileUrl.Substring("file:".Length);
            if (raw.StartsWith("//")) raw = raw.Substring(2);
            if (File.Exists(raw) || Directory.Exists(raw)) return raw;
            Uri uri;
            if (Uri.TryCreate(fileUrl, UriKind.Absolute, out uri) && uri.IsFile) return uri.LocalPath;
            return raw;
        }

        void ReadFile(string fileUrl)
        {
            string path = LocalPath(fileUrl);
            if (!File.Exists(path)) { Finish(null, "Couldn't open file " + path); return; }
            Finish(File.ReadAllBytes(path), null);
        }

        /// <summary>jar:file://ARCHIVE!/ENTRY: ARCHIVE is a zip file (an .apk), or a folder that holds
        /// the unpacked entries.</summary>
        void ReadArchiveEntry(string jarUrl)
        {
            string inner = jarUrl.Substring("jar:".Length);
            int bang = inner.IndexOf("!/", StringComparison.Ordinal);
            if (bang < 0 || !inner.StartsWith("file:", StringComparison.OrdinalIgnoreCase)) { Finish(null, "Malformed jar URL: " + jarUrl); return; }
            string archive = LocalPath(inner.Substring(0, bang));
            string entryName = inner.Substring(bang + 2);

            if (Directory.Exists(archive))
            {
                string path = Path.Combine(archive, entryName.Replace('/', Path.DirectorySeparatorChar));
                if (!File.Exists(path)) { Finish(null, "Couldn't open file " + jarUrl); return; }
                Finish(File.ReadAllBytes(path), null);
                return;
            }
            if (!File.Exists(archive)) { Finish(null, "Couldn't open archive " + archive); return; }
            using (var zip = ZipFile.OpenRead(archive))
            {
                var entry = zip.GetEntry(entryName);
                if (entry == null) { Finish(null, "Couldn't open file " + jarUrl); return; }
                using (var input = entry.Open())
                using (var output = new MemoryStream())
                {
                    input.CopyTo(output);
                    Finish(output.ToArray(), null);
                }
            }
        }

        async Task Fetch(string httpUrl)
        {
            try
            {
                using (var response = await client.GetAsync(httpUrl, cancel.Token).ConfigureAwait(false))
                {
                    var body = await response.Content.ReadAsByteArrayAsync(cancel.Token).ConfigureAwait(false);
                    int code = (int)response.StatusCode;
                    if (code >= 200 && code < 300)
                        Finish(body, null);
                    else
                        Finish(body, code + " " + response.ReasonPhrase);
                }
            }
            catch (OperationCanceledException)
            {
                Finish(null, "Aborted");
            }
            catch (Exception e)
            {
                var inner = e.InnerException;
                Finish(null, inner != null ? e.Message + " (" + inner.Message + ")" : e.Message);
            }
        }
    }
}
