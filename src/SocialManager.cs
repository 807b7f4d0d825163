/*
 * Connects the game to a social network module and to the game's score server, and keeps the
 * social state that results: friends, notifications, friend leaderboards per game, king
 * leaderboards per island and the player's king status. Startup runs from OnAwake through
 * OnSocialInit and OnSocialLogin to LoginToOurServer, which then uploads unsent high scores and
 * fetches king scores. Friends, Scores, Notifications and KingsScores are loaded lazily from a
 * versioned cache by their getters and rewritten whole by their setters, so an edit made in place
 * is saved only when the collection is assigned back.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Managers;
using ServerSDK;
using Managers.Serialization;
using ModuleSwitch;
using UnityEngine;

#region Facebook Namespaces
using Facebook;
using Facebook.Unity;
using Facebook.Unity.Example;
#endregion

/// <summary>
/// Reached through Instance, which loads saved state and prepares the weak-field cache before
/// returning. OnAwake must then run to create and initialize socialModule, because most methods
/// here call socialModule without checking it for null.
/// </summary>
public class SocialManager : CloudManager
{
    #region Structures
    /// <summary>
    /// King status of the current player on one island, kept in kingStats and saved both locally
    /// and to the cloud. LoadKingScores sets isKing and kingSince when the player reaches first
    /// place, refreshes lastKingValidation on each response that still shows the player first, and
    /// clears isKing otherwise. lastRewardCollected is not written anywhere in this class.
    /// </summary>
    [Serializable]
    public class KingStats
    {
        public DateTime kingSince;
        public DateTime lastKingValidation;
        public DateTime lastRewardCollected;
        public bool isKing = false;
    }

    /// <summary>
    /// Friend leaderboard for one game, stored in Scores under the island name and then the game
    /// name.
    /// </summary>
    [Serializable]
    public class GameScores
    {
        public DateTime lastSynchronization;
        public List<Score> scores = new List<Score>();

        /// <summary>
        /// The construction time doubles as the sync time. A GameScores or KingScores built from a
        /// server response is stamped with the current UTC time, and GetGameScores and
        /// ShouldSyncKingScore measure the age of the cache from that stamp.
        /// </summary>
        public GameScores()
        {
            lastSynchronization = System.DateTime.UtcNow;
        }
    }

    [Serializable]
    public class KingScores : GameScores
    {
        /// <summary>
        /// Player count reported by the server for the island. FilterKingScores lowers it by the
        /// number of non-friend entries it removes, so it counts only the players that remain
        /// visible.
        /// </summary>
        public int totalPlayers;
    }

    /// <summary>
    /// One leaderboard entry. Only userId, score and rank are serialized. Because user is
    /// [NonSerialized], the OnAfterDeserialize methods relink it from Friends or CurrentUser after
    /// loading, and entries left without a user are removed by the filters.
    /// </summary>
    [Serializable]
    public class Score
    {
        public string userId;
        [NonSerialized]
        public SocialUser user;
        public int score;
        /// <summary>
        /// The value -1 stays when the source supplied no rank, as with a plain FriendScore or the
        /// SocialUser constructor.
        /// </summary>
        public int rank = -1;

        public Score()
        {
        }

        public Score(ServerSDK.User.FriendScore score)
        {
            this.userId = score.user;
            this.score = score.score;

            // Only a PlayerScore carries a rank, so the as-cast decides whether the server rank is
            // copied or rank keeps -1.
            ServerSDK.User.PlayerScore playerScore = score as ServerSDK.User.PlayerScore;
            if (playerScore != null)
                this.rank = playerScore.rank;
        }

        public Score(SocialUser user, int score)
        {
            this.userId = user.id;
            this.user = user;
            this.score = score;
        }
    }
    #endregion

    #region Enums
    public enum Gender
    {
        Male, Female, Unknown
    }

    public enum LoginStatus
    {
        Online, Offline, NotLoggedIn
    }
    #endregion

    #region Events
    /// <summary>
    /// Callback signatures for the loaders. On failure LoadFriendsScores and LoadKingScores pass
    /// null data together with the error code, and the friends and notification loaders pass the
    /// module's error string, which OnSocialLogin treats as success when it is null.
    /// </summary>
    public delegate void FriendsGameScoresLoadedDelegate(List<Score> scores, Error error);
    public delegate void FriendsLoadedDelegate(string error);
    public delegate void FriendsScoresLoadedDelegate(GameScores scores, Error error);
    public delegate void KingScoresLoadedDelegate(Dictionary<string, KingScores> scores, Error error);
    public delegate void KingScoresUpdated(List<string> islands);
    public delegate void NotificationsLoaded(string error);
    public delegate void PlayerScoresSynchronized(List<string> islands);
    #endregion

    #region Fields

    #region Settings
    /// <summary>
    /// The delays are compared against elapsed seconds (TotalSeconds and TimeSpan.FromSeconds). In
    /// this declaration only friendsScoreDownloadDelay starts at 3600; fbNotificationsDownloadDelay
    /// starts at 0 until Deserialize reads a value.
    /// </summary>
    [Time, ManagerSerializableField]
    float fbNotificationsDownloadDelay, friendsScoreDownloadDelay = 3600;
    [ManagerSerializableField, Time]
    float kingsScoreDownloadDelay = 3600;
    /// <summary>
    /// Parameters of the tiered king reward; GetKingRewardValue shows how the two per-friend rates,
    /// the change point and the cap combine.
    /// </summary>
    [ManagerSerializableField]
    float perFriendKingReward, perFriendKingReward2;
    [ManagerSerializableField]
    int perFriendKingRewardChange;
    /// <summary>
    /// fbConnectReward is the gold granted once, when the server reports a newly created account.
    /// inviteReward is only exposed through InviteReward.
    /// </summary>
    [ManagerSerializableField]
    int maxKingReward, fbConnectReward, inviteReward;
    [ManagerSerializableField]
    string inviteImageURL;
    #endregion

    #region State
    /// <summary>
    /// Once true, LoginToOurServer grants no further connect gold. It is written to both the local
    /// save and the cloud, so the guard also holds across devices that share cloud data.
    /// </summary>
    [ManagerLoadableField, CloudField]
    bool claimedFBConnectedReward;

    /// <summary>
    /// The number given to ManagerWeakField matches the _version that the property writes and
    /// requires: 2 here, 4 for scores and 2 for kingsScores. A cached copy with any other version
    /// is discarded and replaced by an empty collection.
    /// </summary>
    [ManagerWeakField(2)]
    Dictionary<string, SocialUser> friends = new Dictionary<string, SocialUser>();
    /// <summary>
    /// Maps a friend id to the UTC time a life was last sent to that friend. LifeSent compares only
    /// the calendar day of this value.
    /// </summary>
    [ManagerLoadableField]
    Dictionary<string, DateTime> sentLifes = new Dictionary<string, DateTime>();
    /// <summary>
    /// Maps island name to game name to leaderboard. Read it through Scores, because this field is
    /// null after ClearWeakFields until the getter reloads it.
    /// </summary>
    [ManagerWeakField(4)]
    Dictionary<string, Dictionary<string, GameScores>> scores = new Dictionary<string, Dictionary<string, GameScores>>();
    [ManagerWeakField]
    List<SocialNotification> notifications = new List<SocialNotification>();
    
    /// <summary>
    /// Maps island name to king leaderboard. Read it through KingsScores for the same lazy-loading
    /// reason as scores.
    /// </summary>
    [ManagerWeakField(2)]
    Dictionary<string, KingScores> kingsScores = new Dictionary<string, KingScores>();
    [ManagerLoadableField, CloudField]
    Dictionary<string, KingStats> kingStats = new Dictionary<string, KingStats>();
    /// <summary>
    /// Saved locally and set to null on logout or when no social session exists. InnerFilterScores,
    /// LoadFriendsScores and LoadKingScores read CurrentUser.id without a null check, so they
    /// require a logged-in user.
    /// </summary>
    [ManagerLoadableField]
    public SocialUser CurrentUser;
    #endregion

    #region Temporary
    /// <summary>
    /// Callback that ends the login chain in OnSocialLogin or LoginToOurServer. Login and
    /// OnSocialInit replace it, and every version clears IsLoginInProgress.
    /// </summary>
    SocialCallbackWithResultDelegate<bool> socialLoginDelegate;

    /// <summary>
    /// Created in OnAwake and null before that; it is a FacebookModule unless one was already set.
    /// </summary>
    ISocialModule socialModule;
    #endregion
    #endregion

    public SocialManager()
    {
        // IsLoginInProgress starts true, so callers see a pending login until OnSocialInit finds
        // no session or the login delegate runs.
        WasInvited = false;
        CurrentLoginStatus = LoginStatus.NotLoggedIn;
        IsLoginInProgress = true;
        IsKingScoresDownloading = false;
        IsScoreSyncInProgress = false;
        socialLoginDelegate = (result) =>
            {
                IsLoginInProgress = false;
            };
    }

    #region Properties
    #region Serialization
    /// <summary>
    /// Reads the tunable settings. Each field is optional, so a setting missing from the data keeps
    /// its field initializer value. Every EnterField that succeeds is matched by an ExitField to
    /// keep the reader positioned correctly.
    /// </summary>
    public override void Deserialize(Managers.Serialization.Deserializer deserializer)
    {
        if (deserializer.EnterField("fbNotificationsDownloadDelay"))
        {
            deserializer.Read(out fbNotificationsDownloadDelay);
            deserializer.ExitField();
        }
        if (deserializer.EnterField("friendsScoreDownloadDelay"))
        {
            deserializer.Read(out friendsScoreDownloadDelay);
            deserializer.ExitField();
        }
        if (deserializer.EnterField("kingsScoreDownloadDelay"))
        {
            deserializer.Read(out kingsScoreDownloadDelay);
            deserializer.ExitField();
        }
        if (deserializer.EnterField("perFriendKingReward"))
        {
            deserializer.Read(out perFriendKingReward);
            deserializer.ExitField();
        }
        if (deserializer.EnterField("perFriendKingReward2"))
        {
            deserializer.Read(out perFriendKingReward2);
            deserializer.ExitField();
        }
        if (deserializer.EnterField("perFriendKingRewardChange"))
        {
            deserializer.Read(out perFriendKingRewardChange);
            deserializer.ExitField();
        }
        if (deserializer.EnterField("maxKingReward"))
        {
            deserializer.Read(out maxKingReward);
            deserializer.ExitField();
        }
        if (deserializer.EnterField("fbConnectReward"))
        {
            deserializer.Read(out fbConnectReward);
            deserializer.ExitField();
        }
        if (deserializer.EnterField("inviteReward"))
        {
            deserializer.Read(out inviteReward);
            deserializer.ExitField();
        }
        if (deserializer.EnterField("inviteImageURL"))
        {
            deserializer.Read(out inviteImageURL);
            deserializer.ExitField();
        }
    }

    /// <summary>
    /// Writes the local save: sentLifes, kingStats, the reward flag and CurrentUser. Null
    /// collections and a null CurrentUser are skipped, and DeserializeData reads back the same
    /// field names, so the names must stay identical in both methods.
    /// </summary>
    public override void SerializeData(Managers.Serialization.Serializer serializer)
    {
        if (sentLifes != null)
        {
            serializer.WriteStartField("sentLifes");
            serializer.WriteStartDictionary(sentLifes.Count);
            foreach (var pair in sentLifes)
            {
                serializer.WriteStartDictionaryEntry();

                serializer.WriteStartDictionaryKey();
                serializer.Write(pair.Key);
                serializer.WriteEndDictionaryKey();

                serializer.WriteStartDictionaryValue();
                serializer.Write(pair.Value);
                serializer.WriteEndDictionaryValue();

                serializer.WriteEndDictionaryEntry();
            }
            serializer.WriteEndDictionary();
            serializer.WriteEndField();
        }
        if (kingStats != null)
        {
            serializer.WriteStartField("kingStats");
            serializer.WriteStartDictionary(kingStats.Count);
            foreach (var pair in kingStats)
            {
                serializer.WriteStartDictionaryEntry();

                serializer.WriteStartDictionaryKey();
                serializer.Write(pair.Key);
                serializer.WriteEndDictionaryKey();

                serializer.WriteStartDictionaryValue();
                serializer.Write(pair.Value);
                serializer.WriteEndDictionaryValue();

                serializer.WriteEndDictionaryEntry();
            }
            serializer.WriteEndDictionary();
            serializer.WriteEndField();
        }
        serializer.WriteStartField("claimedFBConnectedReward");
        serializer.Write(claimedFBConnectedReward);
        serializer.WriteEndField();

        if (CurrentUser != null)
        {
            serializer.WriteStartField("CurrentUser");
            serializer.Write(CurrentUser);
            serializer.WriteEndField();
        }
    }

    /// <summary>
    /// Loaded entries are merged into the existing dictionaries instead of replacing them, so a key
    /// absent from the data keeps its in-memory value. The loop runs as many times as
    /// EnterDictionary reports, and an entry without a key or value is skipped.
    /// </summary>
    public override void DeserializeData(Managers.Serialization.Deserializer deserializer)
    {
        if (deserializer.EnterField("sentLifes"))
        {
            int count = deserializer.EnterDictionary();
            if (sentLifes == null)
                sentLifes = new Dictionary<string, DateTime>();

            for (int i = 0; i < count; ++i)
            {
                if (deserializer.EnterDictionaryEntry())
                {
                    if (deserializer.EnterDictionaryKey())
                    {
                        string temp_String;
                        deserializer.Read(out temp_String);
                        deserializer.ExitDictionaryKey();

                        if (deserializer.EnterDictionaryValue())
                        {
                            System.DateTime temp_DateTime;
                            sentLifes.TryGetValue(temp_String, out temp_DateTime);
                            deserializer.Read(out temp_DateTime);
                            deserializer.ExitDictionaryValue();
                            sentLifes[temp_String] = temp_DateTime;
                        }

                    }
                    deserializer.ExitDictionaryEntry();
                }
            }
            deserializer.ExitDictionary();
            deserializer.ExitField();
        }
        if (deserializer.EnterField("kingStats"))
        {
            int count = deserializer.EnterDictionary();
            if (kingStats == null)
                kingStats = new Dictionary<string, KingStats>();

            for (int i = 0; i < count; ++i)
            {
                if (deserializer.EnterDictionaryEntry())
                {
                    if (deserializer.EnterDictionaryKey())
                    {
                        string temp_String;
                        deserializer.Read(out temp_String);
                        deserializer.ExitDictionaryKey();

                        if (deserializer.EnterDictionaryValue())
                        {
                            KingStats temp_KingStats;
                            kingStats.TryGetValue(temp_String, out temp_KingStats);
                            deserializer.Read(out temp_KingStats);
                            deserializer.ExitDictionaryValue();
                            kingStats[temp_String] = temp_KingStats;
                        }

                    }
                    deserializer.ExitDictionaryEntry();
                }
            }
            deserializer.ExitDictionary();
            deserializer.ExitField();
        }
        if (deserializer.EnterField("claimedFBConnectedReward"))
        {
            deserializer.Read(out claimedFBConnectedReward);
            deserializer.ExitField();
        }
        if (deserializer.EnterField("CurrentUser"))
        {
            deserializer.Read(out CurrentUser);
            deserializer.ExitField();
        }
    }

    /// <summary>
    /// The cloud copy holds only kingStats and the reward flag; sentLifes and CurrentUser stay on
    /// the device.
    /// </summary>
    public override void SerializeCloud(Managers.Serialization.Serializer serializer)
    {
        if (kingStats != null)
        {
            serializer.WriteStartField("kingStats");
            serializer.WriteStartDictionary(kingStats.Count);
            foreach (var pair in kingStats)
            {
                serializer.WriteStartDictionaryEntry();

                serializer.WriteStartDictionaryKey();
                serializer.Write(pair.Key);
                serializer.WriteEndDictionaryKey();

                serializer.WriteStartDictionaryValue();
                serializer.Write(pair.Value);
                serializer.WriteEndDictionaryValue();

                serializer.WriteEndDictionaryEntry();
            }
            serializer.WriteEndDictionary();
            serializer.WriteEndField();
        }
        serializer.WriteStartField("claimedFBConnectedReward");
        serializer.Write(claimedFBConnectedReward);
        serializer.WriteEndField();
    }

    /// <summary>
    /// Merges per island: for each island present in the cloud data, the cloud KingStats overwrites
    /// the local one, and islands absent from that data keep their local stats.
    /// </summary>
    public override void DeserializeCloud(Managers.Serialization.Deserializer deserializer)
    {
        if (deserializer.EnterField("kingStats"))
        {
            int count = deserializer.EnterDictionary();
            if (kingStats == null)
                kingStats = new Dictionary<string, KingStats>();

            for (int i = 0; i < count; ++i)
            {
                if (deserializer.EnterDictionaryEntry())
                {
                    if (deserializer.EnterDictionaryKey())
                    {
                        string temp_String;
                        deserializer.Read(out temp_String);
                        deserializer.ExitDictionaryKey();

                        if (deserializer.EnterDictionaryValue())
                        {
                            KingStats temp_KingStats;
                            kingStats.TryGetValue(temp_String, out temp_KingStats);
                            deserializer.Read(out temp_KingStats);
                            deserializer.ExitDictionaryValue();
                            kingStats[temp_String] = temp_KingStats;
                        }

                    }
                    deserializer.ExitDictionaryEntry();
                }
            }
            deserializer.ExitDictionary();
            deserializer.ExitField();
        }
        if (deserializer.EnterField("claimedFBConnectedReward"))
        {
            deserializer.Read(out claimedFBConnectedReward);
            deserializer.ExitField();
        }
    }

    /// <summary>
    /// The class has no description fields, so nothing is written or read, and
    /// CompareDescriptionFields always reports the two sides as equal (0).
    /// </summary>
    public override void WriteDescriptionFields(Managers.Serialization.Serializer serializer)
    {
    }

    public override void ReadDescriptionFields(Managers.Serialization.Deserializer deserializer)
    {
    }

    public override int CompareDescriptionFields(Managers.Serialization.Deserializer deserializer)
    {
        return 0;
    }
    #endregion

    #region Weak Properties
    public Dictionary<string, SocialUser> Friends
    {
        get
        {
            // Loads lazily only while the field is null, which happens after ClearWeakFields or
            // InitializeWeakFields. Once loaded, the same dictionary is returned until it is
            // cleared again.
            if (friends == null)
            {
                try
                {
                    using (Deserializer deserializer = CreateWeakFieldDeserializer("friends"))
                    {
                        friends = new Dictionary<string, SocialUser>();
                        // A null deserializer or a missing field gives an empty dictionary instead
                        // of an error.
                        if (deserializer != null && deserializer.EnterField("friends"))
                        {
                            int friendsVersion = -1;
                            if (deserializer.EnterField("_version"))
                            {
                                deserializer.Read(out friendsVersion);
                                deserializer.ExitField();
                            }
                            // A missing _version reads as -1 and, like any value other than 2,
                            // discards the cache. The getter then returns the empty dictionary
                            // created above.
                            if (friendsVersion != 2)
                            {
                                ClearWeakFieldCache("friends");
                                return friends;
                            }
                            int Friends_count = deserializer.EnterDictionary();
                            if (friends == null)
                                friends = new Dictionary<string, SocialUser>();

                            for (int i = 0; i < Friends_count; ++i)
                            {
                                if (deserializer.EnterDictionaryEntry())
                                {
                                    if (deserializer.EnterDictionaryKey())
                                    {
                                        string temp_String;
                                        deserializer.Read(out temp_String);
                                        deserializer.ExitDictionaryKey();

                                        if (deserializer.EnterDictionaryValue())
                                        {
                                            SocialUser temp_SocialUser;
                                            friends.TryGetValue(temp_String, out temp_SocialUser);
                                            deserializer.Read(out temp_SocialUser);
                                            deserializer.ExitDictionaryValue();
                                            friends[temp_String] = temp_SocialUser;
                                        }

                                    }
                                    deserializer.ExitDictionaryEntry();
                                }
                            }
                            deserializer.ExitDictionary();
                            deserializer.ExitField();
                            deserializer.Finish();
                        }
                    }
                }
                catch (System.IO.IOException)
                {
                    // On a read error the getter's result is returned if RestoreWeakFieldBackup
                    // succeeds. Otherwise the cache is cleared and the friends list starts empty.
                    if (RestoreWeakFieldBackup("friends"))
                        return Friends;

                    ClearWeakFieldCache("friends");
                    friends = new Dictionary<string, SocialUser>();
                }
            }

            return friends;
        }

        set
        {
            // Assigning null only drops the in-memory copy and writes nothing, so the next get
            // reloads from the cache. ClearWeakFields relies on this behavior.
            friends = value;

            if (value != null)
            {
                // Rewrites the whole collection with version 2, and FinishWeakFieldSerializer runs
                // only after the serializer is disposed. Editing the dictionary in place does not
                // persist it, so callers assign it back after changes.
                using (Serializer serializer = CreateWeakFieldSerializer("friends"))
                {
                    serializer.WriteStartField("friends");

                    serializer.WriteStartField("_version");
                    serializer.Write(2);
                    serializer.WriteEndField();

                    serializer.WriteStartDictionary(friends.Count);
                    foreach (var pair in friends)
                    {
                        serializer.WriteStartDictionaryEntry();

                        serializer.WriteStartDictionaryKey();
                        serializer.Write(pair.Key);
                        serializer.WriteEndDictionaryKey();

                        serializer.WriteStartDictionaryValue();
                        serializer.Write(pair.Value);
                        serializer.WriteEndDictionaryValue();

                        serializer.WriteEndDictionaryEntry();
                    }
                    serializer.WriteEndDictionary();

                    serializer.WriteEndField();

                    serializer.Finish();
                }
                FinishWeakFieldSerializer("friends");
            }
        }
    }

    public Dictionary<string, Dictionary<string, GameScores>> Scores
    {
        get
        {
            // Same lazy pattern as Friends, but the value is two-level: island name to game name
            // to GameScores. The required version here is 4.
            if (scores == null)
            {
                try
                {
                    using (Deserializer deserializer = CreateWeakFieldDeserializer("scores"))
                    {
                        scores = new Dictionary<string, Dictionary<string, GameScores>>();
                        if (deserializer != null && deserializer.EnterField("scores"))
                        {
                            int scoresVersion = -1;
                            if (deserializer.EnterField("_version"))
                            {
                                deserializer.Read(out scoresVersion);
                                deserializer.ExitField();
                            }
                            if (scoresVersion != 4)
                            {
                                ClearWeakFieldCache("scores");
                                return scores;
                            }
                            int scores_count = deserializer.EnterDictionary();
                            if (scores == null)
                                scores = new Dictionary<string, Dictionary<string, GameScores>>();

                            for (int i = 0; i < scores_count; ++i)
                            {
                                if (deserializer.EnterDictionaryEntry())
                                {
                                    if (deserializer.EnterDictionaryKey())
                                    {
                                        string temp_String;
                                        deserializer.Read(out temp_String);
                                        deserializer.ExitDictionaryKey();

                                        if (deserializer.EnterDictionaryValue())
                                        {
                                            Dictionary<string, GameScores> temp_DictionaryOfString_GameScores;
                                            scores.TryGetValue(temp_String, out temp_DictionaryOfString_GameScores);
                                            // Reads the inner dictionary, the games of one island.
                                            // The count it returns bounds the nested loop, and
                                            // ExitDictionary is called before ExitDictionaryValue.
                                            int temp_DictionaryOfString_GameScores_count = deserializer.EnterDictionary();
                                            if (temp_DictionaryOfString_GameScores == null)
                                                temp_DictionaryOfString_GameScores = new Dictionary<string, GameScores>();

                                            for (int i1 = 0; i1 < temp_DictionaryOfString_GameScores_count; ++i1)
                                            {
                                                if (deserializer.EnterDictionaryEntry())
                                                {
                                                    if (deserializer.EnterDictionaryKey())
                                                    {
                                                        string temp_String1;
                                                        deserializer.Read(out temp_String1);
                                                        deserializer.ExitDictionaryKey();

                                                        if (deserializer.EnterDictionaryValue())
                                                        {
                                                            GameScores temp_GameScores;
                                                            temp_DictionaryOfString_GameScores.TryGetValue(temp_String1, out temp_GameScores);
                                                            deserializer.Read(out temp_GameScores);
                                                            deserializer.ExitDictionaryValue();
                                                            temp_DictionaryOfString_GameScores[temp_String1] = temp_GameScores;
                                                        }

                                                    }
                                                    deserializer.ExitDictionaryEntry();
                                                }
                                            }
                                            deserializer.ExitDictionary();
                                            deserializer.ExitDictionaryValue();
                                            scores[temp_String] = temp_DictionaryOfString_GameScores;
                                        }

                                    }
                                    deserializer.ExitDictionaryEntry();
                                }
                            }
                            deserializer.ExitDictionary();
                            deserializer.ExitField();
                            deserializer.Finish();
                        }
                    }

                    // Serialized scores have no user references, so they are relinked to Friends
                    // and CurrentUser here. This call is skipped when a version mismatch makes the
                    // getter return early.
                    OnAfterDeserializeScores();

                }
                catch (System.IO.IOException)
                {
                    if (RestoreWeakFieldBackup("scores"))
                        return Scores;

                    ClearWeakFieldCache("scores");
                    scores = new Dictionary<string, Dictionary<string, GameScores>>();
                }
            }

            return scores;
        }

        set
        {
            scores = value;

            if (value != null)
            {
                // Writes both dictionary levels under version 4. Each inner dictionary sits inside
                // the value of its island entry.
                using (Serializer serializer = CreateWeakFieldSerializer("scores"))
                {
                    serializer.WriteStartField("scores");

                    serializer.WriteStartField("_version");
                    serializer.Write(4);
                    serializer.WriteEndField();

                    serializer.WriteStartDictionary(scores.Count);
                    foreach (var pair in scores)
                    {
                        serializer.WriteStartDictionaryEntry();

                        serializer.WriteStartDictionaryKey();
                        serializer.Write(pair.Key);
                        serializer.WriteEndDictionaryKey();

                        serializer.WriteStartDictionaryValue();
                        serializer.WriteStartDictionary(pair.Value.Count);
                        foreach (var pair1 in pair.Value)
                        {
                            serializer.WriteStartDictionaryEntry();

                            serializer.WriteStartDictionaryKey();
                            serializer.Write(pair1.Key);
                            serializer.WriteEndDictionaryKey();

                            serializer.WriteStartDictionaryValue();
                            serializer.Write(pair1.Value);
                            serializer.WriteEndDictionaryValue();

                            serializer.WriteEndDictionaryEntry();
                        }
                        serializer.WriteEndDictionary();
                        serializer.WriteEndDictionaryValue();

                        serializer.WriteEndDictionaryEntry();
                    }
                    serializer.WriteEndDictionary();

                    serializer.WriteEndField();

                    serializer.Finish();
                }
                FinishWeakFieldSerializer("scores");
            }
        }
    }

    public List<SocialNotification> Notifications
    {
        get
        {
            // Same lazy pattern, but with a plain list and no _version field, so any cached
            // notifications are accepted.
            if (notifications == null)
            {
                try
                {
                    using (Deserializer deserializer = CreateWeakFieldDeserializer("notifications"))
                    {
                        notifications = new List<SocialNotification>();
                        if (deserializer != null && deserializer.EnterField("notifications"))
                        {
                            // EnterContainer returns the element count. The list is cleared before
                            // filling, so entries are never duplicated on top of earlier ones.
                            int notification_count = deserializer.EnterContainer();
                            if (notifications == null)
                                notifications = new List<SocialNotification>(notification_count);
                            else
                                notifications.Clear();

                            for (int i = 0; i < notification_count; ++i)
                            {
                                if (deserializer.EnterElement())
                                {
                                    SocialNotification temp_SocialNotification = null;
                                    deserializer.Read(out temp_SocialNotification);
                                    notifications.Add(temp_SocialNotification);

                                    deserializer.ExitElement();
                                }
                            }
                            deserializer.ExitContainer();
                            deserializer.ExitField();
                            deserializer.Finish();
                        }
                    }
                }
                catch (System.IO.IOException)
                {
                    if (RestoreWeakFieldBackup("notifications"))
                        return Notifications;

                    ClearWeakFieldCache("notifications");
                    notifications = new List<SocialNotification>();
                }
            }

            return notifications;
        }

        set
        {
            // Assigning replaces the list and rewrites it whole. DeleteNotification reassigns the
            // list after removing an entry so the removal is saved.
            notifications = value;

            if (value != null)
            {
                using (Serializer serializer = CreateWeakFieldSerializer("notifications"))
                {
                    serializer.WriteStartField("notifications");

                    serializer.WriteStartContainer(notifications.Count);
                    foreach (SocialNotification notification in notifications)
                    {
                        serializer.WriteStartElement();
                        serializer.Write(notification);
                        serializer.WriteEndElement();
                    }
                    serializer.WriteEndContainer();

                    serializer.WriteEndField();

                    serializer.Finish();
                }
                FinishWeakFieldSerializer("notifications");
            }
        }
    }

    public Dictionary<string, KingScores> KingsScores
    {
        get
        {
            // Lazy load with version 2. OnAfterDeserializeKingsScores then relinks entry users,
            // just as Scores does for friend scores.
            if (kingsScores == null)
            {
                try
                {
                    using (Deserializer deserializer = CreateWeakFieldDeserializer("kingsScores"))
                    {
                        kingsScores = new Dictionary<string, KingScores>();
                        if (deserializer != null && deserializer.EnterField("kingsScores"))
                        {
                            int kingsScoresVersion = -1;
                            if (deserializer.EnterField("_version"))
                            {
                                deserializer.Read(out kingsScoresVersion);
                                deserializer.ExitField();
                            }
                            if (kingsScoresVersion != 2)
                            {
                                ClearWeakFieldCache("kingsScores");
                                return kingsScores;
                            }
                            int KingsScores_count = deserializer.EnterDictionary();
                            if (kingsScores == null)
                                kingsScores = new Dictionary<string, KingScores>();

                            for (int i = 0; i < KingsScores_count; ++i)
                            {
                                if (deserializer.EnterDictionaryEntry())
                                {
                                    if (deserializer.EnterDictionaryKey())
                                    {
                                        string temp_String;
                                        deserializer.Read(out temp_String);
                                        deserializer.ExitDictionaryKey();

                                        if (deserializer.EnterDictionaryValue())
                                        {
                                            KingScores temp_KingScores;
                                            kingsScores.TryGetValue(temp_String, out temp_KingScores);
                                            deserializer.Read(out temp_KingScores);
                                            deserializer.ExitDictionaryValue();
                                            kingsScores[temp_String] = temp_KingScores;
                                        }

                                    }
                                    deserializer.ExitDictionaryEntry();
                                }
                            }
                            deserializer.ExitDictionary();
                            deserializer.ExitField();
                            deserializer.Finish();
                        }
                    }

                    OnAfterDeserializeKingsScores();

                }
                catch (System.IO.IOException)
                {
                    if (RestoreWeakFieldBackup("kingsScores"))
                        return KingsScores;

                    ClearWeakFieldCache("kingsScores");
                    kingsScores = new Dictionary<string, KingScores>();
                }
            }

            return kingsScores;
        }

        set
        {
            kingsScores = value;

            if (value != null)
            {
                using (Serializer serializer = CreateWeakFieldSerializer("kingsScores"))
                {
                    serializer.WriteStartField("kingsScores");

                    serializer.WriteStartField("_version");
                    serializer.Write(2);
                    serializer.WriteEndField();

                    serializer.WriteStartDictionary(kingsScores.Count);
                    foreach (var pair in kingsScores)
                    {
                        serializer.WriteStartDictionaryEntry();

                        serializer.WriteStartDictionaryKey();
                        serializer.Write(pair.Key);
                        serializer.WriteEndDictionaryKey();

                        serializer.WriteStartDictionaryValue();
                        serializer.Write(pair.Value);
                        serializer.WriteEndDictionaryValue();

                        serializer.WriteEndDictionaryEntry();
                    }
                    serializer.WriteEndDictionary();

                    serializer.WriteEndField();

                    serializer.Finish();
                }
                FinishWeakFieldSerializer("kingsScores");
            }
        }
    }

    #endregion

    #region Weak Field Management
    public override void ClearWeakFields()
    {
        Friends = null;
        // Each setter receives null, which drops the in-memory copy but keeps the cache, so the
        // next access reloads from disk.
        Scores = null;
        Notifications = null;
        KingsScores = null;
    }

    public override void ClearWeakFieldsCache()
    {
        // Deletes the cached copies; Logout pairs this with ClearWeakFields so no data from the
        // old account survives in memory or on disk.
        ClearWeakFieldCache("friends");
        ClearWeakFieldCache("scores");
        ClearWeakFieldCache("notifications");
        ClearWeakFieldCache("kingsScores");
    }

    public override void InitializeWeakFields()
    {
        // Ensures the cache directory exists, writes the initial empty collections for any field
        // with no cached copy, and then drops all in-memory copies so every later read goes
        // through the lazy getters.
        Directory.CreateDirectory(Path.Combine(ManagerBase.SaveFilePath, "SocialManager"));
        if (!IsWeakFieldCached("friends"))
            Friends = friends;
        if (!IsWeakFieldCached("scores"))
            Scores = scores;
        if (!IsWeakFieldCached("notifications"))
            Notifications = notifications;
        if (!IsWeakFieldCached("kingsScores"))
            KingsScores = kingsScores;

        ClearWeakFields();
    }
    #endregion

    #region Direct accessors
    static object lockObject = new object();
    static SocialManager instance = null;
    /// <summary>
    /// Double-checked locking creates the single instance. It then runs Load, LoadData and
    /// InitializeWeakFields, in that order, before returning it.
    /// </summary>
    public static SocialManager Instance
    {
        get
        {
            if (instance == null)
            {
                lock (lockObject)
                {
                    if (instance == null)
                    {
                        instance = new SocialManager();
                        instance.Load();
                        instance.LoadData();
                        instance.InitializeWeakFields();
                    }
                }
            }
            return instance;
        }
    }

    public float NotificationsDownloadDelay
    {
        get { return fbNotificationsDownloadDelay; }
    }

    public bool ClaimedFBConnectReward
    {
        get { return claimedFBConnectedReward; }
    }

    public int FBConnectReward { get { return fbConnectReward; } }
    public int InviteReward { get { return inviteReward; } }

    /// <summary>
    /// Set to true only by GetApplicationLink when an invite link arrives, and reset only by the
    /// constructor.
    /// </summary>
    public bool WasInvited { get; private set; }
    public bool IsLoginInProgress { get; private set; }
    public bool IsKingScoresDownloading { get; private set; }
    public bool IsScoreSyncInProgress { get; private set; }

    /// <summary>
    /// Online after a successful server login. Offline after a failed server login, or after a
    /// failed profile fetch while a cached user exists. NotLoggedIn after logout or when the social
    /// module has no session.
    /// </summary>
    public LoginStatus CurrentLoginStatus { get; private set; }
    #endregion
    #endregion

    #region Events
    /// <summary>
    /// Raised only through CallOnPlayerScoreSynchronized.
    /// </summary>
    public event PlayerScoresSynchronized OnPlayerScoresSynchronized;

    /// <summary>
    /// Raised after each successful LoadKingScores with the island list that was requested, which
    /// is null when all islands were fetched.
    /// </summary>
    public event KingScoresUpdated OnKingScoresUpdated;
    #endregion

    #region Methods

    #region General
    public T GetSocialModule<T>() where T : class, ISocialModule
    {
        // Returns null when the module is not of type T or has not been created yet.
        return socialModule as T;
    }

    /// <summary>
    /// Returns null for an unknown id. Reading Friends may trigger a lazy load from the cache.
    /// </summary>
    public SocialUser GetFriend(string friendId)
    {
        SocialUser user;
        if (Friends.TryGetValue(friendId, out user))
        {
            return user;
        }
        return null;
    }

    public void Login(SocialCallbackWithResultDelegate<bool> loginDelegate = null)
    {
        IsLoginInProgress = true;
        // Wraps the caller's callback so it runs at the end of the whole chain: after the server
        // login when the profile loads, or directly when the profile or the social login fails.
        socialLoginDelegate = (result) =>
            {
                IsLoginInProgress = false;
                if (loginDelegate != null)
                    loginDelegate(result);
            };

        // Analytics are skipped when no analytics instance exists. Only this method and
        // LoginToOurServer make that check.
        if (GoogleAnalyticsV4.instance != null)
            GoogleAnalyticsV4.instance.LogEvent(new EventHitBuilder()
                                                .SetEventCategory(socialModule.SystemName)
                                                .SetEventAction("Login"));
        socialModule.Login(OnSocialLogin);
    }

    public void LoadFriends(FriendsLoadedDelegate callback = null)
    {
        // On success the whole friend set is replaced by the response, so friends missing from it
        // are dropped, and the assignment saves the new set to the cache.
        socialModule.LoadFriends((result) =>
        {
            if (result.IsSuccess)
            {
                Dictionary<string, SocialUser> newFriends = new Dictionary<string, SocialUser>();
                foreach (SocialUser friend in result.data)
                {
                    // Ids are expected to be unique; Dictionary.Add throws on a repeated id.
                    newFriends.Add(friend.id, friend);
                }

                Friends = newFriends;
            }

            if (callback != null)
                callback(result.error);
        });
    }

    public void LoadNotifications(NotificationsLoaded callback = null)
    {
        socialModule.LoadNotifications((result) =>
        {
            if (result.IsSuccess)
            {
                // The server list replaces the local one. An achievement is unlocked when any
                // notification has the Send type.
                Notifications = result.data;
                if (result.data.FirstOrDefault(n => n.type == SocialNotification.Type.Send) != null)
                {
                    OnlineAchievements.Instance.UnlockAchievement(16);
                }
            }
            else
            {
                Debug.LogErrorFormat("Error getting notifications: {0}", result.error);
            }

            if (callback != null)
                callback(result.error);
        });
    }
    #endregion

    #region Notifications
    /// <summary>
    /// Compares calendar days in UTC. A life sent at 23:50 UTC reads as sent until midnight UTC,
    /// and a check at 00:10 the next day returns false.
    /// </summary>
    public bool LifeSent(string friendId)
    {
        DateTime sentDate;
        if (sentLifes.TryGetValue(friendId, out sentDate))
        {
            DateTime now = System.DateTime.UtcNow;
            return sentDate.Year == now.Year && sentDate.Month == now.Month && sentDate.Day == now.Day;
        }

        return false;
    }

    public void SendLife(string[] userIds, SocialCallbackWithResultDelegate<IEnumerable<string>> sendDelegate = null)
    {
        // The title, message and item strings are translation keys, resolved in AppRequest.
        AppRequest(userIds, "send_title", "send_message", SocialNotification.Type.Send, "life_item", (response) =>
        {
            if (response.IsSuccess)
            {
                // On success every recipient is stamped with the same UTC time and saved, so
                // LifeSent then blocks each of them until the UTC day changes. userIds must not be
                // null because this loop iterates it.
                DateTime now = System.DateTime.UtcNow;
                foreach (string id in userIds)
                {
                    sentLifes[id] = now;
                }
                SaveData();

                GoogleAnalyticsV4.instance.LogEvent(new EventHitBuilder()
                                                    .SetEventCategory(socialModule.SystemName)
                                                    .SetEventAction("Send")
                                                    .SetEventLabel("Life"));
            }

            if (sendDelegate != null)
                sendDelegate(response);
        });
    }

    public void BegForLifes(SocialCallbackWithResultDelegate<IEnumerable<string>> begDelegate = null)
    {
        // Passes no recipient list and the AskFor type. Nothing is recorded locally, so begging
        // has no daily limit in this class.
        AppRequest(null, "beg_title", "beg_message", SocialNotification.Type.AskFor, "life_item", (result) =>
        {
            if (result.IsSuccess)
            {
                GoogleAnalyticsV4.instance.LogEvent(new EventHitBuilder()
                                                        .SetEventCategory(socialModule.SystemName)
                                                        .SetEventAction("Ask")
                                                        .SetEventLabel("Life"));
            }

            if (begDelegate != null)
                begDelegate(result);

        });
    }

    public void InviteFriends(SocialCallback inviteDelegate = null)
    {
        // The configured invite image URL goes to the module's invite UI; the callback receives
        // the module's result unchanged.
        socialModule.IniviteFriendsWithUI(inviteImageURL, (result) =>
        {
            if (result.IsSuccess)
            {
                GoogleAnalyticsV4.instance.LogEvent(new EventHitBuilder()
                                                    .SetEventCategory(socialModule.SystemName)
                                                    .SetEventAction("Invite"));
            }

            if (inviteDelegate != null)
                inviteDelegate(result);
        });
    }

    /// <summary>
    /// Posts the picture at path with the translated caption of its type ("facebook", "share_" and
    /// the type in lower case, with name as its parameter) and the metadata.
    /// </summary>
    public void SharePicture(ShareType type, string path, string metadata, string name, SocialCallback shareDelegate = null)
    {
        string caption = TranslationManager.Instance.GetTranslationFormat("facebook", "share_" + type.ToString().ToLower(), name);
        socialModule.SharePicture(path, caption, metadata, shareDelegate);
    }

    private void AppRequest(string[] userIds, string title, string message, SocialNotification.Type action, string item, SocialCallbackWithResultDelegate<IEnumerable<string>> callback)
    {
        // title, message and item are keys in the "facebook" translation table and are translated
        // just before sending.
        if (socialModule.IsLoggedIn)
        {
            TranslationManager Translations = TranslationManager.Instance;
            socialModule.SendNotification(userIds, Translations.GetTranslation("facebook", title), Translations.GetTranslation("facebook", message), action, Translations.GetTranslation("facebook", item), callback);
        }
        else
        {
            // Without a session, the method logs in first and calls itself again once login
            // succeeds. It recurses only after a login that leaves the module logged in, so a
            // failed login ends the chain.
            socialModule.Login((result) =>
            {
                if (result.IsSuccess && socialModule.IsLoggedIn)
                {
                    AppRequest(userIds, title, message, action, item, callback);
                }
                else if (callback != null)
                {
                    // Reports "Not logged in" when the login reports success but the module still
                    // has no session. Otherwise the login error is passed on.
                    callback(new SocialResultWithData<IEnumerable<string>>(result.IsSuccess? "Not logged in" : result.error));
                }
            });
        }
    }

    public void DeleteNotification(SocialNotification notification)
    {
        // The local list changes only after the server confirms the deletion. Only the first
        // notification with a matching id is removed, and no result is passed back to the caller.
        socialModule.DeleteNotification(notification, result =>
        {
            if (result.IsSuccess)
            {
                List<SocialNotification> currentNotifications = Notifications;

                for (int i = 0; i < currentNotifications.Count; ++i)
                {
                    if (currentNotifications[i].id == notification.id)
                    {
                        currentNotifications.RemoveAt(i);
                        break;
                    }
                }

                // Reassigning is what saves the removal to the weak-field cache.
                Notifications = currentNotifications;
            }
        });
    }
    #endregion

    #region Scores
    public bool SendAllHighScores(ResponseDelegate<User.SendScoresResponse> callback = null)
    {
        // Gathers every game whose high score is positive and differs from the last sent value,
        // skipping islands with empty names. For example, highScore 1200 with sentHighScore 900 is
        // sent, and highScore 0 is not.
        List<IslandsManager.GameData> sentGames = new List<IslandsManager.GameData>();
        List<User.Score> scoreList = new List<User.Score>();

        foreach (IslandsManagerTypes.IslandData island in IslandsManager.Instance.islands.Values)
        {
            if (string.IsNullOrEmpty(island.name))
                continue;

            foreach (IslandsManager.GameData game in island.games.Values)
            {
                if (game.highScore > 0 && game.sentHighScore != game.highScore)
                {
                    scoreList.Add(new User.Score(island.name, game.name, game.highScore));
                    sentGames.Add(game);
                }
            }
        }

        // Returns true only when a request went out. With nothing to send, no request is made and
        // callback is never invoked.
        if (scoreList.Count > 0)
        {
            User.SendScores(scoreList,
                            (response) =>
                            {
                                if (response.ErrorCode == Error.None)
                                {
                                    // The games captured in sentGames are marked as sent only when
                                    // the server reports no error, so a failed upload is retried
                                    // on the next call.
                                    foreach (IslandsManager.GameData sentGame in sentGames)
                                    {
                                        sentGame.sentHighScore = sentGame.highScore;
                                    }
                                    SaveData();
                                }
                                if (callback != null)
                                    callback(response);
                            });
            return true;
        }
        return false;
    }

    public bool SendHighscore(IslandsManager.GameData game, ResponseDelegate<User.SendScoresResponse> callback = null)
    {
        // Requires Online status and a sent value strictly below the high score. sentHighScore 900
        // with highScore 1200 sends, while 1200 with 1200, or a higher sent value, does not.
        if (CurrentLoginStatus == LoginStatus.Online && game.sentHighScore < game.highScore && game.highScore > 0)
        {
            User.SendScore(new User.Score(game.island.name, game.name, game.highScore),
                            (response) =>
                            {
                                if (response.ErrorCode == Error.None)
                                {
                                    game.sentHighScore = game.highScore;
                                    SaveData();
                                }
                                if (callback != null)
                                    callback(response);

                            });
            return true;
        }
        return false;
    }

    public void LoadFriendsScores(string island, string game, FriendsScoresLoadedDelegate callback = null)
    {
        // Builds a fresh leaderboard from the server's scores, keeps only entries that belong to a
        // friend or to the current user, stores it under island and game, and hands the same
        // object to the callback.
        User.GetFriendsScores(island, game,
            (result) =>
            {
                if (result.baseResponse.errorCode == Error.None)
                {
                    Dictionary<string, SocialUser> friendsDict = Friends;

                    var friendScores = result.scores;
                    GameScores currentGameScore = new GameScores();
                    foreach (var friendScore in friendScores)
                    {
                        Score score = new Score(friendScore);
                        // TryGetValue sets score.user to null when the id is not a friend, so the
                        // self check below decides whether the entry keeps a user.
                        if (!friendsDict.TryGetValue(score.userId, out score.user))
                        {
                            // Requires CurrentUser to be non-null. The current user's server score
                            // also becomes the game's sentHighScore, so local data matches what
                            // the server stores.
                            if (score.userId == CurrentUser.id)
                            {
                                score.user = CurrentUser;

                                //update hs
                                IslandsManager.GameData gameData = IslandsManager.Instance.GetGameData(island, game);
                                if (gameData != null)
                                    gameData.sentHighScore = friendScore.score;
                            }
                        }

                        // Entries that are neither friends nor the current user have no user and
                        // are left out.
                        if (score.user != null)
                        {
                            score.userId = score.user.id;
                            currentGameScore.scores.Add(score);
                        }
                    }

                    Dictionary<string, Dictionary<string, GameScores>> gameScores = Scores;
                    Dictionary<string, GameScores> islandGameScores;
                    if (!gameScores.TryGetValue(island, out islandGameScores))
                    {
                        islandGameScores = new Dictionary<string, GameScores>();
                        gameScores.Add(island, islandGameScores);
                    }

                    // Drops any entry whose id is not in Friends, except the current user's own,
                    // before storing.
                    FilterGameScores(currentGameScore);

                    islandGameScores[game] = currentGameScore;
                    // Assigning back writes the updated leaderboard to the cache. IslandsManager
                    // is saved as well because sentHighScore may have changed.
                    Scores = gameScores;
                    IslandsManager.Instance.SaveData();

                    if (callback != null)
                        callback(currentGameScore, result.ErrorCode);
                }
                else if (callback != null)
                {
                    callback(null, result.ErrorCode);
                }
            }
        );
    }

    public void LoadGameScores(IslandsManager.GameData game, FriendsGameScoresLoadedDelegate callback)
    {
        // Adapter that passes only the score list, or null when loading failed.
        LoadFriendsScores(game.island.name, game.name,
            (scores, error) =>
            {
                if (callback != null)
                    callback(scores != null ? scores.scores : null, error);
            }
        );
    }

    public List<Score> GetGameScores(string island, string game, bool forceLoadCache = false)
    {
        Dictionary<string, Dictionary<string, GameScores>> gameScores = Scores;
        Dictionary<string, GameScores> islandGameScores;
        GameScores islandScores;
        // Serves the cache when it is younger than friendsScoreDownloadDelay, when the player is
        // Offline (NotLoggedIn does not count), or when forceLoadCache is set. With a 3600 s
        // delay, data synced 1800 s ago is returned, while at 4000 s null is returned, telling the
        // caller to load.
        if (gameScores.TryGetValue(island, out islandGameScores) && islandGameScores.TryGetValue(game, out islandScores)
            && ((System.DateTime.UtcNow - islandScores.lastSynchronization).TotalSeconds < friendsScoreDownloadDelay || CurrentLoginStatus == LoginStatus.Offline || forceLoadCache))
        {
            // Refilters against the current Friends on each read, so friends removed since the
            // download disappear. This changes the stored object in memory only.
            FilterGameScores(islandScores);
            return islandScores.scores;
        }
        return null;
    }

    public List<Score> GetGameScores(IslandsManager.GameData game, bool forceLoadCache = false)
    {
        return GetGameScores(game.island.name, game.name, forceLoadCache);
    }

    public void LoadKingScores(KingScoresLoadedDelegate callback, List<string> islands = null)
    {
        // Marks the download as running until the response arrives, and the
        // LoadKingScoresIfNecessary overloads start no second request meanwhile. A null islands
        // list fetches all islands.
        IsKingScoresDownloading = true;
        User.GetKingsScores(
            (response) =>
            {
                IsKingScoresDownloading = false;
                if (response.ErrorCode == Error.None)
                {
                    List<string> islandsToSync = new List<string>();
                    Dictionary<string, SocialUser> friendsDict = Friends;
                    Dictionary<string, KingScores> kingsScores = KingsScores;

                    foreach (var pair in response.kings)
                    {
                        string island = pair.Key;
                        var scores = pair.Value;

                        // Islands unknown to IslandsManager are ignored entirely, so they get no
                        // leaderboard and no king stats.
                        IslandsManagerTypes.IslandData islandData = IslandsManager.Instance.GetIslandData(island);
                        if (islandData == null)
                            continue;

                        KingScores oldScores;
                        // Keeps the previous leaderboard so that taking over first place from
                        // another player can be detected before the new one overwrites it.
                        kingsScores.TryGetValue(island, out oldScores);

                        KingScores kingScores = new KingScores();
                        kingScores.totalPlayers = scores.totalPlayers;
                        foreach (var score in scores.scores)
                        {
                            Score newScore = new Score(score);
                            // Same user relinking as in LoadFriendsScores, but entries without a
                            // user stay in the list until FilterKingScores removes them.
                            if (!friendsDict.TryGetValue(newScore.userId, out newScore.user))
                            {
                                if (newScore.userId == CurrentUser.id)
                                {
                                    newScore.user = CurrentUser;
                                }
                            }
                            if (newScore.user != null)
                            {
                                newScore.userId = newScore.user.id;
                            }
                            kingScores.scores.Add(newScore);
                        }

                        FilterKingScores(kingScores);

                        // Being first after filtering means being first among friends and the
                        // player. An empty leaderboard counts as not king.
                        if (kingScores.scores.Count > 0 && kingScores.scores[0].userId == CurrentUser.id)
                        {
                            bool wasKing = false;
                            KingStats stats;
                            // wasKing is true whenever an earlier stats entry exists for the
                            // island, whatever its isKing value.
                            if (!kingStats.TryGetValue(island, out stats))
                            {
                                stats = new KingStats();
                                kingStats[island] = stats;
                            }
                            else
                            {
                                wasKing = true;
                            }

                            // Uses the server's timestamp rather than the device clock for
                            // kingSince and lastKingValidation.
                            DateTime now = response.TimeStamp;
                            if (!stats.isKing)
                            {
                                stats.isKing = true;
                                stats.kingSince = now;

                                // An achievement is unlocked only when the player had stats
                                // before, was not already king, and the cached first place
                                // belonged to someone else.
                                if (wasKing && oldScores != null && oldScores.scores.Count > 0 && oldScores.scores[0].userId != CurrentUser.id)
                                {
                                    OnlineAchievements.Instance.UnlockAchievement(14);
                                }
                            }
                            stats.lastKingValidation = now;

                            OnlineAchievements.Instance.UnlockAchievement(13);
                        }
                        else
                        {
                            // When the player is not first, a missing stats entry is created with
                            // isKing false and an existing one loses its king status.
                            KingStats stats;
                            if (!kingStats.TryGetValue(island, out stats))
                            {
                                kingStats.Add(island, new KingStats());
                            }
                            else
                            {
                                stats.isKing = false;
                            }
                        }

                        kingsScores[island] = kingScores;
                    }

                    // SaveData persists kingStats, and the KingsScores assignment rewrites the
                    // leaderboards in the weak-field cache.
                    SaveData();
                    KingsScores = kingsScores;
                    if (islandsToSync.Count == 0)
                    {
                        if (!SyncPlayerScores(islandsToSync,
                            (result) =>
                            {
                                if (callback != null)
                                    callback(kingsScores, Error.None);
                            }
                        ))
                        {
                            if (callback != null)
                                callback(kingsScores, Error.None);
                        }
                    }

                    if (OnKingScoresUpdated != null)
                        OnKingScoresUpdated(islands);
                }
                else if (callback != null)
                {
                    callback(null, response.ErrorCode);
                }
            },
            islands
        );
    }

    private int InnerFilterScores(GameScores scores)
    {
        int deletedScores = 0;
        // Requires CurrentUser. The current user's rank is lowered by the number of non-friend
        // entries that come before it in the list. For example, with [friend rank 1, stranger rank
        // 2, player rank 3], the stranger is counted and the player's rank becomes 2.
        string userId = CurrentUser.id;
        Dictionary<string, SocialUser> currentFriends = Friends;
        foreach (var score in scores.scores)
        {
            if (score.userId == userId)
            {
                score.rank -= deletedScores;
            }
            else if (!currentFriends.TryGetValue(score.userId, out score.user))
            {
                ++deletedScores;
            }
        }
        if (deletedScores > 0)
        {
            // Rebuilds the list only when something was removed. An entry of the current user with
            // no user would also be removed here.
            scores.scores = scores.scores.Where(score => score.user != null).ToList();
        }
        return deletedScores;
    }

    private void FilterGameScores(GameScores gameScores)
    {
        InnerFilterScores(gameScores);
    }

    private void FilterKingScores(KingScores currentScore)
    {
        // Example: a leaderboard with totalPlayers 50 that loses 3 stranger entries ends with
        // totalPlayers 47.
        int removedScores = InnerFilterScores(currentScore);
        if (removedScores > 0)
        {
            currentScore.totalPlayers -= removedScores;
        }
    }

    public bool LoadKingScoresIfNecessary(string island, KingScoresLoadedDelegate callback = null)
    {
        // Does nothing while a king download is running, and returns whether a request was
        // started.
        if (!IsKingScoresDownloading && ShouldSyncKingScore(island))
        {
            LoadKingScores(callback, new List<string> { island });
            return true;
        }
        return false;
    }

    public bool LoadKingScoresIfNecessary(List<string> islands, KingScoresLoadedDelegate callback = null)
    {
        if (!IsKingScoresDownloading)
        {
            // Requests only the islands whose king scores are missing or stale; islands must not
            // be null.
            List<string> islandsWithJustifyScore = islands.Where(island => ShouldSyncKingScore(island)).ToList();

            if (islandsWithJustifyScore.Count > 0)
            {
                LoadKingScores(callback, islandsWithJustifyScore);
                return true;
            }
        }
        return false;
    }

    private bool ShouldSyncKingScore(string island)
    {
        KingScores islandKingScore;
        // Stale means no leaderboard yet, or one at least kingsScoreDownloadDelay old. With 3600
        // s, data synced 3599 s ago is kept and data synced 3600 s ago is refetched.
        return (!KingsScores.TryGetValue(island, out islandKingScore)) ||
                        (DateTime.UtcNow - islandKingScore.lastSynchronization) >= TimeSpan.FromSeconds(kingsScoreDownloadDelay);
    }

    public KingScores GetIslandKingScores(string island)
    {
        Dictionary<string, KingScores> kingsScores = KingsScores;
        KingScores currentScores;
        if (kingsScores.TryGetValue(island, out currentScores))
        {
            // Refilters on each read, as GetGameScores does. The change stays in memory until
            // KingsScores is assigned again.
            FilterKingScores(currentScores);
            return currentScores;
        }
        return null;
    }

    public bool IsPlayerKing(string island)
    {
        // Returns false for an island without stats, because GetIslandKingStats then returns a new
        // default entry.
        return GetIslandKingStats(island).isKing;
    }

    public KingStats GetIslandKingStats(string island)
    {
        KingStats stats;
        if (kingStats.TryGetValue(island, out stats))
        {
            return stats;
        }
        // The returned default is not stored, so changes to it are lost.
        return new KingStats();
    }

    public bool SyncPlayerScores(List<string> islandsToSync, Action<bool> syncFinished)
    {
        return false;
    }

    public void Logout()
    {
        // Clears the user and status and saves them first. It then resets the sent scores in
        // IslandsManager, drops the cached social data in memory and on disk, and signs out of the
        // score server and then the social module.
        CurrentUser = null;
        CurrentLoginStatus = LoginStatus.NotLoggedIn;
        SaveData();

        IslandsManager.Instance.ClearSentScores();
        ClearWeakFields();
        ClearWeakFieldsCache();
        GoogleAnalyticsV4.instance.LogEvent(new EventHitBuilder()
                                            .SetEventCategory("Facebook")
                                            .SetEventAction("Logout"));

        User.Logout(null);
        socialModule.Logout();
    }

    #endregion

    #region Event wrappers
    /// <summary>
    /// Calls the on player score synchronized.
    /// This is a hack so we can queue this event off the main thread.
    /// </summary>
    /// <param name="list">List.</param>
    public void CallOnPlayerScoreSynchronized(List<string> list)
    {
        if (OnPlayerScoresSynchronized != null)
        {
            OnPlayerScoresSynchronized(list);
        }
    }

    public void CleaOnPlayerScoresSynchronized()
    {
        // Removes every handler one at a time from a snapshot of the invocation list, which leaves
        // the event null.
        if (OnPlayerScoresSynchronized != null)
        {
            var delegates = OnPlayerScoresSynchronized.GetInvocationList();
            foreach (var d in delegates)
                OnPlayerScoresSynchronized -= (PlayerScoresSynchronized)d;
        }
    }
    #endregion


    public int GetKingRewardValue(int friends)
    {
        // Friends up to perFriendKingRewardChange earn perFriendKingReward each and the rest earn
        // perFriendKingReward2 each, floored and capped by maxKingReward. With a change point of
        // 5, rates 10 and 4 and a cap of 100, 8 friends give 50 + 12 = 62, while 20 friends give
        // 110, capped to 100.
        return Math.Min(maxKingReward, Mathf.FloorToInt(Math.Min(perFriendKingRewardChange, friends) * perFriendKingReward + Math.Max(0, friends - perFriendKingRewardChange) * perFriendKingReward2));
    }

    public override void OnAwake()
    {
        // Creates the module only once. A module that is already initialized skips Init, and
        // OnSocialInit is then called directly with an empty result.
        if (socialModule == null)
        {
            socialModule = new FacebookModule();
            Debug.LogFormat("Created social module: {0}", socialModule.SystemName);
        }
        if (!socialModule.IsInitialized)
        {
            Debug.LogFormat("Init social module: {0}", socialModule.SystemName);
            socialModule.Init(OnSocialInit);
        }
        else
        {
            Debug.LogFormat("Social module initialized: {0}", socialModule.SystemName);
            OnSocialInit(new SocialResult(null));
        }

        // Runs after the module setup, so the base class awakes with the module already started.
        base.OnAwake();
    }

    private void GetApplicationLink(SocialResultWithData<LinkData> result)
    {
        // Only a link whose scheme and action match the compared constants sets WasInvited. Other
        // links and failures are only logged.
        if (result.IsSuccess && result.data != null)
        {
            LinkData linkData = result.data;
            if (linkData.scheme == "adventureplanet" && linkData.action == "invite")
            {
                WasInvited = true;
            }
            Debug.LogFormat("Scheme {0} action {1}", linkData.scheme, linkData.action);
        }
        else
        {
            Debug.LogFormat("No application link, error: {0}", result.error);
        }
    }

    public override void OnApplicationPause(bool pause)
    {
        // On resume only, and only once the module is initialized, the app is reported active and
        // the incoming link is checked again.
        if (!pause && socialModule != null && socialModule.IsInitialized)
        {
            socialModule.ActivateApp();
            socialModule.GetLink(GetApplicationLink);
        }

        base.OnApplicationPause(pause);
    }


    private void OnSocialInit(SocialResult initResult)
    {
        // Every init reports the app active and checks for an incoming link, whether or not a
        // session exists.
        socialModule.ActivateApp();
        socialModule.GetLink(GetApplicationLink);

        if (socialModule.IsLoggedIn)
        {
            // An existing session that is not yet Online is resumed without a Login call. The
            // delegate is replaced by one that only clears the progress flag, so no earlier
            // caller's callback runs.
            if (CurrentLoginStatus != LoginStatus.Online)
            {
                socialLoginDelegate = (result) =>
                    {
                        IsLoginInProgress = false;
                    };

                OnSocialLogin(null);
            }
        }
        else
        {
            // With no session, the saved user is dropped and the pending login flag started by the
            // constructor is cleared.
            CurrentUser = null;
            IsLoginInProgress = false;
        }
    }

    private void OnSocialLogin(SocialResultWithData<bool> result)
    {
        Debug.Log("OnSocialLogin");
        if (socialModule.IsLoggedIn)
        {
            // Friends and then notifications load alongside the profile request; notifications
            // load only if the friends load reported no error.
            LoadFriends((error) =>
            {
                if (error == null)
                    LoadNotifications();
            });

            socialModule.LoadUserProfile((nameResult) =>
            {
                if (nameResult.IsSuccess)
                {
                    // A loaded profile replaces CurrentUser, and the login delegate is passed on
                    // to run after the server login finishes.
                    CurrentUser = nameResult.data;
                    LoginToOurServer(socialLoginDelegate, result);
                }
                else
                {
                    // If the profile fails but a saved user with an id exists, the server login is
                    // still tried with the current access token and no callback. Status becomes
                    // Offline unless it is already Online, and that server login may set it to
                    // Online later.
                    if (CurrentUser != null && !string.IsNullOrEmpty(CurrentUser.id))
                    {
                        if (!string.IsNullOrEmpty(socialModule.UserAccessToken))
                        {
                            LoginToOurServer(null, null);
                        }
                        else
                        {
                            Debug.LogError("Invalid access token");
                        }

                        if (CurrentLoginStatus != LoginStatus.Online)
                        {
                            CurrentLoginStatus = LoginStatus.Offline;
                        }
                    }

                    Debug.LogErrorFormat("Error getting user data: {0}", nameResult.error);
                    // On profile failure the delegate runs at once, without waiting for the
                    // fallback server login.
                    if (socialLoginDelegate != null)
                        socialLoginDelegate(result);
                }
            });
        }
        else
        {
            // A failed or cancelled social login clears the user and status before notifying the
            // delegate.
            CurrentUser = null;
            CurrentLoginStatus = LoginStatus.NotLoggedIn;
            if (socialLoginDelegate != null)
                socialLoginDelegate(result);

            Debug.LogErrorFormat("Error logging into FB: {0}", result.error);
        }
    }

    private void LoginToOurServer(SocialCallbackWithResultDelegate<bool> callback, SocialResultWithData<bool> result)
    {
        Debug.Log("Log to our server");

        // Signs in to the score server with the social user id and token. On success it sends
        // friend ids, uploads scores, refreshes all king scores and handles the first-login
        // reward, and status becomes Online only after all of that has started.
        User.Login(socialModule.UserID, socialModule.UserAccessToken, (response) =>
        {
            if (response.errorCode == Error.None)
            {
                Debug.LogFormat("Logged in! is_new == {0}", User.IsNew);

                Dictionary<string, SocialUser> friends = Friends;
                // Sends the friend ids when any are known, or null instead, along with the current
                // island name.
                if (friends != null && friends.Count > 0)
                {
                    User.UpdateUserInfo(IslandsManager.Instance.GetCurrentIsland().name, friends.Keys, null);
                }
                else
                {
                    User.UpdateUserInfo(IslandsManager.Instance.GetCurrentIsland().name, null, null);
                }

                SendAllHighScores(null);
                LoadKingScores(null);

                var jsonData = response.DecodedJSON;
                // The server reports whether this login created the account. The connect gold is
                // granted only then, and only if it was never claimed, with the flag saved
                // straight away.
                bool created = (bool)jsonData["created"];
                if (created)
                {
                    if (GoogleAnalyticsV4.instance)
                    {
                        GoogleAnalyticsV4.instance.LogEvent(new EventHitBuilder()
                                                            .SetEventCategory(socialModule.SystemName)
                                                            .SetEventAction("First Login")
                                                            .SetEventValue(FBConnectReward));
                    }

                    if (!ClaimedFBConnectReward)
                    {
                        if (GoogleAnalyticsV4.instance)
                        {
                            GoogleAnalyticsV4.instance.LogEvent(new EventHitBuilder()
                                                            .SetEventCategory("Gold gift")
                                                            .SetEventAction("FB Connected")
                                                            .SetEventValue(FBConnectReward));
                        }

                        PlayerManager.Instance.AddGold(FBConnectReward);
                        claimedFBConnectedReward = true;

                        SaveData();
                    }
                }

                OnlineAchievements.Instance.UnlockAchievement(12);
                CurrentLoginStatus = LoginStatus.Online;
            }
            else
            {
                Debug.LogErrorFormat("Login error {0}!", response.errorCode.ToString());
                // Any server error leaves the player Offline, and the callback below still runs
                // with the original social result.
                CurrentLoginStatus = LoginStatus.Offline;
            }

            if (callback != null)
                callback(result);
        });
    }

    public void OnAfterDeserializeScores()
    {
        // Reads the scores field directly because it is called from the Scores getter, which has
        // already filled it. Reading Friends may load the friend cache first, and entries that
        // match neither a friend nor the current user keep a null user.
        Dictionary<string, SocialUser> friends = Friends;
        foreach (var islandGameScores in scores.Values)
        {
            foreach (GameScores gameScore in islandGameScores.Values)
            {
                foreach (var score in gameScore.scores)
                {
                    if (!friends.TryGetValue(score.userId, out score.user))
                    {
                        if (CurrentUser != null)
                        {
                            if (score.userId == CurrentUser.id)
                            {
                                score.user = CurrentUser;
                            }
                        }
                    }

                    if (score.user != null)
                        score.userId = score.user.id;
                }
            }
        }
    }

    public void OnAfterDeserializeKingsScores()
    {
        // Reads the kingsScores field directly because it is called from the KingsScores getter,
        // and relinks users in the same way as OnAfterDeserializeScores.
        Dictionary<string, SocialUser> friends = Friends;
        foreach (KingScores gameScore in kingsScores.Values)
        {
            foreach (var score in gameScore.scores)
            {
                if (!friends.TryGetValue(score.userId, out score.user))
                {
                    if (CurrentUser != null)
                    {
                        if (score.userId == CurrentUser.id)
                        {
                            score.user = CurrentUser;
                        }
                    }
                }

                if (score.user != null)
                    score.userId = score.user.id;
            }
        }
    }
    #endregion
}
