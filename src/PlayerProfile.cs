/*
 * Holds one player's profile values: name, picture, coins and level figures. It also offers checks
 * for whether the coins cover a match. Coin and name changes are passed to NetworkManager.social
 * to be saved.
 */
using UnityEngine;
using NetworkManagement;

public class PlayerProfile
{
    public string id { get; private set; }
    /// <summary>
    /// True only when coins reach both prize and minCoinsCount. For example, with a prize of 200
    /// and a minimum of 100, 150 coins gives false and 250 gives true.
    /// </summary>
    public bool canPlayOffline { get { return coins >= prize && (coins < NetworkManager.social.minCoinsCount ? false : true); } }
    /// <summary>
    /// Works like canPlayOffline, but checks against minOnLinePrize.
    /// </summary>
    public bool canPlayOnLine { get { return coins >= prize && ( coins < NetworkManager.social.minOnLinePrize ? false : true); } }
    public int roomId { get; set; }
    public bool isMain { get; private set; }

    public Texture2D image { get; private set; }
    public string imageURL { get; private set; }
    public string imageName { get; private set; }

    public bool isFriend { get; private set; }
    public string userName { get; private set; }
    public int coins { get; private set; }

    public void UpdateCoinsWithoutSave(int coins)
    {
        // Because the value is its own upper bound, the clamp can only raise it. With a minimum of
        // 100, 40 becomes 100 and 500 stays 500. Nothing is saved.
        this.coins = Mathf.Clamp(coins, NetworkManager.social.minCoinsCount, coins);
    }

    public void UpdateCoins(int coins)
    {
        // Hands the amount to the social save and leaves the coins property here unchanged.
        NetworkManager.social.SaveMainPlayerCoins(coins);
    }
    public int prize { get; set; }
    public int Level { get; set; }
    public int CueLevel { get; set; }
    public int XP { get; set; }
    public int SkillPoints { get; set; }

    public PlayerState state { get; set; }

    public PlayerProfile(string id, bool isMain, Texture2D image, string imageURL, string imageName, bool isFriend, string userName, PlayerState state, int coins, int prize, int level, int xp, int CueLevel, int skillpoints)
    {
        this.id = id;
        this.isMain = isMain;
        this.image = image;
        this.imageURL = imageURL;
        this.imageName = imageName;
        this.isFriend = isFriend;
        this.userName = userName;
        this.state = state;
        this.coins = coins;
        this.prize = prize;
        this.CueLevel = CueLevel;
        Level = level;
        XP = xp;
        SkillPoints = skillpoints;
    }

    public void SetImage(Texture2D image)
    {
        // Unity's bool test on a Texture2D skips null and destroyed textures, so a failed load
        // keeps the previous image.
        if (image)
        {
            this.image = image;
        }
    }

    public void UpdateName(string userName)
    {
        // A null or empty name is ignored, so neither the field nor the saved name changes.
        if (!string.IsNullOrEmpty(userName))
        {
            this.userName = userName;
            NetworkManager.social.SaveMainPlayerName(userName);
        }
    }
}
