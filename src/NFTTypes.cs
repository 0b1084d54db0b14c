/// <summary>
/// Kinds of NFT in the inventory: the pool items (cue, club, card) and the wardrobe items, each
/// with its own *DataNFT class.
/// </summary>
public enum NFTTypes
{
    Cue,
    Club,
    Card,
    Avatar,
    App_Upper,
    App_Lower,
    Footwear,
    Accessory
}
