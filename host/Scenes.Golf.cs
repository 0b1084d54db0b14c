using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Localization.Components;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

namespace Host
{
    public static partial class Scenes
    {
        /// <summary>The golf clubs in the bag: driver and woods, irons, wedges (ClubManager indexes 0..12; 3..12 play off the ground).</summary>
        static readonly (string name, float distance, float loft)[] GolfClubs =
        {
            ("Driver", 250, 10), ("3 Wood", 220, 14), ("5 Wood", 200, 18), ("3 Iron", 190, 20), ("4 Iron", 180, 22), ("5 Iron", 170, 24),
            ("6 Iron", 160, 26), ("7 Iron", 150, 30), ("8 Iron", 140, 34), ("9 Iron", 130, 38), ("Pitching Wedge", 110, 44),
            ("Gap Wedge", 95, 48), ("Sand Wedge", 80, 52),
        };

        /// <summary>The swing clip's animation events (seconds after the address starts: a backswing held longer fails, as the
        /// clip comes to the hit before the swipe up) and the camera's fly-by and celebration clips.</summary>
        const float SwingHitTime = 2f, FlyByTime = 6f;

        /// <summary>Metres in a yard; the width of a target's centre ring (each ring outside it is as much wider), the depth
        /// of its flat collider on the ground, and the width of a Par 3 hole's cup ring.</summary>
        const float Yard = 0.9144f, RingWidth = 16f, RingDepth = 0.1f, CupWidth = 10f;

        /// <summary>Home's golf objects on the persistent canvas: the results panel and its loading overlay.</summary>
        static partial void HomeGolf(Transform ui, Transform menu, Transform canvas)
        {
            foreach (var layer in new[] { "Ball", "InTheHole", "BallInHole", "InTheMoney", "Mask", "SeeThrough" }) Layer(layer);
            LoadingResultPanel(canvas);
            if (canvas.Find("EndGamePanel")) return;
            var end = Make<EndGamePanel>("EndGamePanel", canvas);
            var t = end.transform;
            Set(end, "frameImage", Make<Image>("Frame", t));
            Set(end, "endMessageEvent", Label("EndMessage", t).gameObject.AddComponent<LocalizeStringEvent>());
            Set(end, "dateAndTimeText", Label("DateAndTime", t));
            var main = Make("MainPanel", t).transform;
            Set(end, "mainPanel", main.gameObject);
            // Each amount sits under its label, so hiding a label (no wager, bonus or fee) hides its amount too.
            var labels = new Dictionary<string, Transform>();
            foreach (var (field, text) in new[] { ("wagerText", "Wager"), ("wagerAmountText", ""), ("winLossText", ""), ("winLossAmountText", ""),
                ("bonusText", "Bonus"), ("bonusAmountText", ""), ("houseFeeText", "House fee"), ("houseFeeAmountText", ""),
                ("totalRALVOTIXText", ""), ("totalRALVOTIXAmountText", ""), ("gainedXPAmountText", ""), ("XPBonusAmountText", "") })
            {
                var label = Label(char.ToUpper(field[0]) + field.Substring(1, field.Length - 5),
                    labels.TryGetValue(field.Replace("AmountText", "Text"), out var of) ? of : main, text);
                labels[field] = label.transform;
                Set(end, field, label);
            }
            Set(end, "ralvotixDisabledPanel", Label("ThanksPanel", t).gameObject);
            Set(end, "playAgainButton", Button("PlayAgainButton", t, end.PlayAgainButton, "Play Again"));
            Set(end, "continueButton", Button("ContinueButton", t, end.ContinueButton, "Continue"));
            Set(end, "buyButton", Button("BuyButton", t, end.BuyButton, "Buy"));
        }

