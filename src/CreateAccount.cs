/*
 * Opens the account-creation page in the browser, choosing the production or test address from the
 * ServerSelected value in a JSON config under StreamingAssets.
 */
using System.IO;
using UnityEngine;

public class CreateAccount : MonoBehaviour
{
    private string testLink = "https://marketplace-test.example/";
    private string productionLink = "https://marketplace.example/";
    bool isProductionServer = true;

    public void LaunchCreateAccount()
    {
        GetServerType();
        if (isProductionServer)
            Application.OpenURL(productionLink);
        else
            Application.OpenURL(testLink);
    }

    /// <summary>
    /// The config is read again on every launch, and only the exact string "Production" selects
    /// production; a missing file makes File.ReadAllText throw.
    /// </summary>
    private void GetServerType()
    {
        string path = Path.Combine(Application.streamingAssetsPath, "Config", "GameConfig.json");
        string json = File.ReadAllText(path);
        GameConfig config = JsonUtility.FromJson<GameConfig>(json);

        if (config.ServerSelected == "Production")
            isProductionServer = true;
        else
            isProductionServer = false;
    }
}
