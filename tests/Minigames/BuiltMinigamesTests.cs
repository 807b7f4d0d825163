using System;
using System.Linq;
using UnityEngine;
using Xunit;
using static Game.Tests.BuiltMinigamesScenes;

namespace Game.Tests
{
    /// <summary>The minigames that built before anyone played them, each played from the map's
    /// pre-game popup to its summary.</summary>
    public class BuiltMinigamesTests : IDisposable
    {
        public BuiltMinigamesTests() { GameHost.FreshInstall(); }

        public void Dispose() { GameHost.Restart(); }

        static Minigame Game { get { return MinigameScene.Current; } }

        /// <summary>The mouse over a world point, as the main camera shows it.</summary>
        static void MouseAt(Vector3 world) { Input.mousePosition = Camera.main.WorldToScreenPoint(world); }

        [Fact]
        public void BouEachTapOnTheBallScoresByItsSpeedAndHeightTillItHitsTheGround()
        {
            BOU_Ball ball = null;
            MinigameScene.Play("BOU", elements => ball = Bou(elements));
            Host.Frames(5);
            Assert.False(Game.isGameStarted);

            MinigameScene.Tap();
            Assert.True(Game.isRunning);

            // A tap below the resting ball pushes it up: 10 points.
            MouseAt(ball.transform.position + Vector3.down * 50);
            ball.SendMessage("OnMouseDown");
            Assert.Equal(10, Game.GetScore());
            Host.Frames(2);
            Assert.Equal(1000f, ball.GetComponent<Rigidbody2D>().velocity.y, 1);

            // Rising at 1000 at a height of 300, hard (1.5): 1500 * 1000 / 10 / 300 / 1.5 = 333, to 330, + 10.
            ball.SendMessage("OnMouseDown");
            Assert.Equal(350, Game.GetScore());
            Host.Frames(5);
            Assert.True(Game.GetStars() >= 1 && ball.game.secondBall.gameObject.activeSelf);

            ball.SendMessage("OnCollisionEnter2D", new Collision2D(GameObject.Find("ground_collider").GetComponent<Collider2D>()));
            Assert.False(Game.isRunning);
            Assert.Equal(350, MinigameScene.RunToSummary().score);
            Assert.Empty(Host.Errors);
        }

        [Fact]
        public void CfTheFishTakesTheColourOfTheButtonAndEatsTheSharksOfThatColourTillOneEatsIt()
        {
            CF_Variables cf = null;
            MinigameScene.Play("CF", elements => cf = Cf(elements));
            Assert.True(Game.isRunning); // the game's variables start it
            Host.Frames(2);

            // The first shark, full red, green or blue under half a star: its colour's button, pressed
            // and let go, colours the fish and fires: 20 for a full colour.
            var shark = Assert.Single(cf.sharks);
            var jaw = shark.transform.Find("szczeka").GetComponent<SpriteRenderer>().color;
            var button = jaw == Color.red ? "red" : jaw == Color.green ? "green" : "blue";
            var at = (Vector2)Camera.main.WorldToScreenPoint(GameObject.Find(button).transform.position);
            PooledScenesII.Touch(TouchPhase.Began, at, 3);
            PooledScenesII.Touch(TouchPhase.Ended, at);
            Assert.Equal(jaw, GameObject.Find("fish").GetComponent<SpriteRenderer>().color);
            Assert.Equal(20, Game.GetScore());
            Assert.DoesNotContain(shark, cf.sharks);
            Host.Frames(30);
            Assert.Equal(-1f, cf.color); // the shot is over: no colour chosen

            // A shark that reaches the fish eats it.
            var fish = GameObject.Find("fish");
            GameObject eater = null;
            Assert.True(Host.RunUntil(() => (eater = cf.sharks.Find(s => s != null && s.transform.position.x < fish.transform.position.x + 150)) != null, 1000));
            eater.SendMessage("OnTriggerEnter2D", fish.GetComponent<Collider2D>());
            Assert.True(Host.RunUntil(() => !fish.GetComponent<SpriteRenderer>().enabled, 300));
            // The game ends half a second after the fish is eaten, not on the next frames.
            Host.Frames(15);
            Assert.True(Game.isRunning);
            Assert.True(Host.RunUntil(() => !Game.isRunning, 30));
            Assert.Equal(20, MinigameScene.RunToSummary().score);
            Assert.Empty(Host.Errors);
        }

