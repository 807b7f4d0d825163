// The host's part for the minigames that built before anyone played them (BF, BOU, BTB, CF, CON, DU,
// GOLF, HY, LJ, SPI, WTC, TowerBuilder2): the objects that each game's scene holds, with the
// inspector fields, children and prefabs that its classes read. Art is left blank.
using System;
using UnityEngine;
using UnityEngine.UI;
using static Game.Tests.PooledScenesII;

namespace Game.Tests
{
    static class BuiltMinigamesScenes
    {
        /// <summary>BOU: the ball (with its glow, sparks, sounds, canvas and shadow) over the ground,
        /// the second ball that shows from one star on, the game's controller and the background's bubbles.</summary>
        public static BOU_Ball Bou(GameObject elements)
        {
            MainCamera(null, 960, new Vector3(0, 0, -10));
            var game = Add<BOU_GameController>(elements, "game");
            var points = Prefab("points", typeof(RectTransform), typeof(Text));
            var first = BouBall(elements, "ball1", game, points, false);
            game.secondBall = BouBall(elements, "ball2", game, points, true);
            game.secondShadow = game.secondBall.shadow;
            game.secondBall.gameObject.SetActive(false);
            Child(elements, "ground_collider", typeof(BoxCollider2D));
            Add<BOU_bgAnimations>(elements, "bg").bubbles = new[] { Prefab("bubble"), Prefab("bubble2") };
            return first;
        }

        static BOU_Ball BouBall(GameObject parent, string name, BOU_GameController game, GameObject points, bool second)
        {
            var ball = Add<BOU_Ball>(parent, name, typeof(Rigidbody2D), typeof(AudioSource), typeof(CircleCollider2D));
            ball.transform.position = new Vector3(second ? 200 : 0, 300);
            ball.game = game;
            ball.isSecond = second;
            ball.force = 50000;
            ball.pointText = points;
            ball.shadow = Child(parent, name + "shadow");
            ball.shadow.transform.position = new Vector3(0, -600);
            ball.sparks = Add<ParticleSystem>(parent, name + "sparks");
            ball.sparksFront = Add<ParticleSystem>(parent, name + "sparksFront");
            ball.ball1Sound = Add<AudioSource>(parent, name + "sound1");
            ball.ball2Sound = Add<AudioSource>(parent, name + "sound2");
            ball.glow = Add<SpriteRenderer>(ball.gameObject, "glow");
            Child(ball.gameObject, "ballCanvas", typeof(RectTransform), typeof(Canvas));
            return ball;
        }
    }
}
