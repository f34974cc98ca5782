// Stands in for Unity's engine API (UnityEngine.SceneManagement): SceneManager.LoadScene, carried out by EngineHost.
namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        // the scene changes at the end of the frame (EngineHost.SceneLoader builds it)
        public static void LoadScene(int sceneBuildIndex) => EngineHost.LoadScene(sceneBuildIndex);
    }
}
