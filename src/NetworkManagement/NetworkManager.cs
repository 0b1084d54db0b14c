using System;
using System.Collections;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace NetworkManagement
{
    /// <summary>
    /// The online engine, the social settings and the two profiles of an online match: this
    /// device's player and the opponent.
    /// </summary>
    public static class NetworkManager
    {
        public static NetworkEngine network;
        public static readonly SocialEngine social = new SocialEngine();
        public static PlayerProfile mainPlayer;
        public static PlayerProfile opponentPlayer;

        public static event Action<PlayerProfile> OnMainPlayerLoaded;

        /// <summary>
        /// Builds the main player's profile from the signed-in account once it is loaded, with the
        /// saved coins and the current wager as prize, then raises OnMainPlayerLoaded.
        /// </summary>
        public static IEnumerator LoadMainPlayer(Texture2D image)
        {
            yield return new WaitUntil(() => AccountProfile.instance != null && AccountProfile.instance.UserData != null && AccountProfile.instance.PlayerStats != null);
            Accountdata user = AccountProfile.instance.UserData;
            PlayerStats stats = AccountProfile.instance.PlayerStats;
            mainPlayer = new PlayerProfile(user.userid, true, image, "", "", false, user.userName, PlayerState.None, social.GetMainPlayerCoins(),
                (int)GameModeSettings.instance.WagerAmount, stats.PlayerLevel, stats.PlayerXP, 1, stats.SkillPoints);
            OnMainPlayerLoaded?.Invoke(mainPlayer);
        }

        /// <summary>
        /// Brings the main player's level, XP and skill points up to date with the account.
        /// </summary>
        public static void UpdatePlayers()
        {
            if (mainPlayer != null && AccountProfile.instance != null && AccountProfile.instance.PlayerStats != null)
            {
                mainPlayer.Level = AccountProfile.instance.PlayerStats.PlayerLevel;
                mainPlayer.XP = AccountProfile.instance.PlayerStats.PlayerXP;
                mainPlayer.SkillPoints = AccountProfile.instance.PlayerStats.SkillPoints;
            }
        }

        public static void Disable()
        {
            if (network)
            {
                network.Disable();
            }
        }

        /// <summary>
        /// A profile as sent to the opponent (JSON).
        /// </summary>
        public static string PlayerToString(PlayerProfile player)
        {
            return new JObject
            {
                ["id"] = player.id, ["userName"] = player.userName, ["imageURL"] = player.imageURL, ["imageName"] = player.imageName,
                ["coins"] = player.coins, ["prize"] = player.prize, ["level"] = player.Level, ["xp"] = player.XP,
                ["cueLevel"] = player.CueLevel, ["skillPoints"] = player.SkillPoints
            }.ToString(Newtonsoft.Json.Formatting.None);
        }

        /// <summary>
        /// The opponent's profile from PlayerToString's text; isFriend tells whether the id is a friend.
        /// </summary>
        public static PlayerProfile PlayerFromString(string data, Func<string, bool> isFriend)
        {
            JObject json = JObject.Parse(data);
            string id = (string)json["id"];
            return new PlayerProfile(id, false, null, (string)json["imageURL"], (string)json["imageName"], isFriend(id), (string)json["userName"], PlayerState.None,
                (int)json["coins"], (int)json["prize"], (int)json["level"], (int)json["xp"], (int)json["cueLevel"], (int)json["skillPoints"]);
        }
    }
}
