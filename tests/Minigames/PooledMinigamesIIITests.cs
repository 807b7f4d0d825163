using System;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The pooled minigames III, each played from the map's pre-game popup to its summary.</summary>
    public class PooledMinigamesIIITests : IDisposable
    {
        public PooledMinigamesIIITests() { GameHost.FreshInstall(); }

        public void Dispose() { GameHost.Restart(); }

        /// <summary>Plays the game (its random draws seeded) in a scene with the objects that build makes.</summary>
        static Minigame Play<T>(string game, Func<GameObject, T> build, out T built)
        {
            UnityEngine.Random.InitState(13);
            T objects = default(T);
            var minigame = MinigameScene.Play(game, elements => objects = build(elements));
            built = objects;
            return minigame;
        }

        static Touch Finger(Vector2 position, TouchPhase phase) { return new Touch { fingerId = 1, position = position, phase = phase }; }

        [Fact]
        public void MMM_TheRoadScoresEachStepAndAHitCostsAHundred()
        {
            MMM_GameController controller;
            var game = Play("MMM", PooledScenesIII.MMM, out controller);
            var finger = controller.finger.transform;
            Input.SetTouches(Finger(new Vector2(640, 200), TouchPhase.Began));
            Assert.True(Host.RunUntil(() => game.isGameStarted, 5));
            Input.SetTouches(Finger(new Vector2(640, 200), TouchPhase.Stationary));
            Host.Frames(200);
            Assert.Equal(Camera.main.ScreenToWorldPoint(new Vector3(640, 200)).y, finger.position.y, 0);

            int before = game.GetScore();
            var obstacle = controller.spawner.currentObstacles[0];
            finger.gameObject.SendMessage("OnCollisionEnter2D", new Collision2D(obstacle.GetComponent<Collider2D>()));
            Host.Frame();
            Assert.InRange(game.GetScore(), before - 100, before - 99);
            Input.SetTouches();

            var summary = MinigameScene.RunToSummary();
            Assert.True(controller.currentSpeed > 10); // it rises every 3 s
            Assert.Equal(2150, summary.score); // 0.75 a 0.02 s step for 60 s, less the hit
            Assert.Empty(Host.Errors);
        }
            /// <summary>A stroke drawn with the mouse through these screen points, 8 pixels a frame.</summary>
        static void Draw(params Vector2[] points)
        {
            Input.mousePosition = points[0];
            Input.SetMouseButton(0, true);
            Host.Frame();
            for (int i = 1; i < points.Length; i++)
            {
                var from = points[i - 1];
                int steps = Mathf.CeilToInt((points[i] - from).magnitude / 8);
                for (int step = 1; step <= steps; step++)
                {
                    Input.mousePosition = Vector2.Lerp(from, points[i], step / (float)steps);
                    Host.Frame();
                }
            }
            Input.SetMouseButton(0, false);
            Host.Frame();
        }

        /// <summary>The runes of MT's shields by their symbol: 0 N, 3 V, 4 Z.</summary>
        static readonly Vector2[][] Runes =
        {
            new[] { new Vector2(260, 500), new Vector2(260, 700), new Vector2(460, 500), new Vector2(460, 700) }, null, null,
            new[] { new Vector2(260, 700), new Vector2(360, 500), new Vector2(460, 700) },
            new[] { new Vector2(260, 700), new Vector2(460, 700), new Vector2(260, 500), new Vector2(460, 500) },
        };

        [Fact]
        public void MT_TheRuneOfAShieldStrikesItsJotunAndThreeJotunsAtTheVikingEndTheGame()
        {
            MT_GameManager manager;
            var game = Play("MT", PooledScenesIII.MT, out manager);
            var viking = manager.touchManager.vikingTransform;
            float leftBound = -Camera.main.orthographicSize * Camera.main.aspect * 1.15f;
            Assert.True(Host.RunUntil(() => manager.jotuns.Count > 0 && manager.jotuns[0].transform.position.x > leftBound + 50, 500));
            var first = manager.jotuns[0].GetComponent<MT_Jotun>();
            int symbol = Array.IndexOf(manager.symbolsSprites, first.shieldRenderer.sprite);
            Draw(Runes[symbol]);
            // each jotun in reach with that rune on its shield
            int struck = manager.jotuns.FindAll(j => j.transform.position.x >= leftBound && j.transform.position.x <= viking.position.x
                && Array.IndexOf(manager.symbolsSprites, j.GetComponent<MT_Jotun>().shieldRenderer.sprite) == symbol).Count;
            Assert.NotEqual(0, struck);
            Assert.Equal(60 * struck, game.GetScore());
            Assert.True(Host.RunUntil(() => first.kupaRen.gameObject.activeSelf, 30)); // it falls to a heap

            var summary = MinigameScene.RunToSummary();
            Assert.False(manager.vikingBody.activeSelf);
            Assert.Equal(60 * struck, summary.score);
            Assert.Empty(Host.Errors);
        }
            [Fact]
        public void PEN_TheYetiSwingsOnTheHarpoonScoresGoingRightAndFallsToTheEnd()
        {
            PEN_Yeti yeti;
            var game = Play("PEN", PooledScenesIII.PEN, out yeti);
            var hero = yeti.transform;
            Assert.True(Host.RunUntil(() => !yeti.GetComponent<Animation>().isPlaying, 100)); // the slide onto the cliff
            Input.mousePosition = Camera.main.WorldToScreenPoint(GameObject.Find("startPoint").transform.position); // the first platform
            Input.SetMouseButton(0, true);
            Assert.True(Host.RunUntil(() => hero.parent.name == "roundPoint", 30)); // the harpoon holds
            Assert.True(Host.RunUntil(() => game.GetScore() > 0, 50));
            Assert.True(hero.position.x > 0); // points only right of the start
            Host.Frames(40);
            Input.SetMouseButton(0, false);
            Host.Frames(2);
            Assert.Equal("game", hero.parent.name);
            var endGame = GameObject.Find("endGame");
            Assert.True(Host.RunUntil(() => hero.position.y < endGame.transform.position.y, 500));
            int score = game.GetScore();
            Assert.True(score > 0);
            hero.gameObject.SendMessage("OnTriggerEnter2D", endGame.GetComponent<Collider2D>());

            var summary = MinigameScene.RunToSummary();
            Assert.Equal(score, summary.score);
            Assert.Empty(Host.Errors);
        }
            /// <summary>Holds the mouse on the screen's half that turns the cannon's mouth toward the
        /// direction, or lets go once it is within 5 degrees of it.</summary>
        static void Aim(Transform cannon, Vector2 direction)
        {
            float angle = Vector2.Angle(cannon.up, direction) * Mathf.Sign(cannon.up.x * direction.y - cannon.up.y * direction.x);
            Input.mousePosition = new Vector3(angle > 0 ? Screen.width * 0.25f : Screen.width * 0.75f, Screen.height * 0.25f);
            Input.SetMouseButton(0, Mathf.Abs(angle) > 5);
        }

        [Fact]
        public void PM_TheCannonSendsAnEnemysShotBackToItAndTheHoleShrinksWithEachEnemyItSwallows()
        {
            PM_GameManager manager;
            // A draw in which no later shot reaches the ship before the clock ends.
            var game = Play("PM", elements => { var built = PooledScenesIII.PM(elements); UnityEngine.Random.InitState(2); return built; }, out manager);
            var cannon = GameObject.Find("dzialko").transform;
            PM_Bullet shot = null;
            Assert.True(Host.RunUntil(() => (shot = GameObject.FindObjectOfType<PM_Bullet>()) != null, 600));
            Assert.True(Host.RunUntil(() =>
            {
                if (shot) Aim(cannon, shot.transform.position - cannon.position);
                return game.GetScore() > 0;
            }, 300));
            Input.SetMouseButton(0, false);
            Assert.Equal(70, game.GetScore()); // the enemy it came from

            var summary = MinigameScene.RunToSummary();
            Assert.Equal(0, summary.score % 70); // later shots that the cannon sends back score the same
            Assert.Equal(0f, game.RemainingTime);
            Assert.True(GameObject.Find("scope").transform.localScale.x < 1); // it shrinks with each enemy it swallows
            Assert.Empty(Host.Errors);
        }
            /// <summary>One finger's touch, a frame for each phase: down at from, moving to to, up there.</summary>
        static void Swipe(Vector2 from, Vector2 to)
        {
            foreach (var touch in new[] { Finger(from, TouchPhase.Began), Finger(to, TouchPhase.Moved), Finger(to, TouchPhase.Ended) })
            {
                Input.SetTouches(touch);
                Host.Frame();
            }
            Input.SetTouches();
        }

        [Fact]
        public void RUN_TheVikingSwipesOntoTheRuneForItsPointsAndARavenEndsTheRun()
        {
            RUN_GameController controller;
            var game = Play("RUN", PooledScenesIII.RUN, out controller);
            var centre = new Vector2(Screen.width / 2, Screen.height / 2);
            Swipe(centre, centre); // the tap that starts the game
            Assert.True(game.isGameStarted);
            Host.Frames(110); // the rune's worth falls to 50 in 2 s
            Swipe(centre, centre + new Vector2(60, 0));
            Assert.Equal(1, controller.viking.currentPositionId);
            Assert.True(Host.RunUntil(() => game.GetScore() > 0, 30)); // it reaches the rune
            Assert.Equal(50, game.GetScore());
            Assert.NotEqual(controller.viking.targetPos, controller.rune.transform.position); // the rune moves on

            var summary = MinigameScene.RunToSummary();
            Assert.Equal(50, summary.score);
            Assert.Equal("raven(Clone)", controller.viking.transform.parent.name);
            Assert.Empty(Host.Errors);
        }

        [Fact]
        public void PM_AShipThatTheHoleSwallowedIsSwallowedAgainWhenThePoolHandsItOutAgain()
        {
            PM_GameManager manager;
            Play("PM", elements =>
            {
                var built = PooledScenesIII.PM(elements);
                built.enemyToSpawn.singlePoolSize = 1; // its first ship comes back each time the hole swallows it
                return built;
            }, out manager);
            var hole = GameObject.Find("scope").transform;
            PM_Enemy ship = null;
            for (int pullIn = 0; pullIn < 2; pullIn++)
            {
                var pooled = ship;
                Assert.True(Host.RunUntil(() => (ship = Array.Find(GameObject.FindObjectsOfType<PM_Enemy>(), e => e.name != "enemy" && !e.stopScope && (pooled == null || e == pooled))) != null, 300));
                Host.Frames(2); // placed at the screen's edge
                ship.transform.position = hole.position; // it has flown into the hole
                Assert.True(Host.RunUntil(() => ship.transform.Find("sparks") == null, 5)); // they play beside the shrinking ship
                // They come back under it in the step that returns it to the pool (which may hand it out at once).
                Assert.True(Host.RunUntil(() => ship.transform.Find("sparks") != null, 300));
                Assert.False(ship.transform.Find("sparks").GetComponent<SpriteRenderer>().enabled);
            }
            Assert.Empty(Host.Errors);
        }

        [Fact]
        public void PM_AShipInTheHoleWhenTheGameRestartsIsSwallowedAgainWhenThePoolHandsItOutAgain()
        {
            PM_GameManager manager;
            var game = Play("PM", elements =>
            {
                var built = PooledScenesIII.PM(elements);
                built.enemyToSpawn.singlePoolSize = 1; // its first ship comes back after the restart
                return built;
            }, out manager);
            var hole = GameObject.Find("scope").transform;
            PM_Enemy ship = null;
            Assert.True(Host.RunUntil(() => (ship = Array.Find(GameObject.FindObjectsOfType<PM_Enemy>(), e => e.name != "enemy" && !e.stopScope)) != null, 300));
            Host.Frames(2); // placed at the screen's edge
            ship.transform.position = hole.position; // it has flown into the hole
            Assert.True(Host.RunUntil(() => ship.transform.Find("sparks") == null, 5)); // they play beside the shrinking ship
            game.RestartGame(); // the pause menu's retry, while the hole still pulls it in
            Assert.True(Host.RunUntil(() => ship.gameObject.activeSelf && !ship.stopScope, 600)); // handed out again
            Host.Frames(2);
            ship.transform.position = hole.position;
            Assert.True(Host.RunUntil(() => ship.transform.Find("sparks") == null, 5));
            Assert.True(Host.RunUntil(() => ship.transform.Find("sparks") != null, 300)); // back under it, hidden
            Assert.False(ship.transform.Find("sparks").GetComponent<SpriteRenderer>().enabled);
            Assert.Empty(Host.Errors);
        }

            static Vector2 OnScreen(Vector3 world) { return Camera.main.WorldToScreenPoint(world); }

        [Fact]
        public void SAV_ABridgeDraggedUnderTheElephantCarriesItOverTheCanyonUntilAGapEndsTheRun()
        {
            SAV_GameController game;
            var minigame = Play("SAV", PooledScenesIII.SAV, out game);
            var elephant = game.elephant;
            Input.SetTouches(Finger(new Vector2(Screen.width / 2, Screen.height / 2), TouchPhase.Began));
            Host.Frame();
            Input.SetTouches();
            Assert.True(minigame.isGameStarted);
            int start = Time.frameCount;
            var canyon = game.canyons.currentCanyons[0].transform;
            var bridge = game.canyons.currentBridges[0].transform;
            Assert.True(Host.RunUntil(() => canyon.position.y < 0, 300));
            Input.SetTouches(Finger(OnScreen(bridge.position + Vector3.down * 40), TouchPhase.Began)); // on the bridge, below the gap
            Host.Frame();
            Assert.True(Host.RunUntil(() =>
            {
                Input.SetTouches(Finger(OnScreen(new Vector3(elephant.transform.position.x, bridge.position.y)), TouchPhase.Moved));
                return elephant.safe;
            }, 200));
            Input.SetTouches();
            Assert.True(Host.RunUntil(() => canyon.position.y < -800, 100));
            Assert.False(elephant.dead); // over the gap on the bridge

            // A spawner that scrolls off with a creature still crossing and is handed out again keeps
            // none of them: each creature it holds walks on from the edge.
            var spawners = game.spawners.GetComponentsInChildren<SAV_EnemySpawner>(true);
            var wasActive = Array.ConvertAll(spawners, s => s.gameObject.activeSelf);
            int handedOutAgain = 0;
            Assert.True(Host.RunUntil(() =>
            {
                for (int i = 0; i < spawners.Length; i++)
                {
                    if (spawners[i].gameObject.activeSelf && !wasActive[i])
                    {
                        handedOutAgain++;
                        Assert.All(spawners[i].currentEnemies, c => Assert.True(c.activeSelf && Math.Abs(c.transform.position.x) >= 600));
                    }
                    wasActive[i] = spawners[i].gameObject.activeSelf;
                }
                return elephant.dead;
            }, 3000));
            Assert.True(handedOutAgain > 0);
            int steps = Time.frameCount - start;
            var summary = MinigameScene.RunToSummary();
            Assert.Equal(steps + 1, summary.score); // a point each 0.02 s step of the run, up to the one after the fall
            Assert.Empty(Host.Errors);
        }
            /// <summary>The press (the scene's pointer-down and pointer-up on the screen call the bridge's
        /// MouseIsDown and MouseIsUp) that grows the bridge, 43 units a segment, as far as the span.</summary>
        static void BuildBridge(SH_GameController game, float span)
        {
            var bridge = game.bridgeController;
            bridge.MouseIsDown();
            Assert.True(Host.RunUntil(() => 43 * (bridge.bridge.Count - 1) >= span - 21.5f, 200));
            bridge.MouseIsUp();
        }

        [Fact]
        public void SH_ABridgeLandingInThePlatformsMiddleIsPerfectAndOneFallingShortEndsTheGame()
        {
            SH_GameController game;
            var minigame = Play("SH", PooledScenesIII.SH, out game);
            var target = game.platforms.currentPlatforms[1];
            BuildBridge(game, target.transform.position.x - game.bridgeController.bridgeObject.transform.position.x); // to its middle
            Assert.True(Host.RunUntil(() => minigame.GetScore() > 0, 50));
            Assert.Equal(75 + 45, minigame.GetScore()); // safe, and perfect
            Assert.True(Host.RunUntil(() => game.platforms.currentPlatforms[0] == target && !game.platformsMoving, 300)); // walked over, and the platforms moved on
            Assert.Equal(-255f, game.transform.position.x, 1);

            BuildBridge(game, 43); // into the gap
            var summary = MinigameScene.RunToSummary(500);
            Assert.Equal(120, summary.score);
            Assert.Empty(Host.Errors);
        }
    }
}
