using UnityEngine;

namespace NetworkManagement
{
    /// <summary>
    /// The main player's saved coins and name (PlayerPrefs), the coin minimums to play, and the
    /// friends list, which this game does not have.
    /// </summary>
    public class SocialEngine
    {
        public int minCoinsCount;
        public int minOnLinePrize;

        public int GetMainPlayerCoins()
        {
            return PlayerPrefs.GetInt("MainPlayerCoins");
        }

        public void SaveMainPlayerCoins(int coins)
        {
            PlayerPrefs.SetInt("MainPlayerCoins", coins);
        }

        public void SaveMainPlayerName(string name)
        {
            PlayerPrefs.SetString("MainPlayerName", name);
        }

        public string[] GetFriendsId()
        {
            return new string[0];
        }
    }
}
