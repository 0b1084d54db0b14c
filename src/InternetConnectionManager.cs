/*
 * Checks internet access with a persistent single instance that sends a request to a configurable
 * URL 4 seconds after start and then every 15 seconds. A failed request opens the loading panel
 * with an error message and marks the connection as down. The first success after that, or the
 * very first success, closes the panel when the account profile is initialized and marks the
 * connection as up.
 */
using UnityEngine;
using UnityEngine.Networking;
using System.Collections;

public class InternetConnectionManager : MonoBehaviour
{
    public bool IsConnectedToInternet { get; private set; }

    /// <summary>
    /// This wait is used only before the first check, and every later check waits 15 seconds.
    /// </summary>
    private readonly WaitForSeconds initialWaitTime = new(4f);
    private readonly WaitForSeconds intervalCheckTime = new(15f);
    [SerializeField] private string URL = "https://google.com/";
    private readonly string errorMessage = "Internet connection error! \nPlease, check your connection";
    private bool isFirstCheck = true;
    private UnityWebRequest request;

    public static InternetConnectionManager instance;

    private void Awake()
    {
        // A second instance destroys itself before it can start its own checking loop.
        if (instance != null && instance != this)
        {
            Destroy(gameObject);
            return;
        }
        else
        {
            instance = this;
        }

        // The object survives scene loads, so the checks keep running across scenes.
        DontDestroyOnLoad(gameObject);
        StartCoroutine(CheckInternetConnection());
    }

    private IEnumerator CheckInternetConnection()
    {

        while (true)
        {
            if (isFirstCheck)
            {
                isFirstCheck = false; 
                yield return initialWaitTime; 
            }
            else
            {
                yield return intervalCheckTime;
            }

            // Each check builds a new request, which is disposed after its result has been
            // handled.
            request = new UnityWebRequest(URL)
            {
                downloadHandler = new DownloadHandlerBuffer()
            };

            yield return request.SendWebRequest();

            switch (request.result)
            {
                //Should NEVER fire
                case UnityWebRequest.Result.InProgress:
                    break;

                case UnityWebRequest.Result.Success:
                    // The flag starts false, so the first successful check also passes this test.
                    if (!IsConnectedToInternet)
                    {
                        // The panel is closed only once the account profile is initialized, but
                        // the connection is marked as up either way.
                        if (AccountProfile.instance.IsInit == true)
                        {
                            LoadingPanel.instance.ClosePanel();
                        }

                        IsConnectedToInternet = true;
                    }
                    break;

                case UnityWebRequest.Result.ConnectionError:
                case UnityWebRequest.Result.ProtocolError:
                case UnityWebRequest.Result.DataProcessingError:
                    LoadingPanel.instance.OpenPanel();
                    LoadingPanel.instance.SetInfoText(errorMessage);
                    IsConnectedToInternet = false;
                    break;
            }

            request.Dispose();
            request = null;
        }
    }
}
