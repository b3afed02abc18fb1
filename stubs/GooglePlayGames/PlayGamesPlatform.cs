// Stand-in for Google Play Games (GooglePlayGames): a local player whose sign-in succeeds; scores and achievements report once signed in.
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
    // The engine's local platform, with the saved games and leaderboard UI of Play Games.
    public class PlayGamesPlatform : LocalPlatform
    {
        private static PlayGamesPlatform instance;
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

        public ISavedGameClient SavedGame { get { return savedGame; } }

        public void ShowLeaderboardUI(string leaderboardId)
        {
            Debug.Log("Google Play Games: leaderboard " + leaderboardId);
        }
    }
}
