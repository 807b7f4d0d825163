// Stand-in for the Facebook SDK for Unity (Facebook.Unity results and AccessToken): the result interfaces
// the game reads, the result the stand-in answers with, and the session's token, which a login of the
// stand-in's player (FB.cs) opens and a logout closes.
using System.Collections.Generic;

namespace Facebook.Unity
{
    public interface IResult
    {
        string Error { get; }
        IDictionary<string, object> ResultDictionary { get; }
        bool Cancelled { get; }
    }

    public interface ILoginResult : IResult
    {
    }

    public interface IGraphResult : IResult
    {
    }

    public interface IAppRequestResult : IResult
    {
        IEnumerable<string> To { get; }
    }

    public interface IAppInviteResult : IResult
    {
    }

    public interface IAppLinkResult : IResult
    {
        string Url { get; }
        string TargetUrl { get; }
    }

    /// <summary>A result with the given error (or none) and what the answer holds.</summary>
    internal class Result : ILoginResult, IGraphResult, IAppRequestResult, IAppInviteResult, IAppLinkResult
    {
        public Result(string error, IDictionary<string, object> answer = null)
        {
            Error = error;
            ResultDictionary = answer;
            Url = string.Empty;
        }

        public string Error { get; private set; }
        public IDictionary<string, object> ResultDictionary { get; private set; }
        public bool Cancelled { get; set; }
        public IEnumerable<string> To { get; set; }
        public string Url { get; set; }
        public string TargetUrl { get { return string.Empty; } }
    }

    /// <summary>The session's token: null while no one is logged in.</summary>
    public class AccessToken
    {
        internal AccessToken() { }

        public static AccessToken CurrentAccessToken { get; internal set; }

        public string TokenString { get; internal set; }
        public string UserId { get; internal set; }
    }
}
