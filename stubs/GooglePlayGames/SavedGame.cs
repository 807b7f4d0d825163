// Stand-in for Google Play Games saved games (GooglePlayGames.BasicApi.SavedGame): each saved game of
// the signed-in player is a file in their account's folder (PlayGamesPlatform.Player), its time the
// file's (the time of the commit); a saved game that was never written opens empty, dated 1970.
// Each commit replaces the file, so two copies never meet and no conflict is ever raised. Every
// request of a player who is not signed in completes with AuthenticationError.
using System;
using System.IO;

namespace GooglePlayGames.BasicApi
{
    public enum DataSource { ReadCacheOrNetwork = 1 }
}

namespace GooglePlayGames.BasicApi.SavedGame
{
    public enum SavedGameRequestStatus
    {
        Success = 1,
        TimeoutError = -1,
        InternalError = -2,
        AuthenticationError = -3,
        BadInputError = -4
    }

    public interface ISavedGameMetadata
    {
        bool IsOpen { get; }
        TimeSpan TotalTimePlayed { get; }
        DateTime LastModifiedTimestamp { get; }
    }

    public interface IConflictResolver
    {
        void ChooseMetadata(ISavedGameMetadata chosenMetadata);
    }

    public delegate void ConflictCallback(IConflictResolver resolver, ISavedGameMetadata original, byte[] originalData, ISavedGameMetadata unmerged, byte[] unmergedData);

    /// <summary>What a commit changes in the metadata; the stand-in keeps no description.</summary>
    public struct SavedGameMetadataUpdate
    {
        public struct Builder
        {
            public Builder WithUpdatedDescription(string description) { return this; }

            public SavedGameMetadataUpdate Build() { return new SavedGameMetadataUpdate(); }
        }
    }

    public interface ISavedGameClient
    {
        void OpenWithManualConflictResolution(string filename, DataSource source, bool prefetchDataOnConflict, ConflictCallback conflictCallback, Action<SavedGameRequestStatus, ISavedGameMetadata> completedCallback);
        void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback);
        void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData, Action<SavedGameRequestStatus, ISavedGameMetadata> callback);
    }

    /// <summary>A saved game as it was opened (open until committed) or committed.</summary>
    internal class SavedGameMetadata : ISavedGameMetadata
    {
        internal readonly string file;

        public SavedGameMetadata(string file, bool open)
        {
            this.file = file;
            IsOpen = open;
            LastModifiedTimestamp = File.Exists(file) ? File.GetLastWriteTimeUtc(file) : new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        }

        public bool IsOpen { get; internal set; }
        public TimeSpan TotalTimePlayed { get { return TimeSpan.Zero; } }
        public DateTime LastModifiedTimestamp { get; private set; }
    }

    internal class SavedGameClient : ISavedGameClient
    {
        readonly PlayGamesPlatform platform;

        public SavedGameClient(PlayGamesPlatform platform) { this.platform = platform; }

        public void OpenWithManualConflictResolution(string filename, DataSource source, bool prefetchDataOnConflict, ConflictCallback conflictCallback, Action<SavedGameRequestStatus, ISavedGameMetadata> completedCallback)
        {
            PlayGamesPlatform.Later(() =>
            {
                if (!platform.IsAuthenticated()) completedCallback(SavedGameRequestStatus.AuthenticationError, null);
                else completedCallback(SavedGameRequestStatus.Success, new SavedGameMetadata(PlayGamesPlatform.player.File("saved-" + filename), true));
            });
        }

        public void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback)
        {
            var game = (SavedGameMetadata)metadata;
            PlayGamesPlatform.Later(() =>
            {
                if (!platform.IsAuthenticated()) completedCallback(SavedGameRequestStatus.AuthenticationError, null);
                else if (!game.IsOpen) completedCallback(SavedGameRequestStatus.BadInputError, null);
                else completedCallback(SavedGameRequestStatus.Success, File.Exists(game.file) ? File.ReadAllBytes(game.file) : new byte[0]);
            });
        }

        /// <summary>Writes the data and closes the saved game; its time is the time of the commit.</summary>
        public void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData, Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
        {
            var game = (SavedGameMetadata)metadata;
            var committed = DateTime.UtcNow;
            PlayGamesPlatform.Later(() =>
            {
                if (!platform.IsAuthenticated()) callback(SavedGameRequestStatus.AuthenticationError, null);
                else if (!game.IsOpen) callback(SavedGameRequestStatus.BadInputError, null);
                else
                {
                    File.WriteAllBytes(game.file, updatedBinaryData);
                    File.SetLastWriteTimeUtc(game.file, committed);
                    game.IsOpen = false;
                    callback(SavedGameRequestStatus.Success, new SavedGameMetadata(game.file, false));
                }
            });
        }
    }
}
