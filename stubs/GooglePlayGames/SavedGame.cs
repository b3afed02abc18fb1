// Stand-in for Google Play Games saved games (GooglePlayGames.BasicApi.SavedGame): slots kept as files under persistentDataPath/cloud, each with its played time beside it.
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
        TimeSpan TotalTimePlayed { get; }
    }

    // The description is not kept: nothing reads it back here.
    public struct SavedGameMetadataUpdate
    {
        public TimeSpan? UpdatedPlayedTime;

        public struct Builder
        {
            private TimeSpan? playedTime;

            public Builder WithUpdatedDescription(string description)
            {
                return this;
            }

            public Builder WithUpdatedPlayedTime(TimeSpan newPlayedTime)
            {
                playedTime = newPlayedTime;
                return this;
            }

            public SavedGameMetadataUpdate Build()
            {
                return new SavedGameMetadataUpdate { UpdatedPlayedTime = playedTime };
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
            public TimeSpan TotalTimePlayed { get; set; }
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
            // A slot's played time is kept beside it, in cloud/<name>.time, as ticks.
            string time = PathOf(filename) + ".time";
            // The source and conflict strategy are ignored, since only the one local file exists;
            // the real client reads from cache or network and resolves conflicts.
            TimeSpan played = File.Exists(time) ? TimeSpan.FromTicks(long.Parse(File.ReadAllText(time))) : TimeSpan.Zero;
            callback(SavedGameRequestStatus.Success, new Metadata { Filename = filename, TotalTimePlayed = played });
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
            if (updateForMetadata.UpdatedPlayedTime.HasValue)
            {
                File.WriteAllText(path + ".time", updateForMetadata.UpdatedPlayedTime.Value.Ticks.ToString());
                ((Metadata)metadata).TotalTimePlayed = updateForMetadata.UpdatedPlayedTime.Value;
            }
            // The same handle comes back and stays usable; in the real client a committed handle
            // is closed and must be opened again.
            callback(SavedGameRequestStatus.Success, metadata);
        }
    }
}
