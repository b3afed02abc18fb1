// Stand-in for Google Play Games saved games (GooglePlayGames.BasicApi.SavedGame): slots kept as files under persistentDataPath/cloud.
using System;
using System.IO;

namespace GooglePlayGames.BasicApi
{
    public enum DataSource
    {
        ReadCacheOrNetwork
    }
}

namespace GooglePlayGames.BasicApi.SavedGame
{
    public enum ConflictResolutionStrategy
    {
        UseLongestPlaytime
    }

    public enum SavedGameRequestStatus
    {
        Success,
        Failed
    }

    public interface ISavedGameMetadata
    {
    }

    // Played time and description are not kept: nothing reads them back here.
    public struct SavedGameMetadataUpdate
    {
        public struct Builder
        {
            public Builder WithUpdatedDescription(string description)
            {
                return this;
            }

            public Builder WithUpdatedPlayedTime(TimeSpan newPlayedTime)
            {
                return this;
            }

            public SavedGameMetadataUpdate Build()
            {
                return new SavedGameMetadataUpdate();
            }
        }
    }

    public interface ISavedGameClient
    {
        void OpenWithAutomaticConflictResolution(string filename, DataSource source, ConflictResolutionStrategy resolutionStrategy, Action<SavedGameRequestStatus, ISavedGameMetadata> callback);
        void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback);
        void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData, Action<SavedGameRequestStatus, ISavedGameMetadata> callback);
    }

    // Slot <name> is the file cloud/<name>.
    internal class FileSavedGameClient : ISavedGameClient
    {
        private class Metadata : ISavedGameMetadata
        {
            public string Filename;
        }

        private static string PathOf(string filename)
        {
            string dir = Path.Combine(UnityEngine.Application.persistentDataPath, "cloud");
            Directory.CreateDirectory(dir);
            return Path.Combine(dir, filename);
        }

        // The handle's slot file, or null without a handle.
        private static string OpenPath(ISavedGameMetadata metadata)
        {
            Metadata meta = metadata as Metadata;
            return meta != null ? PathOf(meta.Filename) : null;
        }

        public void OpenWithAutomaticConflictResolution(string filename, DataSource source, ConflictResolutionStrategy resolutionStrategy, Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
        {
            callback(SavedGameRequestStatus.Success, new Metadata { Filename = filename });
        }

        public void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback)
        {
            string path = OpenPath(metadata);
            if (path == null)
                completedCallback(SavedGameRequestStatus.Failed, null);
            else
                completedCallback(SavedGameRequestStatus.Success, File.Exists(path) ? File.ReadAllBytes(path) : new byte[0]);
        }

        public void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData, Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
        {
            string path = OpenPath(metadata);
            if (path == null)
            {
                callback(SavedGameRequestStatus.Failed, null);
                return;
            }
            File.WriteAllBytes(path, updatedBinaryData ?? new byte[0]);
            callback(SavedGameRequestStatus.Success, metadata);
        }
    }
}
