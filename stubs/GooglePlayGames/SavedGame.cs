// Stand-in for Google Play Games saved games (GooglePlayGames.BasicApi.SavedGame): with no one signed in, every request completes with AuthenticationError.
using System;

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

    /// <summary>What a commit changes in the metadata; the stand-in commits nothing, so it keeps nothing.</summary>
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

    /// <summary>The saved-game client of a player who is not signed in.</summary>
    internal class SavedGameClient : ISavedGameClient
    {
        public void OpenWithManualConflictResolution(string filename, DataSource source, bool prefetchDataOnConflict, ConflictCallback conflictCallback, Action<SavedGameRequestStatus, ISavedGameMetadata> completedCallback)
        {
            if (completedCallback != null) completedCallback(SavedGameRequestStatus.AuthenticationError, null);
        }

        public void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback)
        {
            if (completedCallback != null) completedCallback(SavedGameRequestStatus.AuthenticationError, null);
        }

        public void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData, Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
        {
            if (callback != null) callback(SavedGameRequestStatus.AuthenticationError, null);
        }
    }
}
