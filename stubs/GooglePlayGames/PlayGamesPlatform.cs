// Stand-in for Google Play Games (GooglePlayGames): a local player whose sign-in succeeds; scores and achievements always report.
using System;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames.BasicApi
{
    public struct PlayGamesClientConfiguration
    {
        public class Builder
        {
            public Builder EnableSavedGames()
            {
                return this;
            }

            public PlayGamesClientConfiguration Build()
            {
                return new PlayGamesClientConfiguration();
            }
        }
    }
}

namespace GooglePlayGames
{
    public class PlayGamesPlatform : ISocialPlatform
    {
        private class LocalUser : ILocalUser
        {
            public string userName { get { return "Player"; } }
            public string id { get { return "local"; } }
            public bool authenticated { get; private set; }

            public void Authenticate(Action<bool> callback)
            {
                authenticated = true;
                if (callback != null)
                    callback(true);
            }
        }

        private static PlayGamesPlatform instance;
        private readonly LocalUser user = new LocalUser();
        private readonly ISavedGameClient savedGame = new FileSavedGameClient();

        static PlayGamesPlatform()
        {
            Engine.Resetting += () => instance = null;
        }

        public static PlayGamesPlatform Instance
        {
            get { return instance ?? (instance = new PlayGamesPlatform()); }
        }

        public static void InitializeInstance(PlayGamesClientConfiguration configuration)
        {
            if (instance == null)
                instance = new PlayGamesPlatform();
        }

        // Makes this the platform behind UnityEngine.Social.
        public static PlayGamesPlatform Activate()
        {
            Social.Active = Instance;
            return Instance;
        }

        public ILocalUser localUser { get { return user; } }

        public ISavedGameClient SavedGame { get { return savedGame; } }

        public void ReportScore(long score, string board, Action<bool> callback)
        {
            if (callback != null)
                callback(true);
        }

        public void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            if (callback != null)
                callback(true);
        }

        public void ShowLeaderboardUI(string leaderboardId)
        {
            Debug.Log("Google Play Games: leaderboard " + leaderboardId);
        }
    }
}
