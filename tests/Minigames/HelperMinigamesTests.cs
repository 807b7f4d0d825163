using System;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Game.Tests.HelperMinigamesScenes;
using static Start.Scenes;

namespace Game.Tests
{
    /// <summary>The minigames that waited on helpers: each played from the map to its summary.</summary>
    public class HelperMinigamesTests : IDisposable
    {
        public HelperMinigamesTests() { GameHost.FreshInstall(); }

        public void Dispose() { GameHost.Restart(); }

        [Fact]
        public void TTH_EachPlatformReachedScoresUntilTheClockEnds()
        {
            Jumper jumper = null;
            Button jumpOne = null, jumpTwo = null;
            var game = MinigameScene.Play("TTH", elements => jumper = TTH(elements, out jumpOne, out jumpTwo));
            var player = jumper.transform.parent;
            for (int i = 0; i < 5; i++)
            {
                // The player looks at the road: one platform on, or two over a hole.
                float next = player.position.x + jumper.JumpDistance;
                bool hole = !Array.Exists(UnityEngine.Object.FindObjectsOfType<SpriteRenderer>(), r => r.name == "road(Clone)" && Mathf.Abs(r.transform.position.x - next) < 1);
                MinigameScene.Click(hole ? jumpTwo : jumpOne);
                Host.Frames(10);
                // The clip moves the jumper on and ends with its event; the next one returns it to its
                // parent's place.
                jumper.transform.localPosition = Vector3.right * jumper.JumpDistance * (hole ? 2 : 1);
                jumper.SendMessage("OnAnimEnd");
                Host.Frame();
                jumper.transform.localPosition = Vector3.zero;
                Host.Frames(100); // the boost of a landing is gone in two seconds
            }
            // 9 a platform passed, with no boost left.
            int platforms = Mathf.RoundToInt(player.position.x / jumper.JumpDistance);
            Assert.InRange(platforms, 5, 10);
            Assert.Equal(9 * platforms, game.GetScore());
            Assert.Equal(9 * platforms, MinigameScene.RunToSummary().score);
            Assert.Empty(Host.Errors);
        }

        [Fact]
        public void FruitSnake_FruitsGrowTheSnakeAndScoreUntilItHitsAWall()
        {
            FruitSnake snake = null;
            FruitSnakeApple apple = null;
            var game = MinigameScene.Play("FruitSnake", elements => snake = FruitSnake(elements, out apple));
            Host.Frames(10);
            Assert.Equal(Vector3.zero, snake.transform.localPosition);
            MinigameScene.Tap();
            Assert.True(game.isGameStarted);
            Host.Frames(20);
            Assert.True(snake.transform.localPosition.y > 20);

            // A finger to the right of the head turns the snake that way.
            var right = snake.camera.WorldToScreenPoint(snake.transform.position + Vector3.right * 300);
            Input.SetTouches(new Touch { fingerId = 0, phase = TouchPhase.Began, position = right });
            Host.Frames(30);
            Input.SetTouches(new Touch { fingerId = 0, phase = TouchPhase.Ended, position = right });
            Host.Frame();
            Input.SetTouches();
            Assert.InRange(snake.transform.localEulerAngles.z, 180, 359);
            Assert.True(snake.transform.localPosition.x > 1);

            // Two fruits, the second within the combo time: 10, then 20; each one grows the snake.
            Assert.False(snake.CanTrim());
            var head = snake.GetComponent<Collider2D>();
            apple.SendMessage("OnCollisionEnter2D", new Collision2D(head));
            Host.Frames(10);
            apple.SendMessage("OnCollisionEnter2D", new Collision2D(head));
            Assert.Equal(30, game.GetScore());
            Assert.True(snake.CanTrim());

            var wall = Child(null, "wall", typeof(BoxCollider2D)).GetComponent<Collider2D>();
            snake.SendMessage("OnCollisionEnter2D", new Collision2D(wall));
            Assert.False(game.isRunning);
            Assert.Equal(30, MinigameScene.RunToSummary().score);
            Assert.Empty(Host.Errors);
        }

