/*
 * Holds inspector-assigned references to the home menu's canvas, its pages, the game info panel,
 * the player profile UI and a list of HomeMenuPanel entries. It has no behaviour of its own and
 * exposes all but the profile UI through read-only properties.
 */
using MetaHub.UI.Home;
using PoolGame.UI.Home;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class HomeUIManager : MonoBehaviour
{
    [field: SerializeField] public GameObject MainMenucCanvas { get; private set; }

    [field: SerializeField] public MainMenuPanel mainMenuPanel { get; private set; }
    [field: SerializeField] public GameDownloadsPage gameDownloadsPage { get; private set; }
    [field: SerializeField] public GamesLibraryPage gamesLibraryPage { get; private set; }
    [field: SerializeField] public MyGamesPage myGamesPage { get; private set; }
    [field: SerializeField] public SettingsPage settingsPage { get; private set; }
    [field: SerializeField] public GameInfoPanel gameInfoPanel { get; private set; }

    [SerializeField] private PlayerProfileUI playerProfileUI;


    [field: SerializeField] public List<HomeMenuPanel> PanelList { get; private set; }
}