        [Fact]
        public void ConDrawingEachPairsPathOverTheWholeBoardScores200AndDealsTheNextBoard()
        {
            CON_GameController con = null;
            MinigameScene.Play("CON", elements => con = Con(elements));
            Host.Frames(2);
            var first = con.board[con.crab1.x, con.crab1.y];
            Assert.Equal("crab", first.currentObject);

            // Each pair joined along the path that the board was dealt from: a finger held on each tile
            // in turn, from one animal to its partner. The first press starts the game.
            foreach (var animal in new[] { con.crab1, con.fish1, con.octopus1, con.snail1, con.toad1, con.turtle1 })
            {
                var tiles = new System.Collections.Generic.List<CON_Tile> { con.board[animal.x, animal.y] };
                tiles.AddRange(animal.path);
                tiles.Add(con.board[animal.toPair.x, animal.toPair.y]);
                MouseAt(tiles[0].transform.position);
                Input.SetMouseButton(0, true);
                foreach (var tile in tiles) { MouseAt(tile.transform.position); Host.Frames(2); }
                Input.SetMouseButton(0, false);
                Host.Frame();
            }
            Assert.True(Game.isGameStarted);
            Assert.True(con.crabConnected && con.fishConnected && con.octopusConnected && con.snailConnected && con.toadConnected && con.turtleConnected);
            Assert.All(con.board.Cast<CON_Tile>(), tile => Assert.True(tile.line.activeSelf));

            // A second later the board scores 200 and gives 9 seconds back (under half a star), and a new one is dealt.
            float left = Game.RemainingTime;
            Host.Frames(55);
            Assert.Equal(200, Game.GetScore());
            Assert.InRange(Game.RemainingTime, left + 8.8f, left + 9f); // the clock stood still for the second
            Assert.All(con.board.Cast<CON_Tile>(), tile => Assert.False(tile.line.activeSelf));
            Assert.False(con.crabConnected);
            Assert.Equal(200, MinigameScene.RunToSummary().score);
            Assert.Empty(Host.Errors);
        }

        [Fact]
        public void DuTheOrbitScoresAPointAStepTillABlockHitsABall()
        {
            DU_BgLoop du = null;
            MinigameScene.Play("DU", elements => du = Du(elements));
            Host.Frames(5);
            Assert.True(Game.isRunning);
            Assert.False(du.moving);
            var orbit = du.orbit.transform;
            var right = du.inputs[1];
            float startY = orbit.localPosition.y;

            // The first drag sets the orbit moving up; the next ones, over the right side, turn it right.
            right.SendMessage("OnMouseEnter");
            right.SendMessage("OnMouseDrag");
            Assert.True(du.moving);
            Host.Frames(50);
            Assert.Equal(50, Game.GetScore());
            Assert.Equal(startY + 750, orbit.localPosition.y, 1); // 15 a step
            right.SendMessage("OnMouseDrag");
            Host.Frames(10);
            right.SendMessage("OnMouseUp");
            Assert.Equal(310f, orbit.localEulerAngles.z, 1); // 5 degrees a step

            // The orbit reaches the first block, which hits a ball: the game ends.
            var block = du.blocks.currentBlocks[0];
            Assert.True(Host.RunUntil(() => block.transform.localPosition.y < orbit.localPosition.y, 300));
            int score = Game.GetScore();
            orbit.Find("kula_1").SendMessage("OnTriggerEnter2D", block.GetComponent<Collider2D>());
            Host.Frame();
            Assert.False(du.moving);
            Assert.Equal(score, MinigameScene.RunToSummary().score);
            Assert.Empty(Host.Errors);
        }

