using System.Linq;
using BallPool;
using BallPool.Mechanics;
using NetworkManagement;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Program.Tests
{
    public class PoolTests : TestGame
    {
        static GameManager Table => Object.FindObjectOfType<GameManager>();
        static ShotController Cue => Table.shotController;
        static PhysicsManager Physics => Cue.physicsManager;
        static AightBallPoolGameState State => AightBallPoolGameLogic.gameState;
        static BallListener Ball(int id) => Physics.AllballsListener[id];

        const string PoolUI = "Room/PoolUI/";

        /// <summary>From the start through the hub's portal to a pool room: NeoTokyoRoom (practice and PvP portals) or the
        /// Pool Hall (a portal a mode).</summary>
        void EnterPoolRoom(bool poolHall = false, decimal ralvotix = 0m)
        {
            SignUpAndLogIn();
            if (ralvotix > 0m)
            {
                Play($"receive RALVOTIX {ralvotix}", "receive MATIC 1");
            }
            EnterHub();
            Play(poolHall ? "enter Hub/LauncherManager/Triggers/PoolRoom/PoolRoomTrigger" : "enter Hub/LauncherManager/Triggers/NeoTokyo/NeoTokyoTrigger", "key E", "wait 3");
        }

        /// <summary>At the PvP portal: the lobby's "Play the AI", the match settings (8-ball or 9-ball), then free play; three frames
        /// are chosen on the wager panel, whose PvP defaults reset the frames of the match settings.</summary>
        void ChooseAIMatch(bool nineBall = false, bool threeFrames = false)
        {
            Play("enter Room/LauncherManager/NeoTokyoPoolPVPTrigger", "key E", "wait 1", $"click {PoolUI}MultiplayerPanel/PlayAIButton", "wait 1");
            if (nineBall) Play($"click {PoolUI}MatchModePanel/NineBallButton");
            Play($"click {PoolUI}MatchModePanel/StartButton", "wait 3");
            if (threeFrames) Play($"click {PoolUI}WagerPanel/threeFramesButton");
            Play($"click {PoolUI}WagerPanel/FreePlayButton");
        }

        /// <summary>Waits for the table: ball in hand for the break.</summary>
        static void AtTheTable() => Assert.True(EngineLoop.RunUntil(() => Table && Cue.ballInHand, 15), "no ball in hand for the break");

        void StartAIMatch(bool nineBall = false, bool threeFrames = false)
        {
            EnterPoolRoom();
            ChooseAIMatch(nineBall, threeFrames);
            AtTheTable();
        }

        /// <summary>The `mouse` command that points at this point of the table (or `down` pixels below it) on the screen.</summary>
        static string PointAt(Vector3 world, float down = 0f)
        {
            var p = Camera.main.WorldToScreenPoint(world);
            return System.FormattableString.Invariant($"mouse {p.x:0} {p.y - down:0}");
        }

        /// <summary>The `mouse` command that points at the object at this path where `where` shows it, in view.</summary>
        static string PointAt(string path)
        {
            var where = new System.IO.StringWriter();
            Host.GameConsole.Execute("where " + path, where);
            Assert.EndsWith("in view", where.ToString().Trim());
            var words = where.ToString().Split(' ');
            return $"mouse {words[^4]} {words[^3]}";
        }

        /// <summary>The player's stroke, from the console. With the ball in hand: a click on the cloth where the cue ball goes
        /// (`place`, or where it lies) and the place button. A click on ball `aim` turns the cue to it. Then the button is pressed
        /// below the cue ball, the pointer pulled `pull` pixels down (200 is the cue's full pull) and released. Returns once the
        /// balls roll.</summary>
        internal void Shoot(int aim = -1, float pull = 200f, Vector3? place = null)
        {
            if (Cue.ballInHand)
                Play(PointAt(place ?? Cue.cueBall.position), "press Mouse0", "wait 0.1", "release Mouse0", "wait 1", "click GameUI/placeBallButton", "wait 1");
            if (aim >= 0) Play(PointAt($"AightBallPool/Table/Ball{aim}"), "press Mouse0", "wait 0.1", "release Mouse0", "wait 1");
            var ball = Cue.cueBall.position;
            Play(PointAt(ball, 50f), "press Mouse0", "wait 0.1", PointAt(ball, 50f + pull), "wait 0.1", "release Mouse0");
            Assert.True(EngineLoop.RunUntil(() => Physics.inMove, 2), "the shot didn't start");
        }

        /// <summary>A whole stroke (Shoot), until the balls have stopped and the shot is judged; `during` runs while they roll.</summary>
        internal void Stroke(int aim = -1, float pull = 200f, Vector3? place = null, System.Action during = null)
        {
            Shoot(aim, pull, place);
            during?.Invoke();
            Settle();
        }

        const float R = 0.028f;

        /// <summary>The object balls still on the table.</summary>
        static BallListener[] OnTable() => Physics.AllballsListener.Where(b => b && b.id != 0 && b.gameObject.activeInHierarchy && !b.alreadyPotted).ToArray();

        /// <summary>Whether no ball on the table but those skipped lies within `width` of the segment a-b.</summary>
        static bool Clear(Vector3 a, Vector3 b, float width, params int[] skip) => Physics.AllballsListener.Where(l => l && l.gameObject.activeInHierarchy && !l.alreadyPotted && !skip.Contains(l.id))
            .All(l => { var p = l.transform.position; var ab = b - a; float t = Mathf.Clamp01(Vector3.Dot(p - a, ab) / ab.sqrMagnitude); return Vector3.Distance(p, a + t * ab) > width; });

        /// <summary>The pots open to a cue ball here, best first: a ball (of these ids, or any), a pocket that takes it (Colour
        /// Pool: its colour's), the cut no more than 25 degrees and both paths clear. The cue ball must arrive where it touches
        /// the ball on the line from the pocket (the ghost ball), as the engine sends the ball along the line of centres.</summary>
        static System.Collections.Generic.IEnumerable<(Vector3 ball, Vector3 aim, float cut, float length, float score)> Shots(Vector3 cue, int[] ids)
        {
            const float Edge = 1.192f, Side = 0.557f;
            return from b in OnTable() where ids.Length == 0 || ids.Contains(b.id)
                   from pocket in Object.FindObjectsOfType<PocketListener>()
                   where !ModeSelector.IsArcadeColourMode() || pocket.ColourID == b.id
                   let ball = b.transform.position
                   let to = pocket.transform.position - ball
                   let u = new Vector3(to.x, 0f, to.z).normalized
                   let ghost = ball - 2f * R * u
                   let aim = new Vector3(ghost.x - cue.x, 0f, ghost.z - cue.z)
                   let cut = Vector3.Angle(aim, u)
                   // Where the ball's path first meets the cushions: it must be in the pocket's mouth by then.
                   let reach = Mathf.Min(u.x == 0f ? 9f : (Mathf.Sign(u.x) * Edge - ball.x) / u.x, u.z == 0f ? 9f : (Mathf.Sign(u.z) * Side - ball.z) / u.z)
                   where cut < 25f && Vector3.Distance(ball + reach * u, new Vector3(pocket.transform.position.x, ball.y, pocket.transform.position.z)) < 0.07f
                       && Clear(cue, ghost, 2f * R + 0.01f, 0, b.id) && Clear(ball, ball + reach * u, 2f * R + 0.01f, 0, b.id)
                   let score = aim.magnitude + to.magnitude + cut / 30f
                   orderby score
                   select (ball, aim, cut, length: to.magnitude, score);
        }

        /// <summary>A real pot, the best of Shots; with the ball in hand, the cue ball is first placed (a click on the cloth where
        /// the player may put it, x below -0.64) where the best shot is. A click on the object ball's top, off its centre, turns
        /// the cue onto the ghost ball; the pull gives the speed to take the ball to the pocket, with room for the jitter
        /// BallListener adds. Returns false, without a stroke, where no such shot is.</summary>
        bool PotStroke(params int[] ids)
        {
            // After a foul the player takes the ball in hand with its button.
            if (State.cueBallInHand && !Cue.ballInHand) Play("click GameUI/BallInHandButton", "wait 1");
            if (Cue.ballInHand)
            {
                var spots = from x in Enumerable.Range(0, 9) from z in Enumerable.Range(0, 21)
                            let spot = new Vector3(-1.15f + 0.05f * x, R, -0.5f + 0.05f * z)
                            where Clear(spot, spot, 3f * R, 0)
                            let shot = Shots(spot, ids).FirstOrDefault()
                            where shot.length > 0f
                            orderby shot.score select spot;
                // The place button confirms the first placement of a frame; later ones, the ball-in-hand button.
                Play(PointAt(spots.DefaultIfEmpty(new Vector3(-0.9f, R, 0f)).First()), "press Mouse0", "wait 0.1", "release Mouse0", "wait 1",
                    GameObject.Find("GameUI/placeBallButton").activeInHierarchy ? "click GameUI/placeBallButton" : "wait 0", "wait 1");
                if (Cue.ballInHand) Play("click GameUI/BallInHandButton", "wait 1");
            }
            var cue = Ball(0).transform.position;
            if (!Shots(cue, ids).Any()) return false;
            var (target, line, angle, length, _) = Shots(cue, ids).First();
            var d = line.normalized;
            var near = cue + Vector3.Dot(target - cue, d) * d;
            float off = Vector3.Distance(new Vector3(near.x, target.y, near.z), target);
            var p = Camera.main.WorldToScreenPoint(new Vector3(near.x, target.y + System.MathF.Sqrt(R * R - off * off), near.z));
            Play(System.FormattableString.Invariant($"mouse {p.x:0.00} {p.y:0.00}"), "press Mouse0", "wait 0.1", "release Mouse0", "wait 1");
            Stroke(pull: Mathf.Min(200f, Speed(line, angle, length) / 6f * 200f));
            return true;
        }

        /// <summary>The cue ball's speed that takes the ball of a pot (Shots) to its pocket.</summary>
        static float Speed(Vector3 line, float angle, float length) => (0.5f * length + 0.45f) / System.MathF.Cos(angle * System.MathF.PI / 180f) + 0.5f * line.magnitude + 0.05f;

        /// <summary>The balls a player aims at: any but the black on an open table, then its group's left, then the black.</summary>
        static int[] Targets(AightBallPoolPlayer player)
        {
            var group = Enumerable.Range(1, 15).Where(id => !Ball(id).alreadyPotted && (State.playersHasBallType ? AightBallPoolPlayer.HasPlayerCorrectBallType(player, id) : id != 8)).ToArray();
            return group.Length > 0 ? group : new[] { 8 };
        }

        static int Nearest(int[] ids) => ids.OrderBy(id => Vector3.Distance(Ball(id).transform.position, Ball(0).transform.position)).First();

        /// <summary>Real strokes from both sides until the frame ends: on each turn a pot of the player's targets where Shots finds
        /// one, else a soft stroke onto its nearest; the player's from the console, the remote player's by `remote stroke`, its cue
        /// turned onto the ghost ball with PotStroke's speed. Returns the balls the remote player's strokes potted.</summary>
        internal int PlayTheFrame(string remote)
        {
            int pots = 0;
            for (int i = 0; i < 40 && !Table.aightBallPoolGameManager.IsGameComplete; i++)
            {
                if (BallPoolPlayer.mainPlayer.myTurn)
                {
                    if (!PotStroke(Targets(AightBallPoolPlayer.mainPlayer))) Stroke(aim: Nearest(Targets(AightBallPoolPlayer.mainPlayer)), pull: 60f);
                    continue;
                }
                var ids = Targets(AightBallPoolPlayer.otherPlayer);
                var cue = Ball(0).transform.position;
                var (_, line, angle, length, _) = Shots(cue, ids).DefaultIfEmpty((Vector3.zero, Ball(Nearest(ids)).transform.position - cue, 0f, 0f, 0f)).First();
                float power = length > 0f ? Mathf.Min(1f, Speed(line, angle, length) / 6f) : 0.3f;
                int before = Pots;
                Play(System.FormattableString.Invariant($"remote stroke {remote} {Mathf.Atan2(line.x, line.z) * Mathf.Rad2Deg:0.00} {power:0.000}"));
                Assert.True(EngineLoop.RunUntil(() => Physics.inMove, 5), "the remote stroke wasn't played");
                Settle();
                pots += Pots - before;
            }
            Assert.True(Table.aightBallPoolGameManager.IsGameComplete, "the frame didn't end in 40 strokes");
            return pots;
        }

        /// <summary>Real strokes until `done` holds: a pot where PotStroke finds one, else a firmer stroke onto the nearest ball,
        /// which spreads the balls.</summary>
        void PlayUntil(System.Func<bool> done)
        {
            for (int i = 0; i < 20 && !done(); i++)
                if (!PotStroke()) Stroke(aim: Nearest(OnTable().Select(b => b.id).ToArray()), pull: 60f);
            Assert.True(done(), "not done in 20 strokes");
        }

        /// <summary>A break from left of the spot onto the 1, into a full rack: it pots the 11 and leaves pots that PotStroke
        /// finds, one a stroke, five in a row.</summary>
        internal void BreakFromTheLeft() => Stroke(aim: 1, pull: 120f, place: new Vector3(-0.8f, 0f, -0.3f));

        /// <summary>The ids of the balls potted so far.</summary>
        static int[] Potted() => Enumerable.Range(0, 16).Where(id => Ball(id).alreadyPotted).ToArray();
        /// <summary>The ball of the player's group, still on the table, nearest the cue ball.</summary>
        static int NearestOwnBall() => Nearest(Targets(AightBallPoolPlayer.mainPlayer));

        /// <summary>Contacts sent by hand, for the ends of a frame (a cleared group, the deciding ball and its hit) that a few
        /// strokes from the start can't reach, for Colour Pool's pots and for a pot of the cue ball.</summary>
        static void Hit(int id) => EngineLoop.SendToScripts(Ball(0).gameObject, "OnCollisionEnter",
            new Collision { collider = Ball(id).col, contacts = new[] { new ContactPoint { point = Ball(id).transform.position } } });
        static void Pot(params int[] ids)
        {
            foreach (int id in ids) EngineLoop.SendToScripts(Ball(id).gameObject, "OnTriggerEnter", Object.FindObjectOfType<PocketListener>().GetComponent<Collider>());
        }

        /// <summary>Runs the loop until the task, whose awaits continue on the loop, is done.</summary>
        internal static T Await<T>(System.Threading.Tasks.Task<T> task) { Await((System.Threading.Tasks.Task)task); return task.Result; }
        internal static void Await(System.Threading.Tasks.Task task) => Assert.True(EngineLoop.RunUntil(() => task.IsCompleted, 10), "the call didn't end");

        /// <summary>Runs until every ball has stopped and the shot is judged.</summary>
        static void Settle() => Assert.True(EngineLoop.RunUntil(() => !Physics.inMove, 30), "the balls didn't stop");

        /// <summary>The break pots balls, which gives the player the group of one it potted and keeps the turn; a soft stroke
        /// onto the player's nearest ball that pots nothing passes the turn, without a foul.</summary>
        [Fact]
        public void EightBallBreakPotsGiveTheGroupAndAMissPassesTheTurn()
        {
            StartAIMatch();
            Stroke();
            var potted = Potted();
            Assert.Contains(potted, id => AightBallPoolPlayer.HasPlayerCorrectBallType(AightBallPoolPlayer.mainPlayer, id));
            Assert.NotEqual(AightBallPoolPlayer.mainPlayer.isSolids, AightBallPoolPlayer.mainPlayer.isStripes);
            Assert.Equal(AightBallPoolPlayer.mainPlayer.isStripes, AightBallPoolPlayer.otherPlayer.isSolids);
            Assert.Equal(0, BallPoolPlayer.turnId);

            int nearest = NearestOwnBall();
            Stroke(aim: nearest, pull: 20f);
            Assert.Equal(potted, Potted());
            Assert.Equal(1, BallPoolPlayer.turnId);
            Assert.False(State.cueBallInHand);
        }

        /// <summary>After a break that gives the player the stripes, the black potted on the next stroke loses while stripes are
        /// left; once they all went down with the break, a stroke that meets the black first and pots it wins, unless the cue ball
        /// follows it. The cleared group, the black and its hit are sent by hand: from where the break leaves the cue ball no
        /// clear pot of the black is found (nor after real pots of stripes), and a cleared group is seven pots.</summary>
        [Theory]
        [InlineData(false, false, false)]
        [InlineData(true, false, true)]
        [InlineData(true, true, false)]
        public void TheBlackWinsOnlyForAPlayerOnItWithoutAFoul(bool clearGroupFirst, bool cueBallFollows, bool wins)
        {
            StartAIMatch();
            Stroke(during: () => { if (clearGroupFirst) Pot(9, 10, 11, 12, 13, 14, 15); });
            Assert.True(AightBallPoolPlayer.mainPlayer.isStripes);
            Stroke(pull: 60f, during: () => { if (clearGroupFirst) Hit(8); Pot(8); if (cueBallFollows) Pot(0); });
            Assert.True(Table.aightBallPoolGameManager.IsGameComplete);
            Assert.Equal(wins, AightBallPoolPlayer.mainPlayer.isWinner);
            Assert.Equal(!wins, AightBallPoolPlayer.otherPlayer.isWinner);
        }

        /// <summary>A break that meets another ball before the 1 is a foul: the turn passes with the ball in hand. The AI then
        /// places the ball and strokes, meeting the 1 first, and a 9 down with that stroke wins it the match.</summary>
        [Fact]
        public void NineBallMustHitTheLowestBallFirstAndTheNineWinsForTheAI()
        {
            StartAIMatch(nineBall: true);
            Stroke(aim: 7, place: new Vector3(-0.8f, 0f, -0.45f));
            Assert.Equal(1, BallPoolPlayer.turnId);
            Assert.True(State.cueBallInHand);

            Assert.True(EngineLoop.RunUntil(() => Physics.inMove, 10), "the AI didn't shoot");
            Pot(9);
            Settle();
            Assert.True(Table.aightBallPoolGameManager.IsGameComplete);
            Assert.True(AightBallPoolPlayer.otherPlayer.isWinner);
            Assert.False(AightBallPoolPlayer.mainPlayer.isWinner);
        }

        /// <summary>The first frame of a three-frame match ends on the frame screen (FrameEnd). After the break the player pots the
        /// black as soon as a pot of it is found, with real strokes, the AI playing its turns: the black before the group loses the
        /// frame. The screen shows the frames before this one's (its animation pops up the new count) and the XP gained: FrameEnd
        /// pays the WinFrame reward whenever the frames won differ from the frames played, so after this lost frame too (100 XP,
        /// or its token where the reward's roll gives the token).</summary>
        [Fact]
        public void TheFirstFrameOfAThreeFrameMatchEndsOnTheFrameScreenWithTheWinFrameReward()
        {
            StartAIMatch(threeFrames: true);
            Stroke();
            var frame = Table.aightBallPoolGameManager;
            for (int i = 0; i < 10 && !frame.IsGameComplete; i++)
            {
                if (!PotStroke(8) && !PotStroke()) Stroke(aim: Nearest(OnTable().Select(b => b.id).ToArray()), pull: 60f);
                Assert.True(EngineLoop.RunUntil(() => frame.IsGameComplete || BallPoolPlayer.turnId == 0 && !Physics.inMove, 60), "the AI didn't end its turn");
            }
            Assert.True(frame.IsGameComplete && AightBallPoolPlayer.otherPlayer.isWinner, "the black wasn't potted");
            Play("wait 1");
            var screen = Screen();
            Assert.Contains("GameUI/PopUp: Frame won!", screen);
            Assert.Contains("GameUI/FrameMenu/winnerName: ann", screen);
            Assert.Contains("GameUI/FrameMenu/FramesWon: 0", screen);
            Assert.Contains("GameUI/FrameMenu/FramesLost: 0", screen);
            Assert.Contains($"GameUI/FrameMenu/gainXP: +{(GameModeSettings.instance.GainedTokens == 1 ? 0 : 100)}", screen);
            Play("wait 1"); // the screen's clip then puts in the lost frame
            Assert.Contains("GameUI/FrameMenu/FramesLost: 1", Screen());
        }

        /// <summary>The counter shows the balls potted so far.</summary>
        static int Pots => Potted().Count(id => id != 0);

        /// <summary>The wager panel's Rules show the mode's rules, and their XP system the XP each result pays, the level-up rule
        /// with its wager blocks and the multipliers of a wager against the table (not a player's). Each stroke that pots counts,
        /// the first that pots nothing ends the game, and five pots at the first level win the odds. A break from the left of the
        /// spot pots one and leaves pots that PotStroke finds, one a stroke.</summary>
        [Fact]
        public void PerfectPotterWithAWagerCountsPotsEndsAtTheFirstMissAndPaysTheOdds()
        {
            EnterPoolRoom(poolHall: true, ralvotix: 10.1m);
            // A wager of the whole balance, 10.1, opens the table (no "Insufficient balance") and is taken as exactly 10.1.
            Play("enter Room/LauncherManager/Triggers/Pool/PoolPerfectPotterTrigger", "key E", "wait 3", $"click {PoolUI}WagerPanel/previousLevelButton", $"type {PoolUI}WagerPanel/BetAmount 10.1", "wait 2", $"click {PoolUI}WagerPanel/StartButton");
            AtTheTable();
            Assert.Equal(10.1m, Host.Game.Backend.Games.Last().Wager);
            Play("receive RALVOTIX 100", "click GameUI/BackButton", "wait 3");
            Play("enter Room/LauncherManager/Triggers/Pool/PoolPerfectPotterTrigger", "key E", "wait 3");
            Assert.Contains($"{PoolUI}WagerPanel/gameTitle: Perfect Potter", Screen());
            const string Xp = PoolUI + "WagerPanel/XpSystemPanel/";
            Play($"click {PoolUI}WagerPanel/RulesButton", "wait 1");
            Assert.Contains($"{PoolUI}WagerPanel/RulePanel/RulesText: Pot every ball without a miss.", Screen());
            Play($"click {PoolUI}WagerPanel/RulePanel/XpSystemButton", "wait 1");
            const string Tile = Xp + "xpRewardsFrame/ScrollView/Content/XpRewardTile(Clone)/";
            Assert.Contains($"{Tile}rewardName: Win a frame\n{Tile}rewardXP: 100 XP", Screen());
            Play($"click {Xp}levelUpButton", "wait 1");
            Assert.Contains("Level 10: Wager a total of $10 worth of RALVOTIX", Screen());
            Play($"click {Xp}xpMultipliersButton", "wait 1");
            var multipliers = Screen();
            Assert.Contains($"{Xp}xpMultipliersFrame/ScrollView/Content/PvE600: Wager 600 and more: XP x3", multipliers);
            Assert.DoesNotContain("Against a player", multipliers);
            Play($"click {Xp}BackButton", $"click {PoolUI}WagerPanel/previousLevelButton", $"type {PoolUI}WagerPanel/BetAmount 10", "wait 2", $"click {PoolUI}WagerPanel/StartButton");
            AtTheTable();
            Assert.Equal(10m, Host.Game.Backend.Games.Last().Wager);
            BreakFromTheLeft();
            for (int i = 0; i < 5 && Pots < 5; i++) Assert.True(PotStroke(), "no pot was found");
            Assert.Contains($"GameUI/PerfectPotterCounter/Count: {Pots}", Screen());
            Stroke(pull: 20f);
            Assert.True(Table.aightBallPoolGameManager.IsGameComplete);
            Assert.True(RunUntilReal(() => Host.Game.Backend.Games.Last().Settled), "no result was sent");
            Assert.Equal(90m + 15m * 0.95m, Host.Game.Backend.GetBalance(BlockchainApi.instance.GetWalletAddress(), "RALVOTIX"));
        }
    
        /// <summary>At an arcade portal of the Pool Hall: a wager of 10 at the first level, then the table.</summary>
        void StartArcade(string mode)
        {
            EnterPoolRoom(poolHall: true, ralvotix: 100m);
            Play($"enter Room/LauncherManager/Triggers/Pool/Pool{mode}Trigger", "key E", "wait 3",
                $"click {PoolUI}WagerPanel/previousLevelButton", $"type {PoolUI}WagerPanel/BetAmount 10", "wait 2", $"click {PoolUI}WagerPanel/StartButton");
            AtTheTable();
        }

        /// <summary>A soft stroke that pots these balls, each in the pocket of its colour (Colour Pool's pockets).</summary>
        void PotShot(params int[] ids) => Stroke(pull: 20f, during: () =>
        {
            foreach (int id in ids) EngineLoop.SendToScripts(Ball(id).gameObject, "OnTriggerEnter", Object.FindObjectsOfType<PocketListener>().First(p => p.ColourID == id || id == 0).GetComponent<Collider>());
        });

        /// <summary>The arcade clock runs out (in one-second frames, as nothing moves), then the result is judged.</summary>
        void TimeUp()
        {
            var frame = EngineLoop.FrameTime;
            EngineLoop.FrameTime = 1f;
            try { Assert.True(EngineLoop.RunUntil(() => Table.aightBallPoolGameManager.IsGameComplete, 200), "the clock didn't run out"); }
            finally { EngineLoop.FrameTime = frame; }
            Assert.True(RunUntilReal(() => Table.ResultBeenSet), "no result was judged");
        }

        decimal Ralvotix => Host.Game.Backend.GetBalance(BlockchainApi.instance.GetWalletAddress(), "RALVOTIX");

        /// <summary>Each pot shows on the counter (Colour Pool counts only balls in their colour's pocket), the clock stands
        /// while the balls roll and runs between shots; when it runs out the level's balls to pot win the odds (1.5). Speed and
        /// Combo are played for real: the break, then a pot wherever one is found, else a stroke onto the nearest ball that
        /// spreads them. Colour Pool's pots are sent by hand: no break found leaves more than one ball to pot into its own
        /// pocket, and the spreading strokes send its few balls into other pockets.</summary>
        [Theory]
        [InlineData("Speed", 6, " /10")]
        [InlineData("Combo", 5, "")]
        [InlineData("Colour", 4, " /6")]
        public void ArcadeCountsPotsAgainstTheClockAndPaysTheOddsAtTimeUp(string mode, int ballsToPot, string ofBalls)
        {
            StartArcade(mode);
            var counted = ArcadeModeManager.Instance;
            if (mode == "Colour")
            {
                Stroke(pull: 20f, during: () => Pot(6));
                for (int id = 1; id <= ballsToPot; id++) PotShot(id);
            }
            else if (mode == "Combo") BreakFromTheLeft();
            else Stroke();
            PlayUntil(() => counted.CurrentBestBallCount >= ballsToPot);
            Assert.Contains($"GameUI/ArcadeCounter/Count: {counted.CurrentBestBallCount}{ofBalls}", Screen());
            Assert.InRange(counted.CurrentBestBallCount, ballsToPot, mode == "Colour" ? Pots - 1 : Pots);
            float time = Table.ArcadeTime;
            Play("wait 2");
            Assert.InRange(time - Table.ArcadeTime, 1.9f, 2.1f);
            TimeUp();
            Assert.True(RunUntilReal(() => BallPoolPlayer.mainPlayer.isWinner), "not won");
            Assert.True(Host.Game.Backend.Games.Last().Settled);
            Assert.Equal(90m + 15m * 0.95m, Ralvotix);
        }

        /// <summary>Combo: potting the cue ball ends the row (the best row stays), and a best row short of the level's balls
        /// to pot loses the wager when the clock runs out. The pots are real strokes; the cue ball's pot is sent by hand (a
        /// stroke aims only at a ball, and from where it leaves the cue ball no path into a pocket is found).</summary>
        [Fact]
        public void ComboRowEndsWithTheCueBallAndTooShortARowLosesAtTimeUp()
        {
            StartArcade("Combo");
            BreakFromTheLeft();
            for (int i = 0; i < 3; i++) Assert.True(PotStroke(), "no pot was found");
            PotShot(0);
            Assert.Equal(0, GameModeSettings.instance.ArcadeRowCount);
            PlayUntil(() => GameModeSettings.instance.ArcadeRowCount > 0);
            Assert.Contains($"GameUI/ArcadeCounter/Count: {GameModeSettings.instance.ArcadeRowCount}", Screen());
            Assert.Equal(4, ArcadeModeManager.Instance.CurrentBestBallCount);
            TimeUp();
            Assert.False(BallPoolPlayer.mainPlayer.isWinner);
            Assert.False(Host.Game.Backend.Games.Last().Settled);
            Assert.Equal(90m, Ralvotix);
            // The next Combo table shows the match's best row (4) as the best, not the row the match ended on.
            Play("click GameUI/BackButton", "wait 3", "enter Room/LauncherManager/Triggers/Pool/PoolComboTrigger", "key E", "wait 3", $"click {PoolUI}WagerPanel/FreePlayButton");
            AtTheTable();
            Assert.Contains("GameUI/ArcadeCounter/Best: BEST - 4", Screen());
        }

        /// <summary>After the break, the table's back button leaves the match for the pool room.</summary>
        [Fact]
        public void PlayingTheAIShowsTheVersusPanelThenSeatsBothAtTheTable()
        {
            EnterPoolRoom();
            ChooseAIMatch();
            var versus = Screen();
            Assert.Contains("Room/LauncherUI/VersusPanel/playerProfile/PlayerName: ann", versus);
            Assert.Contains("Room/LauncherUI/VersusPanel/opponentProfile/PlayerName: AI PLAYER", versus);
            AtTheTable();
            var table = Screen();
            Assert.Contains("GameUI/Player/nameText: ann", table);
            Assert.Contains("GameUI/PlayersUI/AI PLAYER/nameText: AI PLAYER", table);
            Assert.Equal(MatchTypeSelected.AI, ModeSelector.MatchType);
            Assert.Equal(GameModeSettings.instance.CurrentGameId, Host.Game.Backend.Games.Last().Id);
            Assert.Equal(0, BallPoolPlayer.turnId);
            Stroke();
            Play("click GameUI/BackButton", "wait 3");
            Assert.Equal("NeoTokyoRoom", SceneManager.GetActiveScene().name);
        }

        /// <summary>The message goes to the loading panel's info text; the panel itself stays closed, as it never reopens
        /// once the login has closed it (LoadingPanel.IsOpen is not cleared).</summary>
        [Fact]
        public void AMatchTheServerWontCreateIsNotStarted()
        {
            EnterPoolRoom();
            Host.Game.Backend.SetDisabled(AuthManager.Instance.User.UserId);
            int games = Host.Game.Backend.Games.Count;
            ChooseAIMatch();
            Play("wait 3");
            Assert.Equal("NeoTokyoRoom", SceneManager.GetActiveScene().name);
            Assert.Equal(games, Host.Game.Backend.Games.Count);
            Assert.Equal("Couldn't start match, please restart the game.", Host.Scenes.Get<TMPro.TMP_Text>(LoadingPanel.instance, "infoText").text);
        }

        /// <summary>The break pots balls and, with four balls or more onto the cushions, shows its message; a stroke that pots
        /// nothing keeps the player on the table.</summary>
        [Fact]
        public void PracticeKeepsThePlayerOnTheTableWhateverTheShot()
        {
            EnterPoolRoom();
            Play("enter Room/LauncherManager/NeoTokyoPoolPracticeTrigger", "key E");
            AtTheTable();
            Assert.Equal(MatchTypeSelected.Practice, ModeSelector.MatchType);
            var screen = Screen();
            Assert.Contains("GameUI/GameInfo/Text: Practice mode", screen);
            Assert.DoesNotContain("AI PLAYER", screen);
            Stroke();
            var potted = Potted();
            Assert.NotEmpty(potted);
            Assert.Contains("GameUI/GameInfo/Text: Good break!", Screen());
            Stroke(pull: 20f);
            Assert.Equal(0, BallPoolPlayer.turnId);
            Assert.True(Cue.enabled);
            Assert.Equal(potted, Potted());
        }

        [Fact]
        public void TheChosenHallAndClothColourAreKeptAndShown()
        {
            const string Panel = PoolUI + "HallSelectPanel/";
            EnterPoolRoom();
            Play($"click {PoolUI}HallsButton", "wait 1");
            Assert.True(SceneManager.GetSceneByName("Classic Hall").isLoaded);
            Play($"click {Panel}HallsPage/Neon Hall", "wait 1", $"click {Panel}tableButton", $"click {Panel}TablePage/Colour1", "wait 1");
            Assert.False(SceneManager.GetSceneByName("Classic Hall").isLoaded);
            Assert.True(SceneManager.GetSceneByName("Neon Hall").isLoaded && GameObject.Find("Neon Hall"));
            Assert.Equal("Neon Hall", PlayerPrefs.GetString("currentHall"));
            var red = new Color(0.75f, 0.125f, 0.25f, 1f);
            Assert.Equal(red, TableSettings.GetSaveColor("tableclothcolour"));

            Play($"click {Panel}backButton", "wait 1");
            Assert.False(SceneManager.GetSceneByName("Neon Hall").isLoaded);
            ChooseAIMatch();
            AtTheTable();
            Assert.Equal(red, GameObject.Find("PoolTable3D/PoolTable").GetComponent<MeshRenderer>().materials[0].color);
        }

        /// <summary>After a visit Home and back (one online engine stays alive), the player hosts a wagered 8-ball room; a remote
        /// player (bob, with 100 RALVOTIX arrived in his wallet)
        /// joins it, and his client answers as the project's network code does: his player data, the game id the host's
        /// server created, who breaks, the ready-up and each stroke. The ready-up's countdown and an emoji each way show on the
        /// table. The host breaks, then both play the frame with real strokes, bob's aimed and struck from the console: his
        /// pots and the black win him the match, and his client's result pays him the pot less the house fee.</summary>
        [Fact]
        public void APvPMatchWithAWagerIsCreatedPlayedAndPaidToTheWinner()
        {
            EnterPoolRoom(ralvotix: 100m);
            Play("click PersistentUI/Canvas/PlayerProfileUI/ProfileBar/MainMenuButton", "wait 3");
            EnterHub();
            Play("enter Hub/LauncherManager/Triggers/NeoTokyo/NeoTokyoTrigger", "key E", "wait 3");
            Play("remote receive bob RALVOTIX 100", "enter Room/LauncherManager/NeoTokyoPoolPVPTrigger", "key E", "wait 1", $"click {PoolUI}MultiplayerPanel/CreateButton", "wait 3",
                $"type {PoolUI}WagerPanel/BetAmount 10", "wait 2", $"click {PoolUI}WagerPanel/StartButton", "wait 3");
            Assert.True(Photon.Pun.PhotonNetwork.InRoom && Photon.Pun.PhotonNetwork.IsMasterClient, "no room was hosted");
            int games = Host.Game.Backend.Games.Count;
            Play("remote join bob", "wait 3");
            var versus = Screen();
            Assert.Contains("Room/LauncherUI/VersusPanel/playerProfile/PlayerName: ann", versus);
            Assert.Contains("Room/LauncherUI/VersusPanel/opponentProfile/PlayerName: bob", versus);
            Assert.True(RunUntilReal(() => Host.Game.Backend.Games.Count > games), "no game was created");
            var bob = Host.Game.Backend.FindAccount(Host.RemotePlayers.UserIdOf("bob")).Wallet;
            Assert.Equal(90m, Host.Game.Backend.GetBalance(bob, "RALVOTIX"));

            Assert.True(EngineLoop.RunUntil(() => Table && Cue.enabled, 15), "the table didn't load");
            Play("wait 3");
            var table = Screen();
            Assert.Contains("GameUI/Player/nameText: ann", table);
            Assert.Contains("GameUI/PlayersUI/bob/nameText: bob", table);
            Assert.Contains("GameUI/ReadyUp/ReadyUpPanel/ReadyText: Ready to Play?", table);
            Play("click GameUI/ReadyUp/ReadyUpPanel/ReadyButton", "wait 1");
            Assert.Contains("GameUI/ReadyUp/ReadyUpPanel/CountdownText: The Game is Starting!", Screen());
            Play("wait 2.5");
            Assert.Contains("GameUI/ReadyUp/ReadyUpPanel/CountdownText: 3", Screen());
            Play("wait 3");
            Assert.DoesNotContain("ReadyUpPanel", Screen());
            Play("click GameUI/Emojis/EmojiButton", "click GameUI/Emojis/EmojiBox/Happy", "remote emoji bob cheers", "wait 0.5");
            var emojis = Screen();
            Assert.Contains("GameUI/Emojis/EmojiHappy: happy", emojis);
            Assert.Contains("GameUI/Emojis/OpponentEmojiCheers: cheers", emojis);

            Assert.Contains(Photon.Pun.PhotonCloud.SentRpcs, r => r.Target?.NickName == Host.RemotePlayers.UserIdOf("bob") && r.Method == "RPCOtherEmoji" && (string)r.Args[0] == "happy");

            Assert.Equal(0, BallPoolPlayer.turnId);
            Stroke();
            Assert.NotEmpty(Potted());
            Assert.Contains(Photon.Pun.PhotonCloud.SentRpcs, r => r.Target?.NickName == Host.RemotePlayers.UserIdOf("bob") && r.Method == "StartSimulate");
            Assert.True(PlayTheFrame("bob") > 0, "bob's strokes potted nothing");
            Assert.Contains(8, Potted());
            Assert.True(RunUntilReal(() => Host.Game.Backend.Games.Last().Settled), "no result was sent");
            Assert.True(AightBallPoolPlayer.otherPlayer.isWinner);
            Assert.Equal(90m, Ralvotix);
            Assert.Equal(90m + 20m * 0.95m, Host.Game.Backend.GetBalance(bob, "RALVOTIX"));
        }

        /// <summary>bob hosts a room for a wager of 10 RALVOTIX: the lobby lists it; joining it needs the wager in the room's
        /// token. The deposit of 5 shows in the player's balance.</summary>
        [Fact]
        public void TheLobbyListsARemoteRoomAndRefusesToJoinItWithoutTheWager()
        {
            EnterPoolRoom(ralvotix: 5m);
            Assert.Contains("PersistentUI/Canvas/PlayerProfileUI/ProfileBar/RALVOTIX: 05.00", Screen());
            Play("remote host bob 0 10 RALVOTIX", "enter Room/LauncherManager/NeoTokyoPoolPVPTrigger", "key E", "wait 3");
            const string Room = PoolUI + "MultiplayerPanel/RoomsList/JoinButton(Clone)/";
            Assert.Contains(Room + "wagerAmountText: 10.00", Screen());
            Play($"click {Room}JoinRoomButton", "wait 1");
            Assert.Contains("MultiplayerPanel/errorMessageText: Your RALVOTIX balance is not enough to join this game .", Screen());
            Assert.False(Photon.Pun.PhotonNetwork.InRoom);
        }

        /// <summary>The player joins bob's wagered room from the lobby; bob's client takes him as its opponent, creates the
        /// match on the server (both wagers taken), sends its player data and, told who breaks (the joiner draws it), loads the
        /// table for both. Once readied up, bob's leave ends the match: the player wins and is paid the pot less the fee. Or the
        /// player leaves by the table's back button: bob's client wins and is paid, and the player's side, back in the pool room,
        /// shows the loss on its end panel; bob's room, its match over, is gone from the lobby.</summary>
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void JoiningARemoteRoomFromTheLobbySeatsThePlayerAtTheHostsTable(bool playerLeaves)
        {
            EnterPoolRoom(ralvotix: 100m);
            Play("remote receive bob RALVOTIX 100", "remote host bob 0 10 RALVOTIX",
                "enter Room/LauncherManager/NeoTokyoPoolPVPTrigger", "key E", "wait 3", $"click {PoolUI}MultiplayerPanel/RoomsList/JoinButton(Clone)/JoinRoomButton", "wait 5");
            Assert.True(Photon.Pun.PhotonNetwork.InRoom && !Photon.Pun.PhotonNetwork.IsMasterClient, "the room wasn't joined");
            Assert.True(EngineLoop.RunUntil(() => Table, 15), "the table didn't load");
            Play("wait 3");
            Assert.Contains("GameUI/PlayersUI/bob/nameText: bob", Screen());
            var game = Host.Game.Backend.Games.Last();
            Assert.Equal(game.Id, GameModeSettings.instance.CurrentGameId);
            Assert.Equal(10f, GameModeSettings.instance.WagerAmount);
            Assert.Equal(90m, Ralvotix);
            Play("click GameUI/ReadyUp/ReadyUpPanel/ReadyButton", "wait 7", playerLeaves ? "click GameUI/BackButton" : "remote leave bob", "wait 2");
            if (playerLeaves)
            {
                Assert.True(RunUntilReal(() => game.Settled && Screen().Contains("PersistentUI/Canvas/EndGamePanel/EndMessage: You lose")), "the match wasn't settled");
                Assert.Equal("NeoTokyoRoom", SceneManager.GetActiveScene().name);
                Assert.Equal(90m, Ralvotix);
                Assert.Equal(90m + 20m * 0.95m, Host.Game.Backend.GetBalance(Host.Game.Backend.FindAccount(Host.RemotePlayers.UserIdOf("bob")).Wallet, "RALVOTIX"));
                Play("remote host tomas 0 25 RALVOTIX", "enter Room/LauncherManager/NeoTokyoPoolPVPTrigger", "key E", "wait 3");
                Assert.Contains("JoinButton(Clone)/wagerAmountText: 25.00", Screen());
                Assert.DoesNotContain("JoinButton(Clone)/wagerAmountText: 10.00", Screen());
                return;
            }
            Assert.Contains("GameUI/PopUp: Your opponent left the game", Screen());
            Assert.True(Table.aightBallPoolGameManager.IsGameComplete && BallPoolPlayer.mainPlayer.isWinner, "bob's leave didn't end the match");
            Assert.True(RunUntilReal(() => game.Settled), "no result was sent");
            Assert.Equal(90m + 20m * 0.95m, Ralvotix);
        }
    }
}
