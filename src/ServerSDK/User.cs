/*
 * Keeps a single static login session with the server, keyed by a Facebook id and token, and sends
 * the authenticated user and score calls through it. BasicAuthRequest is the gate for every
 * authenticated call. When logged in, it appends auth fields and sends through SDK.Request.
 * Otherwise it queues the request while a login is running, starts a login from stored
 * credentials, or fails the callback with NotLoggedIn. The callback of Login empties the queue,
 * replaying each request on success or failing each one on error. The response classes turn the
 * decoded JSON into typed fields in LoadResponse.
 */
using System.Collections.Generic;

using BestHTTP;
using BestHTTP.JSON;

using ServerSDK.JSON;

namespace ServerSDK {
	public static class User {
		/// <summary>
		/// Set from the "created" flag of the last successful login and left unchanged by failed
		/// ones.
		/// </summary>
		public static bool IsNew { get; private set; }

		/// <summary>
		/// BasicAuthRequest reads this state to choose between queueing, starting a login or
		/// failing at once; SessionExpired is set only through SetSessionExpired.
		/// </summary>
		private enum LoginState {
			NotLoggedIn,
			LoggingIn,
			LoggedIn,
			LoginError,
			SessionExpired,
			InvalidCredentials
		}
		private static LoginState loginState = LoginState.NotLoggedIn;

		/// <summary>
		/// All three strings must be non-empty and the state must be LoggedIn, so clearing the
		/// token or marking the session expired is enough to make this false.
		/// </summary>
		public static bool IsLoggedIn {
			get {
				return !string.IsNullOrEmpty(facebookID) &&
				       !string.IsNullOrEmpty(facebookToken) &&
				       !string.IsNullOrEmpty(sessionToken) &&
					   loginState == LoginState.LoggedIn;
			}
		}

		// Always kept at login
		private static string facebookID = null;
		/// <summary>
		/// Login writes both credentials before the server answers, and they are kept after a
		/// failed login, so a later request can retry with them.
		/// </summary>
		private static string facebookToken = null;

		// Valid only through session
		private static string sessionToken = null;
		
		/// <summary>
		/// Holds a request without its response type so the queue can replay or fail requests of
		/// mixed types.
		/// </summary>
		private abstract class DelayedRequestBase {
			public string resource;
			public BestHTTP.HTTPMethods method;
			public RequestData data;

			public abstract void StartRequest();
			public abstract void CallError();

			public DelayedRequestBase(string resource, HTTPMethods method, RequestData data) {
				this.resource = resource;
				this.method = method;
				this.data = data;
			}
		}

		private class DelayedRequest<T> : DelayedRequestBase where T: IResponseData, new () {
			public ResponseDelegate<T> callback;

			public DelayedRequest(string resource, HTTPMethods method, RequestData data, ResponseDelegate<T> callback) : base(resource, method, data) {
				this.callback = callback;
			}

			/// <summary>
			/// Builds a fresh T and marks it with NotLoggedIn, so the caller gets an error response
			/// instead of no callback at all.
			/// </summary>
			public override void CallError() {
				if (callback != null) {
					var result = new T();
					result.InitializeWithError(Error.NotLoggedIn);
					callback(result);
				}
			}

			/// <summary>
			/// Re-enters BasicAuthRequest, so the request goes straight out only if the state is
			/// LoggedIn at that moment.
			/// </summary>
			public override void StartRequest() {
				User.BasicAuthRequest(resource, method, data, callback);
			}
		}

		/// <summary>
		/// Requests waiting for a login to finish; each Login response empties it.
		/// </summary>
		private static List<DelayedRequestBase> requestQueue = new List<DelayedRequestBase>();

		public static void BasicAuthRequest<T>(string resource, BestHTTP.HTTPMethods method, RequestData data, ResponseDelegate<T> callback = null) where T : IResponseData, new() {
			// When not logged in and the callback is null, the request is dropped: nothing is
			// queued and no login starts.
			if (!IsLoggedIn) {
				if (callback != null) {
					var delayedRequest = new DelayedRequest<T>(resource, method, data, callback);
					
					if (loginState == LoginState.LoggingIn) {
						// We are logging in. The request can be added to the queue.
						requestQueue.Add(delayedRequest);
					} else if (!string.IsNullOrEmpty(facebookID) && !string.IsNullOrEmpty(facebookToken) && loginState != LoginState.InvalidCredentials) {
						// We have credentials but we are "not logged in" (ie. our session is expired or we haven't logged in yet).
						// Queue up this request, and start a login request. When logged in,
						// it will go through and attempt to do all the queued requests, again.
						requestQueue.Add(delayedRequest);
						// This call sets the state to LoggingIn, so requests made before its
						// response take the first branch and share this one login.
						Login(facebookID, facebookToken);
					} else {
						// We don't have any credentials yet (from before)
						// or we had invalid credentials.
						delayedRequest.CallError();
					}
				}
			} else {
				// LoginFields and BasicAuthFields read the static fields when their BuildJSON
				// runs, not when they are added here.
				data.additionalEntries.Add(new BasicAuthFields());
				SDK.Request<T>(
					resource,
					method,
					data,
					callback
				);
			}
		}

