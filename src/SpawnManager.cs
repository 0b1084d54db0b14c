/*
 * Places the local character when a scene starts and moves it on fast-travel requests. Init
 * records the singleton, waits in the hub scene until the networked player has spawned, picks the
 * male or female controller outside the hub from the avatar data, and then calls SpawnPlayer.
 * SpawnPlayer and FastTravelCO both rebuild the portal references through FindAndSavePortals
 * before choosing a Transform, and they fall back to a default or skip the move when none is
 * found. The PlayerPrefs keys ActiveGame, ActiveScene and ActiveMode select the spawn point.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Opsive.UltimateCharacterController.Character;
using UnityEngine.UI;

public class SpawnManager : MonoBehaviour
{
    public static SpawnManager instance;

    //FOR FIND PORTALS
    private List<Transform> golfPortals;
    private List<Transform> poolPortals;
    private Transform wardrobePortal;
    private Transform dockPortal;
    private Transform centralParkPortal;
    private Transform neoTokyoPortal;
    private Transform poolHallPortal = null;
    //FOR FIND PORTALS

    //FOR PLAYER SPAWN
    public UltimateCharacterLocomotion tpc;
    public UltimateCharacterLocomotion tpc_m;
    public UltimateCharacterLocomotion tpc_f;
    [SerializeField] private Image fadeImage;
    [SerializeField] private Transform defaultSpawnPoint;
    private AvatarManager avatarManager;
    
    [SerializeField] private Sprite spawnLocationImage;
    [SerializeField] private Sprite wardrobeLocationImage;
    [SerializeField] private Sprite centralParkLocationImage;
    [SerializeField] private Sprite golfLocationImage;
    [SerializeField] private Sprite poolHallLocationImage;
    [SerializeField] private Sprite neoTokyoLocationImage;

    void Start()
    {
        StartCoroutine(Init());
    }

    IEnumerator Init()
    {
        // Assigned in the first step of the coroutine, which runs synchronously inside Start, so
        // instance is unset until Start runs on this object.
        instance = this;
        
        //To Wait for Avatar Instantiated
        if(SceneManager.GetActiveScene().name == "MetaverseHubBuilding")
        {
            yield return new WaitUntil(() => HubMultiplayerManager.playerSpawned);
        }

        avatarManager = GameObject.Find("Avatar Manager").GetComponent<AvatarManager>();

        // Without avatar data the coroutine ends here and SpawnPlayer is not called, so the
        // character is not repositioned.
        if(avatarManager.CurrentAvatarData == null)
        {
            yield break;
        }

        if(SceneManager.GetActiveScene().name != "MetaverseHubBuilding")
        {
            // Any gender value other than these two keeps the controller assigned in the inspector
            // as tpc.
            if(avatarManager.CurrentAvatarData["gender"].ToString() == "Male")
            {
                tpc = tpc_m;
            }
            else if(avatarManager.CurrentAvatarData["gender"].ToString() == "Female")
            {
                tpc = tpc_f;
            }
        }
        
        SpawnPlayer();
    }

    //FOR PLAYER SPAWN

    public void SpawnPlayer()
    {
        FindAndSavePortals();

        Transform spawnPoint = null;

        if(PlayerPrefs.HasKey("ActiveGame"))
        {
            int activeGame = PlayerPrefs.GetInt("ActiveGame");
            int activeScene = PlayerPrefs.GetInt("ActiveScene");
            int activeMode = PlayerPrefs.GetInt("ActiveMode");   

            // ActiveGame picks the branch. Golf and pool delete the key, so the next spawn starts
            // at the default point. The -2, -3 and -7 cases apply only in the hub scene and keep
            // the key.
            switch (activeGame)
            {
                case 0:

                    spawnPoint = golfPortals[0];
                    PlayerPrefs.DeleteKey("ActiveGame");
                    break;
                
                case 1:

                    // Pool applies only when ActiveScene is 0; any other value leaves spawnPoint
                    // null, so the default point is used and the key is kept.
                    if(activeScene != 0) break;

                    // ActiveMode indexes poolPortals. With three pool portals, mode 2 spawns at
                    // the third portal's SpawnPos child, while mode 3 or higher falls back to the
                    // default point.
                    if(poolPortals.Count <= activeMode)
                    {
                        spawnPoint = defaultSpawnPoint;
                        PlayerPrefs.DeleteKey("ActiveGame");
                        break;
                    }      

                    spawnPoint = poolPortals[activeMode].transform.Find("SpawnPos");
                    PlayerPrefs.DeleteKey("ActiveGame");
                    break;

                case -2:
                    if(SceneManager.GetActiveScene().name == "MetaverseHubBuilding")
                    {
                        spawnPoint = wardrobePortal;     
                    }
                    break;

                case -3:
                    if(SceneManager.GetActiveScene().name == "MetaverseHubBuilding")
                    {
                        spawnPoint = neoTokyoPortal;   
                    }
                    break;

                case -7:
                    if(SceneManager.GetActiveScene().name == "MetaverseHubBuilding")
                    {
                        spawnPoint = poolHallPortal;   
                    }
                    break;
            }
        }
        else
        {
            spawnPoint = defaultSpawnPoint;
        }

        // Any case that found nothing, unknown ActiveGame values included, ends at the default
        // point.
        if(spawnPoint == null)
        {
            spawnPoint = defaultSpawnPoint;
        }

        tpc.SetPosition(spawnPoint.position);        
    }

    private void FindAndSavePortals()
    {
        LauncherManager launcher = LauncherManager.instance;

        if(SceneManager.GetActiveScene().name == "NeoTokyoRoom")
        {
            // The NeoTokyo list has six slots, so ActiveMode 0 maps to the practice trigger and 5
            // maps to the PVP trigger; slots 1 to 4 are null.
            poolPortals = new List<Transform>(0);
            
            poolPortals.Add(launcher.transform.Find("NeoTokyoPoolPracticeTrigger"));
            poolPortals.Add(null);
            poolPortals.Add(null);
            poolPortals.Add(null);
            poolPortals.Add(null);
            poolPortals.Add(launcher.transform.Find("NeoTokyoPoolPVPTrigger"));
        }
        else
        {
            golfPortals = new List<Transform>(0);
        
            // Golf uses the single entry at index 0, which both SpawnPlayer and FastTravelCO read.
            golfPortals.Add(launcher.transform.Find("Triggers/Golf/AllGolfLauncherTrigger"));

            poolPortals = new List<Transform>(0);
            // Pool portals are taken in child order under Triggers/Pool, so each portal's sibling
            // position is the ActiveMode value that selects it.
            foreach(Transform portal in launcher.transform.Find("Triggers").Find("Pool"))
            {
                poolPortals.Add(portal);
            }
            // The dock, central park, wardrobe, NeoTokyo and pool hall references are refreshed
            // only in the hub scene; elsewhere they keep their previous values.
            if(SceneManager.GetActiveScene().name == "MetaverseHubBuilding")
            {
                dockPortal = GameObject.Find("DockSpawnPoint").transform;
                centralParkPortal = GameObject.Find("CentralParkSpawnPoint").transform;
                wardrobePortal = launcher.transform.Find("Triggers/Wardrobe/WardrobeLauncherTrigger");
                neoTokyoPortal = launcher.transform.Find("Triggers/NeoTokyo/NeoTokyoTrigger");
                poolHallPortal = launcher.transform.Find("Triggers/PoolRoom/PoolRoomTrigger");
            }
        }
    }
    public void FastTravel(int index)
    {
        WorldMapManager.instance.EnableMinimap(false);
        StartCoroutine(FastTravelCO(index));
    } 
    public IEnumerator FastTravelCO(int index)
    {
        FindAndSavePortals();

        // UI controls stay active for the whole trip and are deactivated at the end, after the
        // fade has been open for 2.5 seconds in total.
        LauncherManager.instance.ActivateUIControls(true);

        SetFastTravelBackground(index);

        fadeImage.gameObject.SetActive(true);
        fadeImage.GetComponent<Fader>().Open();

        // The half-second wait lets the fade cover the screen before the character is moved.
        yield return new WaitForSeconds(0.5f);
        
        Transform spawnPoint = null;

        // The index mapping matches SetFastTravelBackground: 0 is the dock, 1 the wardrobe, 2
        // central park, 3 golf, 4 the pool hall and 5 NeoTokyo. An index outside 0 to 5, or a
        // portal that was not found, leaves the character in place while the fade still runs.
        switch (index)
        {
            case 0:
                spawnPoint = dockPortal;
                break;
            case 1:
                spawnPoint = wardrobePortal;
                break;
            case 2:
                spawnPoint = centralParkPortal;
                break;
            case 3:
                spawnPoint = golfPortals[0];
                break;
            case 4:
                spawnPoint = poolHallPortal;
                break;
            case 5:
                spawnPoint = neoTokyoPortal;
                break;
        }

        if(spawnPoint != null)
        {
            tpc.SetPosition(spawnPoint.position);
        }

        yield return new WaitForSeconds(2f);

        LauncherManager.instance.DeActivateUIControls(true);

        fadeImage.GetComponent<Fader>().Hide();
    }

    private void SetFastTravelBackground(int index)
    {
        switch (index)
        {
            case 0:
                fadeImage.sprite = spawnLocationImage;
                break;
            case 1:
                fadeImage.sprite = wardrobeLocationImage;
                break;
            case 2:
                fadeImage.sprite = centralParkLocationImage;
                break;
            case 3:
                fadeImage.sprite = golfLocationImage;
                break;
            case 4:
                fadeImage.sprite = poolHallLocationImage;
                break;
            case 5:
                fadeImage.sprite = neoTokyoLocationImage;
                break;
            
            default:
                break;
        }

    }
}
