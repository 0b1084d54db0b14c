/*
 * Keeps one persistent Firebase connection for the game. It waits for internet access and reads
 * GameConfig.json from StreamingAssets to pick the development, test or production options. It
 * then creates a named Firebase app from those options and, after the dependency check, exposes
 * Firestore, Auth and Storage instances. isFirebaseInit and the static FirebaseInitialized event
 * tell other code, such as the CSV exporter, when the services are ready, and logging out clears
 * the flag.
 */
using System;
using System.Collections;
using System.IO;
using Firebase;
using Firebase.Auth;
using Firebase.Firestore;
using Firebase.Storage;
using UnityEngine;

public class FirebaseManager : MonoBehaviour
{
    [field: SerializeField]
    public TextAsset productionJson { get; set; }
    [field: SerializeField]
    public TextAsset testJson { get; set; }
    [field: SerializeField]
    public TextAsset developmentJson { get; set; }

    public FirebaseFirestore FirebaseDb { get; private set; }
    public FirebaseAuth FirebaseAuth { get; private set; }
    public FirebaseStorage FirebaseStorage { get; private set; }

    static FirebaseManager instance;
    public static event Action FirebaseInitialized;
    public static FirebaseManager Instance { get => instance; }

    bool isFirebaseInit;
    public bool IsFirebaseInit { get => isFirebaseInit; }

    GameConfig gameConfig;

    private void Awake()
    {
        // A second copy is destroyed without subscribing or starting initialization, so the static
        // instance stays the first one that woke.
        if (instance != null && instance != this)
        {
            Destroy(gameObject);
        }
        else
        {
            instance = this;
            DontDestroyOnLoad(gameObject);

            //Subscribe
            AuthManager.LoggedOut += AuthManager_LoggedOut;

            StartCoroutine(GetConfig());
        }
    }

    private void OnDestroy()
    {
        //Unsubscribe
        AuthManager.LoggedOut -= AuthManager_LoggedOut;
    }

    /// <summary>
    /// Invokes when user logged out
    /// Setting isFirebaseInit to false
    /// Otherwise when user login for another account, it will bring the previous account instance
    /// </summary>
    private void AuthManager_LoggedOut()
    {
        // Only the flag is cleared here. The services stay assigned, and nothing in this class
        // sets the flag true again afterwards.
        isFirebaseInit = false;
    }

    IEnumerator GetConfig()
    {
        //Make sure that we have internet connection
        yield return new WaitUntil(() => (bool)InternetConnectionManager.instance);
        // This second wait reads instance, so the first wait must pass before it, once the
        // instance exists.
        yield return new WaitUntil(() => InternetConnectionManager.instance.IsConnectedToInternet);

        //Load server to connect
        var jsonData = File.ReadAllText(Path.Combine(Application.streamingAssetsPath, "Config", "GameConfig.json"));
        // JsonUtility fills GameConfig's fields by name, and ServerSelected holds the server type
        // as text.
        gameConfig = JsonUtility.FromJson<GameConfig>(jsonData);

        Debug.Log("FirebaseManager:: Server in use: " + gameConfig.ServerSelected);

        StartCoroutine(InitCO());
    }


    IEnumerator InitCO()
    {
        //load firebase app based on source use
        AppOptions app;

        // ServerSelected is compared with enum names. Any value other than Development or Test,
        // including an empty or misspelled one, selects the production options.
        if (gameConfig.ServerSelected == ServerType.Development.ToString())
        {
            app = AppOptions.LoadFromJsonConfig(developmentJson.text);
        }
        else if (gameConfig.ServerSelected == ServerType.Test.ToString())
        {
            app = AppOptions.LoadFromJsonConfig(testJson.text);
        }
        else
        {
            app = AppOptions.LoadFromJsonConfig(productionJson.text);
        }

        //create new instance of firebase app as the default app has already been initialized via firebaseoptions.json
        var firebaseApp = FirebaseApp.Create(new AppOptions
        {
            ProjectId = app.ProjectId,
            ApiKey = app.ApiKey,
            AppId = app.AppId,
            StorageBucket = app.StorageBucket
        }, "pool");

        // The app named "pool" was created with only ProjectId, ApiKey, AppId and StorageBucket
        // copied from the loaded options.
        Debug.Log("FirebaseManager:: Project ID: " + firebaseApp.Options.ProjectId);

        // All three service instances are taken after the dependency check.
        var dependencyTask = FirebaseApp.CheckAndFixDependenciesAsync();
        // WaitUntil polls the task once per frame, so the dependency check does not block the main
        // thread.
        yield return new WaitUntil(() => dependencyTask.IsCompleted);
        // On any failure, initialization stops here. The services stay null, the flag stays false,
        // and FirebaseInitialized is not raised in this run.
        if (dependencyTask.IsFaulted || dependencyTask.IsCanceled || dependencyTask.Result != DependencyStatus.Available)
        {
            Debug.LogError("FirebaseManager:: Could not resolve Firebase dependencies: " + (dependencyTask.IsFaulted || dependencyTask.IsCanceled ? dependencyTask.Exception?.ToString() : dependencyTask.Result.ToString()));
            yield break;
        }
        FirebaseDb = FirebaseFirestore.GetInstance(firebaseApp);
        FirebaseAuth = FirebaseAuth.GetAuth(firebaseApp);
        FirebaseStorage = FirebaseStorage.GetInstance(firebaseApp);

        // This is set right after GetInstance, before any other Firestore use, because Firestore
        // settings cannot be changed once the instance is in use. With persistence off, no on-disk
        // document cache is kept.
        FirebaseDb.Settings.PersistenceEnabled = false;

        // The flag is set before the event fires, so handlers that check IsFirebaseInit see true.
        isFirebaseInit = true;
        FirebaseInitialized?.Invoke();
    }
}