		/// <summary>
		/// Credentials and token are kept, so the next BasicAuthRequest queues itself and logs in
		/// again with the stored credentials.
		/// </summary>
		internal static void SetSessionExpired() {
			loginState = LoginState.SessionExpired;
		}

		public static void Login(string facebookID, string facebookToken, ResponseDelegate<ResponseData> callback = null) {
			// Set before sending, so calls made while the login is in flight are queued and do not
			// start another login.
			loginState = LoginState.LoggingIn;
			User.facebookID = facebookID;
			User.facebookToken = facebookToken;

			var data = new RequestData();
			data.additionalEntries.Add(new LoginFields());
			SDK.Request<ResponseData>(
				"/user/login",
				HTTPMethods.Post,
				data,
				(response) => {
					// The queue is copied and cleared before replaying, because StartRequest calls
					// BasicAuthRequest, which may add to requestQueue while the copy is being
					// walked.
					var requests = new List<DelayedRequestBase>(requestQueue);
					requestQueue.Clear();

					if (response.errorCode == Error.None) {
						// The response must hold a string "token" and a bool "created"; a missing
						// key or another type throws here.
						var responseData = BestHTTP.JSON.Json.Decode(response.decodedData) as Dictionary<string, object>;
						sessionToken = (string)responseData["token"];
						IsNew = (bool)responseData["created"];
						// Set before the replay, so replayed requests pass IsLoggedIn and go
						// straight to SDK.Request.
						loginState = LoginState.LoggedIn;

						foreach (var req in requests)
							req.StartRequest();
					} else {
						UnityEngine.Debug.LogErrorFormat("Not logged in, error {0}", response.ErrorCode);
						// A CredentialsError makes later requests fail at once without retrying;
						// any other error leaves a retry login possible on the next request.
						loginState = response.errorCode == Error.CredentialsError ? LoginState.InvalidCredentials : LoginState.LoginError;
						foreach (var req in requests)
							req.CallError();
					}

					// Runs only after every queued request has been started or failed.
					if (callback != null) {
						callback(response);
					}
				}
			);
		}
		
		private class LoginFields : IJSONBuildable {
			public void BuildJSON(JSONBuilder builder) {
				builder.WriteKeyValue("fb_id", facebookID);
				builder.WriteKeyValue("fb_token", facebookToken);
			}
		}

		private class BasicAuthFields : IJSONBuildable {
			public void BuildJSON(JSONBuilder builder) {
				builder.WriteKeyValue("auth", "basic");
				builder.WriteKeyValue("fb_id", facebookID);
				builder.WriteKeyValue("token", sessionToken);
			}
		}

		/// <summary>
		/// Goes through BasicAuthRequest, so it may start a login first. The token is cleared on
		/// any response, which makes IsLoggedIn false while the state stays LoggedIn; the next
		/// request then logs in again with the stored credentials.
		/// </summary>
		public static void Logout(ResponseDelegate<ResponseData> callback = null) {
			var requestData = new RequestData();
			BasicAuthRequest<ResponseData>(
				"/user/logout",
				HTTPMethods.Post,
				requestData,
				(response) => {
					// Invalidate token so session is logged out
					sessionToken = null;
					if (callback != null) {
						callback(response);
					}
				}
			);
		}
		
		/// <summary>
		/// A null island or friends list is left out of the JSON, so the PATCH sends only the
		/// fields that were given.
		/// </summary>
		private class UpdateUserRequest : RequestData {
			public IEnumerable<string> friends;
			public string island;

			public UpdateUserRequest(string island, IEnumerable<string> friends) {
				this.island = island;
				this.friends = friends;
			}

			public override void BuildJSON(JSONBuilder builder) {
				if (island != null)
					builder.WriteKeyValue("island", island);
				if (friends != null) {
					builder.WriteKey("friends").BeginArray();
					foreach (var friend in friends)
						builder.WriteValue(friend);
					builder.EndArray();
				}
				base.BuildJSON(builder);
			}
		}

		public static void UpdateUserInfo(string island, IEnumerable<string> friends, ResponseDelegate<ResponseData> callback = null) {
			BasicAuthRequest<ResponseData>(
				"/user",
				HTTPMethods.Patch,
				new UpdateUserRequest(island, friends),
				callback
			);
		}

