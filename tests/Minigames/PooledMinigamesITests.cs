using System;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The pooled minigames of the first set, each played from the map's pre-game popup to its
    /// summary; and the pool that they spawn their objects from.</summary>
    public class PooledMinigamesITests : IDisposable
    {
        public PooledMinigamesITests() { GameHost.FreshInstall(); }

        public void Dispose() { GameHost.Restart(); }

        static Minigame Game { get { return MinigameScene.Current; } }

        /// <summary>The mouse over a world point, as the main camera shows it.</summary>
        static void MouseAt(Vector3 world) { Input.mousePosition = PooledScenes.Screen(world); }

        [Fact]
        public void APoolReusesFreedObjectsChainsANewPoolWhenFullAndKillAllFreesEverySlot()
        {
            var prefab = new GameObject("ball");
            var go = new GameObject("pool");
            go.SetActive(false);
            var pool = go.AddComponent<ObjectsPool>();
            pool.sourceObject = prefab;
            pool.singlePoolSize = 2;
            go.SetActive(true);
            Assert.Equal(2, go.transform.childCount);

            var a = pool.Spawn();
            var b = pool.Spawn();
            Assert.NotSame(a, b);
            a.SetActive(false);
            Assert.Same(a, pool.Spawn());
            var c = pool.Spawn();
            Assert.Equal(4, go.transform.childCount);
            Assert.True(a.activeSelf && b.activeSelf && c.activeSelf);

            pool.KillAll();
            Assert.All(go.transform.Cast<Transform>(), t => Assert.False(t.gameObject.activeSelf));
            var spawned = Enumerable.Range(0, 4).Select(i => pool.Spawn()).ToList();
            Assert.Equal(4, spawned.Distinct().Count());
            Assert.Equal(4, go.transform.childCount);
        }

        /// <summary>BLO: a charged snowball thrown from the slingshot field; the level's 24 ice blocks fall
        /// off (20 each), the unused throws give 10 each, and level 2 waits until the clock ends.</summary>
        [Fact]
        public void BloScoresTheFallenBlocksAndTheUnusedThrows()
        {
            MinigameScene.Play("BLO", PooledScenes.Blo);
            var blo = UnityEngine.Object.FindObjectOfType<BLO_GameController>();
            Assert.Equal(24, blo.currentBlocks.Count);

            MouseAt(new Vector3(600, 0));
            Input.SetMouseButton(0, true);
            blo.input.SendMessage("OnMouseDown");
            MouseAt(new Vector3(800, -100));
            for (int i = 0; i < 50; i++) { blo.input.SendMessage("OnMouseDrag"); Host.Frame(); }
            Input.SetMouseButton(0, false);
            blo.input.SendMessage("OnMouseUp");
            Host.Frame();
            var ball = blo.currentSnowballs.Single();
            Assert.True(ball.GetComponent<Rigidbody2D>().velocity.x < 0);
            Assert.Equal(4, blo.input.snowballsCounter);
            Assert.Equal("4/15", blo.snowballsLimitText.text);

            // The physics' part: the ball knocks the tower over and its blocks fall off the platforms.
            foreach (var block in blo.currentBlocks) block.transform.position = new Vector3(block.transform.position.x, -700);
            Assert.True(Host.RunUntil(() => Game.GetScore() > 0, 200));
            Assert.Equal(24 * 20 + (15 - 4) * 10, Game.GetScore());
            Host.Frames(60);
            Assert.Equal(36, blo.currentBlocks.Count + blo.currentTNTs.Count);

            var summary = MinigameScene.RunToSummary();
            Assert.Equal(590, summary.score);
            Assert.Equal(3, summary.starsCount);
            Assert.Empty(Host.Errors);
        }

        /// <summary>A tap at a world point: the mouse button down over it for a frame, then up.</summary>
        static void TapAt(Vector3 world)
        {
            MouseAt(world);
            MinigameScene.Tap();
        }

        /// <summary>BR: vege ordered from its shelf rides the next boat; a dino01 (which wants vege)
        /// tapped as the boat passes under its head eats it (75); boats sail out of view and new ones
        /// take the next orders; the other dino's time runs out and the empty mood bar ends the game.</summary>
        [Fact]
        public void BrFeedsTheOrderedFoodFromABoatToTheDinoThatWantsIt()
        {
            MinigameScene.Play("BR", PooledScenes.Br);
            var br = UnityEngine.Object.FindObjectOfType<BR_GameManager>();
            Assert.True(Game.isRunning);
            Assert.Equal(2, br.dinos.Count);

            TapAt(br.shelfs.transform.Find("polka3").GetChild(0).position);
            Assert.True(Host.RunUntil(() => br.boatFood.Count == 1, 100));
            var vege = br.boatFood[0];
            Assert.Equal("vege", vege.name);

            var dino = br.dinos[0].GetComponent<BR_Dino>();
            var point = dino.head.transform.Find("point");
            Assert.True(Host.RunUntil(() => vege.transform.position.x >= point.position.x - 200, 300));
            TapAt(dino.transform.position);
            var head = dino.head.GetComponent<BR_Eat>();
            Assert.Equal(1, head.happy);
            Assert.False(vege.activeSelf);
            dino.animator.Play("happy"); // where the eat state's blend of 0.5 leads
            Host.Frame();
            Assert.Equal(75, Game.GetScore());

            var fish = br.shelfs.transform.Find("polka1").GetChild(0);
            for (int i = 0; i < 5; i++) TapAt(fish.position); // five orders, one for each boat that comes next
            var count = fish.GetChild(0).GetComponent<TextMesh>();
            Assert.Equal("5", count.text);
            Assert.True(Host.RunUntil(() => count.text == "0", 500)); // the last rides a sixth boat or later, sent as the first sail out of view

            var summary = MinigameScene.RunToSummary();
            Assert.Equal(75, summary.score);
            Assert.Equal(0f, br.bar.fillAmount);
            Assert.True(Game.RemainingTime > 0);
            Assert.Empty(Host.Errors);
        }

        /// <summary>BRN: a touch on the right turns the boat and sets it off; rowing up gives a point for
        /// each 20 frames that it rises, a gold that it takes 125; two hits on a wall (half its life
        /// each) sink it, and the game ends two seconds later.</summary>
        [Fact]
        public void BrnScoresTheWayUpAndTheGoldUntilTheWallsSinkTheBoat()
        {
            MinigameScene.Play("BRN", PooledScenes.Brn);
            var brn = UnityEngine.Object.FindObjectOfType<BRN_GameManager>();
            var boat = brn.boatScript;
            var body = boat.GetComponent<Rigidbody2D>();
            Assert.True(Game.isRunning);
            Host.Frame();
            Assert.Equal(Vector2.zero, body.velocity);

            Input.SetTouches(new Touch { position = new Vector2(1200, 360), phase = TouchPhase.Began });
            MinigameScene.Tap();
            Input.SetTouches();
            Assert.True(body.velocity.x > 0 && body.velocity.y > 0);
            for (int i = 0; i < 63; i++)
            {
                boat.transform.position += (Vector3)body.velocity * Time.fixedDeltaTime; // the physics' step
                Host.Frame();
            }
            Assert.Equal(3, Game.GetScore());

            var gold = UnityEngine.Object.FindObjectsOfType<BRN_Stuff>().First(s => s.name.StartsWith("gold"));
            boat.transform.position = gold.transform.position;
            gold.SendMessage("OnTriggerEnter2D", boat.boatCollider.GetComponent<Collider2D>());
            Assert.Equal(128, Game.GetScore());
            Assert.False(gold.gameObject.activeSelf);

            var wall = UnityEngine.Object.FindObjectsOfType<BRN_Stuff>().First(s => s.gameObject.layer == 11).GetComponent<Collider2D>();
            boat.SendMessage("OnCollisionEnter2D", new Collision2D(wall, boat.boatCollider.GetComponent<Collider2D>()));
            Host.Frames(20);
            Assert.Equal(0.5f, boat.lifeBar.fillAmount, 3);
            boat.SendMessage("OnCollisionEnter2D", new Collision2D(wall, boat.boatCollider.GetComponent<Collider2D>()));
            Host.Frames(20);
            Assert.Equal(0f, boat.lifeBar.fillAmount);
            Assert.True(Game.isRunning);

            var summary = MinigameScene.RunToSummary(200);
            Assert.Equal(128, summary.score);
            Assert.Empty(Host.Errors);
        }

        /// <summary>BUB: each shot is aimed (the pointer pulled back the opposite way) at a lowest ball of
        /// its own colour and stops on the first ball that it touches; once three or more of a colour
        /// meet they burst, 30 points each, and the game goes on until the clock ends.</summary>
        [Fact]
        public void BubBurstsAGroupOfThreeOrMoreOfOneColour()
        {
            MinigameScene.Play("BUB", PooledScenes.Bub);
            var bub = UnityEngine.Object.FindObjectOfType<BUB_GameController>();
            var slingshot = bub.slingshot;
            Assert.Equal(45, bub.currentBalls.Count);
            Host.Frame();

            int burst = 0;
            for (int shot = 0; shot < 30 && burst == 0; shot++)
            {
                var ball = slingshot.GetComponentInChildren<BUB_Ball>();
                var target = bub.currentBalls.Select(b => b.GetComponent<BUB_Ball>())
                    .OrderBy(b => b.id == ball.id ? 0 : 1).ThenByDescending(b => b.row).First();
                var pointer = slingshot.pointer.transform.position;
                MouseAt(pointer - (target.transform.position - pointer).normalized * 300);
                slingshot.TouchStarted();
                Host.Frames(15);
                slingshot.TouchEnded();
                // The physics' part: the flying ball stops on the first ball that it touches.
                BUB_Ball touched = null;
                Assert.True(Host.RunUntil(() => (touched = bub.currentBalls.Select(b => b.GetComponent<BUB_Ball>())
                    .FirstOrDefault(b => Vector2.Distance(b.transform.position, ball.transform.position) < 90)) != null, 100));
                ball.SendMessage("OnCollisionEnter2D", new Collision2D(touched.GetComponent<Collider2D>(), ball.GetComponent<Collider2D>()));
                Host.Frames(20);
                burst = bub.currentBalls.Count(b => b.GetComponent<BUB_Ball>().fading);
                Assert.Equal(0, Game.GetScore());
                Host.Frames(40);
            }
            Assert.InRange(burst, 3, 45);
            Assert.Equal(30 * burst, Game.GetScore());

            var summary = MinigameScene.RunToSummary();
            Assert.Equal(30 * burst, summary.score);
            Assert.Equal(0f, Game.RemainingTime);
            Assert.Empty(Host.Errors);
        }

        /// <summary>A frame, then the physics' step: each thrown body moves by its velocity.</summary>
        static void PhysicsFrame()
        {
            Host.Frame();
            foreach (var body in UnityEngine.Object.FindObjectsOfType<Rigidbody2D>())
                if (!body.isKinematic) body.transform.position += (Vector3)body.velocity * Time.fixedDeltaTime;
        }

        /// <summary>Drags the trolley under a falling piece and, when the piece meets its collector,
        /// sends the trigger that physics would.</summary>
        static void Catch(CAR_TrolleyController trolley, GameObject piece)
        {
            var collector = trolley.transform.Find("collector").GetComponent<Collider2D>();
            Input.SetTouches(new Touch { position = PooledScenes.Screen(new Vector3(piece.transform.position.x, -400)) });
            trolley.SendMessage("OnMouseDrag");
            trolley.SendMessage("OnMouseUp");
            Input.SetTouches();
            for (int i = 0; i < 300 && !collector.IsTouching(piece.GetComponent<Collider2D>()); i++) PhysicsFrame();
            Assert.True(collector.IsTouching(piece.GetComponent<Collider2D>()));
            piece.SendMessage("OnTriggerEnter2D", collector);
        }

        /// <summary>CAR: the volcano throws gold and lava up and drops each back where it left the top;
        /// the trolley, dragged under the first falling gold, catches it (90, 75 or 60 by its kind), then
        /// under the first falling lava, which blows it up and ends the game.</summary>
        [Fact]
        public void CarCatchesAFallingGoldThenALavaThatEndsTheGame()
        {
            MinigameScene.Play("CAR", PooledScenes.Car);
            var trolley = UnityEngine.Object.FindObjectOfType<CAR_TrolleyController>();
            CAR_Gold gold = null;
            Assert.True(Host.RunUntil(() => { PhysicsFrame(); return (gold = UnityEngine.Object.FindObjectsOfType<CAR_Gold>().FirstOrDefault(g => g.falling)) != null; }, 1000));
            int value = new[] { 90, 75, 60 }[gold.goldID];
            Catch(trolley, gold.gameObject);
            Host.Frame();
            Assert.Equal(value, Game.GetScore());
            Assert.False(gold.gameObject.activeSelf);

            CAR_Lava lava = null;
            Assert.True(Host.RunUntil(() => { PhysicsFrame(); return (lava = UnityEngine.Object.FindObjectsOfType<CAR_Lava>().FirstOrDefault(l => l.falling && l.transform.position.y > 0)) != null; }, 2000));
            Catch(trolley, lava.gameObject);
            Host.Frame();
            Assert.False(trolley.gameObject.activeSelf);

            var summary = MinigameScene.RunToSummary(200);
            Assert.Equal(value, summary.score);
            Assert.Empty(Host.Errors);
        }

        /// <summary>CS: a press starts the cow's run with a jump; the ankh that appears a second later
        /// gives 300 when the cow reaches it; while the right side is held the cow flies forward, and
        /// the accumulated 1.5 a forward frame gives two points each time it passes 2; the cow falls
        /// below the death line and the game ends.</summary>
        [Fact]
        public void CsScoresTheAnkhAndTheWayForward()
        {
            MinigameScene.Play("CS", PooledScenes.Cs);
            var cs = UnityEngine.Object.FindObjectOfType<CS_GameManager>();
            var cow = cs.cowScrpit;
            MouseAt(new Vector3(500, 0));
            MinigameScene.Tap();
            Assert.True(Host.RunUntil(() => cs.ankh.activeSelf, 100));
            Host.Frame();
            Assert.True(cs.platforms.Count >= 3);
            Assert.True(cow.GetComponent<Rigidbody2D>().velocity.y > 0);

            cow.transform.position = cs.ankh.transform.position; // where its jump carries it
            cs.ankh.SendMessage("OnTriggerEnter2D", cow.colCow);
            Host.Frame();
            Assert.Equal(300, Game.GetScore());
            Assert.False(cs.ankh.activeSelf);

            Input.SetMouseButton(0, true);
            for (int i = 0; i < 40; i++) PhysicsFrame();
            Assert.Equal(300 + 2 * 29, Game.GetScore());
            Input.SetMouseButton(0, false);

            cow.transform.position = new Vector3(cow.transform.position.x, -3000); // a fall past every platform
            var summary = MinigameScene.RunToSummary(200);
            Assert.Equal(358, summary.score);
            Assert.Empty(Host.Errors);
        }

        /// <summary>A touch that begins over a world point, for a frame.</summary>
        static void TouchAt(Vector3 world)
        {
            Input.SetTouches(new Touch { position = PooledScenes.Screen(world), phase = TouchPhase.Began });
            Host.Frame();
            Input.SetTouches();
        }

        /// <summary>Taps each dinosaur of the grid's smaller colour once, which paints it the other.</summary>
        static void SolveDpGrid(DP_GameManager dp)
        {
            var yellow = new Color(0.99f, 0.8f, 0.45f, 1);
            bool yellowMore = dp.dinosYello >= dp.dinosGreen;
            foreach (var dino in dp.dinosList.ToList())
                if ((dino.transform.Find("body").GetComponent<SpriteRenderer>().color == yellow) != yellowMore)
                    TouchAt(dino.transform.position);
        }

        /// <summary>DP: a grid is solved when a tap makes all its dinosaurs one colour; the first
        /// round's grid scores nothing and leads to round 2, whose grids score 70 each; with no more
        /// taps the clock ends the game.</summary>
        [Fact]
        public void DpScoresTheSolvedGridsOfRoundTwo()
        {
            MinigameScene.Play("DP", PooledScenes.Dp);
            var dp = UnityEngine.Object.FindObjectOfType<DP_GameManager>();
            Assert.Equal(3, dp.dinosList.Count);
            SolveDpGrid(dp);
            Assert.Equal(2, dp.round);
            Assert.Equal(0, Game.GetScore());
            SolveDpGrid(dp);
            SolveDpGrid(dp);
            Assert.Equal(140, Game.GetScore());

            var summary = MinigameScene.RunToSummary();
            Assert.Equal(140, summary.score);
            Assert.Equal(0f, Game.RemainingTime);
            Assert.Empty(Host.Errors);
        }

        /// <summary>HH: a tap hides the tutorial's food; two fingers then hold the side heads open, and
        /// each food thrown at a head is eaten as it meets its tongue: a good one gives 60, a bad one
        /// costs a heart, and the third lost heart ends the game.</summary>
        [Fact]
        public void HhScoresTheGoodFoodEatenUntilThreeBadOnesEndTheGame()
        {
            MinigameScene.Play("HH", PooledScenes.Hh);
            var hh = UnityEngine.Object.FindObjectOfType<HH_GameManager>();
            TouchAt(Vector3.zero);
            Host.Frames(30);
            Assert.False(hh.cloudTut2.activeSelf);
            Host.Frames(200); // the hydra wakes
            Input.SetTouches(new Touch { fingerId = 0, position = PooledScenes.Screen(new Vector3(-600, 0)), phase = TouchPhase.Began },
                new Touch { fingerId = 1, position = PooledScenes.Screen(new Vector3(600, 0)), phase = TouchPhase.Began });
            Host.Frame();
            Input.SetTouches(new Touch { fingerId = 0, position = PooledScenes.Screen(new Vector3(-600, 0)), phase = TouchPhase.Stationary },
                new Touch { fingerId = 1, position = PooledScenes.Screen(new Vector3(600, 0)), phase = TouchPhase.Stationary });

            var tongues = UnityEngine.Object.FindObjectsOfType<Collider2D>().Where(c => c.name == "tongue").ToList();
            var eaten = new System.Collections.Generic.HashSet<GameObject>();
            int good = 0, bad = 0;
            for (int i = 0; i < 3000 && bad < 3; i++)
            {
                PhysicsFrame();
                foreach (var food in hh.foods.Where(f => f.activeSelf && !eaten.Contains(f)).ToList())
                {
                    // The physics' part: the trigger of the tongue that the food meets.
                    var tongue = tongues.FirstOrDefault(t => t.IsTouching(food.GetComponent<Collider2D>()));
                    if (tongue == null) continue;
                    eaten.Add(food);
                    if (food.GetComponent<SpriteRenderer>().sprite == food.GetComponent<HH_Food>().good) good++; else bad++;
                    food.SendMessage("OnTriggerEnter2D", tongue);
                    Assert.Equal(60 * good, Game.GetScore());
                }
            }
            Assert.Equal(3, bad);
            Input.SetTouches();
            var summary = MinigameScene.RunToSummary(100);
            Assert.Equal(60 * good, summary.score);
            Assert.True(Game.RemainingTime > 0);
            Assert.Empty(Host.Errors);
        }

        /// <summary>LW: the belt carries food and waste up; the first waste is swiped left into the can
        /// beside it (100); food that reaches the end gives 100, waste that reaches it costs time, until
        /// the clock ends the game.</summary>
        [Fact]
        public void LwScoresWasteSwipedIntoACanAndFoodThatReachesTheEnd()
        {
            MinigameScene.Play("LW", PooledScenes.Lw);
            var belt = UnityEngine.Object.FindObjectOfType<LW_Belt>();
            LW_BeltItem waste = null;
            Assert.True(Host.RunUntil(() => (waste = UnityEngine.Object.FindObjectsOfType<LW_BeltItem>().FirstOrDefault(i => i.CompareTag("Deadly"))) != null, 1000));
            Host.RunUntil(() => waste.transform.position.y > -50, 300);
            var from = waste.transform.position;
            Input.SetTouches(new Touch { position = PooledScenes.Screen(from), phase = TouchPhase.Began });
            Host.Frame();
            Input.SetTouches(new Touch { position = PooledScenes.Screen(from + new Vector3(-350, 0)), phase = TouchPhase.Moved });
            Host.Frame();
            Input.SetTouches();
            Assert.Same(belt.transform, waste.transform.parent);
            Assert.Equal("1 / 5", belt.trashCans[1].statusText.text);

            var summary = MinigameScene.RunToSummary();
            int food = belt.GetComponentsInChildren<LW_BeltItem>().Count(i => i.CompareTag("Safe") && i.transform.parent == belt.transform);
            Assert.True(food > 0);
            Assert.Equal(100 * (1 + food), summary.score);
            Assert.Empty(Host.Errors);
        }

        /// <summary>The tiles that a cell's lines of three or more of its colour (its row, its column or
        /// both) clear.</summary>
        static int Cleared(int[,] colors, int y, int x)
        {
            int c = colors[y, x], row = 1, column = 1;
            for (int i = x - 1; i >= 0 && colors[y, i] == c; i--) row++;
            for (int i = x + 1; i < 8 && colors[y, i] == c; i++) row++;
            for (int i = y - 1; i >= 0 && colors[i, x] == c; i--) column++;
            for (int i = y + 1; i < 8 && colors[i, x] == c; i++) column++;
            if (row < 3) row = 0;
            if (column < 3) column = 0;
            return row > 0 && column > 0 ? row + column - 1 : row + column;
        }

        /// <summary>M3: a tile dragged onto its neighbour swaps with it; a swap that lines up three of a
        /// colour clears them for 20; the clock ends the game.</summary>
        [Fact]
        public void M3ScoresASwapThatLinesUpThree()
        {
            MinigameScene.Play("M3", PooledScenes.M3);
            var board = UnityEngine.Object.FindObjectOfType<M3_BoardControll>().board;
            var colors = new int[8, 8];
            for (int y = 0; y < 8; y++) for (int x = 0; x < 8; x++) colors[y, x] = board[y, x].GetComponent<M3_BlockControll>().colorID;

            // A swap with the right or upper neighbour after which one of the two tiles ends in a
            // line of exactly three and the other in none.
            var move = (from y in Enumerable.Range(0, 8) from x in Enumerable.Range(0, 8) from d in new[] { (x: 1, y: 0), (x: 0, y: 1) }
                        where x + d.x < 8 && y + d.y < 8
                        let swapped = (int[,])colors.Clone()
                        let _ = swapped[y, x] = colors[y + d.y, x + d.x]
                        let __ = swapped[y + d.y, x + d.x] = colors[y, x]
                        let cleared = new[] { Cleared(swapped, y, x), Cleared(swapped, y + d.y, x + d.x) }
                        where cleared.Max() == 3 && cleared.Min() == 0
                        select new { y, x, d }).First();
            var from = board[move.y, move.x].transform.position;
            MouseAt(from);
            Input.SetMouseButton(0, true);
            Host.Frame();
            for (int step = 1; step <= 5; step++)
            {
                MouseAt(from + new Vector3(move.d.x, move.d.y) * 30 * step);
                Host.Frame();
            }
            Input.SetMouseButton(0, false);
            Host.Frame();
            Assert.True(Host.RunUntil(() => Game.GetScore() > 0, 100));
            Assert.Equal(20, Game.GetScore());

            var summary = MinigameScene.RunToSummary();
            Assert.Equal(Game.GetScore(), summary.score);
            Assert.True(summary.score >= 20);
            Assert.Equal(0f, Game.RemainingTime);
            Assert.Empty(Host.Errors);
        }

        /// <summary>MEM: the cards show for three seconds and turn over; each pair turned up in a row
        /// gives 75 and 25 more than the last in-a-row bonus (825 for the six pairs of the first
        /// round); the clock ends the game in the second round.</summary>
        [Fact]
        public void MemScoresPairsTurnedUpInARow()
        {
            MinigameScene.Play("MEM", PooledScenes.Mem);
            var cards = UnityEngine.Object.FindObjectsOfType<MEM_CardController>().ToList();
            Assert.Equal(12, cards.Count);
            Assert.True(Host.RunUntil(() => cards.All(c => !c.turned && !c.turning), 300));
            Host.Frame();

            foreach (var pair in cards.GroupBy(c => c.id))
            {
                foreach (var card in pair)
                {
                    card.SendMessage("OnMouseDown"); // a click on the card
                    Host.Frames(30);
                }
                Assert.True(Host.RunUntil(() => pair.All(c => !c.gameObject.activeSelf), 100));
                Host.Frame(); // the cards left can be turned again
            }
            Assert.Equal(6 * 75 + 25 * (1 + 2 + 3 + 4 + 5), Game.GetScore());
            Assert.True(Host.RunUntil(() => UnityEngine.Object.FindObjectsOfType<MEM_CardController>().Length == 12, 100)); // round 2

            var summary = MinigameScene.RunToSummary();
            Assert.Equal(825, summary.score);
            Assert.Equal(0f, Game.RemainingTime);
            Assert.Empty(Host.Errors);
        }
    }
}
