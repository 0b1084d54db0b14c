using System;
using CyroTra;
using dorveMex.Hub.Launcher.UI;
using Opsive.Shared.Input;
using Opsive.UltimateCharacterController.Camera;
using Opsive.UltimateCharacterController.Character;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Card = CasinoPlayingCard.CardNumbers;

namespace Host
{
    public static partial class Scenes
    {
        /// <summary>CasinoRoom: the player with its camera, the launcher that locks the controls and shows the table
        /// panels (triggers -5 and -6), the casino manager with its card decks and the local wallet texts, and the two
        /// tables, each with its camera spot, card positions and panels; the UI canvas with its loading panel, and the
        /// go-home panel that Escape opens ("Hub UI").</summary>
        static partial void CasinoRoom()
        {
            EventSystem();
            var ui = HubUI();
            var launcher = CasinoLauncher(ui);
            var casino = Make<CasinoManager>("CasinoManager");
            casino.currentWalletText = Label("Wallet", ui);
            casino.lastTransactionText = Label("LastTransaction", ui);
            foreach (Card n in Enum.GetValues(typeof(Card)))
            {
                int rank = (int)n + 1;
                casino.allHigherLowerCardPrefabs.Add(CardPrefab<HigherOrLowerPlayingCard>("HigherOrLower", n, rank, card =>
                {
                    card.higherPayout = rank < 13 ? 25 * rank : 0;
                    card.lowerPayout = rank > 1 ? 25 * (14 - rank) : 0;
                }));
                casino.allBlackjackCardPrefabs.Add(CardPrefab<BlackjackPlayingCard>("Blackjack", n, n == Card.Ace ? 11 : Math.Min(rank, 10)));
            }

            var hol = Table<HigherOrLower>("Higher or Lower Table", -5, new Vector3(-3f, 0f, 4f));
            hol.higherOrLowerChoiceUI = Choice(hol.transform, "Higher Button", "Lower Button");
            hol.higherOrLowerBackUI = hol.higherOrLowerChoiceUI.transform.Find("Back Button").gameObject;
            hol.higherOddsText = Make<TextMeshPro>("HigherOdds", hol.transform);
            hol.lowerOddsText = Make<TextMeshPro>("LowerOdds", hol.transform);
            var bj = Table<Blackjack>("Blackjack Table", -6, new Vector3(3f, 0f, 4f));
            bj.GameMode = CasinoGameMode.GameModes.Blackjack;
            bj.blackjackChoiceUI = Choice(bj.transform, "Hit Button", "Stick Button");
            bj.blackjackBackUI = bj.blackjackChoiceUI.transform.Find("Back Button").gameObject;
            bj.stickingPaysText = Make<TextMeshPro>("StickingPays", bj.transform);
            bj.currentHandText = Make<TextMeshPro>("CurrentHand", bj.transform);
            casino.allGameModes.AddRange(new CasinoGameMode[] { hol, bj });

            Set(launcher, "higherLowerUI", TablePanel(ui, "Higher or Lower UI", "Play Higher or Lower?", hol.StartGame, () => launcher.HideHigherLowerUI()));
            Set(launcher, "blackjackUI", TablePanel(ui, "Blackjack UI", "Play Blackjack?", bj.StartGame, () => launcher.HideBlackjackUI()));
        }