		public class Score {
			public string island;
			public string game;
			public int score;

			public Score(string island, string game, int score) {
				this.island = island;
				this.game = game;
				this.score = score;
			}
		}

		public class SendScoresResponse : ResponseBase {
			public int UpdatedScores { get; private set; }
			public int InsertedScores {	get; private set; }
			public int TotalModifiedScores {
				get {
					return UpdatedScores + InsertedScores;
				}
			}

			public SendScoresResponse() {}

			/// <summary>
			/// Convert.ToInt32 accepts any numeric type the JSON decoder produced for these counts.
			/// </summary>
			public override void LoadResponse() {
				var data = DecodedJSON;
				UpdatedScores = System.Convert.ToInt32(data["updated"]);
				InsertedScores = System.Convert.ToInt32(data["inserted"]);
			}
		}

		private class SetScoresRequest : RequestData {
			public List<Score> scores;

			public SetScoresRequest(List<Score> scores) {
				this.scores = scores;
			}

			/// <summary>
			/// scores must not be null; an empty list sends an empty "scores" array.
			/// </summary>
			public override void BuildJSON(JSONBuilder builder) {
				builder.WriteKey("scores").BeginArray();
				foreach (var score in scores) {
					builder.BeginObject()
						.WriteKeyValue("island", score.island)
						.WriteKeyValue("game", score.game)
						.WriteKeyValue("score", score.score)
						.EndObject();
				}
				builder.EndArray();
				base.BuildJSON(builder);
			}
		}

		/// <summary>
		/// Wraps the score in a one-element list, so it uses the same endpoint and response type as
		/// SendScores.
		/// </summary>
		public static void SendScore(Score score, ResponseDelegate<SendScoresResponse> callback = null) {
			SendScores(new List<Score>() { score }, callback);
		}

		public static void SendScores(List<Score> scores, ResponseDelegate<SendScoresResponse> callback = null) {
			BasicAuthRequest<SendScoresResponse>(
				"/user/scores",
				HTTPMethods.Put,
				new SetScoresRequest(scores),
				callback
			);
		}

		public class FriendScore {
			public string user;
			public int score;

			public FriendScore(string user, int score) {
				this.user = user;
				this.score = score;
			}
		}

		/// <summary>
		/// Adds the player's rank; ScoreFromDict returns this subtype only when the entry has a
		/// "rank" key.
		/// </summary>
		public class PlayerScore : FriendScore {
			public int rank;

			public PlayerScore(string user, int score, int rank) : base(user, score) {
				this.rank = rank;
			}
		}

		public class GetFriendsScoresResponse : ResponseBase {
			public string island;
			public string game;
			public List<FriendScore> scores;

			public GetFriendsScoresResponse() {}

			public override void LoadResponse() {
				var data = DecodedJSON;
				island = (string)data["island"];
				game = (string)data["game"];
				scores = new List<FriendScore>();
				// Each element of "scores" must be a dictionary; the cast in the foreach throws
				// otherwise.
				foreach (Dictionary<string, object> scoreEntry in data["scores"] as List<object>) {
					scores.Add(ScoreFromDict(scoreEntry));
				}
			}

			/// <summary>
			/// For example, {"user":"u","score":10,"rank":3} becomes a PlayerScore with rank 3,
			/// while the same entry without "rank" becomes a plain FriendScore.
			/// </summary>
			public static FriendScore ScoreFromDict(Dictionary<string, object> entry) {
				object rankData;
				if (entry.TryGetValue("rank", out rankData))
					return new PlayerScore(
						(string)entry["user"],
						System.Convert.ToInt32(entry["score"]),
						System.Convert.ToInt32(rankData)
					);

				return new FriendScore(
					(string)entry["user"],
					System.Convert.ToInt32(entry["score"])
				);
			}
		}

		private class GetFriendsScoresRequest : RequestData {
			public string island;
			public string game;
			public int limit;

			/// <summary>
			/// A null or empty island is only logged; the object is still built and the request is
			/// still sent.
			/// </summary>
			public GetFriendsScoresRequest(string island, int limit) {
				this.island = island;
				this.limit = limit;
				if (string.IsNullOrEmpty(island)) {
					UnityEngine.Debug.LogError("Missing island parameter!");
				}
			}

			public GetFriendsScoresRequest(string island, string game, int limit) : this(island, limit) {
				this.game = game;
			}

