// Stand-in for the Unity engine's scene manager (UnityEngine.SceneManagement), written from the game's calls.
namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>Destroys every object not kept by DontDestroyOnLoad, then builds the scene registered with
        /// Engine.RegisterScene and awakens it; called during a frame, this happens at the frame's end.</summary>
        public static void LoadScene(int sceneBuildIndex) { Engine.LoadScene(sceneBuildIndex); }
    }
}
