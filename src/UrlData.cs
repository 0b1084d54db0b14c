/*
 * Six link strings read from Firestore for Discord, marketplace, privacy policy, registration,
 * wallet and website, each kept as a plain string.
 */
using System;
using Firebase.Firestore;

[Serializable]
[FirestoreData]
public class UrlData
{
    [FirestoreProperty]
    public string DiscordURL { get; set; }
    
    [FirestoreProperty]
    public string MarketPlaceURL { get; set; }
    
    [FirestoreProperty]
    public string PrivacyPolicyURL { get; set; }
    
    [FirestoreProperty]
    public string RegisterURL { get; set; }
    
    [FirestoreProperty]
    public string WalletURL { get; set; }
    
    [FirestoreProperty]
    public string WebsiteURL { get; set; }
}