        [Fact]
        public void GolfAHoleInOneScores650AndOpensTheNextHole()
        {
            GOLF_GameControll golf = null;
            MinigameScene.Play("GOLF", elements => golf = Golf(elements));
            var input = golf.controll;
            var ball = golf.ball;
            Assert.Equal(new Vector2(-650, -5), ball.startPos);
            // The camera shows the hole, then pans to the ball: then the player may aim.
            Assert.True(Host.RunUntil(() => !input.levelStart, 300));

            // Pressed over the course and pulled 120 left and 160 down: 200 pixels, power 200 / 25 - 1.4.
            var at = new Vector3(640, 400);
            Input.mousePosition = at;
            input.SendMessage("OnMouseDown");
            Assert.True(input.touchPanel.activeSelf);
            var panel = input.touchPanel.transform.position;
            Input.mousePosition = panel + new Vector3(-120, -160);
            input.SendMessage("OnMouseDrag");
            Assert.Equal(6.6f, input.power, 3);
            Host.Frame();
            Assert.Equal(53.13f, golf.arrow.transform.eulerAngles.z, 1);
            input.SendMessage("OnMouseUp");
            Host.Frames(5);

            // The swinging putter meets the ball (sent as physics would): an impulse of 65 times the power along the aim.
            ball.SendMessage("OnTriggerEnter2D", golf.putter.GetComponent<Collider2D>());
            Host.Frame();
            Assert.Equal(new Vector2(0.6f, 0.8f) * 65 * 6.6f, ball.GetComponent<Rigidbody2D>().velocity);
            Assert.True(ball.hitted);

            // It flies into the hole: a second later 500 and 150 for the hole in one, and the second hole.
            var hole = golf.levels[0].transform.Find("hole");
            ball.transform.position = hole.position;
            ball.SendMessage("OnTriggerEnter2D", hole.GetComponent<Collider2D>());
            Host.Frames(55);
            Assert.Equal(650, Game.GetScore());
            Assert.Equal(2, golf.currentLevel);
            Assert.True(golf.levels[1].activeSelf && !golf.levels[0].activeSelf);
            Assert.Equal(new Vector2(440, -240), ball.startPos);
            Assert.Equal(650, MinigameScene.RunToSummary().score);
            Assert.Empty(Host.Errors);
        }

        [Fact]
        public void HyAGoalWithinFiveSecondsOfTheFirstHitScores820()
        {
            HY_MovePlayer player = null;
            UnityEngine.UI.Button red = null;
            MinigameScene.Play("HY", elements => player = Hy(elements, out red));
            Host.Frames(5);
            Assert.False(Game.isGameStarted);

            // Picking red starts the game: the player's mallet on the right, the disc before it.
            MinigameScene.Click(red);
            Assert.True(Game.isRunning);
            var disc = GameObject.Find("disc");
            Assert.Equal(new Vector3(200, 0), disc.transform.position);

            // The mallet follows the finger a fifth of the way each step, and strikes the disc.
            MouseAt(new Vector3(200, 0));
            Input.SetMouseButton(0, true);
            Host.Frame();
            Assert.Equal(new Vector3(360, 0), player.transform.position);
            Input.SetMouseButton(0, false);
            player.SendMessage("OnCollisionEnter2D", new Collision2D(disc.GetComponent<Collider2D>()));
            Assert.Equal(0f, player.timeToGoal); // the rally's clock starts

            // Two seconds later the disc slides into the computer's goal: 820 for a goal under five seconds.
            Host.Frames(100);
            var goal = GameObject.Find("bramka1");
            disc.transform.position = goal.transform.position;
            goal.SendMessage("OnTriggerEnter2D", disc.GetComponent<Collider2D>());
            Assert.Equal(820, Game.GetScore());
            Assert.Equal("1", GameObject.Find("score1").GetComponent<UnityEngine.UI.Text>().text);

            // The disc goes back to the computer's side for the next round.
            Assert.True(Host.RunUntil(() => Mathf.Abs(disc.transform.position.x + 200) <= 4, 500));
            Assert.Equal("2", GameObject.Find("roundId").GetComponent<UnityEngine.UI.Text>().text);
            Assert.Equal(820, MinigameScene.RunToSummary().score);
            Assert.Empty(Host.Errors);
        }

