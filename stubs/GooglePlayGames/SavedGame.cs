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
        Success = 1,
        AuthenticationError = -3,
        BadInputError = -4
    }

    public interface ISavedGameMetadata
    {
        bool IsOpen { get; }
        string Filename { get; }
        string Description { get; }
        TimeSpan TotalTimePlayed { get; }
    }

    public struct SavedGameMetadataUpdate
    {
        public string UpdatedDescription;
        public TimeSpan? UpdatedPlayedTime;

        public struct Builder
        {
            private SavedGameMetadataUpdate update;

            public Builder WithUpdatedDescription(string description)
            {
                update.UpdatedDescription = description;
                return this;
            }

            public Builder WithUpdatedPlayedTime(TimeSpan newPlayedTime)
            {
                update.UpdatedPlayedTime = newPlayedTime;
                return this;
            }

            public SavedGameMetadataUpdate Build()
            {
                return update;
            }
        }
    }

    public interface ISavedGameClient
    {
        void OpenWithAutomaticConflictResolution(string filename, GooglePlayGames.BasicApi.DataSource source, ConflictResolutionStrategy resolutionStrategy, Action<SavedGameRequestStatus, ISavedGameMetadata> callback);
        void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback);
        void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData, Action<SavedGameRequestStatus, ISavedGameMetadata> callback);
    }

    // Slot <name> is the file cloud/<name>; its played time and description sit in cloud/<name>.meta.
    // A commit's updated played time and description replace the slot's, as the builder's names say.
    internal class FileSavedGameClient : ISavedGameClient
    {
        private class Metadata : ISavedGameMetadata
        {
            public bool IsOpen { get; set; }
            public string Filename { get; set; }
            public string Description { get; set; }
            public TimeSpan TotalTimePlayed { get; set; }
        }

        private static string PathOf(string filename)
        {
            string dir = Path.Combine(UnityEngine.Application.persistentDataPath, "cloud");
            Directory.CreateDirectory(dir);
            return Path.Combine(dir, filename);
        }

        private static Metadata Open(string filename)
        {
            Metadata meta = new Metadata { IsOpen = true, Filename = filename, Description = "" };
            string metaPath = PathOf(filename) + ".meta";
            if (File.Exists(metaPath))
            {
                string[] lines = File.ReadAllLines(metaPath);
                meta.TotalTimePlayed = TimeSpan.FromSeconds(double.Parse(lines[0], System.Globalization.CultureInfo.InvariantCulture));
                meta.Description = lines.Length > 1 ? lines[1] : "";
            }
            return meta;
        }

        public void OpenWithAutomaticConflictResolution(string filename, GooglePlayGames.BasicApi.DataSource source, ConflictResolutionStrategy resolutionStrategy, Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
        {
            if (!PlayGamesPlatform.Instance.localUser.authenticated)
                callback(SavedGameRequestStatus.AuthenticationError, null);
            else
                callback(SavedGameRequestStatus.Success, Open(filename));
        }

        public void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback)
        {
            if (metadata == null || !metadata.IsOpen)
            {
                completedCallback(SavedGameRequestStatus.BadInputError, null);
                return;
            }
            string path = PathOf(metadata.Filename);
            completedCallback(SavedGameRequestStatus.Success, File.Exists(path) ? File.ReadAllBytes(path) : new byte[0]);
        }

        // A committed handle is closed; the caller opens the slot again for the next commit.
        public void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData, Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
        {
            Metadata meta = metadata as Metadata;
            if (meta == null || !meta.IsOpen)
            {
                callback(SavedGameRequestStatus.BadInputError, null);
                return;
            }
            string path = PathOf(meta.Filename);
            File.WriteAllBytes(path, updatedBinaryData ?? new byte[0]);
            Metadata saved = Open(meta.Filename);
            saved.IsOpen = false;
            if (updateForMetadata.UpdatedPlayedTime != null)
                saved.TotalTimePlayed = updateForMetadata.UpdatedPlayedTime.Value;
            if (updateForMetadata.UpdatedDescription != null)
                saved.Description = updateForMetadata.UpdatedDescription;
            File.WriteAllLines(path + ".meta", new[] { saved.TotalTimePlayed.TotalSeconds.ToString(System.Globalization.CultureInfo.InvariantCulture), saved.Description });
            meta.IsOpen = false;
            callback(SavedGameRequestStatus.Success, saved);
        }
    }
}
