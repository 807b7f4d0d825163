using System;
using System.Collections.Generic;
using System.Linq;
using Facebook.Unity;
using UnityEngine;

namespace ModuleSwitch
{
	/// <summary>
	/// ISocialModule over the Facebook SDK: sign-in with read permissions, the profile and the friends
	/// who play from the Graph API, lives sent and asked for as game requests, invites, and the link
	/// the app was opened with. Every answer comes back through the callback the caller gave.
	/// </summary>
	public class FacebookModule : ISocialModule
	{
		static readonly string[] readPermissions = { "public_profile", "user_friends" };

		/// <summary>
		/// The Graph fields read for a user; the picture is asked at the size the avatars are shown.
		/// </summary>
		const string userFields = "id,name,gender,picture.width(240).height(240)";

		/// <summary>
		/// Where an invite leads: the game's own link, which SocialManager reads back on start as
		/// scheme "adventureplanet" and action "invite".
		/// </summary>
		const string inviteLink = "adventureplanet://invite";

		/// <summary>
		/// A request's data is "type:item", so that the receiving game knows what it carries.
		/// </summary>
		const char dataSeparator = ':';

		public string SystemName
		{
			get { return "Facebook"; }
		}

		public bool IsInitialized
		{
			get { return FB.IsInitialized; }
		}

		public bool IsLoggedIn
		{
			get { return FB.IsInitialized && FB.IsLoggedIn; }
		}

		public string UserAccessToken
		{
			get
			{
				AccessToken token = FB.IsInitialized ? AccessToken.CurrentAccessToken : null;
				return token != null ? token.TokenString : null;
			}
		}

		public string UserID
		{
			get
			{
				AccessToken token = FB.IsInitialized ? AccessToken.CurrentAccessToken : null;
				return token != null ? token.UserId : null;
			}
		}

		public void Init(SocialCallback onInit)
		{
			if (FB.IsInitialized)
			{
				if (onInit != null)
					onInit(new SocialResult(null));
				return;
			}

			FB.Init(() =>
			{
				if (onInit != null)
					onInit(new SocialResult(FB.IsInitialized ? null : "Facebook could not be initialized"));
			});
		}

		public void ActivateApp()
		{
			if (FB.IsInitialized)
				FB.ActivateApp();
		}

		/// <summary>
		/// Succeeds with data true when a session was opened. A cancelled dialog or an SDK error is a
		/// failure, so the caller's error message says why.
		/// </summary>
		public void Login(SocialCallbackWithResultDelegate<bool> loginResult)
		{
			if (!FB.IsInitialized)
			{
				Report(loginResult, new SocialResultWithData<bool>("Facebook is not initialized", false));
				return;
			}

			FB.LogInWithReadPermissions(readPermissions, (result) =>
			{
				string error = ErrorOf(result);
				Report(loginResult, new SocialResultWithData<bool>(error, error == null && FB.IsLoggedIn));
			});
		}

		public void Logout()
		{
			if (FB.IsInitialized && FB.IsLoggedIn)
				FB.LogOut();
		}

		/// <summary>
		/// The friends who also play (the only ones Facebook lists for user_friends).
		/// </summary>
		public void LoadFriends(SocialCallbackWithResultDelegate<List<SocialUser>> callback)
		{
			if (!IsLoggedIn)
			{
				Report(callback, new SocialResultWithData<List<SocialUser>>("Not logged in"));
				return;
			}

			FB.API("/me/friends?limit=5000&fields=" + userFields, HttpMethod.GET, (result) =>
			{
				string error = ErrorOf(result);
				if (error != null)
				{
					Report(callback, new SocialResultWithData<List<SocialUser>>(error));
					return;
				}

				List<SocialUser> friends = new List<SocialUser>();
				foreach (Dictionary<string, object> entry in DataList(result.ResultDictionary))
				{
					SocialUser friend = ReadUser(entry);
					if (friend != null && !friends.Any(f => f.id == friend.id))
						friends.Add(friend);
				}
				Report(callback, new SocialResultWithData<List<SocialUser>>(null, friends));
			});
		}

		public void LoadUserProfile(SocialCallbackWithResultDelegate<SocialUser> callback)
		{
			if (!IsLoggedIn)
			{
				Report(callback, new SocialResultWithData<SocialUser>("Not logged in"));
				return;
			}

			FB.API("/me?fields=" + userFields, HttpMethod.GET, (result) =>
			{
				string error = ErrorOf(result);
				SocialUser user = error == null ? ReadUser(result.ResultDictionary) : null;
				if (error == null && user == null)
					error = "No user in the answer";
				Report(callback, new SocialResultWithData<SocialUser>(error, user));
			});
		}

