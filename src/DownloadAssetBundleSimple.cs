/*
 * Downloads a scene asset bundle and loads its first scene as soon as the component starts, always
 * using list index 0. The version is read as plain text from the matching entry in a parallel list
 * of version URLs. The bundle request waits until that version is nonzero, and then Unity's cache
 * is keyed by the URL and that version.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;

public class DownloadAssetBundleSimple : MonoBehaviour
{
    /// <summary>
    /// The two lists are matched by index, so both must hold an entry at every scene index that is
    /// used.
    /// </summary>
    [Header("Scene URL must correlate to version URL in the index of the list. \nFor example, driving range scene asset bundle is [0], \nand therefore driving range version number must be [0]")]
    [SerializeField]
    private List<string> sceneUrls;
    private string sceneUrl;
    [SerializeField]
    private List<string> versionUrls;
    private string versionUrl;
    private uint version;
    // Start is called before the first frame update
    void Start()
    {
        StartCoroutine(DownloadAssetBundleFromServer(0));
    }

    private void GetUrls(int sceneIndex)
    {
        sceneUrl = sceneUrls[sceneIndex];
        versionUrl = versionUrls[sceneIndex];
    }

    private IEnumerator DownloadAssetBundleFromServer(int gameScene)
    {
        GetUrls(gameScene);
        StartCoroutine(GetVersionNumber());

        // Needed since the version number web request is sometimes not done by the time
        //  the asset bundle request below is started.
        yield return new WaitUntil(() =>
        {
            // A failed version request, or a version text of "0", leaves the version at 0, so this
            // wait never ends.
            return version != 0;
        });

        using (UnityWebRequest www = UnityWebRequestAssetBundle.GetAssetBundle(sceneUrl, version, 0))
        {
            UnityWebRequestAsyncOperation uwr = www.SendWebRequest();

            while (!uwr.isDone)
            {
                // Progress is logged on every frame while the request runs, from 0 to 100 percent.
                Debug.LogError("Download percentage: " + (www.downloadProgress * 100f));
                yield return null;
            }

            if (www.result == UnityWebRequest.Result.ConnectionError || www.result == UnityWebRequest.Result.ProtocolError)
            {
                Debug.LogError("Error on the get request at: " + sceneUrl + " " + www.error);
            }
            else
            {
                AssetBundle bundle = DownloadHandlerAssetBundle.GetContent(www);
                var bundlePaths = bundle.GetAllScenePaths();

                // The first scene path in the bundle is loaded.
                LoadSceneFromAssetBundles(bundlePaths[0], bundle);

                yield return new WaitForEndOfFrame();
            }
            www.Dispose();
        }
    }

    private void LoadSceneFromAssetBundles(string scene, AssetBundle bundle)
    {
        // An empty scene path only logs an error, and no scene is loaded.
        if (scene != "")
        {
            SceneManager.LoadScene(scene);
            return;
        }

        Debug.LogError("Game Object from Asset Bundle is null...");
    }

    public IEnumerator GetVersionNumber()
    {
        using (UnityWebRequest www = UnityWebRequest.Get(versionUrl))
        {
            yield return www.SendWebRequest();

            if (www.error != null)
            {
                Debug.Log("UnityWebRequest has an error " + www.error);
            }
            else
            {
                Debug.Log("Found Version: " + www.downloadHandler.text);
                // The response body must be a plain integer, so the text "5" gives version 5.
                int ver = int.Parse(www.downloadHandler.text);
                version = (uint)ver;
            }
        }
    }
}
