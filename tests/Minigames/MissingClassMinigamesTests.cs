/*
 * Plays a set of minigames end to end through a test host, from the pre-game popup to the summary,
 * one xUnit test per scenario. Each test starts a minigame with MinigameScene.Play and finds its
 * controller with FindObjectOfType. It then feeds simulated input (a held mouse button,
 * single-frame touches, taps, drags) or sends collision, trigger and animation-event messages
 * straight to the objects instead of waiting for physics. Time moves only through Host.Frame,
 * Host.Frames and Host.RunUntil. Every test checks score and state along the way, plays out the
 * rest with RunToSummary, compares the summary score, and asserts that Host.Errors stayed empty.
 */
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
        /// <summary>
        /// xUnit builds a new instance for every test, so each test starts from a fresh install and
        /// sees no scores or settings left by another.
        /// </summary>
        public MissingClassMinigamesTests() { GameHost.FreshInstall(); }

        /// <summary>
        /// Runs after every test, even a failing one, and restarts the host so the next test's
        /// fresh install begins from a clean process state.
        /// </summary>
        public void Dispose() { GameHost.Restart(); }

        /// <summary>
        /// Puts the pointer at a screen point and presses button 0 without advancing a frame; the
        /// button stays down until Release, so the caller decides how many frames the hold lasts.
        /// </summary>
        static void Hold(float x, float y) { Input.mousePosition = new Vector3(x, y, 0); Input.SetMouseButton(0, true); }

        /// <summary>
        /// Only lifts the button; the controller sees the release on the next frame the caller
        /// runs.
        /// </summary>
        static void Release() { Input.SetMouseButton(0, false); }

        [Fact]
        public void UmanTheJellyfishSwimsAndTurnsScoresACollectAndDiesOnAnObstacle()
        {
            // Play opens the minigame by its code in the given scene and returns the shared game
            // object whose isRunning, GetScore and RemainingTime the assertions read.
            var game = MinigameScene.Play("UMAN", MissingClassScenes.Uman);
            var uman = UnityEngine.Object.FindObjectOfType<UMAN_GameController>();
            var fish = uman.jellyfish;
            Assert.True(game.isRunning);
            // At least 29 obstacles are already spawned when play starts, so currentObstacles[0]
            // further down exists.
            Assert.True(uman.currentObstacles.Count >= 29);

            Hold(Screen.width * 0.25f, Screen.height / 2f); // the left half turns it left
            // The button is held for 25 frames, long enough for the jellyfish to leave its start
            // point before the release.
            Host.Frames(25);
            Release();
            // One more frame lets the controller read the release before the state is checked.
            Host.Frame();
            // After the hold the jellyfish is still moving with left false, and it has ended up
            // above and left of the origin.
            Assert.True(fish.moving && !fish.left);
            Assert.True(fish.transform.position.y > 0 && fish.transform.position.x < 0);
            // The camera tracks the jellyfish's height to three decimal places, so the follow
            // happens every frame.
            Assert.Equal(fish.transform.position.y, Camera.main.transform.position.y, 3);

            var collect = uman.currentCollects[0];
            // The trigger handler is called directly with the collect's collider; one collect is
            // worth 10 and is both hidden and removed from currentCollects.
            fish.SendMessage("OnTriggerEnter2D", collect.GetComponent<Collider2D>());
            Assert.Equal(10, game.GetScore());
            Assert.False(collect.gameObject.activeSelf);
            Assert.DoesNotContain(collect, uman.currentCollects);

            // Touching any obstacle sets dead; the summary then shows the 10 points, because
            // nothing else scored.
            fish.SendMessage("OnTriggerEnter2D", uman.currentObstacles[0].GetComponent<Collider2D>());
            Assert.True(fish.dead);
            var summary = MinigameScene.RunToSummary();
            Assert.Equal(10, summary.score);
            Assert.Empty(Host.Errors);
        }

        /// <summary>
        /// The touch exists for exactly one frame and is then cleared, so a Began touch is read
        /// once and cannot repeat on later frames.
        /// </summary>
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
            // The first tap both starts the game and sets the bunny moving.
            Touch(300, 300, TouchPhase.Began);
            Assert.True(game.isGameStarted && bunny.moving);
            Host.Frames(10);
            // Ten frames are enough for the bunny to be standing on the long start platform.
            Assert.True(bunny.grounded);
            // Starting at x -200, the bunny moves 10 × 0.02 × 60 = 12 units a frame; the touch
            // frame may or may not count, so x lies between -80 and -68, widened by 1 on each
            // side.
            Assert.InRange(bunny.transform.position.x, -200 + 10 * 10 * 0.02f * 60 - 1, -200 + 11 * 10 * 0.02f * 60 + 1);

            // A tap while grounded jumps, setting the vertical velocity to exactly 2200.
            Touch(300, 300, TouchPhase.Began);
            Assert.True(bunny.jumping);
            Assert.Equal(2200f, bunny.Rigid.velocity.y);

            var egg = spawner.currentEggs[0];
            // An egg is worth 25 and is deactivated rather than destroyed.
            bunny.SendMessage("OnTriggerEnter2D", egg.GetComponent<Collider2D>());
            Assert.Equal(25, game.GetScore());
            Assert.False(egg.activeSelf);

            // The highest platform is recorded before the mushroom so it can be compared with the
            // platforms spawned after the bounce.
            var top = spawner.currentPlatforms.Max(p => p.transform.position.y);
            bunny.SendMessage("OnTriggerEnter2D", spawner.currentMushrooms[0].GetComponent<Collider2D>());
            // The mushroom reverses the run (negative speed, right false) and moves to level 2,
            // spawning platforms at least 1100 above the old top (1200 less 100 of slack).
            Assert.True(bunny.speed < 0 && !spawner.right);
            Assert.Equal(2, spawner.currentLevel);
            Assert.True(spawner.currentPlatforms.Max(p => p.transform.position.y) >= top + 1200 - 100);

            // Putting the bunny 900 below minY counts as a fall, so the run ends with the egg's 25
            // as the only score.
            bunny.transform.position = new Vector3(bunny.transform.position.x, spawner.minY - 900, 0);
            var summary = MinigameScene.RunToSummary();
            Assert.Equal(25, summary.score);
            Assert.Empty(Host.Errors);
        }

        /// <summary>A tap on the screen point over a world position.</summary>
        static void TapAt(Vector3 world)
        {
            // Converts the world position to screen pixels through the main camera, and
            // MinigameScene.Tap then delivers a tap at that pointer position.
            Input.mousePosition = Camera.main.WorldToScreenPoint(world);
            MinigameScene.Tap();
        }

        [Fact]
        public void RsTheSequenceIsShownAndRepeatedTapByTapUntilTheClockEnds()
        {
            var game = MinigameScene.Play("RS", MissingClassScenes.Rs);
            var rs = UnityEngine.Object.FindObjectOfType<RS_GameManager>();
            // A round starts with three stars, shown to the player before any tap is accepted.
            Assert.Equal(3, rs.stars.Count);
            Assert.True(rs.showStars);
            // Five seconds' wait, then a star every 0.35 s; the last one hands over the taps.
            Assert.True(Host.RunUntil(() => rs.waitForTap, 400));
            Assert.False(rs.showStars);
            // Once the showing ends there is one pointer for each star.
            Assert.Equal(3, rs.pointers.Count);
            Assert.All(rs.stars, s => Assert.True(s.GetComponent<RS_Star>().showMe));

            // The stars are copied because rs.stars is refilled with new objects for the next
            // round, as the following wait checks.
            var stars = rs.stars.ToArray();
            foreach (var star in stars) TapAt(star.transform.position);
            // 18 stars share 5000 less the six constellations' 150: 228 a star.
            Assert.Equal(3 * 228 + 150, game.GetScore());
            // Waits up to 300 frames for a new, active set of three stars that differ from the old
            // ones.
            Assert.True(Host.RunUntil(() => rs.stars.Count == 3 && rs.stars[0] != stars[0] && rs.stars[0].activeSelf, 300));
            Assert.True(Host.RunUntil(() => rs.waitForTap && !rs.showStars, 400));

            TapAt(rs.stars[1].transform.position); // out of order: a chance and 10 points a star lost
            Assert.Equal(3 * 228 + 150, game.GetScore());
            // The wrongly tapped star turns red and the first chance marker turns white.
            Assert.Equal(Color.red, rs.stars[1].GetComponent<SpriteRenderer>().color);
            Assert.Equal(Color.white, rs.fail1.GetComponent<SpriteRenderer>().color);
            Assert.True(Host.RunUntil(() => rs.waitForTap && !rs.showStars, 400)); // shown again
            TapAt(rs.stars[0].transform.position);
            // After the mistake the star is worth 228 − 10 = 218, so the score goes from 834 to
            // 1052.
            Assert.Equal(3 * 228 + 150 + 218, game.GetScore());

            var summary = MinigameScene.RunToSummary();
            // The game ends when its clock runs down, not through a miss limit, so RemainingTime
            // is exactly zero.
            Assert.Equal(0f, game.RemainingTime);
            Assert.Equal(3 * 228 + 150 + 218, summary.score);
            Assert.Empty(Host.Errors);
        }

        /// <summary>A drag on the screen from over one world position to over another.</summary>
        static void Drag(Vector3 from, Vector3 to)
        {
            // Presses at the start point for one frame, moves for two frames while still pressed,
            // then releases and runs one frame so the drop is handled; fewer frames could drop the
            // shape before the drag is read.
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
            // Fields store their neighbours as indices: field 0 has field 1 to its right and field
            // 4 up and to its right.
            Assert.Equal(1, fields[0].right);
            Assert.Equal(4, fields[0].upRight);
            // Every new shape appears at this spawn point, so each drag starts there.
            Vector3 spawn = egg.spawnPoint.position;

            Drag(spawn, new Vector3(450, 0)); // the right block would be off the board: back it goes
            Assert.Equal(0, game.GetScore());
            // A drop at (5, 10) fills field 0 and its right neighbour with the pair and scores 20.
            Drag(spawn, new Vector3(5, 10));
            Assert.True(fields[0].occupied && fields[1].occupied);
            Assert.Equal(20, game.GetScore());
            Drag(spawn, new Vector3(300, 0)); // the row is full and clears
            // Filling the row makes the score jump from 20 to 140.
            Assert.Equal(140, game.GetScore());
            // The cleared row frees fields 0 to 3 and leaves no placed blocks in currentBlocks.
            Assert.True(fields.Take(4).All(f => !f.occupied));
            Assert.Empty(egg.currentBlocks);

            Drag(spawn, fields[4].transform.position);
            // After this drop some pair can still fit, so the game runs on.
            Assert.True(game.isRunning);
            Drag(spawn, fields[1].transform.position); // no two free fields side by side: no pair fits
            Assert.False(game.isRunning);
            var summary = MinigameScene.RunToSummary();
            // 140 plus 20 for each of the last two drops gives 180.
            Assert.Equal(180, summary.score);
            Assert.Empty(Host.Errors);
        }

        [Fact]
        public void HcTheTongueCatchesATappedFlyAndAnAttackCostsTime()
        {
            var game = MinigameScene.Play("HC", MissingClassScenes.Hc);
            var area = UnityEngine.Object.FindObjectOfType<HC_ClickArea>();
            // Re-queried on each call, because flies are created and destroyed during play;
            // inactive ones are left out.
            Func<HC_Enemy[]> flies = () => UnityEngine.Object.FindObjectsOfType<HC_Enemy>().Where(e => e.gameObject.activeInHierarchy).ToArray();
            Assert.True(Host.RunUntil(() => flies().Length == 1, 150)); // the first fly comes after two seconds
            var fly = flies()[0];
            Host.Frames(20);
            // After 20 frames the fly is less than 540 × aspect to the right of the camera's
            // centre.
            Assert.True(fly.transform.position.x < Camera.main.transform.position.x + 540 * Camera.main.aspect);

            // The pointer is put over the fly before OnMouseDown is sent to the click area, which
            // reads the mouse position to aim the tongue.
            Input.mousePosition = Camera.main.WorldToScreenPoint(fly.transform.position);
            area.SendMessage("OnMouseDown");
            // A destroyed Unity object compares equal to null, so this waits until the caught fly
            // has been destroyed; a catch scores 10.
            Assert.True(Host.RunUntil(() => fly == null, 200)); // out, back with the fly, and it is gone
            Assert.Equal(10, game.GetScore());

            // The next fly gets up to 300 frames to appear.
            Assert.True(Host.RunUntil(() => flies().Length == 1, 300));
            float time = game.RemainingTime;
            flies()[0].SendMessage("OnAttackEnd"); // the end of its attack clip
            // The attack costs 5 seconds of the clock, with 0.03 either way for frame timing.
            Assert.InRange(game.RemainingTime, time - 5.03f, time - 4.97f);

            var summary = MinigameScene.RunToSummary();
            // Only the caught fly scored, so the summary is still 10.
            Assert.Equal(10, summary.score);
            Assert.Empty(Host.Errors);
        }

        [Fact]
        public void HcAFlyThatFliesByUntappedStopsItsBuzzWhenItGoes()
        {
            MinigameScene.Play("HC", MissingClassScenes.Hc);
            var manager = UnityEngine.Object.FindObjectOfType<HC_EnemyManager>();
            HC_Enemy fly = null;
            // The lambda stores the first active fly in the local, so the captured variable also
            // serves the later destroy check.
            Assert.True(Host.RunUntil(() => (fly = UnityEngine.Object.FindObjectsOfType<HC_Enemy>().FirstOrDefault(e => e.gameObject.activeInHierarchy)) != null, 150));
            // Single finds the one audio source on the manager whose clip is this fly's sound, and
            // throws if there are none or several.
            var buzz = manager.GetComponents<AudioSource>().Single(a => a.clip == fly.EnemySound);
            Assert.True(buzz.isPlaying);
            Assert.True(Host.RunUntil(() => fly == null, 1000)); // it crosses to x -200 and is deleted
            Assert.False(buzz.isPlaying); // the only fly is gone, so its loop stops
            Assert.Empty(Host.Errors);
        }

        [Fact]
        public void IcyTheFoxClimbsSteersCollectsMeatAndFallsOutOfView()
        {
            var game = MinigameScene.Play("ICY", MissingClassScenes.Icy);
            var icy = UnityEngine.Object.FindObjectOfType<ICY_GameController>();
            var fox = icy.fox;
            var body = fox.GetComponent<Rigidbody2D>();
            Assert.InRange(icy.currentPlatforms.Count(p => p.activeSelf), 4, 8); // four, some with a second beside
            // The first touch starts the game and jumps the fox at exactly 2000 upwards.
            Touch(100, 100, TouchPhase.Began);
            Assert.True(game.isGameStarted);
            Assert.Equal(2000f, body.velocity.y);

            // A point 10 pixels from the right edge steers right.
            var right = new Vector2(Screen.width - 10, 100);
            // Began for one frame and then Stationary for ten more: a held touch keeps the fox
            // moving right at 900 across.
            Touch(right.x, right.y, TouchPhase.Began);
            Input.SetTouches(new Touch { fingerId = 0, position = right, phase = TouchPhase.Stationary });
            Host.Frames(10);
            Input.SetTouches();
            Assert.True(icy.input.movingRight);
            Assert.Equal(900f, body.velocity.x, 1);

            // The fox rises as physics would move it, takes a meat on the way and climbs past the
            // height where everything is shifted down.
            fox.transform.position = new Vector3(0, 1000);
            Host.Frames(2);
            // Height scores one point per 20 units, so y 1000 gives 50.
            Assert.Equal(50, game.GetScore());
            // Meat is worth 10, taking the score to 60.
            fox.SendMessage("OnTriggerEnter2D", icy.currentMeats[0].GetComponent<Collider2D>());
            Host.Frame();
            Assert.Equal(60, game.GetScore());
            Host.Frames(100);
            float wall = icy.bg.transform.position.y;
            // Putting the fox at 32000 passes the shift height, and within one frame everything
            // moves down by 30000.
            fox.transform.position = new Vector3(0, 32000);
            Host.Frame();
            Assert.Equal(2000f, fox.transform.position.y);
            Assert.Equal(wall - 30000, icy.bg.transform.position.y); // the wall keeps its place on screen
            Host.Frame();
            // The score keeps the shifted distance: 2000 / 20 + 10 + 30000 / 20 = 100 + 10 + 1500
            // = 1610.
            Assert.Equal(2000 / 20 + 10 + 1500, game.GetScore());

            // 1200 below the camera is out of view, which ends the run with 1610.
            fox.transform.position = new Vector3(0, Camera.main.transform.position.y - 1200);
            var summary = MinigameScene.RunToSummary();
            Assert.Equal(1610, summary.score);
            Assert.Empty(Host.Errors);
        }

        [Fact]
        public void CdTheRoosterRunsToATouchANestCatchesAnEggAndFourBrokenEggsEndIt()
        {
            var game = MinigameScene.Play("CD", MissingClassScenes.Cd);
            var cd = UnityEngine.Object.FindObjectOfType<CD_GameManager>();
            // Unlike EAS and ICY, this game is started as soon as it is played.
            Assert.True(game.isGameStarted);

            // The world point x 300 is turned into screen pixels so the touch lands to the right
            // of the rooster.
            var right = Camera.main.WorldToScreenPoint(new Vector3(300, 0));
            Touch(right.x, right.y, TouchPhase.Began);
            Input.SetTouches(new Touch { fingerId = 0, position = right, phase = TouchPhase.Stationary });
            Host.Frames(10);
            Input.SetTouches();
            // Frames last 0.02 s, so 600 a second is 12 units a frame, and 8 or 9 running frames
            // of the 10 put x between 96 and 108, widened by 1.
            Assert.InRange(cd.cock.transform.position.x, 8 * 12f - 1, 9 * 12f + 1); // 600 a second once running

            Assert.True(Host.RunUntil(() => cd.eggs.Count == 1, 200)); // a hen lays after 2.2 s
            var egg = cd.eggs[0];
            // It falls as physics would move it, over the lower left nest.
            egg.transform.position = new Vector3(-400, -250);
            egg.GetComponent<Rigidbody2D>().velocity = new Vector2(0, -300);
            // Within one frame the egg lands in the nest: 100 points, and it leaves the eggs list
            // at once.
            Host.Frame();
            Assert.Equal(100, game.GetScore());
            Assert.Empty(cd.eggs);
            Host.Frames(100);
            // The caught egg is hidden only after some delay, within the next 100 frames.
            Assert.False(egg.activeSelf);

            // The floor collider is found by its object name so that a ground hit can be sent
            // without physics.
            var ground = GameObject.Find("ground").GetComponent<Collider2D>();
            for (int i = 0; i < 4; i++)
            {
                Assert.True(Host.RunUntil(() => cd.eggs.Count == 1, 200));
                Assert.True(game.isRunning);
                // An egg hitting the ground breaks; the fourth broken egg stops the game, and the
                // game still runs before each of these hits.
                cd.eggs[0].SendMessage("OnCollisionEnter2D", new Collision2D(ground));
            }
            Assert.False(game.isRunning);
            var summary = MinigameScene.RunToSummary();
            // Broken eggs cost no points, so only the caught egg's 100 remains.
            Assert.Equal(100, summary.score);
            Assert.Empty(Host.Errors);
        }

        [Fact]
        public void Bub2AShotAimedAtTheClusterBurstsThreeOfItsColourAndABallOutOfTheFieldEndsIt()
        {
            var game = MinigameScene.Play("BUB2", MissingClassScenes.Bub2);
            var bub = UnityEngine.Object.FindObjectOfType<BUB2_GameController>();
            // The ring is copied as ball components so the ones that get destroyed can still be
            // found and checked later.
            var cluster = bub.currentBalls.Select(b => b.GetComponent<BUB2_Ball>()).ToList();
            Assert.Equal(6, cluster.Count); // a ring around the centre
            // The first touch starts the game, and the next frame loads a ball ready to shoot.
            Touch(300, 300, TouchPhase.Began);
            Assert.True(game.isGameStarted);
            Host.Frame();
            var shot = bub.currentBall;
            Assert.True(shot.readyToShoot);

            // Aimed straight up (a touch below the bug, in the middle), released: shot.
            var below = Camera.main.WorldToScreenPoint(new Vector3(0, -800));
            // Began then Ended, each lasting one frame: aiming and releasing, which fires at once.
            Touch(below.x, below.y, TouchPhase.Began);
            Touch(below.x, below.y, TouchPhase.Ended);
            Assert.Same(shot, bub.movingBall);
            // Aiming straight up gives velocity (0, shootForce).
            Assert.Equal(new Vector2(0, bub.shootForce), shot.Rigid.velocity);
            Host.Frame();
            Assert.NotNull(bub.currentBall); // the next one is loaded meanwhile
            Assert.False(bub.currentBall.readyToShoot);

            // One colour for the shot and the two balls of the ring at its landing place (right
            // and upper right of the centre), the other for the rest.
            Func<int, int, BUB2_Ball> at = (x, y) => cluster.Single(b => b.x == x && b.y == y);
            // Colours are set by hand so exactly three balls share id 0: the shot and two touching
            // ring balls.
            foreach (var b in cluster) b.id = 1;
            at(1, 0).id = at(0, 1).id = shot.id = 0;
            // The landing slot is local (120, 69.28) from the centre ball, that is 80 units along
            // a 60° hex direction, turned into world space.
            var slot = bub.centerBall.transform.TransformPoint(new Vector3(1.5f * 80, 0.866f * 80));
            shot.transform.position = slot + new Vector3(5, -5); // where it flew, as physics would move it
            shot.SendMessage("OnCollisionEnter2D", new Collision2D(at(0, 1).GetComponent<Collider2D>()));
            // On contact the shot snaps to the exact slot in the cluster's local space, whatever
            // the 5-unit offset.
            Assert.Equal(new Vector3(1.5f * 80, 0.866f * 80), shot.transform.localPosition);
            Assert.True(shot.destroyed && at(1, 0).destroyed && at(0, 1).destroyed);
            Host.Frames(40);
            // The three burst balls give 30 once their removal has run within 40 frames, leaving
            // four balls in currentBalls.
            Assert.Equal(30, game.GetScore());
            Assert.Equal(4, bub.currentBalls.Count);
            Assert.False(at(1, 0).gameObject.activeSelf);
            // The ball loaded during the flight becomes ready only after the burst.
            Assert.True(bub.currentBall.readyToShoot);

            at(-1, 0).transform.position = new Vector3(-500, 200); // the spinning cluster hits the side
            var summary = MinigameScene.RunToSummary();
            // Leaving the field ends the game without cost, so the summary keeps 30.
            Assert.Equal(30, summary.score);
            Assert.Empty(Host.Errors);
        }

        [Fact]
        public void ArkTheDraggedPaddleLaunchesTheBallBlocksBreakByTheirColourAndThreeLostBallsEndIt()
        {
            var game = MinigameScene.Play("ARK", MissingClassScenes.Ark);
            var ark = UnityEngine.Object.FindObjectOfType<ARK_GameController>();
            var ball = ark.balls[0];
            var blocks = ark.currentBlocks.ToArray();
            // The three blocks start with 3, 2 and 1 lives, in the order red, orange, magenta used
            // below.
            Assert.Equal(new[] { 3, 2, 1 }, blocks.Select(b => b.lifes));

            // The player holds the paddle and drags it right; the waiting ball goes with it.
            ark.input.SendMessage("OnMouseDown");
            var target = Camera.main.WorldToScreenPoint(new Vector3(200, -500));
            Input.SetTouches(new Touch { fingerId = 0, position = target, phase = TouchPhase.Moved });
            // Each OnMouseDrag reads the moved touch and moves the paddle toward x 200; 40 rounds
            // bring it to between 190 and 200.
            for (int i = 0; i < 40; i++) { ark.input.SendMessage("OnMouseDrag"); Host.Frame(); }
            Input.SetTouches();
            Assert.InRange(ark.currentPlatform.transform.position.x, 190f, 200f);
            // The waiting ball keeps the paddle's x to one decimal place.
            Assert.Equal(ark.currentPlatform.transform.position.x, ball.transform.position.x, 1);
            // Releasing the paddle launches the waiting ball straight up at speed.
            ark.input.SendMessage("OnMouseUp");
            Assert.True(ball.moving);
            Assert.Equal(new Vector2(0, ark.speed), ball.GetComponent<Rigidbody2D>().velocity);

            // It flies as physics would move it and hits the orange block twice, then the magneta one.
            ball.SendMessage("OnCollisionEnter2D", new Collision2D(blocks[1].GetComponent<Collider2D>()));
            // A hit takes one life and gives no points until the block breaks.
            Assert.Equal(1, blocks[1].lifes);
            Assert.Equal(0, game.GetScore());
            ball.SendMessage("OnCollisionEnter2D", new Collision2D(blocks[1].GetComponent<Collider2D>()));
            ball.SendMessage("OnCollisionEnter2D", new Collision2D(blocks[2].GetComponent<Collider2D>()));
            // Breaking the orange block and then the magenta one gives 30 in total.
            Assert.Equal(2 * 10 + 10, game.GetScore());
            Host.Frame();
            // Broken blocks leave currentBlocks after a frame, while their objects stay active
            // until their destroy clip ends.
            Assert.Equal(new[] { blocks[0] }, ark.currentBlocks);
            blocks[1].SendMessage("DestroyEnd"); // the end of its destroy clip
            Assert.False(blocks[1].gameObject.activeSelf);

            // Falling into the bottom trigger loses the ball.
            var below = GameObject.Find("bottom").GetComponent<Collider2D>();
            ball.SendMessage("OnTriggerEnter2D", below);
            // The first loss hides the first extra-life marker.
            Assert.False(ark.extraLife1.activeSelf);
            Host.Frame();
            // The same ball object is put back on the paddle, parented to it and not moving.
            Assert.Equal(new[] { ball }, ark.balls); // a new ball waits on the paddle
            Assert.False(ball.moving);
            Assert.Same(ark.currentPlatform.transform, ball.transform.parent);
            ball.SendMessage("OnTriggerEnter2D", below);
            Host.Frame();
            Assert.True(game.isRunning);
            // The third loss ends the game.
            ball.SendMessage("OnTriggerEnter2D", below);
            Assert.False(game.isRunning);
            var summary = MinigameScene.RunToSummary();
            // The block points from above are the whole score.
            Assert.Equal(30, summary.score);
            Assert.Empty(Host.Errors);
        }

        /// <summary>Shoots ARK's ball and breaks the orange block, with the draws that make it drop a
        /// superball.</summary>
        static ARK_GameController ArkDropASuperball(out ARK_Ball ball, out ARK_Block[] blocks)
        {
            // Shared by both superball tests: it launches without dragging, so the paddle stays
            // where it started.
            var ark = UnityEngine.Object.FindObjectOfType<ARK_GameController>();
            ball = ark.balls[0];
            blocks = ark.currentBlocks.ToArray();
            ark.input.SendMessage("OnMouseDown");
            ark.input.SendMessage("OnMouseUp");
            Host.Frame();
            UnityEngine.Random.InitState(92); // after two draws of the stars' glow, the orange block drops a superball
            // Two hits break the orange block; the frame after them lets the drop appear.
            ball.SendMessage("OnCollisionEnter2D", new Collision2D(blocks[1].GetComponent<Collider2D>()));
            ball.SendMessage("OnCollisionEnter2D", new Collision2D(blocks[1].GetComponent<Collider2D>()));
            Host.Frame();
            return ark;
        }

        [Fact]
        public void ArkABrokenBlockDropsASuperballThatThePaddleCatchesTillItsTimerEndsIt()
        {
            var game = MinigameScene.Play("ARK", MissingClassScenes.Ark);
            ARK_Ball ball;
            ARK_Block[] blocks;
            var ark = ArkDropASuperball(out ball, out blocks);
            // Exactly one boost falls, and its object is named superball.
            var drop = Assert.Single(ark.currentBoosts);
            Assert.Equal("superball", drop.name);
            Host.Frames(140); // it falls onto the paddle below
            Assert.Empty(ark.currentBoosts);
            // Catching it makes the ball super, switches its sprite and starts one timer.
            Assert.True(ball.super && ark.superBalls);
            Assert.Same(ark.superBall, ball.GetComponent<SpriteRenderer>().sprite);
            var timer = Assert.Single(ark.timers);
            Assert.True(timer.transform.parent.gameObject.activeSelf);
            Assert.Same(ark.boostSprites[1], timer.transform.Find("boost").GetComponent<UnityEngine.UI.Image>().sprite);
            // The timer's icon is boost sprite 1, and it sits at the first timer position.
            Assert.Equal(ark.firstTimerPos, timer.transform.parent.GetComponent<RectTransform>().anchoredPosition);

            // The superball breaks the red block with one hit.
            ball.SendMessage("OnCollisionEnter2D", new Collision2D(blocks[0].GetComponent<Collider2D>()));
            Assert.Equal(0, blocks[0].lifes);
            // The red block's three lives fall to zero in one super hit, taking the score from 20
            // to 70.
            Assert.Equal(2 * 10 + 5 * 10, game.GetScore());

            Host.Frames(500); // its ten seconds
            // When the timer ends, the ball returns to normal and the timer is removed and hidden.
            Assert.False(ball.super || ark.superBalls);
            Assert.Same(ark.normalBall, ball.GetComponent<SpriteRenderer>().sprite);
            Assert.Empty(ark.timers);
            Assert.False(timer.transform.parent.gameObject.activeSelf);
            Assert.Empty(Host.Errors);
        }

        [Fact]
        public void ArkARetryEndsTheLastGamesPowerUpsAndTakesBackItsDrops()
        {
            var game = MinigameScene.Play("ARK", MissingClassScenes.Ark);
            ARK_Ball ball;
            ARK_Block[] blocks;
            var ark = ArkDropASuperball(out ball, out blocks);
            // 140 frames let the superball fall onto the paddle, starting its timer.
            Host.Frames(140);
            var timer = Assert.Single(ark.timers);
            UnityEngine.Random.InitState(2); // the red block drops a shorter paddle
            ball.SendMessage("OnCollisionEnter2D", new Collision2D(blocks[0].GetComponent<Collider2D>()));
            Host.Frame();
            // The red block's drop is still falling when the retry comes.
            var drop = Assert.Single(ark.currentBoosts);

            // Pause, ask for a retry, give the confirm popup 30 frames to appear, confirm, then
            // press play on the summary to start again.
            MinigameScene.Click(MinigameScene.ButtonOf(game, "pauseButton"));
            MinigameScene.Click(MinigameScene.ButtonOf(game.pausePopup.transform, "retry"));
            Host.Frames(30);
            MinigameScene.Click(MinigameScene.ButtonOf(game.pausePopup.transform, "yes"));
            MinigameScene.Click(MinigameScene.RunToSummary().playButton);
            Host.Frames(2);
            Assert.True(game.isRunning);
            // The new game starts with no timers, no superball and no falling boosts, and the old
            // drop is hidden.
            Assert.Empty(ark.timers);
            Assert.False(timer.transform.parent.gameObject.activeSelf);
            Assert.False(ark.superBalls);
            Assert.Same(ark.normalBall, ball.GetComponent<SpriteRenderer>().sprite);
            Assert.Empty(ark.currentBoosts);
            Assert.False(drop.activeSelf);
            Host.Frames(140); // nothing falls onto the paddle
            // With the drop taken back, the paddle stays normal-sized.
            Assert.Same(ark.platformNormal, ark.currentPlatform);
            Assert.Empty(ark.timers);
            Assert.Empty(Host.Errors);
        }

        [Fact]
        public void BcTheOctopusClimbsOnTapsTakesGoldAndDiesOnAColumn()
        {
            var game = MinigameScene.Play("BC", MissingClassScenes.Bc);
            var bc = UnityEngine.Object.FindObjectOfType<BC_GameManager>();
            var octopus = bc.octoScript;
            // 30 frames let the level spawn at least ten barriers on each side and five gold
            // coins.
            Host.Frames(30);
            Assert.True(bc.barriersLeft.Count >= 10 && bc.barriersRight.Count >= 10);
            Assert.Equal(5, bc.gold.Count);

            var right = Camera.main.WorldToScreenPoint(new Vector3(200, 0));
            Touch(right.x, right.y, TouchPhase.Began);
            // A touch to the right of the octopus makes its body dynamic and sets velocity to
            // (500, 940).
            Assert.False(bc.fishBody.isKinematic);
            Assert.Equal(new Vector2(500, 940), bc.fishBody.velocity);

            // It rises as physics would move it: a point for each frame at a new height.
            for (int i = 0; i < 50; i++)
            {
                // Each frame the octopus is 20 units higher, and each new height scores one point,
                // giving 50 over 50 frames.
                octopus.transform.position += new Vector3(0, 20);
                Host.Frame();
            }
            Assert.Equal(50, game.GetScore());
            // The camera follows the climb to somewhere between 300 and 700.
            Assert.InRange(Camera.main.transform.position.y, 300f, 700f);

            var coin = bc.gold[0];
            // The handler is on the coin, so its trigger is sent the octopus's collider; gold is
            // worth 50, taking the score to 100.
            coin.SendMessage("OnTriggerEnter2D", octopus.GetComponent<Collider2D>());
            Assert.Equal(100, game.GetScore());
            Assert.False(coin.activeSelf);
            Assert.DoesNotContain(coin, bc.gold);
            // The collect sparkle is shown at once and hidden when its clip ends.
            var sparkle = bc.collectAnim.GetComponent<SpriteRenderer>();
            Assert.True(sparkle.enabled);
            Host.Frames(30); // the collect clip's half second
            Assert.False(sparkle.enabled);

            // Hitting a side column kills the octopus, and the summary keeps the 100.
            octopus.SendMessage("OnCollisionEnter2D", new Collision2D(bc.barriersLeft[0].GetComponent<Collider2D>()));
            Assert.True(game.isRunning); // the death clip plays for 1.5 s first
            var summary = MinigameScene.RunToSummary();
            Assert.Equal(100, summary.score);
            Assert.Empty(Host.Errors);
        }
    }
}