		/// <summary>
		/// The game requests waiting for the player. Requests the game did not send (or cannot read)
		/// come back with type Unknown.
		/// </summary>
		public void LoadNotifications(SocialCallbackWithResultDelegate<List<SocialNotification>> callback)
		{
			if (!IsLoggedIn)
			{
				Report(callback, new SocialResultWithData<List<SocialNotification>>("Not logged in"));
				return;
			}

			FB.API("/me/apprequests?limit=100&fields=id,from,to,data", HttpMethod.GET, (result) =>
			{
				string error = ErrorOf(result);
				if (error != null)
				{
					Report(callback, new SocialResultWithData<List<SocialNotification>>(error));
					return;
				}

				List<SocialNotification> notifications = new List<SocialNotification>();
				foreach (Dictionary<string, object> entry in DataList(result.ResultDictionary))
				{
					SocialNotification notification = ReadNotification(entry);
					if (notification != null)
						notifications.Add(notification);
				}
				Report(callback, new SocialResultWithData<List<SocialNotification>>(null, notifications));
			});
		}

		public void DeleteNotification(SocialNotification notification, SocialCallback callback)
		{
			if (!IsLoggedIn)
			{
				Report(callback, new SocialResult("Not logged in"));
				return;
			}

			FB.API("/" + Uri.EscapeDataString(notification.id), HttpMethod.DELETE, (result) =>
			{
				Report(callback, new SocialResult(ErrorOf(result)));
			});
		}

		/// <summary>
		/// Sends a game request. With no userIds the player picks recipients among the friends who play;
		/// the answer lists the ids the request went to.
		/// </summary>
		public void SendNotification(string[] userIds, string title, string message, SocialNotification.Type action, string item, SocialCallbackWithResultDelegate<IEnumerable<string>> callback)
		{
			if (!IsLoggedIn)
			{
				Report(callback, new SocialResultWithData<IEnumerable<string>>("Not logged in"));
				return;
			}

			List<object> filters = userIds == null ? new List<object> { "app_users" } : null;
			string data = action.ToString() + dataSeparator + item;

			FB.AppRequest(message, userIds, filters, null, null, data, title, (result) =>
			{
				string error = ErrorOf(result);
				if (error != null)
				{
					Report(callback, new SocialResultWithData<IEnumerable<string>>(error));
					return;
				}

				IEnumerable<string> to = result.To;
				if (to == null)
					to = userIds != null ? userIds : new string[0];
				Report(callback, new SocialResultWithData<IEnumerable<string>>(null, to.ToList()));
			});
		}

		/// <summary>
		/// Opens Facebook's invite dialog with imageBaseURL as the preview picture.
		/// </summary>
		public void IniviteFriendsWithUI(string imageBaseURL, SocialCallback social)
		{
			if (!FB.IsInitialized)
			{
				Report(social, new SocialResult("Facebook is not initialized"));
				return;
			}

			Uri preview = null;
			if (!string.IsNullOrEmpty(imageBaseURL) && !Uri.TryCreate(imageBaseURL, UriKind.Absolute, out preview))
				preview = null;

			FB.Mobile.AppInvite(new Uri(inviteLink), preview, (result) =>
			{
				Report(social, new SocialResult(ErrorOf(result)));
			});
		}

		/// <summary>
		/// Posts the picture to the player's photos, with the caption (and the metadata after it).
		/// </summary>
		public void SharePicture(string path, string caption, string metadata, SocialCallback callback)
		{
			if (!IsLoggedIn)
			{
				Report(callback, new SocialResult("Not logged in"));
				return;
			}

			WWWForm form = new WWWForm();
			form.AddBinaryData("image", System.IO.File.ReadAllBytes(path), System.IO.Path.GetFileName(path));
			form.AddField("caption", string.IsNullOrEmpty(metadata) ? caption : caption + "\n" + metadata);
			FB.API("/me/photos", HttpMethod.POST, (result) =>
			{
				Report(callback, new SocialResult(ErrorOf(result)));
			}, form);
		}

