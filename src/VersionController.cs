/*
 * Checks the running build against a version record fetched from the database once Firebase
 * reports it is ready. The handler is subscribed only while the component is enabled. The database
 * request is made after a database manager exists, and its callback stores the result in a field
 * that the version check then reads.
 */
using System.Collections;
using UnityEngine;

public class VersionController : MonoBehaviour
{
    private ClientVersion clientVersion;

    [SerializeField]
    private VersionNotifier versionNotifier;

    private void OnEnable()
    {
        FirebaseManager.FirebaseInitialized += FirebaseManager_FirebaseInitialized;
    }

    private void OnDisable()
    {
        FirebaseManager.FirebaseInitialized -= FirebaseManager_FirebaseInitialized;
    }

    private void FirebaseManager_FirebaseInitialized()
    {
        StartCoroutine(CheckVersionCO());
    }

    private IEnumerator CheckVersionCO()
    {
        string appVersion = Application.version;

        yield return new WaitUntil(() => DatabaseManager.instance != null);
        // GetVersion stores its result in the field read below. A null result, or none by the time
        // this coroutine ends, shows no notice.
        yield return StartCoroutine(DatabaseManager.instance.GetVersion(GetVersion));

        string windowVersion = clientVersion != null ? clientVersion.WindowsVersion : null;
        // This is an exact string comparison, so an app version of "1.2" and a stored "1.20" also
        // count as different.
        if (clientVersion != null && appVersion != windowVersion)
        {
            versionNotifier.SetAndOpenNotifyText(clientVersion, windowVersion);
        }
    }

    private void GetVersion(ClientVersion clientVersion)
    {
        this.clientVersion = clientVersion;
    }
}
