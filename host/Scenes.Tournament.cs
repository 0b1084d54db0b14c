using System.Linq;
using PoolGame.Photon.Tournament;
using PoolGame.UI.Home;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Host
{
    public static partial class Scenes
    {
        /// <summary>Home's tournament state kept across scenes: the manager with the room maker and joiner it pairs players by.</summary>
        static void TournamentNetwork()
        {
            var network = Make<TournamentNetworkManager>("TournamentNetworkManager");
            Set(network, "CreateTournamentRoom", network.gameObject.AddComponent<CreateTournamentRoom>());
            Set(network, "JoinTournamentRoom", network.gameObject.AddComponent<JoinTournament>());
        }

        /// <summary>The table's tournament end panel: EndGamePanel finds it by its path, "UI/MainCanvas/TournamentEndGamePanel",
        /// so it stands active, its texts blank until a round ends.</summary>
        static void PoolTournamentEnd()
        {
            var main = Make("MainCanvas", Canvas("UI").transform);
            Make<TournamentEndGamePanel>("TournamentEndGamePanel", main.transform);
        }

        /// <summary>The pool rooms' tournament panels: the list the launcher's Tournament portal opens, a tournament's
        /// details with the paid join, the lobby's live entrant list, the wait panel and the 8-4-2-1 roster; and the
        /// TournamentManager the list reads (the room is loaded after login, so its Awake finds the profile and Firestore).</summary>
        static void PoolTournaments(Transform ui, PoolGame.UI.HomeMenuController menu, PoolGame.UI.UIController controller)
        {
            var manager = Make<TournamentManager>("TournamentManager", ui);
            var start = PoolPanel<TournamentStartPanel>("TournamentStartPanel", ui);
            Set(start, "tournamentManager", manager);
            Set(start, "content", Make("Content", start.transform).transform);
            Set(start, "tournamentButton", SceneManager.MakePrefab("TournamentButton", go => go.AddComponent<PoolGame.Tournament.TournamentButton>()).GetComponent<PoolGame.Tournament.TournamentButton>());
            var info = PoolPanel<TournamentInfoPanel>("TournamentInfoPanel", ui);
            Set(info, "joinTournament", Make<JoinTournament>("JoinTournament", info.transform));
            var lobby = PoolPanel<TournamentLobbyPanel>("TournamentLobbyPanel", ui);
            Set(lobby, "lobbyUserPrefab", SceneManager.MakePrefab("LobbyUser", go => go.AddComponent<TournamentLobbyUser>()).GetComponent<TournamentLobbyUser>());
            var wait = PoolPanel<TournamentWaitPanel>("TournamentWaitPanel", ui);
            Label("Text", wait.transform, "Waiting for your opponent");
            var roster = PoolPanel<TournamentRosterPanel>("TournamentRosterPanel", ui);
            roster.gameObject.AddComponent<TournamentRosterManager>();
            var content = new GameObject("Content", typeof(RectTransform)).transform;
            content.SetParent(roster.transform, false);
            Set(roster, "content", content);
            SceneFiller.LeftUnset.Add("TournamentRosterBlock.targetBlock");
            Set(roster, "rosterBlockPrefab", SceneManager.MakePrefab("RosterBlock", go => go.AddComponent<TournamentRosterBlock>()).GetComponent<TournamentRosterBlock>());
            Set(roster, "rosterHolderPrefab", SceneManager.MakePrefab("RosterHolder", go => go.AddComponent<TournamentRosterHolder>().Content = Make("Content", go.transform).transform).GetComponent<TournamentRosterHolder>());
            var panels = new HomeMenuPanel[] { start, info, lobby, wait, roster };
            foreach (var (field, panel) in new[] { "TournamentStartPanel", "TournamentInfoPanel", "TournamentLobbyPanel", "TournamentWaitPanel", "TournamentRosterPanel" }.Zip(panels))
                Set(menu, field, panel);
            Set(controller, "homeMenuPanels", Get<HomeMenuPanel[]>(controller, "homeMenuPanels").Concat(panels).ToArray());
        }
    }
}
