// Stand-in for BestHTTP's HTTPManager and HTTPUpdateDelegator: runs the requests with System.Net.Http on the thread pool and raises their callbacks from the hidden "HTTP Update Delegator" object's Update.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

namespace BestHTTP
{
    /// <summary>
    /// Internal here, and without the public settings of BestHTTP's HTTPManager, such as
    /// MaxConnectionPerServer or its global timeouts: connections are pooled by HttpClient, and
    /// only each request's own Timeout and ConnectTimeout apply.
    /// </summary>
    internal static class HTTPManager
    {
        static readonly object sync = new object();
        static readonly List<HTTPRequest> active = new List<HTTPRequest>();
        static HTTPUpdateDelegator updater;

        static readonly HttpRequestOptionsKey<TimeSpan> ConnectTimeoutKey = new HttpRequestOptionsKey<TimeSpan>("BestHTTP.ConnectTimeout");

        // No proxy (BestHTTP uses none unless told), redirects followed, gzip/deflate bodies
        // decoded, cookies kept for the run; the timeouts are each request's own.
        static readonly HttpClient client = new HttpClient(new SocketsHttpHandler
        {
            UseProxy = false,
            AllowAutoRedirect = true,
            MaxAutomaticRedirections = 10,
            AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate,
            UseCookies = true,
            CookieContainer = new CookieContainer(),
            ConnectCallback = Connect,
        }) { Timeout = System.Threading.Timeout.InfiniteTimeSpan };

        sealed class ConnectTimeoutException : Exception
        {
            public ConnectTimeoutException() : base("Connection timed out") { }
        }

        /// <summary>
        /// Returns nothing here, whereas BestHTTP's SendRequest returns the request it was given.
        /// </summary>
        internal static void SendRequest(HTTPRequest request)
        {
            // The callbacks need a frame of the main loop: the hidden object is made on first use,
            // and again after it was destroyed (Host.Reset).
            if (updater == null)
            {
                var go = new GameObject("HTTP Update Delegator");
                updater = go.AddComponent<HTTPUpdateDelegator>();
                UnityEngine.Object.DontDestroyOnLoad(go);
            }

            request.aborted = false;
            request.completed = false;
            request.finalResponse = null;
            request.finalException = null;
            request.Response = null;
            request.Exception = null;
            request.cancel = new CancellationTokenSource();
            request.State = HTTPRequestStates.Queued;
            lock (sync) active.Add(request);
            Task.Run(() => Run(request));
        }

        static async Task Run(HTTPRequest request)
        {
            var abort = request.cancel;
            HTTPRequestStates state;
            HTTPResponse response = null;
            Exception exception = null;
            using (var timeout = new CancellationTokenSource())
            using (var linked = CancellationTokenSource.CreateLinkedTokenSource(abort.Token, timeout.Token))
            {
                try
                {
                    if (request.Timeout > TimeSpan.Zero) timeout.CancelAfter(request.Timeout);
                    request.BeginProcessing();
                    if (request.Uri.IsFile)
                        response = await RunFile(request, linked.Token).ConfigureAwait(false);
                    else
                        response = await RunHttp(request, linked.Token).ConfigureAwait(false);
                    state = HTTPRequestStates.Finished;
                }
                catch (Exception e)
                {
                    response = null;
                    if (abort.IsCancellationRequested)
                        state = HTTPRequestStates.Aborted;
                    else if (Find<ConnectTimeoutException>(e) != null)
                        state = HTTPRequestStates.ConnectionTimedOut;
                    else if (timeout.IsCancellationRequested && Find<OperationCanceledException>(e) != null)
                        state = HTTPRequestStates.TimedOut;
                    else
                    {
                        state = HTTPRequestStates.Error;
                        // A refused or broken connection is reported as the socket's own exception.
                        exception = (Exception)Find<SocketException>(e) ?? e;
                    }
                }
            }
            // A request sent again meanwhile has a new token: this run's outcome is not its.
            if (!ReferenceEquals(request.cancel, abort)) return;
            request.finalState = state;
            request.finalResponse = response;
            request.finalException = exception;
            request.completed = true;
        }

        static T Find<T>(Exception e) where T : Exception
        {
            for (; e != null; e = e.InnerException)
                if (e is T) return (T)e;
            return null;
        }

        static HttpMethod ToHttpMethod(HTTPMethods method)
        {
            switch (method)
            {
                case HTTPMethods.Head: return HttpMethod.Head;
                case HTTPMethods.Post: return HttpMethod.Post;
                case HTTPMethods.Put: return HttpMethod.Put;
                case HTTPMethods.Delete: return HttpMethod.Delete;
                case HTTPMethods.Patch: return HttpMethod.Patch;
                case HTTPMethods.Merge: return new HttpMethod("MERGE");
                case HTTPMethods.Options: return HttpMethod.Options;
                default: return HttpMethod.Get;
            }
        }

        static bool IsSuccessCode(int code) { return (code >= 200 && code < 300) || code == 304; }

        static async Task<HTTPResponse> RunHttp(HTTPRequest request, CancellationToken token)
        {
            using (var message = new HttpRequestMessage(ToHttpMethod(request.MethodType), request.Uri))
            {
                if (request.RawData != null) message.Content = new ByteArrayContent(request.RawData);
                foreach (var header in request.headers)
                {
                    if (message.Headers.TryAddWithoutValidation(header.Key, header.Value)) continue;
                    if (message.Content == null) message.Content = new ByteArrayContent(new byte[0]);
                    message.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
                }
                message.Options.Set(ConnectTimeoutKey, request.ConnectTimeout);

                using (var reply = await client.SendAsync(message, HttpCompletionOption.ResponseHeadersRead, token).ConfigureAwait(false))
                {
                    int code = (int)reply.StatusCode;
                    var response = new HTTPResponse(code, reply.ReasonPhrase, request.UseStreaming && IsSuccessCode(code));
                    using (var body = await reply.Content.ReadAsStreamAsync(token).ConfigureAwait(false))
                        await ReadBody(request, response, body, token).ConfigureAwait(false);
                    return response;
                }
            }
        }

