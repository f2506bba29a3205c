/*
 * Keeps the active scene in a static field, because SceneManager is only given a build index. Load
 * replaces the scene and plays that scene's sound. The additive loads set IsLoading and leave
 * current unchanged.
 */
using UnityEngine.SceneManagement;

public class Scene
{
    public static SceneName current = SceneName.Editor;
    public static bool IsLoading { get; set; }

    public static bool IsFirstScene => current == SceneName.Editor;
    public static bool IsGame => current == SceneName.Game;

    public static void Load(SceneName sceneName)
    {
        current = sceneName;
        // SceneName values are used as build indices, so the enum order must match the scene order
        // in the build settings.
        SceneManager.LoadScene((int)sceneName);
        Library.sound.Play(sceneName);
    }

    static void Load(SceneName sceneName, LoadSceneMode loadSceneMode)
    {
        current = sceneName;
        SceneManager.LoadScene((int)sceneName, loadSceneMode);
    }

    public static void LoadAdditive(int sceneId)
    {
        IsLoading = true;
        SceneManager.LoadScene(sceneId, LoadSceneMode.Additive);
    }

    public static void LoadAdditive(string sceneName)
    {
        IsLoading = true;
        SceneManager.LoadScene(sceneName, LoadSceneMode.Additive);
    }
}
