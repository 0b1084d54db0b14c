/*
 * Persists across scenes and acts whenever the scene named "AightBallPool" becomes active. It then
 * shows only the environment chosen in currentPoolEnvironment and, for the NeoTokyo room, swaps in
 * that room's table model a quarter second later.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

public class GameEnvironmentManager : MonoBehaviour
{
    public static GameEnvironmentManager instance;

    public enum PoolEnvironments
    {
        Pool_Room,
        NeoTokyo_Room,
    }
    public PoolEnvironments currentPoolEnvironment;
    private void Start()
    {
        // A duplicate is destroyed and returns before it subscribes to the scene event.
        if(instance != null && instance != this) { Destroy(gameObject); return; }
        instance = this;
        DontDestroyOnLoad(this);

        SceneManager.activeSceneChanged += SceneManager_activeSceneChanged;
    }

    private void SetGameEnvironment(int game)
    {
        if(game == 1)
        {
            Transform PoolEnvParents = GameObject.Find("Environments").GetComponent<Transform>();
            
            foreach (Transform item in PoolEnvParents) { item.gameObject.SetActive(false); }

            // The enum value's name must match a child of "Environments" exactly; for example,
            // NeoTokyo_Room finds the child named "NeoTokyo_Room".
            PoolEnvParents.Find(currentPoolEnvironment.ToString()).gameObject.SetActive(true);
            // Invoke delays SetPoolTable by 0.25 seconds on this component.
            Invoke(nameof(SetPoolTable), .25f);

        }  
    }

    void SetPoolTable()
    {
        if (currentPoolEnvironment == PoolEnvironments.NeoTokyo_Room)
        {
            GameObject.Find("PoolTable3D").transform.Find("PoolTable/NeoTokyoPoolTable").gameObject.SetActive(true);
            GameObject.Find("PoolTable3D").transform.Find("PoolTable").GetComponent<MeshRenderer>().enabled = false;
        }
    }

    private void SceneManager_activeSceneChanged(Scene arg0, Scene arg1)
    {
        // The handler stays on the static SceneManager event after this object is destroyed.
        // Unity's == reports a destroyed object as null, so the handler returns early in that
        // case.
        if (this == null) { return; }
        if (SceneManager.GetActiveScene().name == "AightBallPool")
        {
            SetGameEnvironment(1); //Pool
        }
    }
}