        /// <summary>file:// URIs are read from disk: 200 with the file, 404 when it is missing.</summary>
        static async Task<HTTPResponse> RunFile(HTTPRequest request, CancellationToken token)
        {
            string path = request.Uri.LocalPath;
            if (!File.Exists(path))
                return new HTTPResponse(404, "Not Found", false) { Data = new byte[0] };
            var response = new HTTPResponse(200, "OK", request.UseStreaming);
            using (var body = File.OpenRead(path))
                await ReadBody(request, response, body, token).ConfigureAwait(false);
            return response;
        }

        static async Task ReadBody(HTTPRequest request, HTTPResponse response, Stream body, CancellationToken token)
        {
            if (!response.IsStreamed)
            {
                using (var all = new MemoryStream())
                {
                    await body.CopyToAsync(all, 81920, token).ConfigureAwait(false);
                    response.Data = all.ToArray();
                }
                return;
            }

            // Streamed: the main loop may hand fragments to the callback while the rest arrives.
            request.Response = response;
            int size = Math.Max(1, request.StreamFragmentSize);
            var fragment = new byte[size];
            int filled = 0;
            int read;
            while ((read = await body.ReadAsync(fragment, filled, size - filled, token).ConfigureAwait(false)) > 0)
            {
                filled += read;
                if (filled == size)
                {
                    response.AddStreamedFragment(fragment);
                    fragment = new byte[size];
                    filled = 0;
                }
            }
            if (filled > 0)
            {
                var last = new byte[filled];
                Buffer.BlockCopy(fragment, 0, last, 0, filled);
                response.AddStreamedFragment(last);
            }
        }

        static async ValueTask<Stream> Connect(SocketsHttpConnectionContext context, CancellationToken token)
        {
            TimeSpan limit;
            if (!context.InitialRequestMessage.Options.TryGetValue(ConnectTimeoutKey, out limit)) limit = TimeSpan.FromSeconds(20);
            var socket = new Socket(SocketType.Stream, ProtocolType.Tcp) { NoDelay = true };
            using (var connectCancel = CancellationTokenSource.CreateLinkedTokenSource(token))
            {
                if (limit > TimeSpan.Zero) connectCancel.CancelAfter(limit);
                try
                {
                    await socket.ConnectAsync(context.DnsEndPoint, connectCancel.Token).ConfigureAwait(false);
                    return new NetworkStream(socket, true);
                }
                catch (OperationCanceledException) when (!token.IsCancellationRequested)
                {
                    socket.Dispose();
                    throw new ConnectTimeoutException();
                }
                catch
                {
                    socket.Dispose();
                    throw;
                }
            }
        }

        /// <summary>A frame of the main loop: raises the callbacks of the requests that ended or that
        /// have new streamed fragments.</summary>
        internal static void OnUpdate(HTTPUpdateDelegator from)
        {
            if (from != updater) return;
            HTTPRequest[] requests;
            lock (sync) requests = active.ToArray();
            foreach (var request in requests)
            {
                if (request.aborted)
                {
                    Remove(request);
                    request.Response = null;
                    request.State = HTTPRequestStates.Aborted;
                    Raise(request, null);
                }
                else if (request.completed)
                {
                    Remove(request);
                    var response = request.finalResponse;
                    if (response != null) response.IsStreamingFinished = true;
                    request.Response = response;
                    request.Exception = request.finalException;
                    request.State = request.finalState;
                    Raise(request, response);
                }
                else if (request.State == HTTPRequestStates.Processing)
                {
                    var response = request.Response;
                    if (response != null && response.IsStreamed && response.HasStreamedFragments())
                        Raise(request, response);
                }
            }
        }

        static void Remove(HTTPRequest request)
        {
            lock (sync) active.Remove(request);
        }

        static void Raise(HTTPRequest request, HTTPResponse response)
        {
            var callback = request.Callback;
            if (callback == null) return;
            // An exception of the callback is logged and passed over, as BestHTTP does.
            try { callback(request, response); }
            catch (Exception e) { Host.Report(e); }
        }

        /// <summary>The hidden object is gone (Host.Reset starts the player anew): the requests
        /// still running are dropped without callbacks, as at application quit.</summary>
        internal static void Destroyed(HTTPUpdateDelegator from)
        {
            if (from != updater) return;
            HTTPRequest[] requests;
            lock (sync) { requests = active.ToArray(); active.Clear(); }
            foreach (var request in requests)
            {
                request.aborted = true;
                request.State = HTTPRequestStates.Aborted;
                request.cancel.Cancel();
            }
        }
    }

    /// <summary>
    /// Has no OnApplicationQuit here, unlike BestHTTP's delegator, which calls HTTPManager.OnQuit
    /// when the application quits; in this stub, running requests are dropped only when this object
    /// is destroyed.
    /// </summary>
    internal sealed class HTTPUpdateDelegator : MonoBehaviour
    {
        void Update() { HTTPManager.OnUpdate(this); }

        void OnDestroy() { HTTPManager.Destroyed(this); }
    }
}
