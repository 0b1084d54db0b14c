// Stand-in for the Ultra game platform's sign-in SDK (UltraManager, UltraData): no platform account, so the game uses its own email sign-in.
using System.Collections.Generic;
using TMPro;
using UnityEngine;

/// <summary>
/// The platform sign-in singleton (made on first use if the scene has none). No browser sign-in
/// happens here: it completes at once with BrowserLogin false and an empty player.
/// </summary>
public class UltraManager : MonoBehaviour
{
    static UltraManager instance;
    public static UltraManager Instance
    {
        get { if (instance == null) instance = new GameObject("UltraManager").AddComponent<UltraManager>(); return instance; }
    }

    public bool BrowserLogin;
    public bool UltraCompleted;
    public UltraData.UltraPlayer ultraPlayer = new UltraData.UltraPlayer();
    public TMP_Text ultraSignUpMessage;

    void Awake()
    {
        if (instance != null && instance != this) { Destroy(gameObject); return; }
        instance = this;
        DontDestroyOnLoad(gameObject);
        UltraCompleted = true;
    }
}

namespace UltraData
{
    /// <summary>The signed-in platform player: name and the uniqs (NFTs) its wallet holds.</summary>
    public class UltraPlayer
    {
        public string userName = "";
        public NftData nftData = new NftData();
    }

    public class NftData
    {
        public QueryData uniqsOfWallet = new QueryData();
    }

    /// <summary>A query's result: the uniqs found.</summary>
    public class QueryData
    {
        public List<Data> data = new List<Data>();

        public class Data
        {
            public Factory factory = new Factory();
            public Metadata metadata = new Metadata();
        }
        public class Factory { public string id; }
        public class Metadata { public Content content = new Content(); }
        public class Content { public string name; public string description; }
    }
}