        /// <summary>The launcher and the player in a room: "Launcher Manager" (with its bundle downloader) driving
        /// "Player Holder (male)" (the character, its camera "Camera" and "CameraReturnPos"), and the interaction prompt
        /// under ui.</summary>
        static LauncherManager CasinoLauncher(Transform ui)
        {
            var holder = Make("Player Holder (male)").transform;
            var player = Make("Player (male)", holder);
            player.tag = "Player";
            player.AddComponent<SphereCollider>();
            player.AddComponent<UnityInput>();
            player.AddComponent<Animator>();
            // The character's hair (head, eyebrows, facial hair) and apparel (upper, lower, footwear, accessory) tables.
            var character = player.AddComponent<CC.CharacterCustomization>();
            for (int slot = 0; slot < 4; slot++)
            {
                var styles = ScriptableObject.CreateInstance<CC.scrObj_Hair>();
                var apparel = ScriptableObject.CreateInstance<CC.scrObj_Apparel>();
                for (int i = 0; i < 3; i++)
                {
                    styles.Hairstyles.Add(new CC.scrObj_Hair.Hairstyle { Name = $"Style {slot}.{i}" });
                    apparel.Items.Add(new CC.scrObj_Apparel.Apparel { Name = i == 0 ? "None" : $"Apparel {slot}.{i}" });
                }
                if (slot < 3) character.HairTables.Add(styles);
                character.ApparelTables.Add(apparel);
            }
            var camera = Make<UnityEngine.Camera>("Camera", holder);
            camera.tag = "MainCamera";
            camera.gameObject.AddComponent<CameraController>();
            camera.transform.localPosition = new Vector3(0f, 2f, -3f);
            Make("CameraReturnPos", holder);

            var launcher = Make<LauncherManager>("Launcher Manager");
            launcher.gameObject.AddComponent<DownloadAssetBundle>();
            launcher.tpc = player.AddComponent<UltimateCharacterLocomotion>();
            var prompt = Make<LauncherUIManager>("LauncherUIManager", ui);
            Set(prompt, "interactBackground", Make("InteractBackground", ui));
            var text = Label("InteractionText", ui);
            Set(prompt, "interactText", text);
            Set(prompt, "interactButton", text.gameObject.AddComponent<Button>());
            Set(launcher, "launcherUIManager", prompt);
            // "Hub UI": Escape opens the go-home panel, whose yes goes Home; QuitGameManager also reads the versus panel.
            var quit = Make<QuitGameManager>("Hub UI");
            var home = Make("GoHomeUI", ui);
            Button("YesButton", home.transform, quit.ExitToMenu, "Go home");
            Button("NoButton", home.transform, launcher.HideGoHomeUI, "Stay");
            home.SetActive(false);
            Set(launcher, "goHomeUI", home);
            var versus = Make("VersusPanel", ui);
            versus.SetActive(false);
            Set(launcher, "VersusPanel", versus.AddComponent<PoolGame.UI.Home.VersusPanel>());
            return launcher;
        }

        static GameObject CardPrefab<T>(string game, Card number, int priority, Action<T> set = null) where T : CasinoPlayingCard =>
            SceneManager.MakePrefab($"{game} {number}", go =>
            {
                var card = go.AddComponent<T>();
                card.CardNumber = number;
                card.priority = priority;
                set?.Invoke(card);
            });

        /// <summary>A card table: its trigger, the camera spot, the card positions (the drawn card glides from the stack to
        /// the card position), the history slots (each with its fixed child 0) and the wager, result and streak displays.</summary>
        static T Table<T>(string name, int gameIndex, Vector3 position) where T : CasinoGameMode
        {
            var table = Make<T>(name);
            var t = table.transform;
            t.position = position;
            Make<LauncherTrigger>("Trigger", t).gameIndex = gameIndex;
            Make("CameraPos", t).transform.localPosition = new Vector3(0f, 1.5f, -1f);
            Make("CardPosition", Make("Positions", t).transform);
            Make("TopCardPositionHolder", Make("CardStack", t).transform).transform.localPosition = new Vector3(0.5f, 0f, 0f);
            Make("Cards", t);
            var history = Make("PrevCards", t).transform;
            table.prevCardPositions = new System.Collections.Generic.List<Transform>();
            for (int i = 0; i < 4; i++)
            {
                var slot = Make("Prev" + i, history).transform;
                slot.localPosition = new Vector3(-0.3f * (i + 1), 0f, 0f);
                Make("Frame", slot);
                table.prevCardPositions.Add(slot);
            }
            table.playFee = 10;
            table.winStreakText = Make<TextMeshPro>("StreakText", t);
            var canvas = Canvas("Canvas", t).transform;
            table.wagerAmountText = Label("WagerAmount", canvas);
            table.confirmWagerUI = Panel(canvas, "Confirm Wager", "Yes Button", "No Button");
            table.winLossPanel = Panel(canvas, "Win Loss", "Continue Button");
            return table;
        }

