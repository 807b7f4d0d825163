// The host's part for the pooled minigames EC, SPL, SRU, SS, WAT, WM and kf: the objects that
// each game's scene holds, with the inspector fields, children and pool prefabs that its classes
// read and find. Art is left blank.
using System;
using System.Collections.Generic;
using UnityEngine;
using static Start.Scenes;

namespace Game.Tests
{
    static class PooledMinigamesIVScenes
    {
        /// <summary>A blank sprite that many world units wide (and high).</summary>
        public static Sprite Sprite(float size = 0.04f) { return UnityEngine.Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), Vector2.zero, 4 / size); }

        public static T Part<T>(GameObject parent, string name, params Type[] components) where T : Component
        {
            return Child(parent, name, components).AddComponent<T>();
        }

        public static GameObject ChildAt(GameObject parent, string name, Vector3 position, params Type[] components)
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

        /// <summary>Fills the owner's ObjectsPool fields of these names, each with a pool (under the
        /// owner) of copies of the prefab that make gives for the field's name and place.</summary>
        public static void Pools(Component owner, Func<string, int, GameObject> make, int size, params string[] fields)
        {
            for (int i = 0; i < fields.Length; i++)
                owner.GetType().GetField(fields[i]).SetValue(owner, Pool(owner.gameObject, fields[i], make(fields[i], i), size));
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

            ChildAt(game, "waves", new Vector3(0, 1, 0), typeof(SpriteRenderer), typeof(AudioSource));
            ChildAt(game, "boat", new Vector3(0, 2, 0), typeof(SpriteRenderer), typeof(AudioSource), typeof(BoxCollider2D));
            for (int i = 1; i <= 5; i++) Child(game, "weed0" + i, typeof(SpriteRenderer), typeof(AudioSource));
            Child(game, "boat_wave", typeof(SpriteRenderer));
            for (int i = 1; i <= 4; i++)
            {
                var ice = Child(game, "ice0" + i, typeof(SpriteRenderer), typeof(AudioSource));
                Child(ice, "floe", typeof(SpriteRenderer));
            }
            for (int i = 1; i <= 3; i++) Child(game, "fishnet0" + i, typeof(SpriteRenderer));
            Child(game, "cloudsBig", typeof(SpriteRenderer));
            ChildAt(game, "cloudsMedium", new Vector3(0, 4, 0), typeof(SpriteRenderer));
            ChildAt(game, "cloudsSmall", new Vector3(3, 4, 0), typeof(SpriteRenderer));
            var points = Child(game, "objPoints");
            for (int i = 1; i <= 8; i++) ChildAt(points, "p" + i, new Vector3(-6 + 1.5f * i, -1 - i % 3, 0));
            // Seven points, as the game reads them: from the water up into the boat (the fish's
            // path), then over the side to the left end, 08 (the junk's, from 01).
            var waypoints = Child(game, "waypoints");
            var path = new[] { new Vector3(0, 0), new Vector3(0, 1.5f), new Vector3(0.3f, 2.5f), new Vector3(0.3f, 2), new Vector3(-1, 2), new Vector3(-2, 1.5f), new Vector3(-3, 0) };
            var names = new[] { "01", "02", "03", "04", "05", "06", "08" };
            for (int i = 0; i < path.Length; i++) ChildAt(waypoints, names[i], path[i]);
            ChildAt(game, "startPoint", new Vector3(8, 2, 0), typeof(AudioSource));
            ChildAt(game, "endPoint", new Vector3(0, 2, 0));
            ChildAt(game, "startLeft", new Vector3(-9, 0, 0));
            ChildAt(game, "startRight", new Vector3(9, 0, 0));
            ChildAt(game, "escimoHead", new Vector3(0, 2.5f, 0));
            Child(game, "eskimo_hand", typeof(Animator));
            Child(game, "waterUp", typeof(Animation));
            Child(game, "bubbles", typeof(ParticleSystem), typeof(AudioSource));
            ChildAt(game, "pointForText", new Vector3(0, 3, 0));
            Child(game, "ropeSprite", typeof(SpriteRenderer), typeof(EC_RopeSprite));

            var rope = ChildAt(game, "rope", new Vector3(0, 2, 0), typeof(SpriteRenderer));
            var hook = Child(rope, "hook", typeof(AudioSource));
            Child(hook, "hook_left", typeof(SpriteRenderer), typeof(EC_Hook));
            Child(hook, "hook_right", typeof(SpriteRenderer));
            Child(hook, "hook_pivot");
            Child(hook, "hookRay");
            rope.AddComponent<EC_Rope>();

            Pools(manager, (field, i) =>
            {
                var prefab = Child(prefabs, "object" + (i + 1), typeof(SpriteRenderer), typeof(AudioSource));
                prefab.GetComponent<SpriteRenderer>().sprite = Sprite();
                prefab.AddComponent<BoxCollider2D>().isTrigger = true;
                var item = prefab.AddComponent<EC_Object>();
                item.mass = 0.5f;
                item.massFromWater = 1;
                return prefab;
            }, 2, "sunkenShoes", "sunkenBarrel", "sunkenTire", "sunkenChest", "sunkenTimer", "sunkenFish1", "sunkenFish2", "sunkenFish3");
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
            game.tape_top = Tagged(ChildAt(go, "tape_top", new Vector3(0, 450, 0), typeof(Animator), typeof(BoxCollider2D)), "Safe").GetComponent<Animator>();
            game.tape_bottom = Tagged(ChildAt(go, "tape_bottom", new Vector3(0, -700, 0), typeof(Animator), typeof(BoxCollider2D)), "Safe").GetComponent<Animator>();
            game.coin_top = Tagged(ChildAt(go, "coin_top", new Vector3(0, 300, 0), typeof(Animator), typeof(BoxCollider2D)), "PointsObject");
            game.coin_bottom = Tagged(ChildAt(go, "coin_bottom", new Vector3(0, -550, 0), typeof(Animator), typeof(BoxCollider2D)), "PointsObject");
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

            var spider = ChildAt(root, "spider", new Vector3(-300, -340, 0), typeof(Rigidbody2D), typeof(BoxCollider2D)).AddComponent<SRU_Spider>();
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
            // Platforms: their ends on the end platforms' layer, the middle pieces on the ground's.
            Pools(platforms, (field, i) => Piece(prefabs, field, "Safe", i % 3 == 1 ? GroundLayer : EndPlatformLayer, new Vector2(105, 60)), 16,
                "leftUpPool", "middleUpPool", "rightUpPool", "leftDownPool", "middleDownPool", "rightDownPool");
            Pools(platforms, (field, i) => Piece(prefabs, field, "Deadly", 0, new Vector2(60, 100)), 4,
                "columnUpPool", "columnUpUpPool", "columnDownPool", "obstacleUpPool", "obstacleUpUpPool", "obstacleDownPool");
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
            Pools(bg, (field, i) => Child(prefabs, field, typeof(SpriteRenderer)), 2,
                "object1Pool", "object2Pool", "object3Pool", "object4Pool", "clouds1Pool", "clouds2Pool");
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

        // ---- SS: the launcher, its disk and the pooled scenery that scrolls as the disk flies ----

        /// <summary>SS's objects, in the game's units (the water at y -470): the launcher with its
        /// barrel, spring and handle, the disk (of mass 200) ready at its mouth, the power meter on
        /// its canvas, the input's collider, and the scenery's eight pools of 1920-wide tiles.</summary>
        public static SS_LaucherController SS(GameObject elements)
        {
            GameObject prefabs;
            var launcher = Scene<SS_LaucherController>(elements, "launcher", 540, out prefabs);
            var go = launcher.gameObject;
            new GameObject("EventSystem", typeof(UnityEngine.EventSystems.EventSystem));
            launcher.shootSound = Part<AudioSource>(go, "shootSound");
            launcher.hitWaterSound = Part<AudioSource>(go, "hitWaterSound");
            launcher.sinkSound = Part<AudioSource>(go, "sinkSound");
            launcher.barrellSound = Part<AudioSource>(go, "barrellSound");
            launcher.barrell = ChildAt(go, "barrell", new Vector3(-700, -400, 0), typeof(SpriteRenderer));
            launcher.spring = Child(go, "spring", typeof(Animator));
            launcher.handle = Child(go, "handle", typeof(SpriteRenderer));
            launcher.jumpsPanel = Child(go, "jumpsPanel");

            var disk = ChildAt(go, "disk", new Vector3(-600, -400, 0), typeof(SpriteRenderer), typeof(CircleCollider2D)).AddComponent<SS_DiskController>();
            disk.gameObject.AddComponent<Rigidbody2D>().mass = 200;
            Child(disk.gameObject, "rotation", typeof(SpriteRenderer));
            Child(disk.gameObject, "speed", typeof(SpriteRenderer));
            disk.splash = Part<Animator>(go, "splash", typeof(SpriteRenderer));
            Part<UnityEngine.UI.Text>(Child(disk.splash.gameObject, "points"), "points");
            disk.bubbles = Part<Animator>(go, "bubbles");
            disk.waves = Part<Animator>(go, "waves");
            disk.jumpsText = Part<UnityEngine.UI.Text>(launcher.jumpsPanel, "jumps");
            disk.distanceText = Part<TextMesh>(go, "distance");
            disk.launcher = launcher;
            launcher.disk = disk.gameObject;
            launcher.diskPos = disk.transform.position;

            var input = Part<SS_InputController>(go, "input", typeof(BoxCollider2D));
            var canvas = Child(go, "canvas", typeof(RectTransform), typeof(Canvas));
            input.forceBar = Part<RectTransform>(canvas, "forceBar");
            var bar = Child(input.forceBar.gameObject, "bar", typeof(RectTransform), typeof(UnityEngine.UI.Image));
            Child(bar, "pointer", typeof(RectTransform), typeof(UnityEngine.UI.Image));
            Child(input.forceBar.gameObject, "frame", typeof(RectTransform), typeof(UnityEngine.UI.Image));
            input.launcher = launcher;
            launcher.input = input;
            disk.input = input;

            var bg = Part<SS_BackgroundLoop>(go, "background");
            bg.distanceSign = Child(bg.gameObject, "distanceSign", typeof(SpriteRenderer));
            Pools(bg, (field, i) =>
            {
                var tile = Child(prefabs, field, typeof(SpriteRenderer), typeof(Animator));
                // The water (swamp2) is what the disk bounces on.
                if (field == "swamp2Pool") Tagged(tile, "Safe").AddComponent<BoxCollider2D>().size = new Vector2(1920, 170);
                return tile;
            }, 3, "skiesPool", "cloudsPool", "hillsPool", "cityPool", "swamp1Pool", "swamp2Pool", "elementsPool", "treesPool");
            bg.disk = disk;
            disk.background = bg;
            launcher.background = bg;
            return launcher;
        }

        // ---- WAT: two fish leaping along a stack of pooled blocks ----

        const int BlocksLayer = 10;

        /// <summary>WAT's objects, in the game's units: the blue fish on the first block's place
        /// (0, -300), the purple one circling it 200 above, and the pools of the three shapes of
        /// blocks (their colliders on the blocks' layer), five to start with.</summary>
        public static WAT_GameController WAT(GameObject elements)
        {
            GameObject prefabs;
            var game = Scene<WAT_GameController>(elements, "game_root", 960, out prefabs);
            var go = game.gameObject;
            game.blocksSound = Part<AudioSource>(go, "blocksSound");
            game.seafishSound = Part<AudioSource>(go, "seafishSound");
            game.bubbles = Part<ParticleSystem>(go, "bubbles");
            game.seaFishBlue = ChildAt(go, "seaFishBlue", new Vector3(0, -300, 0), typeof(BoxCollider2D));
            Child(game.seaFishBlue, "seafish_blue", typeof(SpriteRenderer));
            game.seaFishPurple = ChildAt(go, "seaFishPurple", new Vector3(0, -100, 0), typeof(BoxCollider2D));
            Child(game.seaFishPurple, "seafish_fiolet", typeof(SpriteRenderer));
            game.seaFishBlue.GetComponent<BoxCollider2D>().size = game.seaFishPurple.GetComponent<BoxCollider2D>().size = new Vector2(60, 60);
            Pools(game, (field, i) =>
            {
                var block = Child(prefabs, "block" + (i + 1), typeof(SpriteRenderer), typeof(WAT_Block));
                block.layer = BlocksLayer;
                block.AddComponent<BoxCollider2D>().size = new Vector2(100, 100);
                Child(block, "arrows", typeof(SpriteRenderer));
                Child(block, "time", typeof(SpriteRenderer));
                return block;
            }, 6, "block1Pool", "block2Pool", "block3Pool");
            game.blocksParent = Child(go, "blocks").transform;
            game.blocksLayer = 1 << BlocksLayer;
            game.currentBlocks = new List<WAT_Block>();
            game.startingBlocks = 5;
            Part<WAT_Input>(go, "input").game = game;
            return game;
        }

        // ---- WM: the mummy walking a balancing walk through a pooled tomb ----

        /// <summary>WM's objects, in the game's units: the hero (its front and back pivots, the
        /// mummy on its pivot) at x 0 on the floor, the camera following it, the points that the
        /// tomb's pieces start from, and the eight pools of pieces (ids 1 to 8: foreground,
        /// background, torches, bugs, spiders, floor, flies, lines).</summary>
        public static WM_GameManager WM(GameObject elements)
        {
            GameObject prefabs;
            var game = Scene<WM_GameManager>(elements, "game", 540, out prefabs);
            var go = game.gameObject;
            game.foreSprites = new List<Sprite> { Sprite(100) };
            game.backSprites = new List<Sprite> { Sprite(100) };
            game.stuffFor = new List<GameObject>();
            game.stuffBack = new List<GameObject>();
            game.stuffTorches = new List<GameObject>();
            game.stuffBugs = new List<GameObject>();
            game.stuffSpiders = new List<GameObject>();
            game.stuffFloor = new List<GameObject>();
            game.stuffFlies = new List<GameObject>();
            game.stuffLines = new List<GameObject>();
            var places = new[] { "startPointFore", "startPointBack", "startPointTorch", "startPointSpider", "startPointFly", "startLine", "startFloorPos", "startPointBug", "startPos", "startPivot" };
            var at = new[] { new Vector3(0, -500), new Vector3(0, 0), new Vector3(0, 150), new Vector3(300, 300), new Vector3(400, 200), new Vector3(0, -520), new Vector3(0, -450), new Vector3(0, -380), new Vector3(0, -400), new Vector3(0, -250) };
            for (int i = 0; i < places.Length; i++) ChildAt(go, places[i], at[i]);
            ChildAt(go, "startCam", new Vector3(0, 0, -10));

            var hero = Child(go, "hero", typeof(Rigidbody2D));
            Child(hero, "heroFront");
            Child(hero, "heroBack");
            Child(hero, "heroShadowPos");
            var pivot = Child(go, "heroPivot");
            var mummy = Part<WM_Mummy>(pivot, "mummy", typeof(Animator), typeof(BoxCollider2D));
            Part<SpriteRenderer>(mummy.gameObject, "mummy_korpusek").sprite = Sprite();
            mummy.buttonLeft = Part<UnityEngine.UI.Image>(go, "buttonLeft");
            mummy.buttonRight = Part<UnityEngine.UI.Image>(go, "buttonRight");
            mummy.audioSourceWalk = Part<AudioSource>(go, "walkSound");
            mummy.audioSourceMummy = Part<AudioSource>(go, "mummySound");
            mummy.audioClipsWalk = new List<AudioClip> { new AudioClip { name = "step", length = 0.3f } };
            mummy.audioClipsMummy = new List<AudioClip> { new AudioClip { name = "fall", length = 1 }, new AudioClip { name = "bug", length = 0.5f } };

            game.camera = Camera.main.gameObject;
            game.cameraFollow = game.camera.AddComponent<UnityStandardAssets._2D.Camera2DFollow>();
            game.cameraFollow.target = hero.transform;
            game.textPoints = Child(go, "textPoints", typeof(MeshRenderer), typeof(TextMesh));
            game.bgScroller = Part<SpriteScroller>(go, "bg", typeof(SpriteRenderer));

            Pools(game, (field, i) =>
            {
                var piece = Child(prefabs, field, typeof(SpriteRenderer), typeof(AudioSource));
                piece.GetComponent<SpriteRenderer>().sprite = Sprite(100);
                var stuff = piece.AddComponent<WM_Stuff>();
                stuff.id = i + 1;
                if (field == "bugSpawner") piece.AddComponent<BoxCollider2D>().isTrigger = true;
                if (field == "flySpawner")
                {
                    Part<SpriteRenderer>(piece, "fly").sprite = Sprite(50);
                    stuff.positions = new Transform[6];
                    for (int p = 0; p < 6; p++) stuff.positions[p] = ChildAt(piece, "path" + p, new Vector3(40 * p, 20 * (p % 2), 0)).transform;
                }
                return piece;
            }, 6, "foreSpawner", "backSpawner", "torchSpawner", "bugSpawner", "spiderSpawner", "floorSpawner", "flySpawner", "lineSpawner");
            return game;
        }

        // ---- kf: rockets shot up at a turning moon, from the moon's own pool ----

        const int MoonLayer = 12;

        /// <summary>kf's objects, in the game's units: the moon (radius 300, its lowest point at
        /// y -100) turning round with its pool of rockets, the launch point (0, -700) that the rocket
        /// prefab holds, and the background that takes the taps.</summary>
        public static kf_moonmove KF(GameObject elements)
        {
            GameObject prefabs;
            var scene = Scene<Transform>(elements, "kf", 540, out prefabs).gameObject;
            var rocket = ChildAt(prefabs, "rocket", new Vector3(0, -700, 0), typeof(SpriteRenderer));
            rocket.layer = MoonLayer;
            rocket.AddComponent<BoxCollider2D>().size = new Vector2(60, 120);
            var flight = rocket.AddComponent<kf_rocket>();
            flight.rocket_fire = Part<ParticleSystem>(rocket, "fire");
            flight.rocket_smoke = Part<ParticleSystem>(rocket, "smoke");

            var go = ChildAt(scene, "moon", new Vector3(0, 200, 0), typeof(SpriteRenderer));
            go.SetActive(false);
            go.layer = MoonLayer;
            go.AddComponent<CircleCollider2D>().radius = 300;
            var pool = go.AddComponent<ObjectsPool>();
            pool.singlePoolSize = 6;
            pool.sourceObject = rocket;
            var moon = go.AddComponent<kf_moonmove>();
            moon.rocketprefab = rocket;
            moon.collisionLayers = 1 << MoonLayer;
            moon.reference = Child(scene, "reference").transform;
            moon.number_of_rockets = Part<TextMesh>(scene, "rockets", typeof(MeshRenderer));
            moon.background_collider = Part<BoxCollider2D>(scene, "background");
            moon.background_collider.size = new Vector2(4000, 4000);
            moon.rocket_crash = Part<ParticleSystem>(scene, "crash");
            moon.audio = Part<AudioSource>(scene, "sound");
            moon.audioMoonLoop = Part<AudioSource>(scene, "moonLoop");
            go.SetActive(true);
            return moon;
        }
    }
}
