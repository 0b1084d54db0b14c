using System.Globalization;
using System.Linq;
using BallPool.Mechanics;
using UnityEngine;

namespace NetworkManagement
{
    /// <summary>
    /// Shots as text for the network ("px,py,pz;ix,iy,iz": strike point and impulse) and saving
    /// the game's preferences.
    /// </summary>
    public static class DataManager
    {
        public static string ImpulseToString(Impulse impulse)
        {
            return string.Join(";", new[] { impulse.point, impulse.impulse }.Select(v => string.Join(",", new[] { v.x, v.y, v.z }.Select(f => f.ToString("R", CultureInfo.InvariantCulture)))));
        }

        public static Impulse ImpulseFromString(string data)
        {
            Vector3[] v = data.Split(';').Select(part => part.Split(',').Select(f => float.Parse(f, CultureInfo.InvariantCulture)).ToArray())
                .Select(f => new Vector3(f[0], f[1], f[2])).ToArray();
            return new Impulse(v[0], v[1]);
        }

        /// <summary>
        /// Writes the preferences to disk as the game scene starts.
        /// </summary>
        public static void SaveGameData()
        {
            PlayerPrefs.Save();
        }
    }
}
