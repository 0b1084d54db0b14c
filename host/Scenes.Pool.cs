using System;
using BallPool;
using BallPool.AI;
using BallPool.Mechanics;
using Cinemachine;
using Dorvemex.Pool.Data.UI;
using UnityEngine;
using UnityEngine.Localization.Components;
using UnityEngine.UI;

namespace Host
{
    public static partial class Scenes
    {
        /// <summary>The pool table's size (metres, cloth at y = 0) and its balls' radius.</summary>
        const float TableLength = 2.54f, TableWidth = 1.27f, BallRadius = 0.028f;

        /// <summary>A layer of the project's tag manager: its index, added in the first free slot when the table lacks it.</summary>
        static int Layer(string name)
        {
            int i = Array.IndexOf(LayerMask.layerNames, name);
            if (i < 0) LayerMask.layerNames[i = Array.IndexOf(LayerMask.layerNames, null, 8)] = name;
            return i;
        }

        /// <summary>The results' loading overlay on the persistent canvas, made once for golf and pool.</summary>
        static void LoadingResultPanel(Transform canvas)
        {
            if (canvas.Find("LoadingResultPanel")) return;
            var loading = Make<LoadingResultPanel>("LoadingResultPanel", canvas);
            var holder = Make<Fader>("Holder", loading.transform);
            Label("Text", holder.transform, "Loading results");
            holder.gameObject.SetActive(false);
            Set(loading, "holderFader", holder);
        }

        static Text UIText(string name, Transform parent, string text = "")
        {
            var label = Make<Text>(name, parent);
            label.text = text;
            return label;
        }

        /// <summary>Home's pool objects: the online engine ("Network", for Home's HomeMenuController to reset) where none is
        /// alive (a pool room's, kept, is the one), the spectator and tournament state kept across scenes, and the
        /// result panels on the persistent canvas.</summary>
        static partial void HomePool(Transform ui, Transform menu, Transform canvas)
        {
            if (!NetworkManagement.NetworkManager.network) Make<Pun2network>("Network");
            Make<SpectatorPlayers>("SpectatorPlayers");
            TournamentNetwork();
            LoadingResultPanel(canvas);
            if (!canvas.Find("EndGamePanel"))
            {
                var end = Make<EndGamePanel>("EndGamePanel", canvas);
                Set(end, "endMessageEvent", Label("EndMessage", end.transform).gameObject.AddComponent<LocalizeStringEvent>());
            }
        }

        /// <summary>A button with a "Tick" child, the marker the pool menus move to the chosen option.</summary>
        static Button TickButton(string name, Transform parent, UnityEngine.Events.UnityAction action = null)
        {
            var button = Button(name, parent, action, name);
            Make("Tick", button.transform).SetActive(false);
            return button;
        }

        static T PoolPanel<T>(string name, Transform parent) where T : Component
        {
            var panel = Make<T>(name, parent);
            panel.gameObject.SetActive(false);
            return panel;
        }

        /// <summary>The pool menus of the rooms with pool portals: HomeMenuController (it resets the online engine left from
        /// before, so it comes first), the room's own online engine "Network" (kept into the table's scene), UIController and
        /// its panels: the lobby list (with the match against the AI), the match settings, the wager panel and the versus
        /// panel the launcher holds; the LevelManager whose level a hosted room lists, the default cue and card
        /// pictures the versus panel shows for an online opponent; the tournament panels where asked.</summary>
        static partial void PoolRoomExtras(Transform root, bool tournaments)
        {
            var launcher = root.GetComponentInChildren<LauncherManager>(true);
            var ui = Canvas("PoolUI", root).transform;
            var menu = Make<PoolGame.UI.HomeMenuController>("HomeMenuController", ui);
            UnityEngine.Object.DontDestroyOnLoad(Make<Pun2network>("Network").gameObject);
            var controller = Make<PoolGame.UI.UIController>("UIController", ui);
            Make<LevelManager>("LevelManager", ui);
            var images = Make<NFTImageChecker>("NFTImageChecker", ui);
            foreach (var (field, name) in new[] { ("cueImageData", "Default Cue"), ("cardImageData", "Default Card") })
            {
                var data = ScriptableObject.CreateInstance<PoolGame.Utilities.NFTImageData>();
                data.NFTImages.Dictionary[name] = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), new Vector2(0.5f, 0.5f), 100);
                Set(images, field, data);
            }
            Set(controller, "HomeMenuController", menu);
            Set(launcher, "HomeMenuController", menu);
            var filters = Make<FilterManager>("FilterManager", ui);
            filters.MpFilters = new[] { new GameFilter(), new GameFilter(), new GameFilter(), new GameFilter() }; // game mode, frames, aim line, shot clock
            Set(launcher, "FilterManager", filters);
            Set(menu, "FilterManager", filters);

