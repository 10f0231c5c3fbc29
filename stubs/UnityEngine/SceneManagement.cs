/*
 * Stand-in for the Unity engine's SceneManager (plain, no rendering): scene files do not exist;
 * a scene is a builder that the host registered with EngineLoop.RegisterScene. At the end of the
 * frame the load drops the root objects that are not DontDestroyOnLoad, runs the builder and
 * marks the operation done.
 */
namespace UnityEngine.SceneManagement
{
    public class SceneManager
    {
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            return EngineLoop.LoadSceneAsync(sceneName);
        }
    }
}