        /// <summary>Assets/Scenes/TargetGolfMain.unity: the driving range. The golf controller, and the target groups that
        /// GameModeManager turns on for the mode (practice, target golf, shrinking holes, yard wide).</summary>
        static partial void GolfTarget()
        {
            var game = GolfController(out var terrain);
            var targets = Make<TargetsManager>("Targets Manager", game.transform.Find("Managers"));
            var root = Make("Targets").transform;
            // Down the range from the tee (at the origin, shots go along z): the middle targets 100 m straight ahead, the
            // others 160 m out, 35 degrees to either side.
            Vector3 middle = new Vector3(0f, 0f, 100f), left = new Vector3(-91.8f, 0f, 131f), right = new Vector3(91.8f, 0f, 131f);
            targets.practiceTargets = TargetGroup("Practice Targets", root, ("Target", 1, middle));
            targets.targetGolfTargets = TargetGroup("Target Golf Targets", root, ("Target Middle", 1, middle), ("Target Left", 2, left),
                ("Target Right", 2, right));
            targets.shrinkingHoleTargets = TargetGroup("Shrinking Hole Targets", root, ("Hole Middle", 1, middle), ("Hole Left", 2, left));
            // Yard Wide's zones lie across the range by distance: 50-100, 150-200, 250-300 and past 300 yards.
            var yards = Make("Yard Wide Targets", root);
            foreach (var (ring, from, to) in new[] { (1, 50f, 100f), (2, 150f, 200f), (3, 250f, 300f), (4, 300f, 400f) })
            {
                var collider = Make<InTheMoneyCollider>("InTheMoneyCollider", Make("Yards" + ring, Make("Zone" + ring, yards.transform).transform).transform);
                collider.transform.position = new Vector3(0f, 0f, (from + to) / 2f * Yard);
                Ground(collider.gameObject, 200f, (to - from) * Yard);
                Set(collider, "ringNumber", ring);
                Set(collider, "band", 1);
            }
            targets.yardWideTargets = yards;
            var modes = Make<GameModeManager>("GameModeManager");
            foreach (var (field, name) in new[] { ("practiceTerrain", "Practice Terrain"), ("targetGolfTerrain", "Target Golf Terrain"),
                ("shrinkingHolesTerrain", "Shrinking Holes Terrain"), ("yardWideTerrain", "Yard Wide Terrain") })
                Set(modes, field, terrain(name));
        }

        /// <summary>The Par 3 courses (High Hill Forest, Heretic Course): three holes each, a starting tee per hole, and the
        /// camera's fly-by and hole-in-one celebration clips.</summary>
        static partial void GolfPar3()
        {
            var game = GolfController(out var terrain);
            terrain("Course Terrain").SetActive(true);
            Make<TargetsManager>("Targets Manager", game.transform.Find("Managers"));
            Make<GameModeManager>("GameModeManager");
            var par3 = game.transform.Find("Managers/Par 3 Manager").GetComponent<Par3Manager>();
            var course = Make("Course").transform;
            var heretic = course.gameObject.scene.name != "High Hill Forest";
            if (heretic) par3.gameObject.AddComponent<Par3ManagerData>();
            par3.dynamicTexts = Make<DynamicTexts>("DynamicTexts", par3.transform);
            var holes = new List<GameObject>();
            var tees = new List<Transform>();
            // The launcher's 1st, 2nd and 3rd at Heretic are the course's 4th, 7th and 17th (the celebrations Par3Manager knows).
            var names = heretic ? new[] { "4th", "7th", "17th" } : new[] { "3rd", "9th", "13th" };
            for (int i = 0; i < 3; i++)
            {
                var hole = Make("Hole " + names[i], course);
                hole.transform.position = new Vector3(0f, 0f, 120f + 30f * i);
                var ui = Canvas("DistanceElevationUI", hole.transform);
                Make<Image>("Backgroung", ui.transform);
                Label("DistanceText", ui.transform);
                Label("ElevationText", ui.transform);
                var cup = Make("Hole", hole.transform);
                Make("MaskHole", cup.transform);
                // The cup's trigger and its ring on the green, wide enough for a ball that comes down or rolls onto it.
                var inHole = Make<holeCollider>("HoleCollider", cup.transform).gameObject.AddComponent<SphereCollider>();
                inHole.isTrigger = true;
                inHole.radius = CupWidth / 2f;
                Make("CameraPos", cup.transform);
                var money = Make<InTheMoneyCollider>("InTheMoneyCollider", Make("CupRing", cup.transform).transform);
                Ground(money.gameObject, CupWidth, CupWidth);
                Set(money, "ringNumber", 1);
                Set(money, "band", 1);
                Make<FlagCollider>("Flag", hole.transform);
                holes.Add(hole);
                var tee = Make("Tee " + names[i], course).transform;
                tee.position = new Vector3(0f, 0f, 30f * i);
                tees.Add(tee);
            }
            var flag = Make("PreviousDistanceFlag", course);
            Label("PrevDistanceText", Canvas("PrevDistanceFlagUI", flag.transform).transform);
            flag.SetActive(false);
            Set(par3, "golfBall", game.transform.Find("Golf Ball").gameObject);
            Set(par3, "holes", holes);
            Set(par3, "startingPositions", tees);
            var cam = GameObject.Find("BallCam");
            cam.AddComponent<AnimationCelebrationEvents>();
            var clips = cam.GetComponent<Animator>().ClipEvents;
            foreach (var id in Enumerable.Range(1, 18))
            {
                clips.Add(("hole" + id, FlyByTime, "ResetFlybySets"));
                clips.Add(("hole" + id + "Celebration", 2f, "StartPlayerDance"));
                clips.Add(("hole" + id + "Celebration", 5f, "TriggerEndGame"));
            }
        }

