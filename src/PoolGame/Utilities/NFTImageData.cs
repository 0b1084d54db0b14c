using System;
using System.Collections.Generic;
using UnityEngine;

namespace PoolGame.Utilities
{
    /// <summary>
    /// Pictures of NFT items (cues or cards), keyed by item name.
    /// </summary>
    public class NFTImageData : ScriptableObject
    {
        public SpriteTable NFTImages = new SpriteTable();

        [Serializable]
        public class SpriteTable
        {
            public Dictionary<string, Sprite> Dictionary = new Dictionary<string, Sprite>();
        }
    }
}