        /// <summary>TowerBuilder: the player catches the block that the crane brings, drags it with a
        /// finger to x and lets it go; physics lays it on what is below.</summary>
        static void DropBlock(TowerBuilder.Grasper grasper, float x, Collider2D below)
        {
            TowerBuilder.Block block = null;
            // The crane brings a block and opens the catch area.
            Assert.True(Host.RunUntil(() => (block = grasper.GetComponentInChildren<TowerBuilder.Block>()) != null && grasper.InputCollider.enabled, 200));
            var finger = Camera.main.WorldToScreenPoint(new Vector3(x, 600));
            Input.mousePosition = finger;
            Input.SetMouseButton(0, true);
            Input.SetTouches(new Touch { fingerId = 0, phase = TouchPhase.Began, position = finger });
            grasper.InputCollider.SendMessage("OnMouseDown");
            Host.Frames(5);
            Input.SetMouseButton(0, false);
            Host.Frame();
            Input.SetTouches();
            Assert.Null(block.transform.parent);
            var size = block.GetComponent<BoxCollider2D>().size;
            block.transform.position = new Vector3(x, below.bounds.max.y + size.y / 2);
            block.SendMessage("OnCollisionEnter2D", new Collision2D(below));
        }

        [Fact]
        public void TowerBuilder_BlocksScoreAndHeightGainsUntilOneFallsOff()
        {
            TowerBuilder.Grasper grasper = null;
            BoxCollider2D ground = null;
            TowerBuilder.LoseDetector lose = null;
            var game = MinigameScene.Play("TowerBuilder", elements => grasper = Tower(elements, out ground, out lose));
            DropBlock(grasper, 0, ground);
            Assert.Equal(35, game.GetScore()); // 50 a block, less 15 at this difficulty
            var first = FindObjectOfType<TowerBuilder.Block>(b => b.transform.parent == null);
            DropBlock(grasper, 0, first.GetComponent<Collider2D>());
            Assert.Equal(35 + 35 + 80, game.GetScore()); // and 0.8 a unit of height gained
            lose.SendMessage("OnTriggerEnter2D", first.GetComponent<Collider2D>());
            Assert.Equal(150, MinigameScene.RunToSummary().score);
            Assert.Empty(Host.Errors);
        }

        static T FindObjectOfType<T>(Predicate<T> match) where T : UnityEngine.Object
        {
            return Array.Find(UnityEngine.Object.FindObjectsOfType<T>(), match);
        }

        static void Touch(TouchPhase phase, Vector3 world)
        {
            Input.SetTouches(new Touch { fingerId = 0, phase = phase, position = Camera.main.WorldToScreenPoint(world) });
            Host.Frame();
        }

        [Fact]
        public void TPuzzle_PiecesDraggedOntoTheShapeClearItAndScoreByTheTimeItTook()
        {
            TPuzzle.MinigameConfig config = null;
            var game = MinigameScene.Play("TPuzzle", elements => config = Puzzle(elements));
            Assert.True(Host.RunUntil(() => config.CanRandomNextShape, 100)); // the first round's text
            Host.Frames(2);
            Assert.Equal(1, config.Round);
            var shape = Array.Find(UnityEngine.Object.FindObjectsOfType<TPuzzle.Shape>(), s => s.gameObject.activeInHierarchy);
            for (int i = 0; i < 4; i++)
            {
                // The player drags each piece onto its cell; the cell's trigger hears it there.
                var piece = config.Elements[i];
                var cell = shape.Grid[i];
                Touch(TouchPhase.Began, piece.transform.position);
                Touch(TouchPhase.Moved, cell.transform.position);
                Touch(TouchPhase.Ended, cell.transform.position);
                Input.SetTouches();
                Assert.Equal((Vector2)cell.transform.position, (Vector2)piece.transform.position);
                cell.SendMessage("OnTriggerEnter2D", piece.GetComponent<Collider2D>());
            }
            Assert.True(Host.RunUntil(() => config.ShapeCleared, 60)); // once the shape has faded in
            // 300 a round, times 1 to 4 as the cube of the time left of two minutes.
            float x = Mathf.Pow(1f - (Time.time - BuiltAt) / 120f, 3);
            int score = Mathf.FloorToInt(300f * Mathf.Lerp(1f, 4f, x));
            Assert.True(Host.RunUntil(() => config.Round == 2 && config.CanShowNextShape, 200)); // the score counted up, round 2 shown
            Assert.InRange(game.GetScore(), score - 1, score + 1);
            Assert.Equal(game.GetScore(), MinigameScene.RunToSummary().score);
            Assert.Empty(Host.Errors);
        }