        /// <summary>The targets of one mode at their places: each with its rings (CenterRing scores ring 1, ring1..ring4 score
        /// 2..5), the glow of each ring and the mask; band is the target's multiplier (1 middle, 2 beside it). A ring is a flat
        /// square on the ground (the engine meets boxes), each wider than the one inside it; a ball that comes down in the
        /// middle meets them all at once, the centre first, and the first scores.</summary>
        static GameObject TargetGroup(string name, Transform parent, params (string name, int band, Vector3 at)[] targets)
        {
            var group = Make(name, parent);
            foreach (var (targetName, band, at) in targets)
            {
                var target = Make<Target>(targetName, group.transform).transform;
                target.position = at;
                var rings = new[] { "CenterRing", "ring1", "ring2", "ring3", "ring4" };
                for (int i = 0; i < rings.Length; i++)
                {
                    var ring = Make(rings[i], target);
                    var collider = Make<InTheMoneyCollider>("InTheMoneyCollider", ring.transform);
                    Ground(collider.gameObject, RingWidth * (i + 1), RingWidth * (i + 1));
                    Set(collider, "ringNumber", i + 1);
                    Set(collider, "band", band);
                    Make<ParticleSystem>("Glow", ring.transform);
                }
                Make("Mask", Make("TargetMask", target).transform);
            }
            group.SetActive(false);
            return group;
        }

        /// <summary>A flat box collider of the given width (x) and length (z) whose top lies on the ground at the object's
        /// place, so that a ball meets it as it comes down there, not in the air above (a ring's contact stops the ball).</summary>
        static void Ground(GameObject ring, float width, float length)
        {
            var box = ring.AddComponent<BoxCollider>();
            box.size = new Vector3(width, RingDepth, length);
            box.center = new Vector3(0f, -RingDepth / 2f, 0f);
        }

