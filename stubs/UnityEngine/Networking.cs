// Stands in for UnityEngine.Networking (UnityWebRequest, UnityWebRequestTexture, DownloadHandler) and UnityEngine.WWWForm: real HTTP through HttpClient, off the frame loop.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, int i)
        {
            fields.Add(new KeyValuePair<string, string>(fieldName, i.ToString(CultureInfo.InvariantCulture)));
        }
    }
}

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        public byte[] data { get; internal set; }
        public string text => data == null ? null : Encoding.UTF8.GetString(data);
    }

    /// <summary>
    /// This stub only holds the raw bytes, while Unity's handler also decodes them into a texture.
    /// </summary>
    public class DownloadHandlerTexture : DownloadHandler
    {
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        private readonly Task transfer;

        internal UnityWebRequestAsyncOperation(Task transfer) { this.transfer = transfer; }

        public override bool isDone => transfer.IsCompleted;
    }

    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri) => new UnityWebRequest(uri, "GET", null, new DownloadHandlerTexture());
    }

    public class UnityWebRequest : IDisposable
    {
        /// <summary>
        /// The host setting, like a hosts file: with CAMPAIGN_SERVER=127.0.0.1:PORT these fixed host names
        /// (any scheme) are sent to http://127.0.0.1:PORT. Nothing else is remapped.
        /// </summary>
        private const string HostSetting = "CAMPAIGN_SERVER";
        private static readonly string[] MappedHosts = { "crosspromotion.example", "xpromo.example" };

        private readonly string url;
        private readonly string method;
        private readonly WWWForm form;
        private readonly List<KeyValuePair<string, string>> requestHeaders = new List<KeyValuePair<string, string>>();
        private Dictionary<string, string> responseHeaders;

        public DownloadHandler downloadHandler { get; private set; }
        public long responseCode { get; private set; }
        public string error { get; private set; }
        public bool isNetworkError { get; private set; }
        public bool isHttpError => responseCode >= 400;
        /// <summary>
        /// This stub stores the flag but Transfer never reads it, so it has no effect, unlike in
        /// Unity.
        /// </summary>
        public bool chunkedTransfer { get; set; }
        public int redirectLimit { get; set; } = 32;
        public bool disposeDownloadHandlerOnDispose { get; set; } = true;

        internal UnityWebRequest(string url, string method, WWWForm form, DownloadHandler handler)
        {
            this.url = url;
            this.method = method;
            this.form = form;
            downloadHandler = handler;
        }

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, "GET", null, new DownloadHandler());

        public static UnityWebRequest Post(string uri, WWWForm formData) => new UnityWebRequest(uri, "POST", formData, new DownloadHandler());

        public void SetRequestHeader(string name, string value)
        {
            requestHeaders.Add(new KeyValuePair<string, string>(name, value));
        }

        /// <summary>Null until a response arrived, as in Unity.</summary>
        public Dictionary<string, string> GetResponseHeaders() => responseHeaders;

        /// <summary>Nothing native to release here.</summary>
        public void Dispose() { }

        public UnityWebRequestAsyncOperation SendWebRequest() => new UnityWebRequestAsyncOperation(Task.Run(Transfer));

        private async Task Transfer()
        {
            try
            {
                using var handler = new SocketsHttpHandler { AllowAutoRedirect = redirectLimit > 0, MaxAutomaticRedirections = Math.Max(1, redirectLimit) };
                // In this stub a request gives up after 30 seconds, is caught below and becomes a
                // network error, while Unity's requests have no timeout unless one is set.
                using var client = new HttpClient(handler) { Timeout = TimeSpan.FromSeconds(30) };
                using var message = new HttpRequestMessage(new HttpMethod(method), MapHost(url));
                if (form != null)
                    message.Content = new FormUrlEncodedContent(form.fields);
                foreach (var header in requestHeaders)
                    if (!message.Headers.TryAddWithoutValidation(header.Key, header.Value))
                        message.Content?.Headers.TryAddWithoutValidation(header.Key, header.Value);

                using HttpResponseMessage response = await client.SendAsync(message);
                downloadHandler.data = await response.Content.ReadAsByteArrayAsync();
                var headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                foreach (var header in response.Headers.Concat(response.Content.Headers))
                    headers[header.Key] = string.Join(", ", header.Value);
                responseHeaders = headers;
                responseCode = (long)response.StatusCode;
                // Only 4xx/5xx are HTTP errors; a 304 Not Modified is a plain answer.
                if (responseCode >= 400)
                    error = "HTTP/1.1 " + responseCode + " " + response.ReasonPhrase;
            }
            catch (Exception e)
            {
                isNetworkError = true;
                error = e.InnerException?.Message ?? e.Message;
            }
        }

        private static string MapHost(string url)
        {
            var uri = new Uri(url);
            string target = Environment.GetEnvironmentVariable(HostSetting);
            if (string.IsNullOrEmpty(target) || Array.IndexOf(MappedHosts, uri.Host) < 0)
                return url;
            return "http://" + target + uri.PathAndQuery;
        }
    }
}