        [Fact]
        public void TPuzzle_APieceCanBeTakenAgainAfterTheSystemCancelsATouch()
        {
            TPuzzle.MinigameConfig config = null;
            MinigameScene.Play("TPuzzle", elements => config = Puzzle(elements));
            Assert.True(Host.RunUntil(() => config.CanRandomNextShape, 100));
            Host.Frames(2);
            var shape = Array.Find(UnityEngine.Object.FindObjectsOfType<TPuzzle.Shape>(), s => s.gameObject.activeInHierarchy);
            // The system takes the first touch away (a call, a gesture): it ends as Canceled.
            Touch(TouchPhase.Began, config.Elements[0].transform.position);
            Touch(TouchPhase.Canceled, config.Elements[0].transform.position);
            Input.SetTouches();
            Host.Frame();
            // The next piece is picked and dragged as usual.
            var piece = config.Elements[1];
            var cell = shape.Grid[1];
            Touch(TouchPhase.Began, piece.transform.position);
            Touch(TouchPhase.Moved, cell.transform.position);
            Touch(TouchPhase.Ended, cell.transform.position);
            Input.SetTouches();
            Assert.Equal((Vector2)cell.transform.position, (Vector2)piece.transform.position);
            Assert.Empty(Host.Errors);
        }

        /// <summary>SpaceJourney: the astronaut, sent off, comes (as physics would move it) to the
        /// edge of an orbit and enters its trigger.</summary>
        static void FlyInto(SpaceJourney.SpaceJourneyPlayer player, Collider2D orbit)
        {
            var body = player.GetComponent<Rigidbody2D>();
            Assert.False(body.isKinematic);
            Assert.NotEqual(Vector2.zero, body.velocity);
            player.transform.position = orbit.transform.position + Vector3.left * 150;
            player.SendMessage("OnTriggerEnter2D", orbit);
        }

        /// <summary>SpaceJourney: the game opened, its station open, and the astronaut sent off into the
        /// first planet's orbit (which scores nothing).</summary>
        static Minigame SpaceToTheFirstOrbit(out SpaceJourney.SpaceJourneyPlayer player, out SpaceJourney.SpaceJourneyPlayerInput input, out Collider2D[] orbits)
        {
            SpaceJourney.SpaceJourneyPlayer astronaut = null;
            SpaceJourney.SpaceJourneyPlayerInput tap = null;
            Collider2D[] rings = null;
            var game = MinigameScene.Play("SpaceJourney", elements => astronaut = Space(elements, out tap, out rings));
            Host.Frames(150); // the station opens
            MinigameScene.Click(tap);
            FlyInto(astronaut, rings[0]);
            player = astronaut; input = tap; orbits = rings;
            return game;
        }

