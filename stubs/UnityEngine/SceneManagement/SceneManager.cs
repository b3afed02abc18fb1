// Stand-in for the Unity engine's scene manager (UnityEngine.SceneManagement), written from the game's calls.
namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        // Destroys what DontDestroyOnLoad does not keep, then builds the registered scene (at the frame's end during a frame).
        public static void LoadScene(int sceneBuildIndex) { Engine.LoadScene(sceneBuildIndex); }
    }
}
