/*
 * Keeps one persistent lookup from NFT names to sprites, with separate tables for cues and cards;
 * any later copy destroys itself in Awake, so Instance stays the first one.
 */
using PoolGame.Utilities;
using UnityEngine;

public class NFTImageChecker : MonoBehaviour
{
    [SerializeField] private NFTImageData cueImageData;
    [SerializeField] private NFTImageData cardImageData;
    private static NFTImageChecker instance;
    
    public static NFTImageChecker Instance => instance;

    private void Awake()
    {
        if (instance != null && instance != this)
        {
            Destroy(gameObject);
        }
        else
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
    }
    
    /// <summary>
    /// A name not found falls back to the "Default Cue" entry, so the cue table is expected to hold
    /// that key.
    /// </summary>
    public Sprite GetCueImage(string cueName)
    {
        if (cueImageData.NFTImages.Dictionary.TryGetValue(cueName, out Sprite cueImage))
        {
            return cueImage;
        }
        return cueImageData.NFTImages.Dictionary["Default Cue"];
    }

    /// <summary>
    /// Uses the same fallback, with the card table's "Default Card" entry.
    /// </summary>
    public Sprite GetCardImage(string cardName)
    {
        if (cardImageData.NFTImages.Dictionary.TryGetValue(cardName, out Sprite cardImage))
        {
            return cardImage;
        }
        return cardImageData.NFTImages.Dictionary["Default Card"];
    }
}
