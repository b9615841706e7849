// Stand-in for Unity's UnityEngine.SceneManagement.SceneManager: scenes are C# builders registered with
// StandIn.RegisterScene; LoadScene takes effect at the end of the frame.
namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static void LoadScene(string sceneName) { StandIn.sceneToLoad = sceneName; }
    }
}