        [Fact]
        public void LjEachSafeJumpPastTheTotemScores15TillTheEskimoFreezes()
        {
            LJ_GameMechanism lj = null;
            MinigameScene.Play("LJ", elements => lj = Lj(elements));
            Host.Frames(5);
            var eskimo = lj.transform.Find("eskimos");
            var state = GameObject.Find("state").GetComponent<UnityEngine.UI.Image>();
            Assert.Equal(0.75f, state.fillAmount);

            // Three taps, each on the side where neither of the two lowest totems has snow (totem3
            // on the left, totem4 on the right): each one knocks the lowest totem out for 15.
            for (int i = 1; i <= 3; i++)
            {
                var lowest = UnityEngine.Object.FindObjectsOfType<SpriteRenderer>().Where(r => r.name == "totem")
                    .OrderBy(r => r.transform.position.y).Take(2).Select(r => r.sprite).ToList();
                bool left = !lowest.Contains(lj.totem3);
                Input.mousePosition = new Vector3(Screen.width * (left ? 0.25f : 0.75f), 200);
                MinigameScene.Tap();
                Assert.Equal(left ? -1 : 1, Math.Sign(eskimo.position.x));
                Assert.Equal(15 * i, Game.GetScore());
                Host.Frames(15);
            }
            Assert.Equal(6, UnityEngine.Object.FindObjectsOfType<SpriteRenderer>().Count(r => r.name == "totem"));

            // With no more jumps the warmth bar runs out: the eskimo freezes and the game ends.
            Assert.Equal(45, MinigameScene.RunToSummary().score);
            Assert.True(state.fillAmount <= 0);
            Assert.True(GameObject.Find("eskimos5").GetComponent<SpriteRenderer>().enabled);
            Assert.Empty(Host.Errors);
        }

        [Fact]
        public void LjOnlyTheDangerousTotemsShowSnowAndOnTheirDeadlySide()
        {
            LJ_GameMechanism lj = null;
            // A fixed draw: the fifth totem is a totem4 and the harmless sixth is copied from it.
            MinigameScene.Play("LJ", elements => { lj = Lj(elements); UnityEngine.Random.InitState(1); });
            Host.Frames(5);
            var totems = UnityEngine.Object.FindObjectsOfType<SpriteRenderer>().Where(r => r.name == "totem").ToList();
            Assert.Equal(6, totems.Count);
            Assert.Contains(totems, t => t.sprite == lj.totem4);
            foreach (var totem in totems)
            {
                var snow = totem.transform.Find("snowTotem");
                if (totem.sprite == lj.totem3) Assert.True(snow != null && snow.position.x < totem.transform.position.x);
                else if (totem.sprite == lj.totem4) Assert.True(snow != null && snow.position.x > totem.transform.position.x);
                else Assert.Null(snow);
            }
            Assert.Empty(Host.Errors);
        }

