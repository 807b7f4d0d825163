using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using static Game.Tests.PooledScenesII;

namespace Game.Tests
{
    /// <summary>The pooled minigames II, each played from the map's pre-game popup to its summary.</summary>
    public class PooledMinigamesIITests : IDisposable
    {
        public PooledMinigamesIITests() { GameHost.FreshInstall(); }

        public void Dispose() { GameHost.Restart(); }

        static Minigame Game { get { return MinigameScene.Current; } }

        static void Collide(Component receiver, Collider2D other)
        {
            receiver.SendMessage("OnCollisionEnter2D", new Collision2D(other, receiver.GetComponent<Collider2D>()));
        }

        [Fact]
        public void CatTheFrogJumpsFromColumnToColumnForPointsAndABatEndsIt()
        {
            CAT_GameController cat = null;
            MinigameScene.Play("CAT", elements => cat = CatScene.Build(elements));
            var frog = cat.frog;
            Host.Frames(5);
            Assert.True(frog.grounded);
            Assert.False(Game.isGameStarted);

            // The first touch starts the game; pulled back and let go, it throws the frog forward.
            Drag(new Vector2(640, 360), new Vector2(440, 200));
            Assert.True(Game.isRunning);
            Assert.True(frog.jumping);
            Assert.True(frog.Rigid.velocity.x > 0 && frog.Rigid.velocity.y > 0);

            // The frog lands on the next column (the host's physics: it is moved there, and the collision is sent).
            var next = cat.columnSpawner.currentColumns[1];
            frog.transform.position = next.transform.position + new Vector3(50, 145, 0);
            Collide(frog, next.GetComponent<Collider2D>());
            Assert.Equal(50, Game.GetScore());
            Assert.Same(next.GetComponent<CAT_Column>(), frog.currentColumn);
            Host.Frames(5);
            Assert.True(frog.grounded);

            // A bat hits it: a second later the game is lost.
            Collide(frog, cat.enemySpawner.currentEnemys[0].GetComponent<Collider2D>());
            Assert.True(frog.dead);
            var summary = MinigameScene.RunToSummary();
            Assert.Equal(50, summary.score);
            Assert.Empty(Host.Errors);
        }

        [Fact]
        public void DodoRunnersScoreEachStepTillThePlantsKillALanesThreeDodos()
        {
            DODO_GameController dodo = null;
            MinigameScene.Play("DODO", elements => dodo = DodoScene.Build(elements));
            Host.Frames(5);
            Assert.False(Game.isGameStarted);
            Assert.Equal(0, Game.GetScore());

            Touch(TouchPhase.Began, new Vector2(320, 360));
            Assert.True(Game.isRunning);
            Assert.Equal(10f, dodo.speed);
            Host.Frames(50);
            Assert.Equal(50, Game.GetScore()); // a point a physics step while the lane's runner runs

            // A tap on the left half makes the upper lane's runner jump.
            Touch(TouchPhase.Began, new Vector2(Screen.width / 4f, Screen.height / 2f));
            Assert.True(dodo.bigDodoUp.jumping);
            Assert.False(dodo.bigDodoDown.jumping);

            // The plants run into the dodos, which the animations don't lift here, until a lane has lost all three.
            Assert.True(Host.RunUntil(() => dodo.endGame, 2500));
            int score = Game.GetScore();
            Assert.True(dodo.dodosUp.TrueForAll(d => d.Dead) || dodo.dodosDown.TrueForAll(d => d.Dead));
            var summary = MinigameScene.RunToSummary();
            Assert.Equal(score, summary.score);
            Assert.Empty(Host.Errors);
        }