            var versus = launcher.VersusPanel;
            foreach (var side in new[] { "player", "opponent" })
            {
                var profile = Make<MiniProfile>(side + "Profile", versus.transform);
                Set(versus, side + "Profile", profile);
                Set(versus, side + "Display", profile.gameObject.AddComponent<DisplayPopUp>());
            }
            Set(menu, "VersusPanel", versus);

            var matchMode = PoolPanel<PoolGame.UI.Home.MatchModePanel>("MatchModePanel", ui);
            foreach (var name in new[] { "oneFrameButton", "threeFramesButton", "fiveFramesButton", "thirtySecLimitButton", "sixtySecLimitButton", "noSecLimitButton", "aimLineOnButton", "aimLineOffButton" })
                Set(matchMode, name, TickButton(name, matchMode.transform));
            Set(matchMode, "startButton", Button("StartButton", matchMode.transform, null, "Start"));
            Set(matchMode, "backButton", Button("BackButton", matchMode.transform, null, "Back"));
            Button("EightBallButton", matchMode.transform, () => menu.SetGameMode((int)GameModeSelected.Eight), "8-Ball");
            Button("NineBallButton", matchMode.transform, () => menu.SetGameMode((int)GameModeSelected.nine), "9-Ball");
            Set(menu, "MatchModePanel", matchMode);

            var lobby = PoolPanel<PoolGame.UI.Home.MultiplayerPanel>("MultiplayerPanel", ui);
            Set(lobby, "versusPanel", versus);
            Set(lobby, "createButton", Button("CreateButton", lobby.transform, null, "Create"));
            Set(lobby, "backButton", Button("BackButton", lobby.transform, null, "Back"));
            Set(lobby, "RoomsList", Make("RoomsList", lobby.transform).transform);
            Set(lobby, "JoinButtonPrefab", UnityEngine.SceneManagement.SceneManager.MakePrefab("JoinButton", go => { Make("Frame", go.transform); go.AddComponent<MultiplayerButton>(); }).GetComponent<MultiplayerButton>());
            Button("PlayAIButton", lobby.transform, () => { menu.SetMatchMode((int)MatchTypeSelected.AI); matchMode.OpenPanel(); lobby.ClosePanel(); }, "Play the AI");
            Set(menu, "MultiplayerPanel", lobby);
            Set(launcher, "MultiplayerPanel", lobby);