        [Fact]
        public void SpiTheFishScoresEachWallAndCandyTillItHitsASpike()
        {
            SPI_GameController spi = null;
            MinigameScene.Play("SPI", elements => spi = Spi(elements));
            Host.Frames(5);
            var fish = spi.fish;
            Assert.False(Game.isGameStarted);
            Assert.All(spi.spikes, spike => Assert.False(spike.visible));

            // The first touch starts the game and bumps the fish up; it swims right.
            var centre = new Vector2(Screen.width / 2f, Screen.height / 2f);
            PooledScenesII.Touch(TouchPhase.Began, centre);
            Assert.True(Game.isRunning && fish.moving);
            Assert.Equal(500f, fish.Rigid.velocity.y);

            // It reaches the right wall: 75, it turns, and the left wall's spikes come out.
            Assert.True(Host.RunUntil(() => fish.transform.position.x >= 100, 100));
            var wall = GameObject.Find("rightWall").GetComponent<Collider2D>();
            fish.SendMessage("OnCollisionEnter2D", new Collision2D(wall));
            Assert.Equal(75, Game.GetScore());
            Assert.Equal(-1f, fish.transform.localScale.x);
            Assert.Contains(spi.spikes.GetRange(12, 12), spike => spike.visible);

            // It eats the candy (100), is bumped again, and swims onto a spike of the left wall.
            fish.SendMessage("OnTriggerEnter2D", spi.candy.GetComponent<Collider2D>());
            Assert.Equal(175, Game.GetScore());
            Assert.False(spi.candy.activeSelf);
            PooledScenesII.Touch(TouchPhase.Began, centre);
            Assert.Equal(500f, fish.Rigid.velocity.y);
            var spike = spi.spikes.GetRange(12, 12).Find(s => s.visible);
            fish.SendMessage("OnCollisionEnter2D", new Collision2D(spike.GetComponent<Collider2D>()));
            Assert.True(fish.dead);
            Assert.Equal(175, MinigameScene.RunToSummary().score);
            Assert.Empty(Host.Errors);
        }

        [Fact]
        public void WtcTheCupOverTheCoinFoundAfterTheShuffleScores750AndWinsTheGame()
        {
            WTC_GameMechanic table = null;
            MinigameScene.Play("WTC", elements => table = Wtc(elements));
            var cups = table.GetComponentsInChildren<WTC_Cup>();
            Assert.Equal(3, cups.Length);
            var coin = Assert.Single(cups, c => c.isCube);

            // The cups go down, are shuffled five times, and can then be lifted.
            Assert.True(Host.RunUntil(() => coin.clickable, 600));
            Assert.All(cups, c => Assert.True(c.isDown));
            coin.SendMessage("OnMouseDown");
            Assert.True(Host.RunUntil(() => Game.GetScore() > 0, 100));
            Assert.True(coin.isUp);
            Assert.Equal(750, Game.GetScore());

            // 750 is three stars: the game is won and ends.
            Assert.Equal(750, MinigameScene.RunToSummary(300).score);
            Assert.Equal(3, Game.summaryObject.starsCount);
            Assert.Empty(Host.Errors);
        }

        [Fact]
        public void TowerBuilder2EachFloorStoppedOnTheTowerScores100AndTheThirdPerfectInARow50More()
        {
            Assets.Minigames.Dinosaurs.TowerBuilder2.Scripts.TowerBuilderController tower = null;
            MinigameScene.Play("TowerBuilder2", elements => tower = Tower2(elements));
            Host.Frames(5);
            Assert.False(Game.isGameStarted);

            // The first tap starts the game and sends the first floor in from the right.
            tower.SendMessage("OnMouseDown");
            Assert.True(Game.isRunning);
            Transform Floor() { return tower.ScrollableRoot.GetComponentsInChildren<Assets.Minigames.Dinosaurs.TowerBuilder2.Scripts.BuildingLayer>().Last().transform; }
            // Each floor stopped where its left pile meets the left bound: a perfect stop, 100.
            int[] scores = { 100, 200, 350 };
            foreach (int score in scores)
            {
                var floor = Floor();
                Assert.True(Host.RunUntil(() => Mathf.Abs(floor.Find("Pile_0").position.x - tower.LeftBound.position.x) < 10, 300));
                tower.SendMessage("OnMouseDown");
                Assert.Equal(score, Game.GetScore());
            }
            Assert.Equal(3, tower.PerfectStopCounter);

            // The fourth, stopped 300 off, loses its three overhanging piles: 100 and no bonus.
            var fourth = Floor();
            Assert.True(Host.RunUntil(() => fourth.Find("Pile_0").position.x - tower.LeftBound.position.x < 300, 300));
            tower.SendMessage("OnMouseDown");
            Assert.Equal(450, Game.GetScore());
            Assert.Equal(0, tower.PerfectStopCounter);
            Assert.Equal(7, Assets.Minigames.Dinosaurs.TowerBuilder2.Scripts.BuildingLayer.CurrentSize);

            // Untouched, the tower scrolls down out of sight and the game ends.
            Assert.Equal(450, MinigameScene.RunToSummary().score);
            Assert.True(Game.RemainingTime > 30); // long before the clock
            Assert.Empty(Host.Errors);
        }

