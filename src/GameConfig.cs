/*
 * JSON shape of the game config; ServerSelected names the target server.
 */
using UnityEngine;

[System.Serializable]
public class GameConfig
{
    public string ServerSelected;
}