            var wager = PoolPanel<PoolGame.UI.Home.WagerPanel>("WagerPanel", ui);
            foreach (var name in new[] { "oneFrameButton", "threeFramesButton", "fiveFramesButton", "thirtySecLimitButton", "sixtySecLimitButton", "noSecLimitButton", "aimLineOnButton", "aimLineOffButton" })
                Set(wager, name, TickButton(name, wager.transform));
            foreach (var name in new[] { "nextLevelButton", "previousLevelButton" })
            {
                var button = Button(name, wager.transform, null);
                Make("Icon", button.transform);
                Label("Level", button.transform);
                Set(wager, name, button);
            }
            Set(wager, "startGameButton", Button("StartButton", wager.transform, null, "Start"));
            Set(wager, "freePlayGameButton", Button("FreePlayButton", wager.transform, null, "Free play"));
            var bet = Input("BetAmount", wager.transform);
            bet.placeholder = Label("Placeholder", bet.transform);
            bet.onValueChanged.AddPersistentListener((UnityEngine.Events.UnityAction<string>)wager.SetInputValueForWagering);
            Set(wager, "betAmountInputField", bet);
            var tokens = Make<TMPro.TMP_Dropdown>("Token", wager.transform);
            tokens.onValueChanged.AddPersistentListener((UnityEngine.Events.UnityAction<int>)wager.SetSelectedTokenForWagering);
            Set(wager, "multitokenDropdown", tokens);
            var warning = Make("WarningFrame", wager.transform);
            Set(wager, "warningFrame", warning);
            Set(wager, "warningMessageText", Label("Warning", warning.transform));
            // The mode's rules (RulePanel: the seed's Rules texts through the launcher's dynamic texts) and its XP system
            // (XpSystemPanel): a tile for the XP each result pays, the level-up rule with its wager blocks, the XP multipliers.
            var rules = PoolPanel<RulePanel>("RulePanel", wager.transform);
            Set(wager, "rulesButton", Button("RulesButton", wager.transform, null, "Rules"));
            Set(wager, "rulesPanel", rules.gameObject);
            Set(rules, "rulesText", Localized("RulesText", rules.transform, "Rules Text").GetComponent<TMPro.TextMeshProUGUI>());
            Set(rules, "rulesDynamicText", launcher.GetComponent<DynamicTexts>());
            Set(rules, "xpSystemButton", Button("XpSystemButton", rules.transform, null, "XP system"));
            Set(rules, "backButton", Button("BackButton", rules.transform, null, "Back"));
            Set(rules, "wagerPanel", wager.gameObject);
            var xp = PoolPanel<XpSystemPanel>("XpSystemPanel", wager.transform);
            Set(rules, "xpSystemPanel", xp.gameObject);
            Set(xp, "tileXpRewardPrefab", UnityEngine.SceneManagement.SceneManager.MakePrefab("XpRewardTile", go => { go.AddComponent<Image>(); go.AddComponent<XpRewardTile>(); }));
            var golf = (GolfGameRewardNames[])Enum.GetValues(typeof(GolfGameRewardNames));
            foreach (var (field, prefix) in new[] { ("targetGolfRewards", "TG"), ("shrinkingHolesRewards", "DH"), ("yardWideRewards", "YW"), ("par3Rewards", "Par3") })
                Set(xp, field, Array.FindAll(golf, n => n.ToString().StartsWith(prefix)));
            Set(xp, "poolRewards", (PoolGameRewardNames[])Enum.GetValues(typeof(PoolGameRewardNames)));
            foreach (var (tab, label) in new[] { ("xpRewards", "XP rewards"), ("levelUp", "Level up"), ("xpMultipliers", "Multipliers") })
            {
                var button = Button(tab + "Button", xp.transform, null, label);
                button.gameObject.AddComponent<Image>();
                Set(xp, tab + "Button", button);
                Set(xp, tab + "Frame", Make(tab + "Frame", xp.transform));
            }
            Set(xp, "backButton", Button("BackButton", xp.transform, null, "Back"));
            Set(xp, "xpRewardsScrollView", Make<ScrollRect>("ScrollView", Get<GameObject>(xp, "xpRewardsFrame").transform));
            Label("Title", Get<GameObject>(xp, "levelUpFrame").transform, "Level up");
            Label("Text", Get<GameObject>(xp, "levelUpFrame").transform);
            // The wager's XP multipliers (RewardManager): the sixth row is left out in PvP, whose wagers go on past 600.
            var multipliers = Make<ScrollRect>("ScrollView", Get<GameObject>(xp, "xpMultipliersFrame").transform);
            Set(xp, "xpMultipliersScrollView", multipliers);
            foreach (var (row, text) in new[] { ("PvE1", "Wager 1-49: XP x1.25"), ("PvE50", "Wager 50-149: XP x1.5"), ("PvE150", "Wager 150-299: XP x1.75"),
                ("PvE300", "Wager 300-449: XP x2"), ("PvE450", "Wager 450-599: XP x2.5"), ("PvE600", "Wager 600 and more: XP x3"), ("600", "Wager 600-999: XP x3"),
                ("1000", "Wager 1000-1999: XP x3.5"), ("2000", "Wager 2000-3999: XP x4"), ("4000", "Wager 4000-5999: XP x5"), ("6000", "Wager 6000-7999: XP x6"),
                ("8000", "Wager 8000-9999: XP x7"), ("10000", "Wager 10000 and more: XP x7.5"), ("PvP", "Against a player: XP x2") })
                Label(row, multipliers.content, text);
            Set(menu, "WagerPanel", wager);
            Set(launcher, "wagerPanel", wager.gameObject);

