using System;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The minigames whose controller or a piece of it the first commit lacked: each one
    /// played from the map's pre-game popup to its summary.</summary>
    public class MissingClassMinigamesTests : IDisposable
    {
        public MissingClassMinigamesTests() { GameHost.FreshInstall(); }

        public void Dispose() { GameHost.Restart(); }

        static Minigame Current { get { return MinigameScene.Current; } }

        static void Hold(float x, float y) { Input.mousePosition = new Vector3(x, y, 0); Input.SetMouseButton(0, true); }

        static void Release() { Input.SetMouseButton(0, false); }

        [Fact]
        public void UmanTheJellyfishSwimsAndTurnsScoresACollectAndDiesOnAnObstacle()
        {
            var game = MinigameScene.Play("UMAN", MissingClassScenes.Uman);
            var uman = UnityEngine.Object.FindObjectOfType<UMAN_GameController>();
            var fish = uman.jellyfish;
            Assert.True(game.isRunning);
            Assert.True(uman.currentObstacles.Count >= 29);

            Hold(Screen.width * 0.25f, Screen.height / 2f); // the left half turns it left
            Host.Frames(25);
            Release();
            Host.Frame();
            Assert.True(fish.moving && !fish.left);
            Assert.True(fish.transform.position.y > 0 && fish.transform.position.x < 0);
            Assert.Equal(fish.transform.position.y, Camera.main.transform.position.y, 3);

            var collect = uman.currentCollects[0];
            fish.SendMessage("OnTriggerEnter2D", collect.GetComponent<Collider2D>());
            Assert.Equal(10, game.GetScore());
            Assert.False(collect.gameObject.activeSelf);
            Assert.DoesNotContain(collect, uman.currentCollects);

            fish.SendMessage("OnTriggerEnter2D", uman.currentObstacles[0].GetComponent<Collider2D>());
            Assert.True(fish.dead);
            var summary = MinigameScene.RunToSummary();
            Assert.Equal(10, summary.score);
            Assert.Empty(Host.Errors);
        }

        static void Touch(float x, float y, TouchPhase phase)
        {
            Input.SetTouches(new Touch { fingerId = 0, position = new Vector2(x, y), phase = phase });
            Host.Frame();
            Input.SetTouches();
        }

        [Fact]
        public void EasTheBunnyRunsJumpsCollectsAnEggBouncesOffTheMushroomAndFalls()
        {
            var game = MinigameScene.Play("EAS", MissingClassScenes.Eas);
            var spawner = UnityEngine.Object.FindObjectOfType<EAS_PlatformSpawner>();
            var bunny = spawner.bunny;
            Assert.False(game.isGameStarted);
            Assert.InRange(spawner.currentPlatforms.Count, 7, 9); // the long one, 5 to 7 more and the mushroom's
            Touch(300, 300, TouchPhase.Began);
            Assert.True(game.isGameStarted && bunny.moving);
            Host.Frames(10);
            Assert.True(bunny.grounded);
            Assert.InRange(bunny.transform.position.x, -200 + 10 * 10 * 0.02f * 60 - 1, -200 + 11 * 10 * 0.02f * 60 + 1);

            Touch(300, 300, TouchPhase.Began);
            Assert.True(bunny.jumping);
            Assert.Equal(2200f, bunny.Rigid.velocity.y);

            var egg = spawner.currentEggs[0];
            bunny.SendMessage("OnTriggerEnter2D", egg.GetComponent<Collider2D>());
            Assert.Equal(25, game.GetScore());
            Assert.False(egg.activeSelf);

            var top = spawner.currentPlatforms.Max(p => p.transform.position.y);
            bunny.SendMessage("OnTriggerEnter2D", spawner.currentMushrooms[0].GetComponent<Collider2D>());
            Assert.True(bunny.speed < 0 && !spawner.right);
            Assert.Equal(2, spawner.currentLevel);
            Assert.True(spawner.currentPlatforms.Max(p => p.transform.position.y) >= top + 1200 - 100);

            bunny.transform.position = new Vector3(bunny.transform.position.x, spawner.minY - 900, 0);
            var summary = MinigameScene.RunToSummary();
            Assert.Equal(25, summary.score);
            Assert.Empty(Host.Errors);
        }

        /// <summary>A tap on the screen point over a world position.</summary>
        static void TapAt(Vector3 world)
        {
            Input.mousePosition = Camera.main.WorldToScreenPoint(world);
            MinigameScene.Tap();
        }

        [Fact]
        public void RsTheSequenceIsShownAndRepeatedTapByTapUntilTheClockEnds()
        {
            var game = MinigameScene.Play("RS", MissingClassScenes.Rs);
            var rs = UnityEngine.Object.FindObjectOfType<RS_GameManager>();
            Assert.Equal(3, rs.stars.Count);
            Assert.True(rs.showStars);
            // Five seconds' wait, then a star every 0.35 s; the last one hands over the taps.
            Assert.True(Host.RunUntil(() => rs.waitForTap, 400));
            Assert.False(rs.showStars);
            Assert.Equal(3, rs.pointers.Count);
            Assert.All(rs.stars, s => Assert.True(s.GetComponent<RS_Star>().showMe));

            var stars = rs.stars.ToArray();
            foreach (var star in stars) TapAt(star.transform.position);
            // 18 stars share 5000 less the six constellations' 150: 228 a star.
            Assert.Equal(3 * 228 + 150, game.GetScore());
            Assert.True(Host.RunUntil(() => rs.stars.Count == 3 && rs.stars[0] != stars[0] && rs.stars[0].activeSelf, 300));
            Assert.True(Host.RunUntil(() => rs.waitForTap && !rs.showStars, 400));

            TapAt(rs.stars[1].transform.position); // out of order: a chance and 10 points a star lost
            Assert.Equal(3 * 228 + 150, game.GetScore());
            Assert.Equal(Color.red, rs.stars[1].GetComponent<SpriteRenderer>().color);
            Assert.Equal(Color.white, rs.fail1.GetComponent<SpriteRenderer>().color);
            Assert.True(Host.RunUntil(() => rs.waitForTap && !rs.showStars, 400)); // shown again
            TapAt(rs.stars[0].transform.position);
            Assert.Equal(3 * 228 + 150 + 218, game.GetScore());

            var summary = MinigameScene.RunToSummary();
            Assert.Equal(0f, game.RemainingTime);
            Assert.Equal(3 * 228 + 150 + 218, summary.score);
            Assert.Empty(Host.Errors);
        }

        /// <summary>A drag on the screen from over one world position to over another.</summary>
        static void Drag(Vector3 from, Vector3 to)
        {
            Input.mousePosition = Camera.main.WorldToScreenPoint(from);
            Input.SetMouseButton(0, true);
            Host.Frame();
            Input.mousePosition = Camera.main.WorldToScreenPoint(to);
            Host.Frames(2);
            Input.SetMouseButton(0, false);
            Host.Frame();
        }

        [Fact]
        public void EggShapesDraggedOntoTheBoardFillAndClearARowUntilTheNextFitsNowhere()
        {
            var game = MinigameScene.Play("EGG", MissingClassScenes.Egg);
            var egg = UnityEngine.Object.FindObjectOfType<EGG_GameController>();
            var fields = egg.fields;
            Assert.Equal(1, fields[0].right);
            Assert.Equal(4, fields[0].upRight);
            Vector3 spawn = egg.spawnPoint.position;

            Drag(spawn, new Vector3(450, 0)); // the right block would be off the board: back it goes
            Assert.Equal(0, game.GetScore());
            Drag(spawn, new Vector3(5, 10));
            Assert.True(fields[0].occupied && fields[1].occupied);
            Assert.Equal(20, game.GetScore());
            Drag(spawn, new Vector3(300, 0)); // the row is full and clears
            Assert.Equal(140, game.GetScore());
            Assert.True(fields.Take(4).All(f => !f.occupied));
            Assert.Empty(egg.currentBlocks);

            Drag(spawn, fields[4].transform.position);
            Assert.True(game.isRunning);
            Drag(spawn, fields[1].transform.position); // no two free fields side by side: no pair fits
            Assert.False(game.isRunning);
            var summary = MinigameScene.RunToSummary();
            Assert.Equal(180, summary.score);
            Assert.Empty(Host.Errors);
        }

        [Fact]
        public void HcTheTongueCatchesATappedFlyAndAnAttackCostsTime()
        {
            var game = MinigameScene.Play("HC", MissingClassScenes.Hc);
            var area = UnityEngine.Object.FindObjectOfType<HC_ClickArea>();
            Func<HC_Enemy[]> flies = () => UnityEngine.Object.FindObjectsOfType<HC_Enemy>().Where(e => e.gameObject.activeInHierarchy).ToArray();
            Assert.True(Host.RunUntil(() => flies().Length == 1, 150)); // the first fly comes after two seconds
            var fly = flies()[0];
            Host.Frames(20);
            Assert.True(fly.transform.position.x < Camera.main.transform.position.x + 540 * Camera.main.aspect);

            Input.mousePosition = Camera.main.WorldToScreenPoint(fly.transform.position);
            area.SendMessage("OnMouseDown");
            Assert.True(Host.RunUntil(() => fly == null, 200)); // out, back with the fly, and it is gone
            Assert.Equal(10, game.GetScore());

            Assert.True(Host.RunUntil(() => flies().Length == 1, 300));
            float time = game.RemainingTime;
            flies()[0].SendMessage("OnAttackEnd"); // the end of its attack clip
            Assert.InRange(game.RemainingTime, time - 5.03f, time - 4.97f);

            var summary = MinigameScene.RunToSummary();
            Assert.Equal(10, summary.score);
            Assert.Empty(Host.Errors);
        }
    }
}
