// The host's part for the minigames of issue 15: the game's own objects that each scene holds, with
// the inspector fields, children and prefabs that its classes read. Art is left blank.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Game.Tests
{
    static class MissingClassScenes
    {
        public static Sprite Blank() { return Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), new Vector2(0.5f, 0.5f), 100); }

        public static GameObject Child(GameObject parent, string name, params Type[] components)
        {
            var child = new GameObject(name, components);
            if (parent != null) child.transform.SetParent(parent.transform, false);
            return child;
        }

        public static T Add<T>(GameObject parent, string name) where T : Component { return Child(parent, name).AddComponent<T>(); }

        public static GameObject At(GameObject go, float x, float y) { go.transform.position = new Vector3(x, y, 0); return go; }

        /// <summary>A sprite with a blank picture, optionally with a box collider of that size.</summary>
        public static GameObject SpriteObject(GameObject parent, string name, float colliderSize = 0)
        {
            var go = Child(parent, name);
            go.AddComponent<SpriteRenderer>().sprite = Blank();
            if (colliderSize > 0) go.AddComponent<BoxCollider2D>().size = new Vector2(colliderSize, colliderSize);
            return go;
        }

        /// <summary>The scene's main camera: orthographic, its half height in world units.</summary>
        public static Camera MainCamera(float size, float z = -10, string name = "Main Camera")
        {
            var go = new GameObject(name) { tag = "MainCamera" };
            go.transform.position = new Vector3(0, 0, z);
            var camera = go.AddComponent<Camera>();
            camera.orthographicSize = size;
            return camera;
        }

        /// <summary>A prefab: built inactive, outside the scene's play.</summary>
        public static GameObject Prefab(string name, params Type[] components)
        {
            var go = new GameObject(name, components);
            go.SetActive(false);
            return go;
        }

        public static ObjectsPool Pool(GameObject parent, string name, GameObject prefab, int size = 50)
        {
            var go = Child(parent, name);
            go.SetActive(false);
            var pool = go.AddComponent<ObjectsPool>();
            pool.sourceObject = prefab;
            pool.singlePoolSize = size;
            go.SetActive(true);
            return pool;
        }

        public static AudioClip Clip(string name) { return new AudioClip { name = name, length = 0.5f }; }

        /// <summary>A rising "+points" label: the label's object with its text child.</summary>
        public static GameObject PointsLabel<T>(string child) where T : Component
        {
            var go = Prefab("plusPoints", typeof(RectTransform), typeof(T));
            Child(go, child, typeof(RectTransform)).AddComponent<Text>();
            return go;
        }

        /// <summary>UMAN: the jellyfish with its bubbles, the controller with its pools of obstacles
        /// (with their body), collects and points labels, and the canvas for the labels.</summary>
        public static void Uman(GameObject elements)
        {
            MainCamera(960);
            var root = Child(elements, "game_root");
            var game = root.AddComponent<UMAN_GameController>();
            game.gameSound = root.AddComponent<AudioSource>();
            game.collectClip = Clip("collect");
            game.dieClip = Clip("die");
            var obstacle = Prefab("obstacle", typeof(SpriteRenderer), typeof(Animator), typeof(UMAN_Obstacle));
            obstacle.AddComponent<CircleCollider2D>().radius = 80;
            SpriteObject(obstacle, "body");
            game.obstaclesPool = Pool(root, "obstacles", obstacle, 150);
            var collect = Prefab("collect", typeof(SpriteRenderer), typeof(UMAN_Collect));
            collect.AddComponent<CircleCollider2D>().radius = 60;
            game.collectPool = Pool(root, "collects", collect);
            game.plusPointsPool = Pool(root, "plusPoints", PointsLabel<UMAN_PlusPoints>("points"), 5);
            game.obstaclesParent = Child(root, "obstaclesParent").transform;
            game.collectParent = Child(root, "collectParent").transform;
            game.pointsCanvas = Child(root, "pointsCanvas", typeof(RectTransform), typeof(Canvas)).transform;
            game.currentObstacles = new System.Collections.Generic.List<UMAN_Obstacle>();
            game.currentCollects = new System.Collections.Generic.List<UMAN_Collect>();

            var jellyfish = Child(root, "jellyfish", typeof(Animator), typeof(UMAN_Jellyfish));
            jellyfish.AddComponent<CircleCollider2D>().radius = 70;
            var fish = jellyfish.GetComponent<UMAN_Jellyfish>();
            fish.game = game;
            fish.bubbles = Add<ParticleSystem>(jellyfish, "bubbles");
            game.jellyfish = fish;
        }

        /// <summary>EAS: the platform spawner with its pools (platform pieces on the ground layer,
        /// eggs, mushrooms with their cap), the bunny on the first platform with its ground sensor,
        /// sounds and points labels.</summary>
        public static void Eas(GameObject elements)
        {
            MainCamera(960);
            var root = Child(elements, "game_root");
            var spawner = root.AddComponent<EAS_PlatformSpawner>();
            spawner.leftPool = Pool(root, "left", Piece("left"));
            spawner.rightPool = Pool(root, "right", Piece("right"));
            spawner.centerPool = Pool(root, "center", Piece("center"), 100);
            var mushroom = Prefab("mushroom");
            mushroom.AddComponent<BoxCollider2D>().isTrigger = true;
            SpriteObject(mushroom, "kapelusz");
            spawner.mushroomsPool = Pool(root, "mushrooms", mushroom, 5);
            var egg = Prefab("egg", typeof(SpriteRenderer), typeof(Animator));
            egg.AddComponent<CircleCollider2D>().isTrigger = true;
            spawner.eggsPool = Pool(root, "eggs", egg);
            spawner.eggsParent = Child(root, "eggs").transform;
            spawner.mushroomsParent = Child(root, "mushrooms").transform;
            spawner.firstPlatformPos = new Vector2(-500, -300);
            spawner.currentPlatforms = new List<GameObject>();
            spawner.currentEggs = new List<GameObject>();
            spawner.currentMushrooms = new List<GameObject>();

            var bunny = At(Child(root, "bunny", typeof(Rigidbody2D), typeof(Animator)), -200, -250).AddComponent<EAS_Bunny>();
            bunny.gameObject.AddComponent<BoxCollider2D>().size = new Vector2(80, 100);
            var sensor = Child(bunny.gameObject, "groundCollider").AddComponent<BoxCollider2D>();
            sensor.size = new Vector2(60, 40);
            sensor.offset = new Vector2(0, -40);
            bunny.groundLayer = 1 << GroundLayer;
            bunny.platforms = spawner;
            bunny.bunnySound = bunny.gameObject.AddComponent<AudioSource>();
            bunny.collectSound = bunny.gameObject.AddComponent<AudioSource>();
            bunny.runClip = Clip("run");
            bunny.jumpClip = Clip("jump");
            bunny.bounceClip = Clip("bounce");
            bunny.plusPointsPool = Pool(root, "plusPoints", PointsLabel<EAS_PlusPoints>("plusPoints"), 5);
            bunny.pointsParent = Child(root, "pointsCanvas", typeof(RectTransform), typeof(Canvas)).transform;
            spawner.bunny = bunny;
            var input = Child(root, "input").AddComponent<EAS_Input>();
            input.bunny = bunny;
        }

        const int GroundLayer = 8;

        static GameObject Piece(string name)
        {
            var piece = Prefab(name, typeof(SpriteRenderer), typeof(Animator));
            piece.layer = GroundLayer;
            piece.AddComponent<BoxCollider2D>().size = new Vector2(180, 60);
            return piece;
        }

        /// <summary>RS: the sky (camera, its start point, clouds, plane, small stars), the board with
        /// its lamps and texts, six constellations of three stars, and the pools of stars and lines.</summary>
        public static void Rs(GameObject elements)
        {
            MainCamera(540, -10, "camera");
            At(Child(null, "cameraStart", typeof(AudioSource)), 0, 0).transform.position = new Vector3(0, 0, -10);
            var root = Child(elements, "game_root", typeof(AudioSource));
            var game = root.AddComponent<RS_GameManager>();
            Child(root, "pointerEnd", typeof(AudioSource));
            Child(root, "pasek", typeof(AudioSource));
            Child(root, "textStars").AddComponent<TextMesh>();
            Child(root, "textWatch", typeof(MeshRenderer), typeof(UnityEngine.Animation)).AddComponent<TextMesh>();
            var board = Child(root, "tablica", typeof(AudioSource));
            Child(board, "tablica01", typeof(UnityEngine.Animation));
            foreach (var name in new[] { "cloud1", "cloud2", "plane" }) SpriteObject(root, name);
            SpriteObject(Child(root, "starsSmall"), "small");
            game.fail1 = SpriteObject(board, "fail1");
            game.fail2 = SpriteObject(board, "fail2");
            game.fail3 = SpriteObject(board, "fail3");
            game.green = SpriteObject(board, "green");
            game.red = SpriteObject(board, "red");
            game.blue = SpriteObject(board, "blue");
            game.fail = Child(board, "failText");
            game.spriteStar = Blank();
            game.starsSimple = Constellations(root, "simple", 0);
            game.starsMedium = Constellations(root, "medium", 2000);
            game.starsHard = Constellations(root, "hard", 4000);
            game.stars = new List<GameObject>();
            game.constalations = new List<GameObject>();
            game.pointers = new List<GameObject>();
            var star = Prefab("star", typeof(SpriteRenderer), typeof(AudioSource));
            star.AddComponent<CircleCollider2D>().radius = 30;
            var rsStar = star.AddComponent<RS_Star>();
            rsStar.spr1 = Blank();
            rsStar.spr2 = Blank();
            game.star = Pool(root, "stars", star, 10);
            game.pointerPref = Pool(root, "lines", Prefab("line", typeof(LineRenderer)), 10);
            game.star01 = Clip("star01"); game.star02 = Clip("star02"); game.star03 = Clip("star03");
            game.star04 = Clip("star04"); game.star05 = Clip("star05");
        }

        /// <summary>Two constellations of three stars ("1", "2", "3") in a row, 300 apart.</summary>
        static List<GameObject> Constellations(GameObject parent, string name, float y)
        {
            var list = new List<GameObject>();
            for (int c = 0; c < 2; c++)
            {
                var constellation = At(Child(parent, name + c), c * 1000, y);
                for (int i = 1; i <= 3; i++) At(SpriteObject(constellation, i.ToString()), c * 1000 + i * 300, y + i * 100);
                list.Add(constellation);
            }
            return list;
        }

        /// <summary>EGG: a board of two staggered rows (four fields, then three), the shape of two
        /// blocks side by side that the controller deals, and its spawn point.</summary>
        public static void Egg(GameObject elements)
        {
            MainCamera(540);
            var root = Child(elements, "game_root", typeof(AudioSource));
            var game = root.AddComponent<EGG_GameController>();
            game.gameSound = root.GetComponent<AudioSource>();
            game.placeClip = Clip("place");
            game.clearClip = Clip("clear");
            game.fields = new List<EGG_Field>();
            var board = Child(root, "fields");
            for (int i = 0; i < 4; i++) game.fields.Add(At(SpriteObject(board, "field"), i * 150, 0).AddComponent<EGG_Field>());
            for (int i = 0; i < 3; i++) game.fields.Add(At(SpriteObject(board, "field"), 75 + i * 150, 130).AddComponent<EGG_Field>());
            game.currentBlocks = new List<GameObject>();
            var pair = Prefab("pair");
            SpriteObject(pair, "a").AddComponent<EGG_Block>().posFromCenter = "center";
            At(SpriteObject(pair, "b"), 150, 0).AddComponent<EGG_Block>().posFromCenter = "right";
            game.shapes = new List<GameObject> { pair };
            game.spawnPoint = At(Child(root, "spawn"), 200, -300).transform;
            game.blocksParent = Child(root, "blocks").transform;
        }

        /// <summary>HC: the chameleon (body, tongue) on its backdrop, the enemy manager with one
        /// kind of fly (slow, never attacking, a 5 s penalty when it does), the points label, and
        /// the tap area beside the pause place.</summary>
        public static void Hc(GameObject elements)
        {
            At(MainCamera(540).gameObject, 0, 540);
            var root = Child(elements, "game_root");
            var backdrop = SpriteObject(root, "backdrop");
            var chameleon = Child(backdrop, "chameleon", typeof(Animator)).AddComponent<HC_Chameleon>();
            chameleon.CatchSound = chameleon.gameObject.AddComponent<AudioSource>();
            chameleon.DamageSound = chameleon.gameObject.AddComponent<AudioSource>();
            Child(chameleon.gameObject, "chameleon_body", typeof(Animator));
            // The tongue's picture is 400 long: a catch 600 away stretches it to 1.5.
            Child(chameleon.gameObject, "chameleon_tongue").AddComponent<SpriteRenderer>().sprite = Sprite.Create(new Texture2D(400, 20), new Rect(0, 0, 400, 20), new Vector2(0, 0.5f), 1);
            var manager = Child(root, "enemies").AddComponent<HC_EnemyManager>();
            chameleon.EnemyManager = manager;
            manager.Target = chameleon;

            var prefabs = Child(root, "prefabs");
            prefabs.SetActive(false);
            var fly = SpriteObject(prefabs, "fly", 80);
            fly.layer = LayerMask.NameToLayer("Ignore Raycast");
            fly.AddComponent<Animator>();
            var enemy = fly.AddComponent<HC_Enemy>();
            enemy.ChanceToAttack = 0;
            enemy.TimePenatlyAfterAttack = 5;
            enemy.EnemySound = Clip("buzz");
            manager.Enemies.Add(new HC_EnemyManager.HC_EnemyData { EnemyPrefab = enemy, BaseSpeed = 0.25f });
            var label = Child(prefabs, "label", typeof(Animator));
            label.AddComponent<HC_TimerAnimation>();
            Child(label, "text").AddComponent<TextMesh>();
            manager.TimeAnimPrefab = label.GetComponent<HC_TimerAnimation>();

            var area = Child(root, "clickArea").AddComponent<HC_ClickArea>();
            area.gameObject.AddComponent<BoxCollider2D>().size = new Vector2(4000, 4000);
            area.Chameleon = chameleon;
            area.PausePlace = At(Child(root, "pausePlace"), 5000, 5000).AddComponent<BoxCollider2D>();
        }
    }
}