        [Fact]
        public void SpaceJourney_JumpsFromOrbitToOrbitScoreUntilABlackHoleSucksTheAstronautIn()
        {
            var game = SpaceToTheFirstOrbit(out var player, out var input, out var orbits);
            Host.Frames(10);
            MinigameScene.Click(input); // a quick eject: combo
            FlyInto(player, orbits[1]);
            Assert.Equal(12, game.GetScore()); // 10 a planet, 2.5 a combo, rounded to even
            Host.Frames(100);
            MinigameScene.Click(input); // no combo
            FlyInto(player, orbits[3]);
            Assert.Equal(12 + 20, game.GetScore()); // two planets on
            Assert.False(player.spaceStation.activeSelf);
            Host.Frames(60);
            Assert.Equal(0.25f, Camera.main.WorldToViewportPoint(orbits[3].transform.position).x, 3); // scrolled to the planet

            MinigameScene.Click(input);
            FlyInto(player, orbits[4]); // the black hole's orbit holds nothing: it draws in
            orbits[4].SendMessage("OnTriggerEnter2D", player.GetComponent<Collider2D>());
            Assert.Equal(32, MinigameScene.RunToSummary().score);
            Assert.True(game.RemainingTime > 40); // lost, not timed out
            Assert.Empty(Host.Errors);
        }

        /// <summary>SpaceJourney: an astronaut ejected from its orbit away from the planets flies out
        /// of view and is lost.</summary>
        [Fact]
        public void SpaceJourney_AnAstronautThatFliesOutOfViewEndsTheGame()
        {
            var game = SpaceToTheFirstOrbit(out var player, out var input, out _);
            MinigameScene.Click(input); // off along the orbit: straight down, away from the planets
            player.transform.position += (Vector3)player.GetComponent<Rigidbody2D>().velocity * 2; // where physics takes it in two seconds
            Host.Frame();
            Assert.False(game.isRunning);
            Assert.Equal(0, MinigameScene.RunToSummary().score);
            Assert.True(game.RemainingTime > 50); // lost, not timed out
            Assert.Empty(Host.Errors);
        }

        /// <summary>Cell: the finger holds on the nearest active cell of that tag until the game's
        /// score changes or it ends (at most maxFrames).</summary>
        static void Chase(string tag, Func<bool> until, int maxFrames)
        {
            var phase = TouchPhase.Began;
            for (int i = 0; i < maxFrames && !until(); i++)
            {
                var player = GameObject.Find("player").transform.position;
                var prey = Array.FindAll(UnityEngine.Object.FindObjectsOfType<CellBehaviour>(), c => c.CompareTag(tag));
                Array.Sort(prey, (a, b) => (a.transform.position - player).sqrMagnitude.CompareTo((b.transform.position - player).sqrMagnitude));
                Input.SetTouches(new Touch { fingerId = 0, phase = phase, position = Camera.main.WorldToScreenPoint(prey[0].transform.position) });
                phase = TouchPhase.Moved;
                Host.Frame();
            }
            Input.SetTouches();
        }

        [Fact]
        public void Cell_EatingASmallerCellScoresByTheLevelGapUntilABiggerOneEatsThePlayer()
        {
            CellTouchArea touch = null;
            var game = MinigameScene.Play("Cell", elements => { Cell(elements, out touch); UnityEngine.Random.InitState(5); }); // a fixed draw of cells
            Host.Frames(10);
            Assert.False(game.isGameStarted);
            MinigameScene.Click(touch);
            Assert.True(game.isGameStarted);

            Chase("Interactive", () => game.GetScore() > 0, 1500);
            // 300 a level; a cell three or fewer levels smaller gives 0.4 of a level, four 0.2.
            Assert.Contains(game.GetScore(), new[] { 120, 60 });
            int score = game.GetScore();
            Chase("Deadly", () => !game.isRunning, 1500);
            Assert.True(game.RemainingTime > 0); // eaten, not timed out
            Assert.Equal(score, MinigameScene.RunToSummary().score);
            Assert.Empty(Host.Errors);
        }