        [Fact]
        public void FistASwipeTowardsABearPunchesItForFiftyAndABearThatReachesTheVikingEndsIt()
        {
            FIST_GameController fist = null;
            MinigameScene.Play("FIST", elements => fist = FistScene.Build(elements));
            Host.Frames(5);
            var centre = new Vector2(Screen.width / 2f, Screen.height / 2f);
            Touch(TouchPhase.Began, centre);
            Touch(TouchPhase.Ended, centre);
            Assert.True(Game.isRunning && fist.input.started);
            Host.Frame();
            var bear = Assert.Single(fist.spawner.currentEnemies).GetComponent<FIST_Enemy>();

            // A swipe towards the bear's side throws the punch; its wind hits the bear (sent as physics would).
            var toward = new Dictionary<string, Vector2> { { "up", Vector2.up }, { "down", Vector2.down }, { "left", Vector2.left }, { "right", Vector2.right } };
            Drag(centre, centre + toward[bear.side] * 200);
            Assert.True(fist.viking.punchWind.activeSelf);
            bear.SendMessage("OnTriggerEnter2D", fist.viking.punchWind.GetComponent<Collider2D>());
            Assert.Equal(50, Game.GetScore());
            Assert.True(Host.RunUntil(() => !bear.gameObject.activeSelf, 20));
            Assert.DoesNotContain(bear.gameObject, fist.spawner.currentEnemies);

            // The next bear walks up to the viking and gets him.
            Assert.True(Host.RunUntil(() => fist.spawner.currentEnemies.Count > 0, 60));
            var next = fist.spawner.currentEnemies[0];
            Assert.True(Host.RunUntil(() => next.transform.position.magnitude < 100, 300));
            next.SendMessage("OnTriggerEnter2D", fist.viking.GetComponent<Collider2D>());
            Assert.True(fist.viking.dead);
            var summary = MinigameScene.RunToSummary();
            Assert.Equal(50, summary.score);
            Assert.Empty(Host.Errors);
        }

        [Fact]
        public void FlaTheUfoScoresItsDistanceAndItsCandiesTillATowerBlowsItUp()
        {
            FLA_GameController fla = null;
            MinigameScene.Play("FLA", elements => fla = FlaScene.Build(elements));
            var ufo = fla.ufo;
            var body = ufo.GetComponent<Rigidbody2D>();
            Assert.True(Game.isRunning);
            Assert.True(body.isKinematic);

            // The first tap launches the ufo forward and up.
            MinigameScene.Tap();
            Assert.True(ufo.isMoving && !body.isKinematic);
            Assert.Equal(new Vector2(501, 600), body.velocity); // 500 forward, and the jump's impulse

            // It flies (moved there, as physics would) into the first candy, by the first tower: a
            // point each 30 units and 20 for the candy with a bonus of 10.
            var candy = fla.currentCandies[0];
            ufo.transform.position = candy.transform.position;
            ufo.SendMessage("OnTriggerEnter2D", candy.GetComponent<Collider2D>());
            Host.Frames(2); // the score follows the distance a frame later
            int score = (int)((candy.transform.position.x + 550) / 30) + 30;
            Assert.Equal(score, Game.GetScore());
            Assert.DoesNotContain(candy, fla.currentCandies);

            var tower = fla.transform.Find("towers").GetChild(0);
            ufo.SendMessage("OnTriggerEnter2D", tower.GetComponent<Collider2D>());
            Assert.True(ufo.isDead && ufo.explosion.activeSelf);
            var summary = MinigameScene.RunToSummary();
            Assert.Equal(score, summary.score);
            Assert.Empty(Host.Errors);
        }

        [Fact]
        public void InvTheMachineDraggedToAChoppersHeightShootsItDownForItsFruitsPoints()
        {
            INV_GameController inv = null;
            MinigameScene.Play("INV", elements => inv = InvScene.Build(elements));
            var player = inv.player;
            // A chopper comes in from the left, at a height that the machine reaches (it stops 345 above the middle).
            Func<GameObject> reachable = () => inv.spawner.currentEnemies.FirstOrDefault(e => Math.Abs(e.transform.position.y) < 300);
            Assert.True(Host.RunUntil(() => reachable() != null, 1000));
            var chopper = reachable().GetComponent<INV_Enemy>();

            // Dragged to the chopper's height, the machine's next banana flies (31 lower) at it.
            float y = chopper.transform.position.y + 31;
            Input.SetTouches(new Touch { phase = TouchPhase.Moved, position = Camera.main.WorldToScreenPoint(new Vector3(0, y, 0)) });
            player.SendMessage("OnMouseDrag");
            Host.Frames(5);
            Input.SetTouches();
            Assert.Equal(y, player.transform.position.y, 1);

            Collider2D banana = null;
            Assert.True(Host.RunUntil(() => (banana = inv.currentBullets.Select(b => b.GetComponent<Collider2D>()).FirstOrDefault(b => b.IsTouching(chopper.GetComponent<Collider2D>()))) != null, 300));
            chopper.SendMessage("OnTriggerEnter2D", banana);
            banana.SendMessage("OnTriggerEnter2D", chopper.GetComponent<Collider2D>());
            int points = new[] { 125, 75, 100 }[chopper.id];
            Assert.Equal(points, Game.GetScore());
            Host.Frame();
            Assert.DoesNotContain(banana.gameObject, inv.currentBullets);
            Assert.True(Host.RunUntil(() => !chopper.gameObject.activeSelf, 60));

            var summary = MinigameScene.RunToSummary();
            Assert.Equal(points, summary.score);
            Assert.Empty(Host.Errors);
        }