            // The hall and table-colour panel: the hall chosen is shown as an additive scene, the cloth colour on a preview table.
            var hall = PoolPanel<PoolGame.UI.Home.HallSelectPanel>("HallSelectPanel", ui);
            var halls = Make<HallSelectManager>("HallSelectManager", ui);
            Set(halls, "HallNames", HallNames);
            Set(halls, "MobileHallNames", Array.ConvertAll(HallNames, n => n + " Mobile"));
            Set(hall, "hallSelectManager", halls);
            var preview = Make<TableSettings>("TablePreview", root);
            preview.Table = preview.gameObject.AddComponent<MeshRenderer>();
            preview.Colours = new[] { new Color(0.016f, 0.69f, 0.39f, 1f), new Color(0.75f, 0.125f, 0.25f, 1f), new Color(0.125f, 0.25f, 0.75f, 1f) };
            Set(hall, "tableSettings", preview);
            foreach (var name in new[] { "hallPage", "hallFade" })
                Set(hall, name, Make(name, hall.transform).AddComponent<CanvasGroup>().gameObject.AddComponent<SCENEfade>());
            foreach (var name in new[] { "tableButton", "hallButton", "backButton", "nextButton", "previousButton" })
                Set(hall, name, Button(name, hall.transform, null, name));
            var pages = new[] { Make("HallsPage", hall.transform), Make("TablePage", hall.transform) };
            pages[1].SetActive(false);
            Set(hall, "pages", pages);
            Set(hall, "hallButtons", Array.ConvertAll(HallNames, n => Button(n, pages[0].transform, null, n)));
            var colours = new Button[preview.Colours.Length];
            for (int i = 0; i < colours.Length; i++) colours[i] = Button("Colour" + i, pages[1].transform, null);
            Set(hall, "colorButtons", colours);
            Button("HallsButton", ui, () => { hall.SetDefault(); hall.OpenPanel(); }, "Hall and table");

