// The host's part for the pooled minigames EC, SJ, SPL, SRU, SS, WAT, WM and kf: the objects that
// each game's scene holds, with the inspector fields, children and pool prefabs that its classes
// read and find. Art is left blank.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Game.Tests
{
    static class PooledMinigamesIVScenes
    {
        public static Sprite Sprite() { return UnityEngine.Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), Vector2.zero, 100); }

        public static GameObject Child(GameObject parent, string name, params Type[] components)
        {
            var child = new GameObject(name, components);
            if (parent != null) child.transform.SetParent(parent.transform, false);
            return child;
        }

        public static T Part<T>(GameObject parent, string name, params Type[] components) where T : Component
        {
            return Child(parent, name, components).AddComponent<T>();
        }

        public static GameObject Child(GameObject parent, string name, Vector3 position, params Type[] components)
        {
            var child = Child(parent, name, components);
            child.transform.position = position;
            return child;
        }

        public static GameObject Tagged(GameObject go, string tag)
        {
            go.tag = tag;
            return go;
        }

        /// <summary>The bundled data lists some games as starting by themselves whose own input
        /// starts them on the first tap (they call StartGame): played as their scenes are made.</summary>
        public static void TapToStart(string game) { MinigameScene.GameData(game).autostart = false; }

        /// <summary>A tap on the touch screen: a touch begins for a frame, ends the next.</summary>
        public static void Touch(Vector2 at)
        {
            Input.SetTouches(new Touch { phase = TouchPhase.Began, position = at });
            Host.Frame();
            Input.SetTouches(new Touch { phase = TouchPhase.Ended, position = at });
            Host.Frame();
            Input.SetTouches();
        }

        /// <summary>The scene's camera, tagged MainCamera, at its top.</summary>
        public static Camera MainCamera(Vector3 position, float size)
        {
            var go = new GameObject("Main Camera");
            go.tag = "MainCamera";
            go.transform.position = position;
            var camera = go.AddComponent<Camera>();
            camera.orthographicSize = size;
            return camera;
        }

        /// <summary>A game's scene: its camera, its holder of prefabs (hidden, so that its children stay
        /// out of play) and the game's root object with its main component.</summary>
        public static T Scene<T>(GameObject elements, string root, float cameraSize, out GameObject prefabs) where T : Component
        {
            MainCamera(new Vector3(0, 0, -10), cameraSize);
            prefabs = new GameObject("prefabs");
            prefabs.SetActive(false);
            return Part<T>(elements, root);
        }

        /// <summary>An ObjectsPool in the scene making copies of prefab.</summary>
        public static ObjectsPool Pool(GameObject parent, string name, GameObject prefab, int size = 4)
        {
            var go = Child(parent, name);
            go.SetActive(false);
            var pool = go.AddComponent<ObjectsPool>();
            pool.singlePoolSize = size;
            pool.sourceObject = prefab;
            go.SetActive(true);
            return pool;
        }

        // ---- EC: the boat, its rope and hook, the drifting objects' pools ----

        /// <summary>EC's objects: the game with its eight pools (object1…object8: shoe, barrel, tire,
        /// chest, timer and three fish), the boat with its rope and hook, the scenery that the game
        /// tweens and the points that objects take.</summary>
        public static EC_GameManager EC(GameObject elements)
        {
            GameObject prefabs;
            var manager = Scene<EC_GameManager>(elements, "game", 5, out prefabs);
            var game = manager.gameObject;

            Child(game, "waves", new Vector3(0, 1, 0), typeof(SpriteRenderer), typeof(AudioSource));
            Child(game, "boat", new Vector3(0, 2, 0), typeof(SpriteRenderer), typeof(AudioSource), typeof(BoxCollider2D));
            for (int i = 1; i <= 5; i++) Child(game, "weed0" + i, typeof(SpriteRenderer), typeof(AudioSource));
            Child(game, "boat_wave", typeof(SpriteRenderer));
            for (int i = 1; i <= 4; i++)
            {
                var ice = Child(game, "ice0" + i, typeof(SpriteRenderer), typeof(AudioSource));
                Child(ice, "floe", typeof(SpriteRenderer));
            }
            for (int i = 1; i <= 3; i++) Child(game, "fishnet0" + i, typeof(SpriteRenderer));
            Child(game, "cloudsBig", typeof(SpriteRenderer));
            Child(game, "cloudsMedium", new Vector3(0, 4, 0), typeof(SpriteRenderer));
            Child(game, "cloudsSmall", new Vector3(3, 4, 0), typeof(SpriteRenderer));
            var points = Child(game, "objPoints");
            for (int i = 1; i <= 8; i++) Child(points, "p" + i, new Vector3(-6 + 1.5f * i, -1 - i % 3, 0));
            // Seven points, as the game reads them: from the water up into the boat (the fish's
            // path), then over the side to the left end, 08 (the junk's, from 01).
            var waypoints = Child(game, "waypoints");
            var path = new[] { new Vector3(0, 0), new Vector3(0, 1.5f), new Vector3(0.3f, 2.5f), new Vector3(0.3f, 2), new Vector3(-1, 2), new Vector3(-2, 1.5f), new Vector3(-3, 0) };
            var names = new[] { "01", "02", "03", "04", "05", "06", "08" };
            for (int i = 0; i < path.Length; i++) Child(waypoints, names[i], path[i]);
            Child(game, "startPoint", new Vector3(8, 2, 0), typeof(AudioSource));
            Child(game, "endPoint", new Vector3(0, 2, 0));
            Child(game, "startLeft", new Vector3(-9, 0, 0));
            Child(game, "startRight", new Vector3(9, 0, 0));
            Child(game, "escimoHead", new Vector3(0, 2.5f, 0));
            Child(game, "eskimo_hand", typeof(Animator));
            Child(game, "waterUp", typeof(Animation));
            Child(game, "bubbles", typeof(ParticleSystem), typeof(AudioSource));
            Child(game, "pointForText", new Vector3(0, 3, 0));
            Child(game, "ropeSprite", typeof(SpriteRenderer), typeof(EC_RopeSprite));

            var rope = Child(game, "rope", new Vector3(0, 2, 0), typeof(SpriteRenderer));
            var hook = Child(rope, "hook", typeof(AudioSource));
            Child(hook, "hook_left", typeof(SpriteRenderer), typeof(EC_Hook));
            Child(hook, "hook_right", typeof(SpriteRenderer));
            Child(hook, "hook_pivot");
            Child(hook, "hookRay");
            rope.AddComponent<EC_Rope>();

            var kinds = new[] { "Shoes", "Barrel", "Tire", "Chest", "Timer", "Fish1", "Fish2", "Fish3" };
            var pools = new ObjectsPool[kinds.Length];
            for (int i = 0; i < kinds.Length; i++)
            {
                var prefab = Child(prefabs, "object" + (i + 1), typeof(SpriteRenderer), typeof(AudioSource));
                prefab.GetComponent<SpriteRenderer>().sprite = Sprite();
                prefab.AddComponent<BoxCollider2D>().isTrigger = true;
                var item = prefab.AddComponent<EC_Object>();
                item.mass = 0.5f;
                item.massFromWater = 1;
                pools[i] = Pool(game, "sunken" + kinds[i], prefab, 2);
            }
            manager.sunkenShoes = pools[0];
            manager.sunkenBarrel = pools[1];
            manager.sunkenTire = pools[2];
            manager.sunkenChest = pools[3];
            manager.sunkenTimer = pools[4];
            manager.sunkenFish1 = pools[5];
            manager.sunkenFish2 = pools[6];
            manager.sunkenFish3 = pools[7];
            return manager;
        }

        // ---- SJ: its manager with the pools of rats and lines, and the player ----

        public static SJ_GameManager SJ(GameObject elements)
        {
            GameObject prefabs;
            var manager = Scene<SJ_GameManager>(elements, "game", 5, out prefabs);
            var game = manager.gameObject;
            Child(game, "player", typeof(SpriteRenderer), typeof(SJ_Player));
            var rat = Child(prefabs, "rat", typeof(SpriteRenderer), typeof(BoxCollider2D));
            var line = Child(prefabs, "line", typeof(SpriteRenderer), typeof(BoxCollider2D));
            manager.ratsSpawner = new[] { Pool(game, "rats", rat) };
            manager.linesSpawner = new[] { Pool(game, "lines", line) };
            return manager;
        }

        // ---- SPL: the mummy between two tapes, coins, the boost, the pools of fireballs and bubbles ----

        /// <summary>SPL's objects, in the game's units (the mummy turns at y 400 and -650, fireballs
        /// cross from x -750 to 750).</summary>
        public static SPL_GameController SPL(GameObject elements)
        {
            GameObject prefabs;
            var game = Scene<SPL_GameController>(elements, "game", 960, out prefabs);
            var go = game.gameObject;
            game.mummySound = Part<AudioSource>(go, "mummySound");
            game.otherSound = Part<AudioSource>(go, "otherSound");
            game.walkSound = Part<AudioSource>(go, "walkSound");
            game.tape_top = Tagged(Child(go, "tape_top", new Vector3(0, 450, 0), typeof(Animator), typeof(BoxCollider2D)), "Safe").GetComponent<Animator>();
            game.tape_bottom = Tagged(Child(go, "tape_bottom", new Vector3(0, -700, 0), typeof(Animator), typeof(BoxCollider2D)), "Safe").GetComponent<Animator>();
            game.coin_top = Tagged(Child(go, "coin_top", new Vector3(0, 300, 0), typeof(Animator), typeof(BoxCollider2D)), "PointsObject");
            game.coin_bottom = Tagged(Child(go, "coin_bottom", new Vector3(0, -550, 0), typeof(Animator), typeof(BoxCollider2D)), "PointsObject");
            game.coin_bottom.SetActive(false);
            game.boost = Tagged(Child(go, "boost", typeof(SpriteRenderer), typeof(BoxCollider2D)), "Interactive");
            game.boost.SetActive(false);

            var mummy = Child(go, "mummy", typeof(BoxCollider2D)).AddComponent<SPL_Mummy>();
            Child(mummy.gameObject, "body", typeof(Animator), typeof(SpriteRenderer));
            mummy.front = Sprite();
            mummy.back = Sprite();
            mummy.deathParticles = Part<ParticleSystem>(go, "deathParticles");
            mummy.game = game;
            game.mummy = mummy;

            var fireball = Tagged(Child(prefabs, "fireball", typeof(ParticleSystem), typeof(CircleCollider2D)), "Deadly");
            Child(fireball, "ball", typeof(SpriteRenderer));
            var glow = Child(fireball, "glow", typeof(SpriteRenderer));
            glow.GetComponent<SpriteRenderer>().sprite = Sprite();
            fireball.AddComponent<SPL_Fireball>().glow = glow.AddComponent<SPL_FireGlow>();
            var spawner = Part<SPL_FireballSpawner>(go, "fireballs");
            spawner.game = game;
            spawner.currentFireballs = new List<GameObject>();
            spawner.boundsObject = Part<BoxCollider2D>(go, "bounds");
            spawner.boundsObject.size = new Vector2(1080, 1920);
            spawner.fireballsPool = Pool(go, "fireballsPool", fireball, 8);
            mummy.fireballSpawner = spawner;
            game.fireballSpawner = spawner;

            var bubble = Child(prefabs, "bubble", typeof(Animator), typeof(SpriteRenderer), typeof(SPL_Bubble));
            var bg = Part<SPL_Background>(go, "background");
            bg.bubblesPool = Pool(go, "bubblesPool", bubble);
            bg.onWaterLeft = Part<SpriteRenderer>(bg.gameObject, "onWaterLeft");
            bg.onWaterRight = Part<SpriteRenderer>(bg.gameObject, "onWaterRight");
            bg.currentBubbles = new List<GameObject>();
            game.bg = bg;

            var input = Part<SPL_Input>(go, "input");
            input.game = game;
            input.mummy = mummy;
            return game;
        }

        // ---- SRU: the spider running over pooled platforms, flies and obstacles ----

        const int GroundLayer = 8, EndPlatformLayer = 9;

        static GameObject Piece(GameObject prefabs, string name, string tag, int layer, Vector2 size)
        {
            var piece = Tagged(Child(prefabs, name, typeof(SpriteRenderer)), tag);
            piece.layer = layer;
            piece.AddComponent<BoxCollider2D>().size = size;
            return piece;
        }

        /// <summary>SRU's objects, in the game's units: the spider on the first lower platform
        /// (y -400), the camera following it, the platform spawner's thirteen pools, the scenery's
        /// six and the pool of the points labels.</summary>
        public static SRU_GameController SRU(GameObject elements)
        {
            GameObject prefabs;
            var game = Scene<SRU_GameController>(elements, "game_root", 960, out prefabs);
            var root = game.gameObject;
            game.spiderSound = Part<AudioSource>(root, "spiderSound");
            game.collectSound = Part<AudioSource>(root, "collectSound");
            game.runSound = Part<AudioSource>(root, "runSound");

            var spider = Child(root, "spider", new Vector3(-300, -340, 0), typeof(Rigidbody2D), typeof(BoxCollider2D)).AddComponent<SRU_Spider>();
            var shadow = Child(spider.gameObject, "shadow", typeof(SpriteRenderer));
            shadow.GetComponent<SpriteRenderer>().sprite = Sprite();
            Child(spider.gameObject, "body", typeof(Animator), typeof(SpriteRenderer));
            var feet = Child(spider.gameObject, "groundCollider", typeof(BoxCollider2D));
            feet.transform.localPosition = new Vector3(0, -60, 0);
            feet.GetComponent<BoxCollider2D>().size = new Vector2(60, 20);
            Child(spider.gameObject, "jumpParticles", typeof(ParticleSystem));
            Child(spider.gameObject, "endParticles", typeof(ParticleSystem));
            spider.groundLayer = 1 << GroundLayer;
            spider.endPlatformLayer = 1 << EndPlatformLayer;
            spider.game = game;
            game.spider = spider;
            Camera.main.gameObject.AddComponent<SRU_CameraFollow>().target = spider.transform;

            var platforms = Part<SRU_PlatformSpawner>(root, "platforms");
            var segment = new Vector2(105, 60);
            platforms.leftUpPool = Pool(root, "leftUp", Piece(prefabs, "leftUp", "Safe", EndPlatformLayer, segment));
            platforms.middleUpPool = Pool(root, "middleUp", Piece(prefabs, "middleUp", "Safe", GroundLayer, segment), 40);
            platforms.rightUpPool = Pool(root, "rightUp", Piece(prefabs, "rightUp", "Safe", EndPlatformLayer, segment));
            platforms.leftDownPool = Pool(root, "leftDown", Piece(prefabs, "leftDown", "Safe", EndPlatformLayer, segment));
            platforms.middleDownPool = Pool(root, "middleDown", Piece(prefabs, "middleDown", "Safe", GroundLayer, segment), 40);
            platforms.rightDownPool = Pool(root, "rightDown", Piece(prefabs, "rightDown", "Safe", EndPlatformLayer, segment));
            var obstacle = new Vector2(60, 100);
            platforms.columnUpPool = Pool(root, "columnUp", Piece(prefabs, "columnUp", "Deadly", 0, obstacle));
            platforms.columnUpUpPool = Pool(root, "columnUpUp", Piece(prefabs, "columnUpUp", "Deadly", 0, obstacle));
            platforms.columnDownPool = Pool(root, "columnDown", Piece(prefabs, "columnDown", "Deadly", 0, obstacle));
            platforms.obstacleUpPool = Pool(root, "obstacleUp", Piece(prefabs, "obstacleUp", "Deadly", 0, obstacle));
            platforms.obstacleUpUpPool = Pool(root, "obstacleUpUp", Piece(prefabs, "obstacleUpUp", "Deadly", 0, obstacle));
            platforms.obstacleDownPool = Pool(root, "obstacleDown", Piece(prefabs, "obstacleDown", "Deadly", 0, obstacle));
            var fly = Tagged(Child(prefabs, "fly", typeof(Animator), typeof(SpriteRenderer)), "Interactive");
            fly.AddComponent<CircleCollider2D>().isTrigger = true;
            platforms.fliesPool = Pool(root, "flies", fly);
            platforms.fliesParent = Child(root, "fliesParent").transform;
            platforms.currentPlatforms = new List<GameObject>();
            platforms.currentFlies = new List<GameObject>();
            platforms.currentObstacles = new List<GameObject>();
            platforms.spider = spider;
            spider.platforms = platforms;
            game.platforms = platforms;

            var bg = Part<SRU_Background>(root, "background");
            var scenery = new ObjectsPool[6];
            for (int i = 0; i < scenery.Length; i++)
                scenery[i] = Pool(root, "scenery" + i, Child(prefabs, "scenery" + i, typeof(SpriteRenderer)), 2);
            bg.object1Pool = scenery[0];
            bg.object2Pool = scenery[1];
            bg.object3Pool = scenery[2];
            bg.object4Pool = scenery[3];
            bg.clouds1Pool = scenery[4];
            bg.clouds2Pool = scenery[5];
            bg.currentObjects = new List<GameObject>();
            bg.currentClouds = new List<GameObject>();
            game.bg = bg;

            var label = Child(prefabs, "addPoints", typeof(RectTransform), typeof(SRU_PlusPoints));
            Child(label, "plusPoints", typeof(RectTransform), typeof(UnityEngine.UI.Text));
            game.addPointsPool = Pool(root, "addPointsPool", label);
            game.pointsParent = Child(root, "points", typeof(RectTransform)).transform;

            var input = Part<SRU_Input>(root, "input");
            input.spider = spider;
            input.game = game;
            input.upArrow = Part<UnityEngine.UI.Image>(root, "upArrow");
            input.downArrow = Part<UnityEngine.UI.Image>(root, "downArrow");
            return game;
        }
    }
}