		/// <summary>
		/// The link the app was opened with; a start without one is a failure with data null.
		/// </summary>
		public void GetLink(SocialCallbackWithResultDelegate<LinkData> callback)
		{
			if (!FB.IsInitialized)
			{
				Report(callback, new SocialResultWithData<LinkData>("Facebook is not initialized"));
				return;
			}

			FB.GetAppLink((result) =>
			{
				string error = ErrorOf(result);
				if (error != null)
				{
					Report(callback, new SocialResultWithData<LinkData>(error));
					return;
				}

				string url = !string.IsNullOrEmpty(result.TargetUrl) ? result.TargetUrl : result.Url;
				LinkData link = LinkData.FromUrl(url);
				Report(callback, link != null
					? new SocialResultWithData<LinkData>(null, link)
					: new SocialResultWithData<LinkData>("No application link"));
			});
		}

		#region Graph answers
		static string ErrorOf(IResult result)
		{
			if (result == null)
				return "No answer";
			if (!string.IsNullOrEmpty(result.Error))
				return result.Error;
			if (result.Cancelled)
				return "Cancelled";
			return null;
		}

		/// <summary>
		/// The "data" array of a Graph answer, as its objects.
		/// </summary>
		static IEnumerable<Dictionary<string, object>> DataList(IDictionary<string, object> answer)
		{
			object data;
			if (answer == null || !answer.TryGetValue("data", out data))
				return Enumerable.Empty<Dictionary<string, object>>();

			List<object> list = data as List<object>;
			if (list == null)
				return Enumerable.Empty<Dictionary<string, object>>();
			return list.OfType<Dictionary<string, object>>();
		}

		static string GetString(IDictionary<string, object> dict, string key)
		{
			object value;
			if (dict != null && dict.TryGetValue(key, out value) && value != null)
				return value.ToString();
			return null;
		}

		static Dictionary<string, object> GetObject(IDictionary<string, object> dict, string key)
		{
			object value;
			if (dict != null && dict.TryGetValue(key, out value))
				return value as Dictionary<string, object>;
			return null;
		}

		/// <summary>
		/// A user object with id, name, gender and picture. The picture counts only when it is the
		/// user's own, not Facebook's silhouette, so that the default avatar for the gender shows.
		/// </summary>
		static SocialUser ReadUser(IDictionary<string, object> entry)
		{
			string id = GetString(entry, "id");
			if (string.IsNullOrEmpty(id))
				return null;

			SocialUser user = new SocialUser();
			user.id = id;
			user.name = GetString(entry, "name");

			string gender = GetString(entry, "gender");
			if (gender == "male")
				user.gender = SocialManager.Gender.Male;
			else if (gender == "female")
				user.gender = SocialManager.Gender.Female;
			else
				user.gender = SocialManager.Gender.Unknown;

			Dictionary<string, object> picture = GetObject(GetObject(entry, "picture"), "data");
			if (picture != null)
			{
				object silhouette;
				bool isSilhouette = picture.TryGetValue("is_silhouette", out silhouette) && silhouette is bool && (bool)silhouette;
				if (!isSilhouette)
					user.avatarUrl = GetString(picture, "url");
			}
			return user;
		}

		static SocialNotification ReadNotification(IDictionary<string, object> entry)
		{
			string id = GetString(entry, "id");
			if (string.IsNullOrEmpty(id))
				return null;

			SocialNotification notification = new SocialNotification();
			notification.id = id;

			Dictionary<string, object> from = GetObject(entry, "from");
			notification.from = GetString(from, "name");
			notification.fromId = GetString(from, "id");
			notification.toId = GetString(GetObject(entry, "to"), "id");

			notification.type = SocialNotification.Type.Unknown;
			string data = GetString(entry, "data");
			if (!string.IsNullOrEmpty(data))
			{
				int separator = data.IndexOf(dataSeparator);
				string type = separator >= 0 ? data.Substring(0, separator) : data;
				notification.item = separator >= 0 ? data.Substring(separator + 1) : null;

				SocialNotification.Type parsed;
				if (Enum.TryParse(type, out parsed) && Enum.IsDefined(typeof(SocialNotification.Type), parsed))
					notification.type = parsed;
			}
			return notification;
		}
		#endregion

		static void Report<T>(SocialCallbackWithResultDelegate<T> callback, SocialResultWithData<T> result)
		{
			if (callback != null)
				callback(result);
		}

		static void Report(SocialCallback callback, SocialResult result)
		{
			if (callback != null)
				callback(result);
		}
	}
}