			public override void BuildJSON(JSONBuilder builder) {
				builder.WriteKeyValue("type", "friends")
					.WriteKeyValue("island", island);
				if (!string.IsNullOrEmpty(game)) {
					builder.WriteKeyValue("game", game);
				}
				// The default limit is -1, so "limit" is sent only when positive; 0 also leaves it
				// out.
				if (limit > 0) {
					builder.WriteKeyValue("limit", limit);
				}
				base.BuildJSON(builder);
			}
		}

		public static void GetFriendsScores(string island, ResponseDelegate<GetFriendsScoresResponse> callback, int limit = -1) {
			BasicAuthRequest<GetFriendsScoresResponse>(
				"/user/scores",
				HTTPMethods.Post,
				new GetFriendsScoresRequest(island, limit),
				callback
			);
		}

		/// <summary>
		/// Same as the overload above, plus an optional game filter that is left out when null or
		/// empty.
		/// </summary>
		public static void GetFriendsScores(string island, string game, ResponseDelegate<GetFriendsScoresResponse> callback, int limit = -1) {
			BasicAuthRequest<GetFriendsScoresResponse>(
				"/user/scores",
				HTTPMethods.Post,
				new GetFriendsScoresRequest(island, game, limit),
				callback
			);
		}

		public class KingScores {
			public int totalPlayers;
			public List<FriendScore> scores = new List<FriendScore>();

			public KingScores() {}
		}

		public class GetKingScoresResponse : ResponseBase {
			public Dictionary<string, KingScores> kings;

			public GetKingScoresResponse() {}

			public override void LoadResponse() {
				var data = DecodedJSON;
				kings = new Dictionary<string, KingScores>();

				// "scores" is an object keyed by island; each value holds a "players" count and a
				// "scores" list that is parsed like friend scores.
				foreach (var pair in data["scores"] as Dictionary<string, object>) {
					var island = pair.Key;
					var kingsData = pair.Value as Dictionary<string, object>;
					var kingsEntry = new KingScores();
					kingsEntry.totalPlayers = System.Convert.ToInt32(kingsData["players"]);

					foreach (Dictionary<string, object> scoreEntry in kingsData["scores"] as List<object>) {
						kingsEntry.scores.Add(GetFriendsScoresResponse.ScoreFromDict(scoreEntry));
					}

					kings.Add(island, kingsEntry);
				}
			}
		}

		private class GetKingScoresRequest : RequestData {
			List<string> islands;

			public GetKingScoresRequest(List<string> islands) {
				this.islands = islands;
			}

			/// <summary>
			/// Unlike the other requests, the base fields are written first. "islands" is left out
			/// when null or empty.
			/// </summary>
			public override void BuildJSON(JSONBuilder builder) {
				base.BuildJSON(builder);
				if (islands != null && islands.Count > 0) {
					builder.WriteKey("islands").BeginArray();
					foreach (var island in islands) {
						builder.WriteValue(island);
					}
					builder.EndArray();
				}
			}
		}

		public static void GetKingsScores(ResponseDelegate<GetKingScoresResponse> callback, List<string> islands = null) {
			BasicAuthRequest<GetKingScoresResponse>(
				"/user/king",
				HTTPMethods.Post,
				new GetKingScoresRequest(islands),
				callback
			);
		}

		public class GetUsersScoresResponse : ResponseBase {
			public Dictionary<string, Dictionary<string, int>> scores;

			public GetUsersScoresResponse() {}

			/// <summary>
			/// Builds a map from user "_id" to a map of game to score. Entries that are not
			/// dictionaries are skipped, and a repeated game for one user keeps its last score.
			/// </summary>
			public override void LoadResponse() {
				var response = DecodedJSON;
				scores = new Dictionary<string, Dictionary<string, int>>();

				foreach (var userEntry in response["scores"] as List<object>) {
					var userDict = userEntry as Dictionary<string, object>;
					if (userDict != null) {
						var userID = (string)userDict["_id"];
						var scoreList = (List<object>)userDict["scores"];

						var userScores = new Dictionary<string, int>();

						foreach (var score in scoreList) {
							var scoreDict = score as Dictionary<string, object>;
							if (scoreDict != null) {
								userScores[(string)scoreDict["game"]] = System.Convert.ToInt32(scoreDict["score"]);
							}
						}

						scores[userID] = userScores;
					}
				}
			}
		}

		/// <summary>
		/// Reuses GetKingScoresRequest only to send the optional "islands" array to this endpoint.
		/// </summary>
		public static void GetUserScores(List<string> islands, ResponseDelegate<GetUsersScoresResponse> callback) {
			BasicAuthRequest<GetUsersScoresResponse>(
				"/user/sync/scores",
				HTTPMethods.Post,
				new GetKingScoresRequest(islands),
				callback
			);
		}
	}
}
