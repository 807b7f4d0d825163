// Stand-in for BestHTTP's HTTPRequest, HTTPMethods, HTTPRequestStates and OnRequestFinishedDelegate: a request that System.Net.Http sends on the thread pool, with its callback raised in a frame of the main loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;

namespace BestHTTP
{
    public delegate void OnRequestFinishedDelegate(HTTPRequest originalRequest, HTTPResponse response);

    public enum HTTPMethods : byte
    {
        Get,
        Head,
        Post,
        Put,
        Delete,
        Patch,
        Merge,
        Options
    }

    /// <summary>Every state from Finished on is final; Finished means a response arrived (of any
    /// status), the later ones that none did.</summary>
    public enum HTTPRequestStates
    {
        Initial,
        Queued,
        Processing,
        Finished,
        Error,
        Aborted,
        ConnectionTimedOut,
        TimedOut
    }

    /// <summary>
    /// One request. Send() hands it to the thread pool; the callback is raised on the main thread from
    /// a frame of the stand-in's loop: once when it ends (Finished with a response, or Error, Aborted,
    /// ConnectionTimedOut, TimedOut with a null response), and with UseStreaming also in each frame
    /// in which new fragments of a successful body have arrived (State still Processing). The final
    /// State is set in the same frame just before that last callback. A coroutine may wait on the
    /// request itself: MoveNext is true until the state is final.
    /// </summary>
    public sealed class HTTPRequest : IEnumerator
    {
        public HTTPRequest(Uri uri) : this(uri, HTTPMethods.Get, null) { }

        public HTTPRequest(Uri uri, OnRequestFinishedDelegate callback) : this(uri, HTTPMethods.Get, callback) { }

        public HTTPRequest(Uri uri, HTTPMethods methodType, OnRequestFinishedDelegate callback)
        {
            Uri = uri;
            MethodType = methodType;
            Callback = callback;
            StreamFragmentSize = 4 * 1024;
            ConnectTimeout = TimeSpan.FromSeconds(20);
            Timeout = TimeSpan.FromSeconds(60);
        }

        public Uri Uri { get; private set; }

        public HTTPMethods MethodType { get; set; }

        public OnRequestFinishedDelegate Callback { get; set; }

        volatile int state;

        public HTTPRequestStates State
        {
            get { return (HTTPRequestStates)state; }
            internal set { state = (int)value; }
        }

        /// <summary>Queued to Processing, unless Abort came first.</summary>
        internal void BeginProcessing()
        {
#pragma warning disable 420 // Interlocked on a volatile field
            Interlocked.CompareExchange(ref state, (int)HTTPRequestStates.Processing, (int)HTTPRequestStates.Queued);
#pragma warning restore 420
        }

        volatile HTTPResponse response;

        /// <summary>The response once one arrived; null after an error, a timeout or an abort.</summary>
        public HTTPResponse Response
        {
            get { return response; }
            internal set { response = value; }
        }

        /// <summary>What went wrong when State is Error (a refused or failed connection gives the
        /// SocketException itself).</summary>
        public Exception Exception { get; set; }

        /// <summary>With a successful status the body is handed over in fragments
        /// (HTTPResponse.GetStreamedFragments) instead of HTTPResponse.Data.</summary>
        public bool UseStreaming { get; set; }

        /// <summary>Bytes in a streamed fragment (the last one may be shorter).</summary>
        public int StreamFragmentSize { get; set; }

        /// <summary>The body sent with Post, Put, Patch…</summary>
        public byte[] RawData { get; set; }

        /// <summary>How long connecting may take before the request ends as ConnectionTimedOut.</summary>
        public TimeSpan ConnectTimeout { get; set; }

        /// <summary>How long the whole request may take before it ends as TimedOut.</summary>
        public TimeSpan Timeout { get; set; }

        internal readonly List<KeyValuePair<string, string>> headers = new List<KeyValuePair<string, string>>();

        public void AddHeader(string name, string value)
        {
            headers.Add(new KeyValuePair<string, string>(name, value));
        }

        // Set by the worker, read by the main loop: the outcome waits there until the frame that
        // raises the final callback makes it visible.
        internal CancellationTokenSource cancel;
        internal volatile bool completed;
        internal HTTPRequestStates finalState;
        internal HTTPResponse finalResponse;
        internal Exception finalException;
        internal volatile bool aborted;

        /// <summary>Starts the request; a request already sent is left as it is.</summary>
        public HTTPRequest Send()
        {
            if (State != HTTPRequestStates.Initial && State < HTTPRequestStates.Finished) return this;
            HTTPManager.SendRequest(this);
            return this;
        }

        /// <summary>Ends the request at once as Aborted; its callback follows in the next frame with
        /// a null response.</summary>
        public void Abort()
        {
            if (State >= HTTPRequestStates.Finished || State == HTTPRequestStates.Initial) return;
            aborted = true;
            Response = null;
            State = HTTPRequestStates.Aborted;
            cancel.Cancel();
        }

        public object Current { get { return null; } }

        public bool MoveNext() { return State < HTTPRequestStates.Finished; }

        public void Reset() { throw new NotImplementedException(); }
    }
}