        [Fact]
        public void JotAnArrowFromTheBalistaScoresAGiantByItsLaneAndFourGiantsGettingThroughEndIt()
        {
            JOT_GameController jot = null;
            MinigameScene.Play("JOT", elements => jot = JotScene.Build(elements));
            var giant = Assert.Single(jot.spawner.currentEnemys).GetComponent<JOT_Enemy>();
            Assert.True(Host.RunUntil(() => giant.transform.Find("body").GetComponent<SpriteRenderer>().isVisible, 200));

            // Touched below the balista, it loads an arrow; pulled back away from the giant and let go, it shoots at it.
            var aim = Camera.main.WorldToScreenPoint(new Vector3(-giant.transform.position.x / 4, -800, 0));
            Touch(TouchPhase.Began, aim);
            Assert.True(jot.balista.loading);
            var arrow = jot.balista.currentArrow;
            Input.SetTouches(new Touch { phase = TouchPhase.Stationary, position = aim });
            Host.Frames(30);
            Touch(TouchPhase.Ended, aim, 2);
            var body = arrow.GetComponent<Rigidbody2D>();
            Assert.False(body.isKinematic);
            Assert.Equal(Math.Sign(giant.transform.position.x), Math.Sign(body.velocity.x));
            Assert.True(body.velocity.y > 0);

            // It flies into the giant (moved there, as physics would): 50, 75 or 100 by the giant's lane.
            int points = new[] { 50, 75, 100 }[giant.occupiedSpace];
            arrow.transform.position = giant.transform.position;
            giant.SendMessage("OnTriggerEnter2D", arrow.GetComponent<Collider2D>());
            Assert.Equal(points, Game.GetScore());
            Assert.True(giant.dead);
            Assert.True(Host.RunUntil(() => !giant.gameObject.activeSelf, 30));

            // The giants that walk through take the three lives, and the fourth ends the game.
            var summary = MinigameScene.RunToSummary();
            Assert.Equal(0, jot.lifes);
            Assert.Equal(points, summary.score);
            Assert.Empty(Host.Errors);
        }

        [Fact]
        public void JpTheButtonOfTheNextPlatformsSymbolJumpsTheHeroDownForPointsAndAWrongOneKillsHim()
        {
            JP_GameManager jp = null;
            UnityEngine.UI.Button[] buttons = null;
            MinigameScene.Play("JP", elements => jp = JpScene.Build(elements, out buttons));
            Host.Frames(55); // taps count a second after the start, once more than ten platforms are laid
            Assert.Equal(20, jp.platforms.Count);
            Assert.False(buttons[1].gameObject.activeSelf); // the centre symbol comes later in the game

            int symbol = jp.idsSymbolsPlatforms[0];
            var next = jp.platforms[1];
            Assert.True(next.transform.position.y < jp.platforms[0].transform.position.y);
            MinigameScene.Click(buttons[symbol]);
            Assert.Equal(25, Game.GetScore());
            Assert.Same(next.transform, jp.hero.transform.parent);
            Host.Frames(20);
            Assert.Equal(next.transform.position.x, jp.hero.transform.position.x);

            // The other side's button misses the following platform: the hero falls and the game ends.
            int wrong = jp.idsSymbolsPlatforms[1] == 0 ? 2 : 0;
            MinigameScene.Click(buttons[wrong]);
            Assert.True(jp.death.activeSelf);
            var summary = MinigameScene.RunToSummary();
            Assert.Equal(25, summary.score);
            Assert.Empty(Host.Errors);
        }
    }
}
