// Stand-in for the Facebook SDK for Unity (Facebook.Unity.FB): initializes, but no one ever logs in; a login fails and every Graph call, request and invite answers with an error.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();

    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public enum HttpMethod { GET, POST, DELETE }

    public static class FB
    {
        const string NotLoggedIn = "Facebook is not available here: no one is logged in";

        public static bool IsInitialized { get; private set; }

        public static bool IsLoggedIn { get { return false; } }

        public static void Init(InitDelegate onInitComplete = null)
        {
            IsInitialized = true;
            if (onInitComplete != null) onInitComplete();
        }

        public static void ActivateApp() { }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            Debug.Log("Facebook: login is not available");
            if (callback != null) callback(new Result("Facebook login is not available"));
        }

        public static void LogOut() { }

        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null)
        {
            if (callback != null) callback(new Result(NotLoggedIn));
        }

        public static void AppRequest(string message, IEnumerable<string> to = null, IEnumerable<object> filters = null, IEnumerable<string> excludeIds = null, int? maxRecipients = null, string data = "", string title = "", FacebookDelegate<IAppRequestResult> callback = null)
        {
            if (callback != null) callback(new Result(NotLoggedIn));
        }

        /// <summary>Answers with no link (Url empty) and no error, as when the app was started without one.</summary>
        public static void GetAppLink(FacebookDelegate<IAppLinkResult> callback)
        {
            if (callback != null) callback(new Result(null));
        }

        public static class Mobile
        {
            public static void AppInvite(Uri appLinkUrl, Uri previewImageUrl = null, FacebookDelegate<IAppInviteResult> callback = null)
            {
                if (callback != null) callback(new Result(NotLoggedIn));
            }
        }
    }
}
