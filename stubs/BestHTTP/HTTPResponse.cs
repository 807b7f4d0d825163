// Stand-in for BestHTTP's HTTPResponse: the status, the body (whole, or in streamed fragments) of a request that the stand-in's HTTPRequest made.
using System;
using System.Collections.Generic;
using System.Text;

namespace BestHTTP
{
    public class HTTPResponse
    {
        internal HTTPResponse(int statusCode, string message, bool streamed)
        {
            StatusCode = statusCode;
            Message = message ?? "";
            IsStreamed = streamed;
        }

        public int StatusCode { get; private set; }

        /// <summary>The status line's reason phrase, e.g. "Not Found".</summary>
        public string Message { get; private set; }

        /// <summary>2xx, or 304 Not Modified.</summary>
        public bool IsSuccess { get { return (StatusCode >= 200 && StatusCode < 300) || StatusCode == 304; } }

        /// <summary>The whole body; null when it was streamed.</summary>
        public byte[] Data { get; internal set; }

        string dataAsText;

        /// <summary>Data read as UTF-8; null when there is no Data.</summary>
        public string DataAsText
        {
            get
            {
                if (Data == null) return null;
                if (dataAsText == null) dataAsText = Encoding.UTF8.GetString(Data, 0, Data.Length);
                return dataAsText;
            }
        }

        internal bool IsStreamed { get; private set; }

        /// <summary>True in the last callback of a streamed (or any finished) response.</summary>
        public bool IsStreamingFinished { get; internal set; }

        readonly List<byte[]> fragments = new List<byte[]>();

        internal void AddStreamedFragment(byte[] fragment)
        {
            lock (fragments) fragments.Add(fragment);
        }

        internal bool HasStreamedFragments()
        {
            lock (fragments) return fragments.Count > 0;
        }

        /// <summary>The fragments that arrived since the last call, oldest first, each taken once;
        /// null when there are none.</summary>
        public List<byte[]> GetStreamedFragments()
        {
            lock (fragments)
            {
                if (fragments.Count == 0) return null;
                var result = new List<byte[]>(fragments);
                fragments.Clear();
                return result;
            }
        }
    }
}
