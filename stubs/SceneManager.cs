// Stand-in for Unity's scene manager (UnityEngine.SceneManagement). Not Unity's code: the scene
// registered with Engine.RegisterScene under that name is built at the end of the frame.
namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static void LoadScene(string sceneName) => Engine.RequestScene(sceneName);
    }
}