        [Fact]
        public void Zuma_AShotBallPopsTheRunItJoinsUntilTheChainReachesTheEnd()
        {
            ZA_RotateMonkey monkey = null;
            var game = MinigameScene.Play("Zuma", elements => { Zuma(elements, out monkey); });
            var logic = ZumaLogic.Instance;
            Assert.True(Host.RunUntil(() => logic.currentBalls.Count >= 8, 300)); // the chain rolls in

            // The player aims at the chain's middle and lets the mouse button go.
            Input.mousePosition = Camera.main.WorldToScreenPoint(logic.currentBalls[4].transform.position);
            Input.SetMouseButton(0, true);
            Host.Frame();
            Input.SetMouseButton(0, false);
            Assert.True(Host.RunUntil(() => game.GetScore() > 0, 200));
            // The shot ball joins the run; a run of n balls pops for 50 a ball past two.
            Assert.InRange(PopCounter.Count, 3, 20);
            Assert.Equal(50 * (PopCounter.Count - 2), game.GetScore());

            int score = game.GetScore();
            Assert.True(Host.RunUntil(() => logic.finished, 3000)); // the chain reaches the end
            Assert.True(game.RemainingTime > 0);
            Assert.Equal(score, MinigameScene.RunToSummary().score);
            Assert.Empty(Host.Errors);
        }

        /// <summary>FPD: the 3 by 3 cell of a world point on the 600 by 845 map (row 0 at the top).</summary>
        static (int x, int y) CellOf(Vector3 position)
        {
            return (Mathf.FloorToInt((position.x + 300) / 200), Mathf.FloorToInt((422.5f - position.y) / (845f / 3)));
        }

        /// <summary>FPD: a swipe on the map, the mouse going down, moving 100 pixels and going up.</summary>
        static void Swipe(FPD_Map map, Vector2 direction)
        {
            var from = new Vector3(Screen.width / 2f, Screen.height / 2f);
            Input.mousePosition = from;
            map.SendMessage("OnMouseDown");
            Input.mousePosition = from + (Vector3)direction * 100;
            map.SendMessage("OnMouseUp");
            Assert.True(Host.RunUntil(() => !map.Fireman.IsOnAnim, 100));
        }

        [Fact]
        public void FPD_TheFiremanSwipedToAFireScoresWhileHePutsItOutUntilTheClockEnds()
        {
            FPD_Map map = null;
            // The map is laid out when the game resumes: on the tap that starts it, which the bundled
            // data does not yet ask for.
            var game = MinigameScene.Play("FPD", elements => map = Fire(elements));
            MinigameScene.Tap();
            Host.Frames(100); // the car comes, the fireman walks to the bottom middle
            var fireman = map.Fireman;
            Assert.Equal((1, 2), CellOf(fireman.transform.position));

            // The player swipes him to the nearest fire, along the row, then the column.
            var fires = Array.FindAll(UnityEngine.Object.FindObjectsOfType<FPD_Fire>(), f => f.enabled);
            Assert.Equal(3, fires.Length);
            Assert.All(fires, f => Assert.Equal(1f, f.GetComponent<SpriteRenderer>().color.a)); // faded in with the car
            Func<FPD_Fire, int> steps = f => { var c = CellOf(f.transform.position); return Math.Abs(c.x - 1) + Math.Abs(c.y - 2); };
            Array.Sort(fires, (a, b) => steps(a).CompareTo(steps(b)));
            var fire = fires[0];
            var cell = CellOf(fire.transform.position);
            for (int x = 1; x != cell.x; x += Math.Sign(cell.x - 1)) Swipe(map, Vector2.right * Math.Sign(cell.x - 1));
            for (int y = 2; y != cell.y; y--) Swipe(map, Vector2.up);
            Assert.Equal(cell, CellOf(fireman.transform.position));

            fire.SendMessage("OnTriggerEnter2D", fireman.GetComponent<Collider2D>());
            fireman.GetComponentInChildren<FPD_Hose>().SendMessage("OnTriggerEnter2D", fire.GetComponent<Collider2D>());
            float size = fire.scale;
            Assert.True(Host.RunUntil(() => fire == null, 1000)); // put out and gone
            // A point a physics step while the fire shrinks by 1.5 a second down to 0.1.
            int points = Mathf.CeilToInt((size - 0.1f) / (Time.fixedDeltaTime * fire.fireHpFallAmount));
            Assert.InRange(game.GetScore(), points - 1, points + 1);
            int score = game.GetScore();
            Assert.Equal(score, MinigameScene.RunToSummary().score);
            Assert.Empty(Host.Errors);
        }
    }
}