        /// <summary>What every golf scene holds: the camera rig, the ball on its tee, the golfer (male and female avatars with
        /// their swing clip), the cursor, the pop-up messages, the "Game Controller" with its managers and HUD, and the UI canvas
        /// with its loading panel (the end panel's Play Again writes there).</summary>
        static GameObject GolfController(out Func<string, GameObject> terrain)
        {
            EventSystem();
            HubUI();
            var game = Make<GameController>("Game Controller").gameObject;
            var g = game.transform;
            var start = Make("BallAndPlayerStartPos", g).transform;
            Make("GolfBallTee", start).SetActive(false);

            var ball = Make("Golf Ball", g);
            ball.transform.position = start.position;
            var body = ball.AddComponent<Rigidbody>();
            body.isKinematic = true;
            // A golf ball's size: on the tee it sits clear of the ground, which it meets when it comes down.
            var ballShape = ball.AddComponent<SphereCollider>();
            ballShape.radius = 0.021f;
            ballShape.sharedMaterial = new PhysicMaterial { name = "Golf Ball", bounciness = 1f };
            ball.AddComponent<BallData>();
            var mover = ball.AddComponent<MoveBall>();
            mover.waterSplashPrefab = Make("WaterSplash", ball.transform);
            Make("Splash", mover.waterSplashPrefab.transform);
            mover.waterSplashPrefab.SetActive(false);

            // The camera comes back to its place when its x and z read the same to one decimal; not at 0, where .NET writes "-0.0".
            var rig = Make("Camera Rig", g).transform;
            var cam = Make<Camera>("BallCam", rig).gameObject;
            cam.tag = "MainCamera";
            cam.transform.localPosition = new Vector3(0.5f, 2f, -6f);
            Make("CamReturnPos", rig).transform.localPosition = cam.transform.localPosition;
            cam.AddComponent<Animator>();
            cam.AddComponent<CameraFollow>().golfBall = ball.transform;

            // The golfer: the event marshaller picks the avatar of the profile's gender; the swing clip hits the ball.
            var holder = Make<AnimationEventMarshaller>("Player Avatar Holder", g);
            var characters = Make("PlayerCharacters", holder.transform).transform;
            // The shot leaves along the aim point's forward, which turns with the golfer as the aim slider turns him.
            var aimPoint = Make("AimPoint", holder.transform).transform;
            var hands = new List<Transform>();
            var avatars = new List<GameObject>();
            foreach (var who in new[] { "male", "female" })
            {
                var animator = Make<Animator>($"Player ({who})", characters);
                animator.ClipEvents.Add(("StartDriverShotAnim", 0.1f, "SwingStart"));
                animator.ClipEvents.Add(("StartDriverShotAnim", SwingHitTime, "BallHit"));
                animator.ClipEvents.Add(("StartDriverShotAnim", SwingHitTime + 1f, "SwingFinished"));
                var hit = animator.gameObject.AddComponent<AnimationControlBallHit>();
                Set(hit, "gameController", game.GetComponent<GameController>());
                Set(hit, "myAnimator", animator);
                hands.Add(Make<ClubHandHolder>("Hand", animator.transform).transform);
                // The male golfer's customiser (AvatarManager applies the profile's look to "Player (male)").
                if (who == "male")
                {
                    var look = animator.gameObject.AddComponent<CC.CharacterCustomization>();
                    look.ApparelTables = ApparelTables(new[] { "Basic" }, new[] { "Basic" }, new[] { "Basic" }, new[] { "Basic" });
                    look.HairTables = Enumerable.Range(0, 3).Select(_ => HairTable("Style0", "Style1", "Style2")).ToList();
                }
                avatars.Add(animator.gameObject);
            }
            var selector = holder.gameObject.AddComponent<AvatarPlayerSelector>();
            selector.Characters = avatars;
            var clubSelector = holder.gameObject.AddComponent<AvatarClubSelector>();
            var aimLine = Make<AimLine>("Aim Line", Make("Aim System", holder.transform).transform);
            foreach (var line in new[] { "targetAimLine", "par3AimLine", "thirdHoleAimLine" })
                Set(aimLine, line, Make<ch.sycoforge.Decal.EasyDecal>(line, aimLine.transform).gameObject);
            var clubHolder = Make("Club Holder", g).transform;
            var clubObjects = GolfClubs.Select(c => Make(c.name, clubHolder)).ToList();
            Set(clubSelector, "clubs", clubObjects);
            Set(clubSelector, "ClubInHandTransforms", hands);
            clubSelector.ClubHolderTransform = clubHolder;

            var cursor = Make<CursorBehaviour>("CursorSwipeBehaviour", Make("Cursor").transform);
            cursor.gameObject.AddComponent<TrailRenderer>();
            Make<SpriteRenderer>("Cursor Marker", cursor.transform);
            var popups = Canvas("Pop up Messages").transform;
            var failShot = Make<PopupFailShotMessage>("Pop up Fail Shot Message", popups);
            Label("Pop up Fail Shot Text", failShot.transform);
            failShot.gameObject.SetActive(false);

            // The HUD: power meter, aim and spin sliders, shot counter, distance, scoreboard and reward pop-up.
            var canvas = Canvas("Canvas").transform;
            canvas.SetParent(g, false);
            var main = Make("Main", canvas).transform;
            var power = Make<Slider>("Power Slider", main);
            Make<Image>("Fill", Make("Fill Area", power.transform).transform);
            var aimSlider = Make<Slider>("Aim Slider", main);
            aimSlider.minValue = -1f;
            var aim = aimSlider.gameObject.AddComponent<AimControl>();
            aimSlider.onValueChanged.AddPersistentListener((UnityEngine.Events.UnityAction<float>)(_ => aim.Aim()));
            Set(aim, "BallTransform", ball.transform);
            Set(aim, "PlayerAvatarHolderTransform", holder.transform);
            Set(aim, "AimPoint", aimPoint);
            var spin = Make<Slider>("ForwardBackSpinSlider", main).gameObject.AddComponent<ForwardBackspinManager>();
            Label("CurrentInputText", main).gameObject.AddComponent<LocalizeStringEvent>();
            var shots = Label("ShotsTaken", main);
            var freeShots = Label("FreePlayShots", main);
            var powerText = Label("ShotPower", main);
            var distanceText = Label("BallDistance", Canvas("BallDistanceCanvas", g).transform);
            var stats = Make("StatsPanel", main).transform;
            var scoreboard = Make("Scoreboard", main).transform;
            var marker = Make("ShotMarker", scoreboard).transform;
            var scoreTexts = Enumerable.Range(1, 10).Select(i => Label("Shot" + i, scoreboard, "--")).ToList();
            var reward = Make<PopupReward>("Reward Popup", canvas);
            foreach (var part in new[] { "Message", "XP", "Tokens", "SkillPoint" })
            {
                var partHolder = Make(part + "Holder", reward.transform);
                Set(reward, part + "Holder", partHolder);
                Set(reward, part, Label(part, partHolder.transform));
            }
            reward.gameObject.SetActive(false);

            var managers = Make("Managers", g).transform;
            var shot = Make<ShotManager>("Shot Manager", managers);
            shot.AnimationHolderEventListener = holder;
            shot.golfBall = ball;
            shot.ballStartPos = start;
            shot.aimPoint = aimPoint;
            shot.ShotPowerSlider = power;
            shot.mainUI = main.gameObject;
            Set(shot, "windDirectionImage", Make("WindDirection", main));
            Set(shot, "windSpeedText", Label("WindSpeed", main));

            var clubs = Make<ClubManager>("Club Manager", managers);
            var bag = Make<ScrollRect>("ClubSelection", main);
            bag.content = Make<RectTransform>("Content", bag.transform);
            var display = bag.gameObject.AddComponent<DisplayClubSelection>();
            display.ClubsInBag = GolfClubs.Select(c =>
            {
                var club = ScriptableObject.CreateInstance<Club>();
                club.name = club.DisplayName = c.name;
                club.avgDistMax = c.distance;
                club.loft = c.loft;
                return club;
            }).ToList();
            // The bag's tile (a prefab): the player picks a club by clicking its tile.
            var clubDisplay = UnityEngine.SceneManagement.SceneManager.MakePrefab("ClubDisplay", tile =>
            {
                tile.AddComponent<Button>();
                Make<Image>("ClubImage", tile.transform);
                var panel = Make("Panel", tile.transform).transform;
                Label("ClubNameText", panel);
                Label("ApproxDistText", panel);
            });
            Set(display, "ClubDisplay", clubDisplay);
            clubs.ClubSelection = bag.gameObject;
            var clubButton = Make<Button>("ClubSelectButton", main);
            Make<Image>("ClubImage", clubButton.transform);
            Label("ClubName", clubButton.transform);
            Label("ClubDistance", clubButton.transform);
            clubs.ClubSelectButton = clubButton.gameObject;
            clubs.aimLine = aimLine.gameObject;
            clubs.clubs = clubObjects;
            clubs.ClubHolderTransform = clubHolder;
            clubs.ClubInHandTransformMale = hands[0];
            clubs.ClubInHandTransformFemale = hands[1];
            Set(clubs, "powerSlider", power);

            var score = Make<ScoreManager>("Score Manager", managers);
            score.popUpRewardTexts = new[] { reward };
            Make<RoundManager>("Round Manager", managers).mainUI = main.gameObject;

            var swing = Make<SwingManager>("Swing Manager", managers);
            swing.playerAnimator = avatars[0].GetComponent<Animator>();
            swing.powerMeterSlider = power;
            swing.shotPowerText = powerText;
            swing.maxSwipeDeviation = 200f;
            swing.accuracyUI = Make("AccuracyUI", main);
            swing.accuracyLineRenderer = Make<UILineRenderer>("AccuracyLine", swing.accuracyUI.transform);
            swing.accuracyLineRenderer.Points = new Vector2[2];
            swing.guideLine = Make<RectTransform>("GuideLine", swing.accuracyUI.transform);
            swing.guideLine.sizeDelta = new Vector2(100f, 10f);

            var uiManager = Make<UIManager>("UI Manager", managers);
            uiManager.mainUI = main.gameObject;
            uiManager.statsBallDistanceText = distanceText;
            uiManager.distanceToPinText = Label("LastDistance", stats);
            uiManager.prevDistanceToPinText = Label("LastElevation", stats);
            uiManager.shotsTakenText = shots;
            uiManager.scoreboard = scoreboard.gameObject;
            uiManager.forwardBackspinManager = spin;

            var freePlay = Make<FreePlayManager>("Free Play Manager", managers);
            Set(freePlay, "shotsTakenText", freeShots);
            mover.onShotStart.AddPersistentListener(freePlay.IncrementShotsTaken);
            Make<Par3Manager>("Par 3 Manager", managers).enabled = false;
            var board = Make<ScoreboardManager>("Scoreboard Manager", managers);
            Set(board, "scoreTexts", scoreTexts);
            Set(board, "overallScoreText", Label("Total", scoreboard, "0"));
            Set(board, "scoreImages", Enumerable.Range(1, 10).Select(i => Make<Image>("Mark" + i, marker)).ToList());
            Set(board, "missColour", Color.red);
            Set(board, "hitColour", Color.green);
            Set(board, "multiplyColour", Color.yellow);
            Set(board, "shotMarker", marker);
            Set(board, "shotMarkerTransforms", Enumerable.Range(1, 10).Select(i => Make("MarkerPos" + i, scoreboard).transform).ToList());

            var audio = Make<GameplayAudioManager>("Gameplay Audio Manager", managers);
            List<AudioClip> Clips(string name) => new List<AudioClip> { new AudioClip { name = name } };
            audio.drivingRangeApplauses = Clips("Applause");
            audio.par3Applauses = Clips("Par3Applause");
            audio.waterSplashes = Clips("Splash");
            audio.clubSelectsnaps = Clips("ClubSnap");
            audio.targetHitSounds = Clips("TargetHit");

            var units = Make<UnitMeasurementManager>("Unit Measurement Manager", managers);
            Set(units, "unitStringEvent", Label("UnitButtonText", main).gameObject.AddComponent<LocalizeStringEvent>());
            var click = Make<ThreeClickManager>("Three Click Manager", managers);
            click.uiHolder = Make("ThreeClickUI", main);
            Set(click, "powerCircle", Make<Image>("PowerCircle", click.uiHolder.transform).transform);
            Make<InputManager>("Input Manager", managers);
            Make<TeeUpManager>("Tee Up Manager", managers);

            var grounds = Make("Environment").transform;
            terrain = name =>
            {
                var ground = Make<Terrain>(name, grounds);
                ground.transform.position = new Vector3(-500f, 0f, -100f);
                ground.gameObject.AddComponent<TerrainCollider>();
                // The ground is rough: the ball that lands on it is slowed by the rough's drag until it stops.
                var rough = new Texture2D(4, 4) { name = "Rough" };
                ground.terrainData = new TerrainData { terrainLayers = new[] { new TerrainLayer { diffuseTexture = rough } } };
                var weights = new float[4, 4, 1];
                for (int i = 0; i < 16; i++) weights[i / 4, i % 4, 0] = 1f;
                ground.terrainData.SetAlphamaps(0, 0, weights);
                var surface = ground.gameObject.AddComponent<terrainCollisionData>();
                Set(surface, "Textures", new List<Texture2D> { rough });
                Set(surface, "Type", new List<CourseMeshData.EnumSurfaceTypes> { CourseMeshData.EnumSurfaceTypes.Rough });
                Set(surface, "BounceEffect", new List<GameObject> { null });
                Set(surface, "BounceSound", new List<AudioClip> { new AudioClip { name = "Thud" } });
                ground.gameObject.AddComponent<TerrainCollisionChecker>();
                ground.gameObject.SetActive(false);
                return ground.gameObject;
            };
            return game;
        }
    }
}
