using CC;
using dorveMex.Hub.Launcher.UI;
using Opsive.Shared.Input;
using Opsive.UltimateCharacterController.Character;
using Photon.Pun;
using TMPro;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Localization.Components;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Host
{
    public static partial class Scenes
    {
        /// <summary>Pool-specific objects of the scenes holding pool portals (the hub, NeoTokyoRoom, Pool Hall Interior), with the
        /// tournament panels in the Pool Hall alone: the pool area's file.</summary>
        static partial void PoolRoomExtras(Transform root, bool tournaments);

        /// <summary>Home's hub objects: the menu's Metaverse button and the pool environment kept across scenes.</summary>
        static partial void HomeHub(Transform ui, Transform menu, Transform canvas)
        {
            Button("MetaverseButton", menu, Object.FindObjectOfType<AuthManager>(true).OpenMetaverse, "Metaverse");
            Make<GameEnvironmentManager>("GameEnvironmentManager");
            SceneFiller.LeftUnset.Add("AvatarManager.cc_m");
        }

        /// <summary>MetaverseHubBuilding: spawn points, the networked player (a prefab in Resources), the launcher with
        /// its portals, the spawn manager, the world map, the buildings list (M), a door for the interactor, the arcade machines
        /// and the hub's other things (HubObjects).</summary>
        static partial void Hub()
        {
            Camera();
            EventSystem();
            var ui = HubUI();
            var spawn = Make("DefaultSpawnPoint").transform;
            Make("DockSpawnPoint").transform.position = new Vector3(0f, 0f, -60f);
            Make("CentralParkSpawnPoint").transform.position = new Vector3(-60f, 0f, 20f);
            var root = Make("Hub").transform;
            var launcher = Launcher(root);
            var golf = LaunchTrigger(launcher, "Golf/AllGolfLauncherTrigger", 0, 0, new Vector3(20f, 0f, 0f));
            Set(golf, "showAllModes", true);
            PoolPortals(launcher, new Vector3(-20f, 0f, 0f));
            PoolRoomExtras(root, false);
            LaunchTrigger(launcher, "Wardrobe/WardrobeLauncherTrigger", -2, 0, new Vector3(0f, 0f, 20f));
            LaunchTrigger(launcher, "NeoTokyo/NeoTokyoTrigger", -3, 0, new Vector3(30f, 0f, 30f));
            LaunchTrigger(launcher, "PoolRoom/PoolRoomTrigger", -7, 0, new Vector3(-30f, 0f, 30f));
            LaunchTrigger(launcher, "Casino/CasinoTrigger", -4, 0, new Vector3(0f, 0f, -30f));
            for (var game = LauncherManager.GameType.Soccer; game <= LauncherManager.GameType.Property; game++)
                Set(LaunchTrigger(launcher, "ComingSoon/" + game + "Trigger", (int)game, 0, new Vector3(50f, 0f, 10f * (int)game)), "isNotReleased", true);
            var spawner = HubSpawner(root, ui, spawn, null);
            var travel = Make<FastTravelDropdown>("FastTravelDropdown", ui);
            Make("Template", travel.transform);
            foreach (var area in new[] { "Dock", "Wardrobe", "Central Park", "Golf", "Pool Hall", "NeoTokyo" })
                travel.options.Add(new TMP_Dropdown.OptionData(area));
            travel.onValueChanged.AddPersistentListener((UnityEngine.Events.UnityAction<int>)spawner.FastTravel);

            var prefab = SceneManager.MakePrefab("Player Holder (male)", go =>
            {
                go.AddComponent<PhotonView>();
                go.AddComponent<Pun2HubPlayerManager>();
                var body = HubCharacter(go.transform).gameObject;
                var interactor = body.AddComponent<Interactor>();
                body.AddComponent<RootMotion.FinalIK.InteractionSystem>();
                interactor.MessagePrompterParent = Make<Fader>("InteractPrompt", body.transform);
                interactor.MessagePrompter = Label("Text", interactor.MessagePrompterParent.transform);
                Set(interactor, "interactionMask", (LayerMask)(1 << 9));
                PlayerAvatarRig(go, body);
            });
            Resources.Assets[prefab.name] = prefab;
            Make<HubMultiplayerManager>("HubMultiplayerManager").playerPrefab = prefab.GetComponent<PhotonView>();

            var map = Make<WorldMapManager>("WorldMap", ui);
            RectTransform Rect(string name, Transform parent, float size)
            {
                var rect = (RectTransform)Make(name, parent).transform;
                rect.sizeDelta = new Vector2(size, size);
                return rect;
            }
            map.worldMapRectTransform = Rect("Map", map.transform, 400f);
            map.minimapMaskRectTransform = Rect("MinimapMask", map.transform, 100f);
            map.worldMapHolderRectTransform = Rect("MapHolder", map.minimapMaskRectTransform, 400f);
            (map.mapTopLeftObject = Make("MapTopLeft").transform).position = new Vector3(-100f, 0f, 100f);
            (map.mapBottomRightObject = Make("MapBottomRight").transform).position = new Vector3(100f, 0f, -100f);
            map.playersListTransform = Make("PlayersList", map.transform).transform;
            Set(map, "playersListTilePrefab", SceneManager.MakePrefab("PlayerTile", go => go.AddComponent<TextMeshProUGUI>()));
            Set(map, "playerIconsParentTransform", Make("PlayerIcons", map.worldMapHolderRectTransform).transform);
            Set(map, "playerMapPrefab", SceneManager.MakePrefab("PlayerPin", go =>
            {
                go.AddComponent<RectTransform>();
                var mask = Make("Profile Picture Mask", Make("Player Icon", go.transform).transform).transform;
                Label("Text", Make("Player Name Text", mask).transform);
                Make<RawImage>("Image", mask);
            }));
            var entered = Label("PlayerEnteredText", map.transform);
            entered.gameObject.SetActive(false);
            Set(map, "playerEnteredText", entered);

            var buildings = Make<BuildingsListListener>("BuildingsList", ui);
            var list = Make("BuildingsListUI", buildings.transform);
            Label("Title", list.transform, "Buildings");
            list.SetActive(false);

            // The door stands in Central Park, away from where players spawn, so only a player who comes to it meets it.
            var door = Make<Door>("Door", root);
            door.gameObject.layer = 9;
            door.gameObject.AddComponent<SphereCollider>().isTrigger = true;
            door.transform.position = new Vector3(-60f, 0f, 24f);
            Set(door, "OpenRotation", new Vector3(0f, 90f, 0f));
            Set(door, "DoorSpeed", 0.5f);
            ArcadeMachines(root);
            HubObjects(root, ui);
        }

        /// <summary>The player's PlayerAvatar rig, on the holder (which it starts at: StartPosition is the holder), with the body
        /// as its AvatarController, moved by quick travel and the scooter, and the body's CharacterController, PlayerInput and
        /// ThirdPersonController that riding turns off.</summary>
        static void PlayerAvatarRig(GameObject holder, GameObject body)
        {
            body.AddComponent<CharacterController>();
            var avatar = holder.AddComponent<PlayerAvatar>();
            avatar.StartPosition = holder.transform;
            Set(avatar, "AvatarController", body);
            Set(avatar, "playerInput", body.AddComponent<UnityEngine.InputSystem.PlayerInput>());
            Set(avatar, "thirdPerson", body.AddComponent<StarterAssets.ThirdPersonController>());
        }

        /// <summary>The hub's things to use with E (triggers on the interactor's layer, as the door, apart from each other): a bench,
        /// a crate to pick up, a scooter and the quick-travel terminal, with the quick-travel manager, its areas and buttons
        /// (UI/QuickTravel); a jogger on its round under the NPC manager; and the minimap (UI/Minimap), its map centred under the
        /// mask on the player's pin.</summary>
        static void HubObjects(Transform root, Transform ui)
        {
            // A body, where asked, is there before the thing's Awake (a pickup takes it as PickuP_RB).
            T Usable<T>(string name, string prompt, Vector3 at, bool body = false) where T : Interactable
            {
                var go = Make(name, root);
                go.layer = 9;
                go.transform.position = at;
                go.AddComponent<SphereCollider>().isTrigger = true;
                if (body) go.AddComponent<Rigidbody>();
                var usable = go.AddComponent<T>();
                usable.Prompt = prompt;
                return usable;
            }
            Transform Spot(string name, Transform parent, Vector3 local)
            {
                var spot = Make(name, parent).transform;
                spot.localPosition = local;
                return spot;
            }
            var seat = Usable<Seat>("Bench", "SIT", new Vector3(-10f, 0f, -10f));
            Set(seat, "SitPosition", Spot("SitPosition", seat.transform, new Vector3(0f, 0.5f, 0f)));
            Set(seat, "SitRot", new Vector3(0f, 180f, 0f));
            Set(seat, "StartDelay", 0.5f);

            Usable<RandomPickUp>("Crate", "PICK UP", new Vector3(-10f, 0f, -16f), body: true);

            var scooter = Usable<VehicleInteract>("Scooter", "RIDE", new Vector3(-10f, 0f, -22f));
            Set(scooter, "Vehicle", scooter.gameObject.AddComponent<Vehicle2Wheel>());
            Set(scooter, "PlayerPostion", Spot("PlayerPosition", scooter.transform, new Vector3(0f, 0.5f, 0f)));
            Set(scooter, "PlayerEndPostion", Spot("PlayerEndPosition", scooter.transform, new Vector3(1.5f, 0f, 0f)));

            Usable<QuickTravel>("QuickTravelTerminal", "TRAVEL", new Vector3(-10f, 0f, -28f));
            var travel = Make<QuickTravelManager>("QuickTravelManager", root);
            var areas = new[] { ("Plaza", new Vector3(0f, 0f, 40f)), ("Pier", new Vector3(40f, 0f, -40f)) };
            travel.QuickTravelAreas = new TravelPoints[areas.Length];
            var buttons = Make("QuickTravel", ui);
            for (int i = 0; i < areas.Length; i++)
            {
                var (name, at) = areas[i];
                var area = Make(name, travel.transform).transform;
                area.position = at;
                travel.QuickTravelAreas[i] = new TravelPoints { TravelArea = area, AreaName = name };
                var button = Make<QuickTravelButton>(name + "Button", buttons.transform);
                button.AreaNumber = i;
                button.AreaName = name;
                button.SelectButton = button.gameObject.AddComponent<Button>();
                Set(button, "nameText", Label("Text", button.transform));
            }

            var npcs = Make<NPCManager>("NPCs", root);
            npcs.joggerPoints = new System.Collections.Generic.List<Transform>();
            foreach (var at in new[] { new Vector3(10f, 0f, -40f), new Vector3(20f, 0f, -40f), new Vector3(20f, 0f, -50f) })
            {
                var point = Make("JoggerPoint", npcs.transform).transform;
                point.position = at;
                npcs.joggerPoints.Add(point);
            }
            var jogger = Make("Jogger", npcs.transform);
            jogger.transform.position = npcs.joggerPoints[0].position;
            jogger.AddComponent<UnityEngine.AI.NavMeshAgent>();
            jogger.AddComponent<Animator>();
            jogger.AddComponent<NPCPatrol>()._NPCType = NPCPatrol.NPCType.Jogger;

            var minimap = Make<MinimapManager>("Minimap", ui);
            minimap.minimapMask = (RectTransform)Make("Mask", minimap.transform).transform;
            minimap.playerCenter = (RectTransform)Make("Map", minimap.minimapMask).transform;
            minimap.playerIcon = (RectTransform)Make("PlayerPin", minimap.playerCenter).transform;
            minimap.playerIcon.localPosition = new Vector3(40f, -10f, 0f);
        }

        static partial void NeoTokyoRoom()
        {
            var (root, launcher) = Room(new Vector3(0f, 0f, -10f));
            LaunchTrigger(launcher, "../NeoTokyoPoolPracticeTrigger", 1, 0, new Vector3(5f, 0f, 0f));
            LaunchTrigger(launcher, "../NeoTokyoPoolPVPTrigger", 1, 5, new Vector3(-5f, 0f, 0f));
            PoolRoomExtras(root, false);
        }

        static partial void PoolHall()
        {
            var (root, launcher) = Room(new Vector3(0f, 0f, -10f));
            PoolPortals(launcher, new Vector3(10f, 0f, 0f));
            PoolRoomExtras(root, true);
        }

        /// <summary>A room the launcher travels to: its canvas and loading panel, the player (in the scene, not networked),
        /// the launcher with a Home portal (back to the hub) and the pool game as its scene value (its other portals are
        /// pool's; a tournament's next round loads by it), and the spawn manager.</summary>
        static (Transform root, LauncherManager launcher) Room(Vector3 spawnPosition)
        {
            Camera();
            EventSystem();
            var ui = HubUI();
            var root = Make("Room").transform;
            var spawn = Make("DefaultSpawnPoint", root).transform;
            spawn.position = spawnPosition;
            var tpc = HubCharacter(Make("Player Holder (male)").transform);
            var launcher = Launcher(root);
            launcher.tpc = tpc;
            Set(launcher, "tpc_m", tpc);
            Set(launcher, "gameIndex", (int)LauncherManager.GameType.Pool);
            LaunchTrigger(launcher, "Home/HomeTrigger", -1, 0, new Vector3(0f, 0f, -20f));
            HubSpawner(root, ui, spawn, tpc);
            return (root, launcher);
        }

        /// <summary>The scene's "UI": its first child's second child is the menu LoadingPanel hides; then the loading panel.</summary>
        static Transform HubUI()
        {
            var ui = Canvas("UI").transform;
            var main = Make("HubCanvas", ui).transform;
            Make("HUD", main);
            Make("Menu", main);
            HomeLoadingPanel(ui);
            return ui;
        }

        /// <summary>The player's character under holder: "Player (male)" with its kinematic body, motor, input, animator and
        /// customisation, its collider (tagged Player, three levels under the holder, as LauncherTrigger looks up the
        /// PhotonView), the name canvas shown over remote players, and the camera.</summary>
        static UltimateCharacterLocomotion HubCharacter(Transform holder)
        {
            var body = Make("Player (male)", holder).transform;
            // A kinematic body, as the character controller's: its collider's contacts reach the body's scripts (Interactor).
            body.gameObject.AddComponent<Rigidbody>().isKinematic = true;
            var tpc = body.gameObject.AddComponent<UltimateCharacterLocomotion>();
            body.gameObject.AddComponent<UnityInput>();
            body.gameObject.AddComponent<Animator>();
            var cc = body.gameObject.AddComponent<CharacterCustomization>();
            for (int slot = 0; slot < 4; slot++)
            {
                var apparel = ScriptableObject.CreateInstance<scrObj_Apparel>();
                apparel.Items.Add(new scrObj_Apparel.Apparel { Name = "None" });
                apparel.Items.Add(new scrObj_Apparel.Apparel { Name = "Basic" });
                cc.ApparelTables.Add(apparel);
                if (slot == 3) break;
                var hair = ScriptableObject.CreateInstance<scrObj_Hair>();
                for (int i = 0; i < 3; i++) hair.Hairstyles.Add(new scrObj_Hair.Hairstyle { Name = "Style" + i });
                cc.HairTables.Add(hair);
            }
            var capsule = Make("Capsule", Make("Colliders", body).transform);
            capsule.tag = "Player";
            capsule.AddComponent<SphereCollider>();
            var canvas = Make("Canvas", body);
            Label("PlayerNameText", canvas.transform);
            canvas.SetActive(false);
            Make<Opsive.UltimateCharacterController.Camera.CameraController>("Camera", holder);
            Make("CameraReturnPos", holder);
            return tpc;
        }

        /// <summary>The spawn manager with its fade image (a Fader) on the scene's canvas.</summary>
        static SpawnManager HubSpawner(Transform root, Transform ui, Transform defaultSpawn, UltimateCharacterLocomotion tpc)
        {
            var spawner = Make<SpawnManager>("SpawnManager", root);
            var fade = Make<Image>("FastTravelFade", ui);
            fade.gameObject.AddComponent<Fader>();
            fade.gameObject.SetActive(false);
            Set(spawner, "fadeImage", fade);
            Set(spawner, "defaultSpawnPoint", defaultSpawn);
            spawner.tpc_m = spawner.tpc_f = tpc;
            return spawner;
        }

        /// <summary>The pool portals under Triggers/Pool, one a mode in mode order (SpawnManager returns the player to the
        /// one of the mode last played).</summary>
        static void PoolPortals(LauncherManager launcher, Vector3 at)
        {
            var modes = new[] { "Practice", "Speed", "Combo", "Colour", "PerfectPotter", "Multiplayer", "Tournament" };
            for (int mode = 0; mode < modes.Length; mode++)
                LaunchTrigger(launcher, "Pool/Pool" + modes[mode] + "Trigger", 1, mode, at + new Vector3(0f, 0f, 4f * mode));
        }

        /// <summary>A launcher portal at LauncherManager/Triggers/GROUP/NAME ("../NAME" puts it under LauncherManager),
        /// with a collider and the spot a returning player spawns at.</summary>
        static LauncherTrigger LaunchTrigger(LauncherManager launcher, string path, int game, int mode, Vector3 position, int scene = 0)
        {
            var triggers = launcher.transform.Find("Triggers");
            var (group, name) = (path.Substring(0, path.IndexOf('/')), path.Substring(path.IndexOf('/') + 1));
            var parent = group == ".." ? launcher.transform : triggers.Find(group) ?? Make(group, triggers).transform;
            var trigger = Make<LauncherTrigger>(name, parent);
            trigger.gameIndex = game;
            trigger.modeIndex = mode;
            trigger.sceneIndex = scene;
            trigger.gameObject.AddComponent<SphereCollider>().isTrigger = true;
            trigger.transform.position = position;
            Make("SpawnPos", trigger.transform).transform.localPosition = new Vector3(0f, 0f, -2f);
            return trigger;
        }

        static LocalizeStringEvent Localized(string name, Transform parent, string entry)
        {
            var text = Label(name, parent).gameObject.AddComponent<LocalizeStringEvent>();
            text.StringReference = new LocalizedString("dorveMex_String_Table", entry);
            return text;
        }

        /// <summary>The launcher under root: LauncherManager with its bundle downloader and dynamic texts, the interaction
        /// prompt, the launch/download/coming-soon/go-wardrobe/go-home/golf-modes panels, "Hub UI" (QuitGameManager, Esc) and the
        /// "Triggers" folder. Scenes add their portals with LaunchTrigger.</summary>
        static LauncherManager Launcher(Transform root)
        {
            var manager = Make<LauncherManager>("LauncherManager", root);
            var dab = manager.gameObject.AddComponent<DownloadAssetBundle>();
            var texts = manager.gameObject.AddComponent<DynamicTexts>();
            Set(manager, "dynamicTexts", texts);
            Make("Triggers", manager.transform);
            var quit = Make<QuitGameManager>("Hub UI", root);

            var ui = Canvas("LauncherUI", root).transform;
            var prompt = ui.gameObject.AddComponent<LauncherUIManager>();
            var background = Make("InteractBackground", ui);
            background.SetActive(false);
            var interact = Label("InteractionText", ui);
            interact.gameObject.SetActive(false);
            Set(prompt, "interactBackground", background);
            Set(prompt, "interactText", interact);
            Set(prompt, "interactButton", interact.gameObject.AddComponent<Button>());
            Set(manager, "launcherUIManager", prompt);

            GameObject Panel(string name, string field)
            {
                var panel = Make(name, ui);
                panel.SetActive(false);
                Set(manager, field, panel);
                return panel;
            }
            var launch = Panel("LaunchGameUI", "launchGameUI").transform;
            Make<Text>("SportTypeText", launch);
            Localized("GameName", launch, "Launch Game Name");
            var play = Button("PlayButton", launch, manager.TriggerLaunchGame);
            Set(manager, "launchGameButtonTextEvent", Localized("Text", play.transform, "Play Button"));
            Set(manager, "downloadSizeText", Label("DownloadSizeText", launch));
            Button("CloseButton", launch, manager.HideLaunchGameUI, "Close");
            var download = Panel("DownloadGameUI", "downloadGameUI").transform;
            Make<Text>("SportTypeText", download);
            Localized("GameName", download, "Launch Game Name");
            Button("DownloadButton", download, manager.TriggerDownloadGame, "Download");
            Button("CloseButton", download, manager.HideDownloadGameUI, "Close");
            var soon = Panel("ComingSoonUI", "comingSoonUI").transform;
            Localized("Message", soon, "Coming Soon Message");
            Button("CloseButton", soon, manager.HideComingSoonUI, "Close");
            var wardrobe = Panel("GoWardrobeUI", "goWardrobeUI").transform;
            Label("Message", wardrobe, "The wardrobe is open to holders of an NFT avatar.");
            Button("CloseButton", wardrobe, manager.HideGoWardrobeUI, "Close");
            var home = Panel("GoHomeUI", "goHomeUI").transform;
            Button("YesButton", home, quit.ExitToMenu, "Go home");
            Button("NoButton", home, manager.HideGoHomeUI, "Stay");
            var golf = Panel("AllGolfUI", "allGolfUI").transform;
            var golfModes = new[] { "GolfPractice", "TargetGolf", "ShrinkingHoles", "YardWide", "HighHill3rd", "HighHill9th", "HighHill13th", "Heretic1st", "Heretic2nd", "Heretic3rd" };
            for (int mode = 0; mode < golfModes.Length; mode++)
            {
                var button = Button(golfModes[mode] + "Button", golf, null, golfModes[mode]);
                var trigger = button.gameObject.AddComponent<LauncherTrigger>();
                trigger.gameIndex = 0;
                trigger.modeIndex = mode;
                trigger.sceneIndex = mode < 4 ? 0 : mode < 7 ? 1 : 2;
                Set(trigger, "isUI", true);
            }
            Button("CloseButton", golf, manager.HideAllGolfUI, "Close");
            var percent = Localized("DownloadPercentText", ui, "Download Progress");
            dab.downloadPercentText = percent.GetComponent<TextMeshProUGUI>();
            dab.downloadPercentText.enabled = false;
            dab.downloadPercentBG = Make("DownloadPercentBG", ui);
            var versus = Make("VersusPanel", ui);
            versus.SetActive(false);
            Set(manager, "VersusPanel", versus.AddComponent<PoolGame.UI.Home.VersusPanel>());
            return manager;
        }
    }
}