        /// <summary>A hidden panel with a message text and the named buttons, whose listeners the game sets.</summary>
        static GameObject Panel(Transform parent, string name, params string[] buttons)
        {
            var panel = Make(name, parent);
            Label("MessageText", panel.transform);
            foreach (var b in buttons) Button(b, panel.transform, null, b.Replace(" Button", ""));
            panel.SetActive(false);
            return panel;
        }

        /// <summary>The table's hidden choice panel: two buttons, each with its hidden "Disabled Sprite", and a back button.</summary>
        static GameObject Choice(Transform table, string first, string second)
        {
            var choice = Panel(table.Find("Canvas"), "Choice", first, second, "Back Button");
            foreach (var b in new[] { first, second }) Make("Disabled Sprite", choice.transform.Find(b)).SetActive(false);
            return choice;
        }

        /// <summary>The launcher's hidden panel for a table: play starts the game, back closes the panel.</summary>
        static GameObject TablePanel(Transform ui, string name, string title, UnityEngine.Events.UnityAction play, UnityEngine.Events.UnityAction back)
        {
            var panel = Make(name, ui);
            Label("Title", panel.transform, title);
            Button("Play Button", panel.transform, play, "Play");
            Button("Back Button", panel.transform, back, "Back");
            panel.SetActive(false);
            return panel;
        }

