// The host's part for the pooled minigames III (MMM, MT, PEN, PM, RUN, SAV, SH): the objects that each
// game's scene holds, with the inspector fields, children, pools and prefabs that its classes read.
// Art is left blank.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Game.Tests
{
    static class PooledScenesIII
    {
        public static GameObject Child(GameObject parent, string name, params Type[] components)
        {
            var child = new GameObject(name, components);
            child.transform.SetParent(parent.transform, false);
            return child;
        }

        /// <summary>A prefab: an inactive object at the scene's top that the game only copies.</summary>
        public static GameObject Prefab(string name, params Type[] components)
        {
            var go = new GameObject(name);
            go.SetActive(false);
            foreach (var type in components) go.AddComponent(type);
            return go;
        }

        public static ObjectsPool Pool(GameObject parent, string name, GameObject source, int size = 10)
        {
            var pool = Child(parent, name).AddComponent<ObjectsPool>();
            pool.sourceObject = source;
            pool.singlePoolSize = size;
            return pool;
        }

        /// <summary>The scene's camera, tagged MainCamera, seeing orthographicSize world units above and below its centre.</summary>
        public static Camera MainCamera(float size)
        {
            var go = new GameObject("Main Camera");
            go.tag = "MainCamera";
            go.transform.position = new Vector3(0, 0, -10);
            var camera = go.AddComponent<Camera>();
            camera.orthographicSize = size;
            return camera;
        }

        /// <summary>MMM: the road's obstacle spawner with its six pools of obstacles (tagged Deadly), the
        /// sand at its sides, the scrolling background, the finger and its input, and the controller.</summary>
        public static MMM_GameController MMM(GameObject elements)
        {
            MainCamera(960);
            var finger = Child(elements, "finger", typeof(CircleCollider2D), typeof(MMM_Finger));
            var scroller = Child(elements, "bgSprite", typeof(SpriteRenderer)).AddComponent<SpriteScroller>();

            var spawner = Child(elements, "spawner").AddComponent<MMM_ObstacleSpawner>();
            spawner.finger = finger;
            spawner.currentObstacles = new List<GameObject>();
            var obstacle = Prefab("obstacle", typeof(CircleCollider2D), typeof(MMM_Obstacle));
            obstacle.tag = "Deadly";
            var at = spawner.gameObject;
            spawner.circlePool = Pool(at, "circles", obstacle);
            spawner.squarePool = Pool(at, "squares", obstacle);
            spawner.trianglePool = Pool(at, "triangles", obstacle);
            spawner.shortPool = Pool(at, "shorts", obstacle);
            spawner.longPool = Pool(at, "longs", obstacle);
            spawner.emptyTargetsPool = Pool(at, "targets", obstacle);

            var bg = Child(elements, "background").AddComponent<MMM_Background>();
            bg.currentSand = new List<GameObject>();
            var sand = Prefab("sand", typeof(SpriteRenderer));
            bg.bigSandPool = Pool(bg.gameObject, "bigSand", sand);
            bg.smallSandPool = Pool(bg.gameObject, "smallSand", sand);

            var input = Child(elements, "input").AddComponent<MMM_Input>();
            input.finger = finger;
            input.bg = scroller;

            var controller = Child(elements, "controller").AddComponent<MMM_GameController>();
            controller.spawner = spawner;
            controller.finger = finger.GetComponent<MMM_Finger>();
            controller.bg = bg;
            controller.bgSprite = scroller;
            return controller;
        }

        public static Sprite Sprite() { return UnityEngine.Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), Vector2.zero, 100); }

        public static List<Sprite> Sprites(int n)
        {
            var sprites = new List<Sprite>();
            for (int i = 0; i < n; i++) sprites.Add(Sprite());
            return sprites;
        }

        public static T At<T>(GameObject parent, string name, float x, float y) where T : Component
        {
            var go = Child(parent, name);
            go.transform.position = new Vector3(x, y, 0);
            return go.GetComponent<T>() ?? go.AddComponent<T>();
        }

        /// <summary>An animator controller whose states play clips of these names, a second long.</summary>
        public static RuntimeAnimatorController Controller(params string[] states)
        {
            var clips = Array.ConvertAll(states, s => new AnimationClip { name = s, wrapMode = WrapMode.Loop });
            return new RuntimeAnimatorController { animationClips = clips, layers = new[] { "Base Layer", "Hit" } };
        }

        /// <summary>MT: the jotuns' three pools (by type), the lightning and puff pools, the lanes' start
        /// points, the viking with his lives, and the touch manager with the rune templates (stroke codes:
        /// 0 up, 1 down, 2 left, 3 right, 4 right-down, 5 right-up, 6 left-up, 7 left-down).</summary>
        public static MT_GameManager MT(GameObject elements)
        {
            MainCamera(500);
            var game = Child(elements, "game").AddComponent<MT_GameManager>();
            var go = game.gameObject;
            game.jotunsSpawners = new ObjectsPool[3];
            for (int type = 0; type < 3; type++) game.jotunsSpawners[type] = Pool(go, "jotuns" + type, Jotun(type));
            game.lightinigBigSpawner = Pool(go, "lightBig", Light(false, true));
            game.lightiningSmallSpawner = Pool(go, "lightSmall", Light(false, false));
            game.puffSpawner = Pool(go, "puffs", Light(true, false));
            game.lightiningsBig = new List<GameObject>();
            game.lightiningsSmall = new List<GameObject>();
            game.puffs = new List<GameObject>();
            game.symbolsSprites = Sprites(5).ToArray();

            Child(elements, "startPoint");
            game.startPointUp = At<Transform>(elements, "up", 0, 0);
            game.startPointMiddleUp = At<Transform>(elements, "middleUp", 0, -100);
            game.startPointMiddleDown = At<Transform>(elements, "middleDown", 0, -200);
            game.startPointDown = At<Transform>(elements, "down", 0, -300);

            var viking = At<SpriteRenderer>(elements, "viking", 400, -150);
            game.vikingSprRen = viking;
            game.vikingBody = Child(viking.gameObject, "body");
            game.dyingPieces = Child(viking.gameObject, "dying");
            game.vikingBodiesDying = new List<SpriteRenderer>();
            for (int i = 0; i < 2; i++) game.vikingBodiesDying.Add(Child(game.dyingPieces, "piece" + i).AddComponent<SpriteRenderer>());
            game.spritesVikingDying1 = Sprites(2);
            game.spritesVikingDying2 = Sprites(2);
            game.spritesVikingDying3 = Sprites(2);
            game.vikingExplo = Child(viking.gameObject, "explo").AddComponent<Animator>();
            game.particles = Child(go, "particles").AddComponent<ParticleSystem>();
            game.lifesHeads = new List<UnityEngine.UI.Image>();
            for (int i = 0; i < 3; i++)
            {
                var head = Child(go, "head" + i).AddComponent<UnityEngine.UI.Image>();
                Child(head.gameObject, "glow").AddComponent<UnityEngine.UI.Image>();
                game.lifesHeads.Add(head);
            }
            game.lightiningClips = new List<AudioClip> { new AudioClip { name = "thunder1" }, new AudioClip { name = "thunder2" } };
            game.lightiningAudioSource = new List<AudioSource>();
            for (int i = 0; i < 3; i++) game.lightiningAudioSource.Add(Child(go, "thunder" + i).AddComponent<AudioSource>());

            var touch = game.touchManager = Child(elements, "touch").AddComponent<MT_TouchManager>();
            touch.gameManager = game;
            touch.lineRen = touch.gameObject.AddComponent<LineRenderer>();
            touch.minSwipeDeltaX = touch.minSwipeDeltaY = 30;
            touch.maxPointDifference = 100;
            touch.distanceBetweenPoints = 50;
            touch.symbols = new List<int>();
            touch.finalSign = new List<int>();
            touch.signPositions = new List<Vector2>();
            touch.symbolN1 = new List<int> { 0, 4, 0 };
            touch.symbolN2 = new List<int> { 0, 7, 0 };
            touch.symbolM1 = new List<int> { 0, 4, 5, 1 };
            touch.symbolM2 = new List<int> { 0, 7, 6, 1 };
            touch.symbolW1 = new List<int> { 4, 5, 4, 5 };
            touch.symbolW2 = new List<int> { 7, 6, 7, 6 };
            touch.symbolV1 = new List<int> { 4, 5 };
            touch.symbolV2 = new List<int> { 7, 6 };
            touch.symbolZ1 = new List<int> { 3, 7, 3 };
            touch.symbolZ2 = new List<int> { 2, 4, 2 };
            touch.vikingTransform = viking.transform;
            touch.vikingAnim = viking.gameObject.AddComponent<Animator>();
            touch.touchParticles = Child(touch.gameObject, "particles").AddComponent<ParticleSystem>();
            touch.hammerGlow = Child(viking.gameObject, "hammerGlow");
            touch.lightiningHammer = Child(viking.gameObject, "hammer");
            touch.lightiningHammerAnim = touch.lightiningHammer.AddComponent<Animator>();
            return game;
        }

        static GameObject Jotun(int type)
        {
            var go = Prefab("jotun" + type);
            var jotun = go.AddComponent<MT_Jotun>();
            jotun.idType = type;
            jotun.jotunAnim = go.AddComponent<Animator>();
            jotun.jotunAnim.runtimeAnimatorController = Controller("walk", "hit");
            jotun.jotunBody = Child(go, "body");
            jotun.shieldPos = Child(go, "shield").transform;
            jotun.shieldRenderer = Child(jotun.shieldPos.gameObject, "symbol").AddComponent<SpriteRenderer>();
            jotun.shieldMainRenderer = jotun.shieldPos.gameObject.AddComponent<SpriteRenderer>();
            jotun.shieldParticles = jotun.shieldPos.gameObject.AddComponent<ParticleSystem>();
            jotun.kupaRen = Child(go, "pile").AddComponent<SpriteRenderer>();
            jotun.kupaPowiekaRen = Child(jotun.kupaRen.gameObject, "eyelid").AddComponent<SpriteRenderer>();
            jotun.childrensSprRen = new[] { jotun.jotunBody.AddComponent<SpriteRenderer>(), jotun.shieldMainRenderer, jotun.shieldRenderer };
            jotun.shields = Sprites(3).ToArray();
            return go;
        }

        static GameObject Light(bool puff, bool big)
        {
            var go = Prefab(puff ? "puff" : "light", typeof(Animator));
            var light = go.AddComponent<MT_Lightining>();
            light.isPuff = puff;
            light.isBig = big;
            light.destroy = true;
            return go;
        }
    }
}
