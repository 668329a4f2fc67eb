// Part of the stand-in for the Unity engine: UnityEngine.SceneManagement.SceneManager.
namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>Done at the end of the frame: all but DontDestroyOnLoad objects go, then the host builds the scene.</summary>
        public static void LoadScene(string sceneName) { EngineHost.RequestSceneLoad(sceneName); }
    }
}
