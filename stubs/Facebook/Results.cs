// Stand-in for the Facebook SDK for Unity (Facebook.Unity results and AccessToken): the result interfaces the game reads, and the one empty result the stand-in answers with.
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

    /// <summary>A result with the given error (or none) and nothing else in it.</summary>
    internal class Result : ILoginResult, IGraphResult, IAppRequestResult, IAppInviteResult, IAppLinkResult
    {
        public Result(string error) { Error = error; }

        public string Error { get; private set; }
        public IDictionary<string, object> ResultDictionary { get { return null; } }
        public bool Cancelled { get { return false; } }
        public IEnumerable<string> To { get { return null; } }
        public string Url { get { return string.Empty; } }
        public string TargetUrl { get { return string.Empty; } }
    }

    /// <summary>The session's token; CurrentAccessToken stays null, since no one logs in.</summary>
    public class AccessToken
    {
        AccessToken() { }

        public static AccessToken CurrentAccessToken { get { return null; } }

        public string TokenString { get; private set; }
        public string UserId { get; private set; }
    }
}