        /// <summary>The hub's arcade machines "Invaders X" and "Bustout X" under root (the hub scene calls this): each a
        /// cabinet with its trigger (-8), camera spot, menu and end panels, and its game (hidden until played) with the
        /// game's pieces and prefabs.</summary>
        static void ArcadeMachines(Transform root)
        {
            if (!GameplayAudioManager.instance) Make<GameplayAudioManager>("GameplayAudioManager", root); // not a root object: it stays in the hub, as a golf scene keeps its own
            var invaders = ArcadeMachine<ArcadeSpaceInvaders>(root, "Invaders X", ArcadeGameData.ArcadeGameModes.InvadersX, new Vector3(-6f, 0f, 8f));
            // The screen spans -5 to 5: the formation scrolls in to rows 0.5 to 3.3 (under the UFO's 4) and marches down
            // through the four shields at -2.8 to just above the ship at -4. Colliders are the size of the sprites.
            invaders.m_AlienStartY = 4.5f;
            invaders.m_AlienLowestY = -2.8f;
            var ship = Make<SpaceInvadersPlayer>("Ship", invaders.transform);
            ship.tag = "Player";
            ship.gameObject.AddComponent<BoxCollider2D>().size = new Vector2(0.6f, 0.4f);
            Explodes(ship.gameObject.AddComponent<Animator>());
            ship.transform.localPosition = new Vector3(0f, -4f, 0f);
            ship.m_PlayerBulletStartPos = Make("BulletStart", ship.transform).transform;
            ship.m_PlayerBulletStartPos.localPosition = new Vector3(0f, 0.3f, 0f);
            invaders.m_ThePlayer = ship;
            invaders.m_PlayerBases = new System.Collections.Generic.List<SpaceInvadersBase>();
            for (int i = 0; i < 4; i++)
            {
                var shield = Make<SpaceInvadersBase>("Base", invaders.transform);
                shield.tag = "Base";
                shield.gameObject.AddComponent<BoxCollider2D>();  // sized by the base to its blocks
                shield.transform.localPosition = new Vector3(-3.75f + 2.5f * i, -2.8f, 0f);
                invaders.m_PlayerBases.Add(shield);
            }
            invaders.m_PlayerBulletPrefab = SceneManager.MakePrefab("Player Bullet", Bullet);
            invaders.m_AlienBulletPrefab = SceneManager.MakePrefab("Alien Bullet", Bullet);
            invaders.m_AlienPrefab = SceneManager.MakePrefab("Alien", go =>
            {
                go.tag = "Alien";
                Sprite2D(go, new Vector2(0.6f, 0.4f));
                go.AddComponent<Rigidbody2D>();  // for its contacts with the shields it marches through
                go.AddComponent<SpaceInvadersAlien>().m_AlienBulletStart = Make("BulletStart", go.transform).transform;
                go.transform.Find("BulletStart").localPosition = new Vector3(0f, -0.3f, 0f);
            });
            invaders.m_UFOPrefab = SceneManager.MakePrefab("UFO", go =>
            {
                go.tag = "UFO";
                Sprite2D(go, new Vector2(0.8f, 0.35f));
                go.AddComponent<SpaceInvadersUFO>().m_UFOBulletStart = Make("BulletStart", go.transform).transform;
                go.transform.Find("BulletStart").localPosition = new Vector3(0f, -0.3f, 0f);
            });
            invaders.m_AlienFireAudioSources = Sounds(invaders, "AlienFire");
            invaders.m_AlienExplodeAudioSources = Sounds(invaders, "AlienExplode");
            invaders.m_UFOExplodeAudioSources = Sounds(invaders, "UFOExplode");
            invaders.m_UFOFireAudioSources = Sounds(invaders, "UFOFire");

            var bustout = ArcadeMachine<ArcadeBreakout>(root, "Bustout X", ArcadeGameData.ArcadeGameModes.BustoutX, new Vector3(-4f, 0f, 8f));
            var paddle = Make<BreakoutPlayer>("Paddle", bustout.transform);
            paddle.tag = "Player";
            paddle.gameObject.AddComponent<BoxCollider2D>();
            paddle.transform.localPosition = new Vector3(0f, -4f, 0f);
            paddle.m_BallSpawnPos = Make("BallSpawn", paddle.transform).transform;
            paddle.m_BallSpawnPos.localPosition = new Vector3(0f, 0.3f, 0f);
            bustout.m_ThePlayer = paddle;
            BoxCollider2D Wall(string name, Vector3 at, Vector2 size)
            {
                var wall = Make<BoxCollider2D>(name, bustout.transform);
                wall.tag = "Wall";
                wall.transform.localPosition = at;
                wall.size = size;
                return wall;
            }
            bustout.m_WallLeft = Wall("WallLeft", new Vector3(-5f, 0.5f, 0f), new Vector2(0.2f, 12f));
            bustout.m_WallRight = Wall("WallRight", new Vector3(5f, 0.5f, 0f), new Vector2(0.2f, 12f));
            bustout.m_WallTop = Wall("WallTop", new Vector3(0f, 6f, 0f), new Vector2(10.2f, 0.2f));
            bustout.m_BrickStartY = 1f;
            bustout.m_BrickPrefab = SceneManager.MakePrefab("Brick", go =>
            {
                go.tag = "Brick";
                go.AddComponent<SpriteRenderer>().sprite = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), new Vector2(0.5f, 0.5f), 1);  // blank art
                go.AddComponent<BoxCollider2D>();
                go.AddComponent<BreakoutBrick>();
            });
            bustout.m_BallPrefab = SceneManager.MakePrefab("Ball", go => { go.AddComponent<CircleCollider2D>().radius = 0.1f; go.AddComponent<BreakoutBall>().m_InitialBallSpeed = 5f; });
            var shard = SceneManager.MakePrefab("Shard", go => go.AddComponent<SpriteExplosionElement>().m_SpriteRenderer = go.AddComponent<SpriteRenderer>());
            bustout.m_SpriteExplosionPrefab = SceneManager.MakePrefab("Explosion", go => go.AddComponent<SpriteExplosion>().m_SpriteExplosionElementPrefab = shard);
            bustout.m_WallBounceAudioSources = Sounds(bustout, "WallBounce");
            bustout.m_PlayerBounceAudioSources = Sounds(bustout, "PlayerBounce");
            bustout.m_BrickExplodeAudioSources = Sounds(bustout, "BrickExplode");
        }

        /// <summary>A cabinet: manager, trigger, camera spot, menu (prices, High Score, Score Attack, Exit) and end panel,
        /// and its game data ("Game", hidden) holding the game screen T (with its score, time and lives texts).</summary>
        static T ArcadeMachine<T>(Transform root, string title, ArcadeGameData.ArcadeGameModes mode, Vector3 position) where T : ArcadeGameBase
        {
            var machine = Make<ArcadeMachineManager>(title + " Machine", root);
            var m = machine.transform;
            m.position = position;
            Make<LauncherTrigger>("Trigger", m).gameIndex = -8;
            Make("CameraPos", m).transform.localPosition = new Vector3(0f, 1.6f, -0.8f);
            var canvas = Canvas("Canvas", m).transform;
            var menu = machine.arcadeMachineUI = Make("Arcade UI", canvas);
            Label("Title", menu.transform, title);
            Label("PriceTextHighScore", Button("Play High Score Button", menu.transform, machine.StartHighScoreGame, "High Score").transform);
            Label("PriceTextScoreAttack", Button("Play Score Attack Button", menu.transform, machine.StartScoreAttackGame, "Score Attack").transform);
            Button("Exit Button", menu.transform, machine.ExitGame, "Exit");
            menu.SetActive(false);
            machine.endGameUI = Panel(canvas, "End Game UI");
            var data = Make<ArcadeGameData>("Game", m);
            data.GameMode = mode;
            data.gameObject.SetActive(false);
            Set(machine, "gameData", data);
            var game = Make<T>("Screen", data.transform);
            var hud = Canvas("HUD", game.transform).transform;
            game.m_ScoreText = Label("Score", hud);
            game.m_MultiplierText = Label("Multiplier", hud);
            game.m_TimeInfoRoot = Make("TimeInfo", hud);
            game.m_TimeText = Label("Time", game.m_TimeInfoRoot.transform);
            game.m_LivesInfoRoot = Make("LivesInfo", hud);
            game.m_LivesText = Label("Lives", game.m_LivesInfoRoot.transform);
            game.m_TitleScreenRoot = Make("TitleScreen", hud);
            Label("Text", game.m_TitleScreenRoot.transform, title);
            game.m_GameOverRoot = Make("GameOver", hud);
            Label("Text", game.m_GameOverRoot.transform, "GAME OVER");
            return game;
        }

        /// <summary>A bullet: its body carries its contacts (the script moves it).</summary>
        static void Bullet(GameObject go) { go.AddComponent<BoxCollider2D>().size = new Vector2(0.05f, 0.2f); go.AddComponent<Rigidbody2D>(); go.AddComponent<SpaceInvadersBullet>(); }
        static void Sprite2D(GameObject go, Vector2 size) { go.AddComponent<SpriteRenderer>(); Explodes(go.AddComponent<Animator>()); go.AddComponent<BoxCollider2D>().size = size; }
        /// <summary>The explosion clip (0.5 s) that the "Explode" trigger starts ends with its event AnimOnExplosionComplete.</summary>
        static void Explodes(Animator animator) => animator.ClipEvents.Add(("Explode", 0.5f, "AnimOnExplosionComplete"));
        static System.Collections.Generic.List<AudioSource> Sounds(Component game, string name) => new() { Make<AudioSource>(name, game.transform) };
    }
}
