/*
 * Keeps a single LinkManager alive across scene loads, with methods that each open one URL from
 * UrlData.
 */
using UnityEngine;

public class LinkManager : MonoBehaviour
{
    public static LinkManager Instance { get; private set; }

    public UrlData UrlData = new UrlData();

    private void Awake()
    {
        // A second instance destroys its whole GameObject and returns before claiming Instance, so
        // the first instance stays.
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }

        Instance = this;
        DontDestroyOnLoad(gameObject);
    }

    public void OpenMarketplace() => Application.OpenURL(UrlData.MarketPlaceURL);
    public void OpenWallet() => Application.OpenURL(UrlData.WalletURL);
    public void OpenWebsite() => Application.OpenURL(UrlData.WebsiteURL);
    public void OpenDiscord() => Application.OpenURL(UrlData.DiscordURL);
    public void OpenRegisterSite() => Application.OpenURL(UrlData.RegisterURL);
    public void OpenPrivacyPolicy() => Application.OpenURL(UrlData.PrivacyPolicyURL);
}