            Set(controller, "homeMenuPanels", new PoolGame.UI.Home.HomeMenuPanel[] { versus, matchMode, lobby, wager, hall });
            if (tournaments) PoolTournaments(ui, menu, controller);
        }

        /// <summary>Assets/BallPoolGame/AightBallPool.unity: the table (balls, pockets, cloth), the cue rig, the managers of the
        /// match (GameManager, ShotController, PhysicsManager, the AI, ArcadeModeManager) and the table's screen.</summary>
        static partial void PoolGame()
        {
            Camera();
            EventSystem();
            var top = UnityEngine.Object.FindObjectOfType<Camera>().transform;
            top.position = new Vector3(0f, 3f, 0f);
            top.rotation = Quaternion.Euler(90f, 0f, 0f);
            var game = Make("AightBallPool").transform;
            var ui = Canvas("GameUI").transform;
            var physics = Make<PhysicsManager>("PhysicsManager", game);
            physics.BallMat = new PhysicMaterial { name = "Ball" };
            physics.BallMat2 = new PhysicMaterial { name = "BallNearPocket" };
            var ai = Make<AightBallPoolAIManager>("AIManager", game);
            var screen = Make<GameUIController>("GameUIController", ui);
            // The players' panels come before the GameManager: they build their ball rows as they start, before the match's
            // first turn. The player's own stays up in practice and arcade (its row shows the balls left), the rest is hidden.
            var players = Make("PlayersUI", ui);
            var mainPlayer = PoolPlayerUI("Player", ui, true);
            var otherPlayer = PoolPlayerUI("Opponent", players.transform, false);
            var manager = Make<GameManager>("GameManager", game);
            var shot = Make<ShotController>("ShotController", game);
            screen.gameManager = manager;
            screen.dynamicTexts = Make<DynamicTexts>("DynamicTexts", ui);
            screen.CurrentCamera = UnityEngine.Object.FindObjectOfType<Camera>();
            screen.CurrentCam = Make<CinemachineVirtualCamera>("CueCam", game);
            screen.CurrentTOP_DOWNCam = Make<CinemachineVirtualCamera>("TopDownCam", game);
            screen.popUp = Make("PopUp", ui);
            screen.popUpEvent = screen.popUp.AddComponent<LocalizeStringEvent>();
            screen.popUp.AddComponent<Text>();
            screen.popUp.SetActive(false);
            foreach (var name in new[] { "NextNineBall", "nineballPlayers", "VSPlayersUi", "PracticeOver", "GameOverScreen", "PlayerQuitScreen" })
            {
                var panel = Make(name, ui);
                panel.SetActive(false);
                Set(screen, name, panel);
            }
            // The back button: the player leaves the match before its end (its listeners settle the quit) for the pool room.
            Button("BackButton", ui, screen.ForceGoToHome, "Back");

            // The room around the table (the GameEnvironmentManager shows the one the match was started from) and the table's
            // model, whose cloth takes the colour the player chose (TableSettings).
            var environments = Make("Environments").transform;
            foreach (var name in Enum.GetNames(typeof(GameEnvironmentManager.PoolEnvironments))) Make(name, environments);
            var model = Make("PoolTable", Make("PoolTable3D").transform);
            var settings = model.AddComponent<TableSettings>();
            settings.Table = model.AddComponent<MeshRenderer>();
            Make("NeoTokyoPoolTable", model.transform).SetActive(false);

            // The table: cloth (the box the ball in hand is placed on), the break box (firstMoveSpace), the rack's positions,
            // pockets (triggers at the cloth's corners and sides) and balls.
            var table = Make("Table", game).transform;
            var cloth = Make("Cloth", table);
            cloth.layer = Layer("Cloth");
            cloth.transform.localScale = new Vector3(TableLength - 0.1f, 0.01f, TableWidth - 0.1f);
            cloth.AddComponent<BoxCollider>();
            cloth.AddComponent<Cushions>();
            // Each cushion's strip, a trigger on the Board layer just past the cloth's edge: a ball that reaches the cushion
            // leaves it again, which the balls count as a cushion hit.
            for (int side = 0; side < 4; side++)
            {
                var strip = Make("Cushion" + side, table).AddComponent<BoxCollider>();
                strip.gameObject.layer = Layer("Board");
                strip.isTrigger = true;
                float sign = side % 2 == 0 ? -1f : 1f;
                strip.transform.position = side < 2 ? new Vector3(sign * (TableLength - 0.08f) / 2f, BallRadius, 0f) : new Vector3(0f, BallRadius, sign * (TableWidth - 0.08f) / 2f);
                strip.size = side < 2 ? new Vector3(0.02f, 0.1f, TableWidth) : new Vector3(TableLength, 0.1f, 0.02f);
            }
            var breakBox = Make("FirstMoveSpace", table).transform;
            breakBox.position = new Vector3(-0.95f, 0f, 0f);
            breakBox.localScale = new Vector3(0.5f, 0.01f, TableWidth - 0.1f);
            var breakSpot = Make("FirstBreakCueBallPosition", table);
            breakSpot.transform.position = new Vector3(-0.7f, BallRadius, 0f);
            for (int i = 0; i < 6; i++)
            {
                var pocket = Make<PocketListener>("Pocket" + i, table);
                pocket.id = i;
                pocket.ColourID = i + 1;
                pocket.gameObject.tag = "Pocket";
                pocket.gameObject.layer = Layer("Pocket");
                var mouth = pocket.gameObject.AddComponent<SphereCollider>();
                mouth.radius = 0.06f;
                mouth.isTrigger = true;
                pocket.transform.position = new Vector3((i % 3 - 1) * (TableLength - 0.1f) / 2f, 0f, (i < 3 ? -1 : 1) * (TableWidth - 0.1f) / 2f);
            }
            int ballLayer = Layer("Ball"), cueBallLayer = Layer("CueBall");
            Layer("PocketSides");
            var balls = new Ball[16];
            for (int id = 0; id < 16; id++)
            {
                var go = Make("Ball" + id, table);
                go.tag = id == 0 ? "Untagged" : "ballListen";
                go.layer = id == 0 ? cueBallLayer : ballLayer;
                go.transform.position = id == 0 ? breakSpot.transform.position : RackPosition(id - 1);
                var body = go.AddComponent<Rigidbody>();
                body.mass = physics.ballMass;
                body.useGravity = false;
                body.constraints = RigidbodyConstraints.FreezePositionY;
                var collider = go.AddComponent<SphereCollider>();
                collider.radius = BallRadius;
                go.AddComponent<MeshRenderer>();
                var listener = go.AddComponent<BallListener>();
                listener.id = id;
                listener.body = body;
                listener.col = collider;
                listener.physicsManager = physics;
                // The ball's click target (ShotController turns the cue to a ball clicked on layer 18, tag "Ball").
                var clicker = Make("Clicker", go.transform);
                clicker.tag = "Ball";
                clicker.layer = 18;
                var target = clicker.AddComponent<SphereCollider>();
                target.radius = BallRadius;
                target.isTrigger = true;
                balls[id] = go.AddComponent<Ball>();
                balls[id].listener = listener;
            }
            Transform[] Spots(string name, int count)
            {
                var spots = new Transform[count];
                for (int i = 0; i < count; i++)
                {
                    spots[i] = Make(name + i, table).transform;
                    spots[i].position = i == 0 ? breakSpot.transform.position : RackPosition(i - 1);
                }
                return spots;
            }
            var sorting = Make<AightBallPoolBallsSortingManager>("BallsSortingManager", game);
            sorting.BallArcadeColour = Spots("ColourSpot", 7);
            sorting.BallArcadespeed = Spots("SpeedSpot", 11);

            // The player's cue rig: pivot at the cue ball, turning holder, tilt, tip offset and the pull-back slider.
            var rig = Make<SetPlayer>("Player", game);
            rig.cuePivot = Make("CuePivot", rig.transform).transform;
            rig.cuePivot.position = breakSpot.transform.position;
            rig.cuePivot.rotation = Quaternion.Euler(0f, 90f, 0f);
            rig.cueHolder = Make("CueHolder", rig.cuePivot).transform;
            rig.cueVertical = Make("CueVertical", rig.cuePivot).transform;
            rig.cueDisplacement = Make("CueDisplacement", rig.cueVertical).transform;
            rig.cueSlider = Make("CueSlider", rig.cueDisplacement).transform;
            rig.AfterShotCameraAim = Make("AfterShotCameraAim", rig.transform).transform;
            rig.CueCheck = Make<cueCheck>("CueCheck", rig.cueSlider);
            rig.CueRadiusCheck = Make<cueCheck>("CueRadiusCheck", rig.cueSlider);
            rig.poolPlayerPos = Make<PoolPlayerPosition>("PlayerPosition", rig.transform);
            rig.poolPlayerPos.gameObject.AddComponent<SphereCollider>().isTrigger = true;
            // The cue (under the holder) is hidden after each stroke once it leaves the table, and shown again for the next.
            rig.poolPlayerPos.CueHolder = rig.poolPlayerPos.cueHolder = rig.cueHolder;
            rig.poolPlayerPos.CueStopSlideParent = rig.cuePivot;
            var defaultRig = Make<SetPlayer>("DefaultPlayer", game);

            // The match's managers and their links.
            Set(shot, "physicsManager", physics);
            Set(shot, "gameManager", manager);
            Set(shot, "aiManager", ai);
            Set(shot, "uiController", screen);
            Set(shot, "clothSpace", cloth.transform);
            shot.firstMoveSpace = breakBox;
            shot.cueBall = balls[0];
            shot.CurrentPlayerController = rig;
            shot.DefaultPlayerController = defaultRig;
            Set(shot, "targeting2DManager", Make<Targeting2DManager>("Targeting2D", ui));
            shot.CueDragger = Make<DragCue>("CueDragger", ui);
            shot.CueDragger.control = shot;
            Set(shot, "cueSlidingMaxDisplacement", 0.3f);
            Set(shot, "cueSlideSpeed", 0.001f);
            Set(shot, "cueBallMaxVelocity", physics.ballMaxVelocity);
            Set(shot, "cueBallJumpVelocity", physics.ballMaxVelocity);
            Set(shot, "maxVertical", 70f);
            var slideSound = Make<AudioSource>("CueSlideSound", game);
            slideSound.clip = new AudioClip { name = "CueSlide", length = 1f };
            Set(shot, "CueSlideSound", slideSound);
            foreach (var name in new[] { "shotCam", "shotCam2", "AFTER_SHOT_CAM", "CUE_CAM", "CUE_CAM2", "CUE_CAM3", "TOP_CAM", "TOP_CAM2", "MoveCueBallCam" })
            {
                var cam = Make<CinemachineVirtualCamera>(name, game);
                cam.gameObject.AddComponent<CinemachineComposer>();
                cam.gameObject.AddComponent<CinemachineTransposer>();
                Set(shot, name, cam);
            }
            foreach (var name in new[] { "placeBallButton", "placeBallArea" })
            {
                var button = Button(name, ui, shot.ToggleBallInHand);
                Set(shot, name, button.gameObject);
            }
            Set(shot, "targetBallLines", new[] { Make<LineRenderer>("TargetBallLine0", game), Make<LineRenderer>("TargetBallLine1", game) });
            Set(shot, "BallInHandButton", Button("BallInHandButton", ui, shot.ToggleBallInHand).gameObject);

            Set(manager, "gameUIController", screen);
            Set(manager, "physicsManager", physics);
            Set(manager, "aiManager", ai);
            manager.shotController = shot;
            manager.Currentballs = balls;
            manager.balls = balls;
            manager.balls9 = Spots("NineBallSpot", 10);
            manager.BallSortingManager = sorting;
            Set(manager, "firstBreakCueBallPosition", breakSpot);
            Set(manager, "timeController", Make<CircularTimeController>("ShotClock", ui));
            var cues = manager.CueLoader = Make<CueSelector>("CueSelector", game);
            void Cue(GameObject cue)
            {
                cue.AddComponent<Cue3DSet>();
                Make("CueModel", cue.transform);
            }
            cues.DefaultCue = UnityEngine.SceneManagement.SceneManager.MakePrefab("Standard3DCue", Cue);
            var defaultCue = Make("Standard3DCue", rig.cueHolder);
            Cue(defaultCue);
            defaultCue.GetComponent<Cue3DSet>().Parent = rig.cueHolder;
            cues.DefaultCueLoaded = cues.CurrentPlayerCue = cues.CurrentOppenentCue = defaultCue;
            manager.AvatarLoader = Make<AvatarLoad>("AvatarLoader", game);
            manager.SpectatorCams = Make<SpectatorCameras>("SpectatorCameras", game);
            manager.SpectatorCams.gameObject.SetActive(false);
            var arcadeTimer = Make("ArcadeTimer", ui).transform;
            manager.arcadeTimer = Make<Slider>("Slider", arcadeTimer);
            manager.arcadeTimer.maxValue = 180f;
            manager.arcadeTimerImage = Make<Image>("Fill", arcadeTimer);
            manager.arcadeTimerImage.gameObject.AddComponent<Animator>();
            manager.arcadeTimerText = UIText("Time", arcadeTimer);
            manager.arcadeCounterHolder = Make("ArcadeCounter", ui);
            manager.arcadeCounterText = UIText("Count", manager.arcadeCounterHolder.transform);
            manager.arcadeBestText = UIText("Best", manager.arcadeCounterHolder.transform);
            var potter = Make("PerfectPotterCounter", ui);
            potter.SetActive(false);
            Set(manager, "perfectPotterCounter", UIText("Count", potter.transform));
            var info = Make("GameInfo", ui);
            Set(manager, "gameInfoHolder", info);
            Set(manager, "gameInfo", UIText("Text", info.transform));
            Set(manager, "gameInfoEvent", Get<Text>(manager, "gameInfo").gameObject.AddComponent<LocalizeStringEvent>());
            Set(manager, "playersUI", players);
            Set(manager, "mainPlayerUI", mainPlayer);
            Set(manager, "otherPlayerUI", otherPlayer);
            foreach (var name in new[] { "TimeUp", "TimeUp2", "TimeUpArcade", "TimeAlmostArcade", "ReRackButton", "TimeUpNine", "TimeUp2Nine", "PlayerDisconectedScreen" })
            {
                var panel = Make(name, ui);
                panel.SetActive(false);
                Set(manager, name, panel);
            }
            // The screen between the frames of a match (FrameEnd): frames won and lost, the XP gained on the level slider, the
            // level (a localized entry of the table's dynamic texts); it pays the WinFrame reward.
            var frameEnd = Make<FrameEnd>("FrameMenu", ui);
            Set(frameEnd, "levelDynamicText", screen.dynamicTexts);
            var level = UIText("LevelT", frameEnd.transform);
            level.gameObject.AddComponent<LocalizeStringEvent>().StringReference = new UnityEngine.Localization.LocalizedString("dorveMex_String_Table", "Frame Level");
            Set(frameEnd, "LevelT", level);
            // Its clip's event puts in the last frame's full count and pops it.
            frameEnd.gameObject.AddComponent<Animator>().ClipEvents.Add(("", 1.5f, "setFrames"));
            foreach (var count in new[] { "FramesWon", "FramesLost" })
            {
                var text = UIText(count, frameEnd.transform);
                text.gameObject.AddComponent<DisplayPopUp>().enabled = false;
                Set(frameEnd, count, text);
            }
            manager.FrameMenu = frameEnd.gameObject;
            manager.FrameMenu.SetActive(false);

            var radius = Make<TableRadius>("TableRadius", table);
            Set(radius, "s", shot);
            var bounds = radius.gameObject.AddComponent<SphereCollider>();
            bounds.radius = TableLength / 2f;
            bounds.isTrigger = true;
            Set(radius, "m_Collider", bounds);

            var arcade = Make<ArcadeModeManager>("ArcadeModeManager", game);
            arcade.man = manager;
            arcade.PocketColours = Make("PocketColours", table);

            PoolTournamentEnd();
            OnlineMatchUI(ui);
        }

        /// <summary>An online match's ready-up (its panel: the Ready button, the ready text and the countdown) and emojis (the
        /// button that opens the box of six, and the player's and the opponent's emoji, a text standing for each picture).</summary>
        static void OnlineMatchUI(Transform ui)
        {
            var ready = Make<ReadyUpPVPController>("ReadyUp", ui);
            var panel = Make("ReadyUpPanel", ready.transform);
            Set(ready, "readyUpPanel", panel);
            Set(ready, "readyUpButton", Button("ReadyButton", panel.transform, null, "Ready"));
            Set(ready, "readyText", Label("ReadyText", panel.transform));
            Label("CountdownText", panel.transform);
            var emojis = Make<EmojiUIController>("Emojis", ui);
            Set(emojis, "emojiButton", Button("EmojiButton", emojis.transform, emojis.ToggleEmojiBox, "Emoji").gameObject);
            var box = Make("EmojiBox", emojis.transform);
            Set(emojis, "emojiBox", box);
            foreach (var kind in new[] { "Happy", "Cry", "Sad", "Angry", "Flat", "Cheers" })
            {
                Button(kind, box.transform, () => emojis.SetEmojiType(kind.ToLowerInvariant()), kind);
                Set(emojis, "emoji" + kind, Label("Emoji" + kind, emojis.transform, kind.ToLowerInvariant()).gameObject);
                Set(emojis, "opponentEmoji" + kind, Label("OpponentEmoji" + kind, emojis.transform, kind.ToLowerInvariant()).gameObject);
            }
        }

        /// <summary>The halls the pool rooms' HallSelectManager shows, each an additive scene holding its room.</summary>
        static readonly string[] HallNames = { "Classic Hall", "Neon Hall" };

        static partial void Halls()
        {
            foreach (var name in HallNames) UnityEngine.SceneManagement.SceneManager.AddScene(name, () => Make(name));
        }

        /// <summary>The cushions round the cloth, a plain rebound rather than colliders (the engine stand-in bounces only spheres off
        /// each other): a rolling ball that reaches one rebounds, so balls stay on the table as in the game. Their contacts are
        /// the cushion strips' (triggers).</summary>
        public class Cushions : MonoBehaviour
        {
            void FixedUpdate()
            {
                Vector3 edge = 0.5f * transform.lossyScale - new Vector3(BallRadius, 0f, BallRadius);
                foreach (var body in transform.parent.GetComponentsInChildren<Rigidbody>())
                {
                    Vector3 p = body.transform.position - transform.position, v = body.velocity, was = v;
                    if (Mathf.Abs(p.x) >= edge.x && p.x * v.x > 0f) v.x = -v.x;
                    if (Mathf.Abs(p.z) >= edge.z && p.z * v.z > 0f) v.z = -v.z;
                    if (!body.isKinematic && v != was) body.velocity = v;
                }
            }
        }

        /// <summary>Rack position of the n-th object ball (0-14): a triangle with its apex on the foot spot.</summary>
        static Vector3 RackPosition(int n)
        {
            int row = 0;
            while (n > row) { n -= row + 1; row++; }
            float d = 2f * BallRadius;
            return new Vector3(TableLength / 4f + row * d * 0.866f, BallRadius, (n - row / 2f) * d);
        }

        /// <summary>One side's player panel: name, level, frames won, the turn marker and the ball rows (eight-ball, nine-ball).</summary>
        static PlayerUI PoolPlayerUI(string name, Transform parent, bool main)
        {
            var panel = Make<PlayerUI>(name, parent);
            Set(panel, "isMainPlayer", main);
            var data = ScriptableObject.CreateInstance<BallsUIData>();
            data.BallsSprites = new Sprite[15];
            for (int i = 0; i < 15; i++) data.BallsSprites[i] = new Sprite { name = "Ball" + (i + 1) };
            data.DefaultBall = new Sprite { name = "NoBall" };
            Set(panel, "ballsUIData", data);
            Image[] Row(string row, int count)
            {
                var images = new Image[count];
                for (int i = 0; i < count; i++) images[i] = Make<Image>(row + i, panel.transform);
                return images;
            }
            Set(panel, "ballsImage", Row("Ball", 7));
            Set(panel, "ballsImageNine", Row("NineBall", 9));
            panel.BallimageHolder = Make("Balls", panel.transform).transform;
            panel.BallimagePrefab = UnityEngine.SceneManagement.SceneManager.MakePrefab("BallImage", go => go.AddComponent<Image>());
            panel.PlayersTurnImage = Make("Turn", panel.transform);
            return panel;
        }
    }
}
