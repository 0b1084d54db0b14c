/*
 * Tracks whether the metaverse scene is loaded, switches it in or out, and raises EventManager
 * notifications around each change; instance points at the last component to run Awake.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class MetaverseController : MonoBehaviour
{
    public static MetaverseController instance;
    public bool MetaLoaded { get; private set; }

    void Awake()
    {
        instance = this;
    }

    public void LoadMeta()
    {
        Debug.Log("load meta");
        MetaLoaded = true;
        // Build index 1 is loaded in single mode, which replaces the scenes currently open.
        SceneManager.LoadScene(1);
        EventManager.OnBeginLoading();
    }
    public void UnLoadMeta()
    {
        Debug.Log("unload meta");
        MetaLoaded = false;
        SceneManager.UnloadSceneAsync("MetaVerse");
        EventManager.OnMetaQuitGame();
        EventManager.OnBeginLoading();
    }
}
