using System;
using UnityEngine;

/// <summary>
/// The cover and gameplay pictures of one library game, matched by name.
/// </summary>
[Serializable]
public class GameImages
{
    public string GameName;
    public Texture GameImageCover;
    public Texture[] GamePlayImages;
}