        [Fact]
        public void BfABalloonPopScores20AndAStompOnTheLandedEnemyItsPointsAtTheComboTillThePlayerFalls()
        {
            BFGameLogic bf = null;
            MinigameScene.Play("BF", elements => bf = Bf(elements));
            Host.Frames(5);
            var player = BFPlayer.Player;
            Assert.False(Game.isGameStarted);

            // The first tap starts the game; held to the right of the player, it flies that way.
            MouseAt(player.transform.position + new Vector3(300, 0));
            Input.SetMouseButton(0, true);
            Host.Frames(5);
            Assert.True(Game.isRunning);
            Assert.True(player.GetComponent<Rigidbody2D>().velocity.x > 0);
            Input.SetMouseButton(0, false);

            // Four seconds in, an enemy rises from a spawn point; after its two-second entry it can be hit.
            Assert.True(Host.RunUntil(() => bf.CurrentEnemeis.Count > 0, 250));
            var enemy = bf.CurrentEnemeis[0].GetComponent<BFEnemy>();
            Host.Frame();
            Assert.False(enemy.GetComponent<Collider2D>().enabled);
            Assert.True(Host.RunUntil(() => enemy.GetComponent<Collider2D>().enabled, 150));

            // The player bumps its balloon: 20, and the combo starts.
            var body = player.GetComponent<Collider2D>();
            enemy.balloonsDisplay.SendMessage("OnCollisionEnter2D", new Collision2D(body));
            Assert.Equal(20, Game.GetScore());

            // It floats down on its parachute and lands (the host's physics stops it); a second
            // later the player stomps it: 50 at the combo's x2.
            enemy.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
            Host.Frames(60);
            Assert.True(enemy.landed);
            enemy.SendMessage("OnCollisionEnter2D", new Collision2D(body));
            Assert.Equal(120, Game.GetScore());
            Assert.False(enemy.GetComponent<Collider2D>().enabled); // killed, it falls

            // The player drops into the water: the game is over.
            player.transform.position = new Vector3(0, bf.killHeight - 10);
            Host.Frame();
            Assert.True(Game.summaryObject.gameObject.activeSelf);
            Assert.Equal(120, MinigameScene.RunToSummary().score);
            Assert.Empty(Host.Errors);
        }

        [Fact]
        public void BfAnEnemyStompedWhilePumpingStaysDead()
        {
            BFGameLogic bf = null;
            MinigameScene.Play("BF", elements => bf = Bf(elements));
            Host.Frames(5);
            var player = BFPlayer.Player;
            MouseAt(player.transform.position + new Vector3(300, 0));
            Input.SetMouseButton(0, true);
            Host.Frames(5);
            Input.SetMouseButton(0, false);
            Assert.True(Host.RunUntil(() => bf.CurrentEnemeis.Count > 0, 250));
            var enemy = bf.CurrentEnemeis[0].GetComponent<BFEnemy>();
            Host.Frame();
            Assert.True(Host.RunUntil(() => enemy.GetComponent<Collider2D>().enabled, 150));
            var body = player.GetComponent<Collider2D>();
            enemy.balloonsDisplay.SendMessage("OnCollisionEnter2D", new Collision2D(body));
            enemy.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
            Host.Frames(60);
            Assert.True(enemy.landed);

            // It starts pumping a new balloon; a stomp then kills it, and the pump does not bring it back.
            Assert.True(Host.RunUntil(() => enemy.balloonsDisplay.gameObject.activeSelf, 300));
            enemy.SendMessage("OnCollisionEnter2D", new Collision2D(body));
            Assert.False(enemy.GetComponent<Collider2D>().enabled);
            Host.Frames(150); // past the pump's two seconds
            Assert.False(enemy.GetComponent<Collider2D>().enabled);
            Assert.Empty(Host.Errors);
        }
    }
}
