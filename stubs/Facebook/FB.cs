// Stand-in for the Facebook SDK for Unity (Facebook.Unity.FB): sign-in is not rebuilt. A login signs in
// the stand-in's player (FB.Player, a setting), or answers cancelled when a test sets FB.CancelLogin.
// The Graph calls answer from what the stand-in keeps: /me (its player), /me/friends (the friends set in
// it, FB.Friends), /me/apprequests (the requests to the player that the game sent or a test sends,
// FB.Requests; a DELETE of one removes it) and /me/photos (a posted photo is kept in FB.Photos).
// AppRequest and app invites are recorded and answered as sent; GetAppLink answers the link the app
// was opened with (FB.AppLink, a setting).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();

    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public enum HttpMethod { GET, POST, DELETE }

    public static class FB
    {
        /// <summary>Not the SDK's: a Facebook user as the stand-in keeps it (no picture of their own
        /// when pictureUrl is null).</summary>
        public class User
        {
            public string id, name, gender, pictureUrl;
        }

        /// <summary>Not the SDK's: a game request from one user to another.</summary>
        public class Request
        {
            public string id, title, message, data;
            public User from, to;
        }

        /// <summary>Not the SDK's: an app invite the player sent.</summary>
        public class Invite
        {
            public Uri appLinkUrl, previewImageUrl;
        }

        /// <summary>Not the SDK's: a photo the player posted.</summary>
        public class Photo
        {
            public byte[] image;
            public string caption;
        }

        /// <summary>The user a login signs in.</summary>
        public static User Player;
        /// <summary>The player's friends who play the game.</summary>
        public static List<User> Friends;
        /// <summary>When set, the player cancels the login dialog.</summary>
        public static bool CancelLogin;
        /// <summary>The link the app was opened with (none when null).</summary>
        public static string AppLink;
        public static List<Request> Requests;
        public static List<Invite> Invites;
        public static List<Photo> Photos;
        static int lastId;

        static FB() { Reset(); }

        /// <summary>Not the SDK's: the device as at its first start: nobody signed in, the default
        /// player with no friends, nothing sent.</summary>
        public static void Reset()
        {
            Player = new User { id = "1000", name = "Player" };
            Friends = new List<User>();
            CancelLogin = false;
            AppLink = null;
            Requests = new List<Request>();
            Invites = new List<Invite>();
            Photos = new List<Photo>();
            AccessToken.CurrentAccessToken = null;
        }

        public static bool IsInitialized { get; private set; }

        public static bool IsLoggedIn { get { return AccessToken.CurrentAccessToken != null; } }

        public static void Init(InitDelegate onInitComplete = null)
        {
            IsInitialized = true;
            if (onInitComplete != null) onInitComplete();
        }

        public static void ActivateApp() { }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            Result result;
            if (CancelLogin)
                result = new Result(null) { Cancelled = true };
            else
            {
                AccessToken.CurrentAccessToken = new AccessToken { TokenString = "token" + (++lastId), UserId = Player.id };
                result = new Result(null, new Dictionary<string, object> { { "access_token", AccessToken.CurrentAccessToken.TokenString }, { "user_id", Player.id } });
            }
            if (callback != null) callback(result);
        }

        public static void LogOut() { AccessToken.CurrentAccessToken = null; }

        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null)
        {
            string path = query.Split('?')[0];
            Result result;
            if (!IsLoggedIn)
                result = new Result("No session: the player is not logged in");
            else if (method == HttpMethod.GET && path == "/me")
                result = new Result(null, Graph(Player));
            else if (method == HttpMethod.GET && path == "/me/friends")
                result = new Result(null, Data(Friends.Select(Graph)));
            else if (method == HttpMethod.GET && path == "/me/apprequests")
                result = new Result(null, Data(Requests.Where(r => r.to.id == Player.id).Select(Graph)));
            else if (method == HttpMethod.DELETE && Requests.RemoveAll(r => "/" + r.id == path && r.to.id == Player.id) > 0)
                result = new Result(null, new Dictionary<string, object> { { "success", true } });
            else
                result = new Result("Unsupported request: " + method + " " + path);
            if (callback != null) callback(result);
        }

        /// <summary>Posts a photo (its "image" file and "caption") to /me/photos.</summary>
        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback, WWWForm formData)
        {
            Result result;
            byte[] image;
            if (!IsLoggedIn)
                result = new Result("No session: the player is not logged in");
            else if (method != HttpMethod.POST || query != "/me/photos" || !formData.files.TryGetValue("image", out image))
                result = new Result("Unsupported request: " + method + " " + query);
            else
            {
                string caption;
                formData.fields.TryGetValue("caption", out caption);
                Photos.Add(new Photo { image = image, caption = caption });
                result = new Result(null, new Dictionary<string, object> { { "id", (++lastId).ToString() } });
            }
            if (callback != null) callback(result);
        }

        /// <summary>Sends a request to the users named, or (with none named) to every friend, as if
        /// the player picked them all in the dialog; with nobody to send to, the dialog is cancelled.</summary>
        public static void AppRequest(string message, IEnumerable<string> to = null, IEnumerable<object> filters = null, IEnumerable<string> excludeIds = null, int? maxRecipients = null, string data = "", string title = "", FacebookDelegate<IAppRequestResult> callback = null)
        {
            Result result;
            List<string> recipients = to != null ? to.ToList() : Friends.Select(f => f.id).ToList();
            if (!IsLoggedIn)
                result = new Result("No session: the player is not logged in");
            else if (recipients.Count == 0)
                result = new Result(null) { Cancelled = true };
            else
            {
                string request = (++lastId).ToString();
                foreach (string id in recipients)
                {
                    User user = Friends.FirstOrDefault(f => f.id == id) ?? new User { id = id };
                    Requests.Add(new Request { id = request + "_" + id, title = title, message = message, data = data, from = Player, to = user });
                }
                result = new Result(null, new Dictionary<string, object> { { "request", request }, { "to", recipients.Cast<object>().ToList() } }) { To = recipients };
            }
            if (callback != null) callback(result);
        }

        public static void GetAppLink(FacebookDelegate<IAppLinkResult> callback)
        {
            if (callback != null) callback(new Result(null) { Url = AppLink ?? string.Empty });
        }

        public static class Mobile
        {
            public static void AppInvite(Uri appLinkUrl, Uri previewImageUrl = null, FacebookDelegate<IAppInviteResult> callback = null)
            {
                Invites.Add(new Invite { appLinkUrl = appLinkUrl, previewImageUrl = previewImageUrl });
                if (callback != null) callback(new Result(null, new Dictionary<string, object> { { "didComplete", true } }));
            }
        }

        static Dictionary<string, object> Data(IEnumerable<Dictionary<string, object>> entries)
        {
            return new Dictionary<string, object> { { "data", entries.Cast<object>().ToList() } };
        }

        static Dictionary<string, object> Graph(User user)
        {
            var picture = new Dictionary<string, object> { { "is_silhouette", user.pictureUrl == null } };
            if (user.pictureUrl != null) picture["url"] = user.pictureUrl;
            var graph = new Dictionary<string, object> { { "id", user.id }, { "name", user.name }, { "picture", new Dictionary<string, object> { { "data", picture } } } };
            if (user.gender != null) graph["gender"] = user.gender;
            return graph;
        }

        static Dictionary<string, object> Graph(Request request)
        {
            return new Dictionary<string, object>
            {
                { "id", request.id }, { "data", request.data },
                { "from", new Dictionary<string, object> { { "id", request.from.id }, { "name", request.from.name } } },
                { "to", new Dictionary<string, object> { { "id", request.to.id }, { "name", request.to.name } } },
            };
        }
    }
}
