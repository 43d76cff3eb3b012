using RaceCentral;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Scene flow and the race state shared between scenes. Most of it is static, so it lives on across
/// scene loads; the object named "GameManager" in each scene carries the instance members.
/// </summary>
public partial class GameManager : MonoBehaviour
{
    /// <summary>
    /// The scene the Preloader loads next; callers set it, then load the PreloaderScene.
    /// </summary>
    public static Enums.Scene NextScene;

    /// <summary>
    /// The loaded (active) scene; an additive load such as the InitScene leaves it as it was.
    /// </summary>
    public static Enums.Scene CurrentScene
    {
        get
        {
            string name = SceneManager.GetActiveScene().name;
            return System.Enum.IsDefined(typeof(Enums.Scene), name ?? "") ? (Enums.Scene)System.Enum.Parse(typeof(Enums.Scene), name) : Enums.Scene.SplashScene;
        }
    }

    public static bool IsActiveScene(Enums.Scene scene)
    {
        return CurrentScene == scene;
    }

    public static void LoadScene(Enums.Scene scene, bool additive = false)
    {
        LoadScene(scene.ToString(), additive);
    }

    /// <summary>
    /// An additive load keeps the current scene, as the splash does with the InitScene.
    /// </summary>
    public static void LoadScene(string sceneName, bool additive)
    {
        SceneManager.LoadScene(sceneName, additive ? LoadSceneMode.Additive : LoadSceneMode.Single);
    }

    public static void LoadSceneAsync(string sceneName, bool additive)
    {
        SceneManager.LoadSceneAsync(sceneName, additive ? LoadSceneMode.Additive : LoadSceneMode.Single);
    }
}
