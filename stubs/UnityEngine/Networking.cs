// Part of the stand-in for the Unity engine: UnityEngine.Networking.UnityWebRequest, real HTTP on a background thread.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        public string text { get; internal set; }
    }

    /// <summary>What Send returns; a coroutine can wait on it.</summary>
    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }

        public override bool isDone { get { return webRequest.isDone; } }
    }

    public class UnityWebRequest : IDisposable
    {
        readonly string url;
        readonly string method;
        readonly byte[] body;
        readonly string contentType;
        volatile bool done;

        UnityWebRequest(string url, string method, byte[] body, string contentType)
        {
            this.url = url;
            this.method = method;
            this.body = body;
            this.contentType = contentType;
            downloadHandler = new DownloadHandler();
        }

        /// <summary>As Unity does: the string is URL-encoded and sent as application/x-www-form-urlencoded.</summary>
        public static UnityWebRequest Post(string uri, string postData)
        {
            byte[] payload = string.IsNullOrEmpty(postData) ? null : Encoding.UTF8.GetBytes(WebUtility.UrlEncode(postData));
            return new UnityWebRequest(uri, "POST", payload, "application/x-www-form-urlencoded");
        }

        public bool isDone { get { return done; } }

        /// <summary>The HTTP status; 0 when no answer came (no connection).</summary>
        public long responseCode { get; private set; }

        public DownloadHandler downloadHandler { get; private set; }

        /// <summary>Starts the request on a pool thread; isDone turns true when the answer (or the failure) is in.</summary>
        public UnityWebRequestAsyncOperation Send()
        {
            ThreadPool.QueueUserWorkItem(_ => Run());
            return new UnityWebRequestAsyncOperation { webRequest = this };
        }

        void Run()
        {
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                request.Method = method;
                if (body != null)
                {
                    request.ContentType = contentType;
                    request.ContentLength = body.Length;
                    using (Stream stream = request.GetRequestStream())
                        stream.Write(body, 0, body.Length);
                }
                // An HTTP error status still carries its code and body.
                HttpWebResponse response;
                try { response = (HttpWebResponse)request.GetResponse(); }
                catch (WebException e) when (e.Response is HttpWebResponse) { response = (HttpWebResponse)e.Response; }
                using (response)
                    Read(response);
            }
            catch (Exception)
            {
                // No answer (no connection): responseCode stays 0.
            }
            done = true;
        }

        void Read(HttpWebResponse response)
        {
            responseCode = (long)response.StatusCode;
            using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
                downloadHandler.text = reader.ReadToEnd();
        }

        public void Dispose() { }
    }
}
