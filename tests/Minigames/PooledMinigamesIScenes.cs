// The host's part for the pooled minigames of the first set (BLO, BR, BRN, BUB, CAR, CS, DP, HH, LW,
// M3, MEM): each game's own objects as its scene holds them, with the inspector fields, children,
// pools and prefabs that its classes read. Art is left blank.
using System;
using UnityEngine;
using UnityEngine.UI;
using static Start.Scenes;

namespace Game.Tests
{
    /// <summary>
    /// Builds in code the scene objects that each pooled minigame's classes read: a camera, an
    /// inactive holder of prefab templates, the game's controller with its inspector fields filled
    /// in, and ObjectsPools that point at those templates. Each per-game method takes the scene's
    /// elements root and hangs everything under it, using shared helpers (Prefabs, Prefab, Pool,
    /// Marker, Renderer, Box, Audio, Clip) so that every game is built the same way. Within a game,
    /// Prefabs runs before any template is made, so that every template sits under the inactive
    /// holder. Several fields are filled by reflection from name lists, so each listed name must
    /// match a public field of the controller. Screen reads Camera.main, so it only works after a
    /// game method has made its camera.
    /// </summary>
    static class PooledScenes
    {
        /// <summary>
        /// Adds the component to the object that Child returns for that name under the parent, and
        /// returns the component rather than the object, so a caller can assign it straight to a
        /// typed field.
        /// </summary>
        public static T Add<T>(GameObject parent, string name) where T : Component { return Child(parent, name).AddComponent<T>(); }

        /// <summary>A prefab: an object under the scene's inactive prefabs holder, which the game copies.</summary>
        public static GameObject Prefab(GameObject prefabs, string name, params Type[] components) { return Child(prefabs, name, components); }

        /// <summary>The scene's inactive holder of the prefabs that the game copies.</summary>
        public static GameObject Prefabs(GameObject elements)
        {
            // Every template made later with Prefab is placed under this object.
            var prefabs = Child(elements, "prefabs");
            // With the holder inactive, every template under it is inactive in the hierarchy, so
            // its scripts don't run and it isn't drawn while the pools copy it.
            prefabs.SetActive(false);
            return prefabs;
        }

        /// <summary>An ObjectsPool of copies of the prefab (made when the scene wakes).</summary>
        public static ObjectsPool Pool(GameObject parent, string name, GameObject prefab, int size = 10)
        {
            // The pool object is a child of the given parent, usually the game's root, so each
            // game's pools sit beside its controller.
            var pool = Add<ObjectsPool>(parent, name);
            // The pool only stores the template and its size here; no copies exist until the scene
            // wakes.
            pool.sourceObject = prefab;
            // When a caller passes no size, the pool holds 10 copies, as BLO's bigBlocks, bigTnt
            // and snowballs pools do.
            pool.singlePoolSize = size;
            return pool;
        }

        /// <summary>A blank sprite of that size in world units, centred on its object.</summary>
        public static Sprite SizedSprite(float width, float height) { return UnityEngine.Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, width, height), new Vector2(0.5f, 0.5f), 1); }

        /// <summary>
        /// A bare AudioSource on its own named child, with no clip set.
        /// </summary>
        public static AudioSource Audio(GameObject parent, string name) { return Add<AudioSource>(parent, name); }

        /// <summary>
        /// The clip carries only its name and a length of 1, which is all that these scenes set on
        /// any clip.
        /// </summary>
        public static AudioClip Clip(string name) { return new AudioClip { name = name, length = 1 }; }

        /// <summary>The scene's camera, tagged MainCamera: half the view's height in world units; a
        /// vertical game's camera shows 9:16.</summary>
        public static Camera Camera(float orthographicSize, bool vertical = false)
        {
            // The MainCamera tag is what lets Camera.main, and therefore Screen, find this camera.
            var camera = new GameObject("Main Camera", typeof(Camera)) { tag = "MainCamera" }.GetComponent<Camera>();
            // orthographicSize is half the visible height in world units, so 540 shows 1080 units
            // top to bottom and 960 shows 1920.
            camera.orthographicSize = orthographicSize;
            // With a size of 960 and an aspect of 9:16 the view is 1920 units tall and 1920 * 9 /
            // 16 = 1080 wide; a camera that isn't vertical keeps its own aspect.
            if (vertical) camera.aspect = 9f / 16;
            return camera;
        }

        /// <summary>The screen point that shows a world point through the main camera.</summary>
        public static Vector3 Screen(Vector3 world) { return UnityEngine.Camera.main.WorldToScreenPoint(world); }

        /// <summary>BLO: the controller on game_root with its input, the platforms, the zeppelin, the
        /// blocks' and snowballs' parents, the ball's sound, the points canvas and the pools (small ice
        /// blocks of mass 0.2, big ones of 0.8, TNT of 0.25 and 1, stones of 1.5).</summary>
        public static void Blo(GameObject elements)
        {
            // At a size of 540 the view is 1080 units tall, which is the height of the input
            // collider made below.
            Camera(540);
            // The holder is made first so that every Block and Snowball template lands under it,
            // inactive.
            var prefabs = Prefabs(elements);
            var root = Child(elements, "game_root");
            var game = root.AddComponent<BLO_GameController>();
            // The five tracking lists start empty rather than null, so the controller can add to
            // them straight away.
            game.currentBlocks = new System.Collections.Generic.List<GameObject>();
            game.currentSnowballs = new System.Collections.Generic.List<GameObject>();
            game.currentStones = new System.Collections.Generic.List<GameObject>();
            game.currentTNTs = new System.Collections.Generic.List<GameObject>();
            game.blocksToDesintegrate = new System.Collections.Generic.List<GameObject>();
            // The "blocks" and "snowballs" parents and the "ballSound" source are created by name
            // only and are kept in no field here.
            Child(elements, "blocks");
            Child(elements, "snowballs");
            Audio(elements, "ballSound");

            // Each block pool has its own template, and they differ only in name, tag and mass:
            // small ice blocks are Interactive with a mass of 0.2, and there are 30 of them.
            game.blocksPool = Pool(root, "blocks", Block(prefabs, "ice", "Interactive", 0.2f), 30);
            game.bigBlocksPool = Pool(root, "bigBlocks", Block(prefabs, "bigIce", "Interactive", 0.8f));
            // Both TNT templates are tagged Deadly rather than Interactive, with masses of 0.25
            // and 1.
            game.tntPool = Pool(root, "tnt", Block(prefabs, "tnt", "Deadly", 0.25f), 20);
            game.bigTntPool = Pool(root, "bigTnt", Block(prefabs, "bigTnt", "Deadly", 1f));
            game.stonesPool = Pool(root, "stones", Block(prefabs, "stone", "Interactive", 1.5f), 15);
            // The snowball and disintegration-ball templates share Snowball's layout and differ
            // only in their names.
            game.snowballsPool = Pool(root, "snowballs", Snowball(prefabs, "snowball"));
            game.desitegrationBallsPool = Pool(root, "desintegrationBalls", Snowball(prefabs, "desintegrationBall"));
            // A plus-points template is a UI object holding BLO_PlusPoints, with the text in a
            // child named plusPoints; the minus template below is a bare Text.
            var plus = Prefab(prefabs, "plus", typeof(RectTransform), typeof(BLO_PlusPoints));
            Child(plus, "plusPoints", typeof(RectTransform), typeof(Text));
            game.plusPointsPool = Pool(root, "plusPoints", plus);
            game.minusPointsPool = Pool(root, "minusPoints", Prefab(prefabs, "minus", typeof(RectTransform), typeof(Text)));
            game.explosionPool = Pool(root, "explosions", Prefab(prefabs, "explosion", typeof(Animator), typeof(BLO_Explosion)));

            game.platforms = Child(elements, "platforms");
            // Eight SpriteRenderer children named "1" to "8" are placed under the platforms
            // parent.
            for (int i = 1; i <= 8; i++) Child(game.platforms, i.ToString(), typeof(SpriteRenderer));
            // All three platform sprite fields get the one value from a single Sprite() call.
            game.leftPlatform = game.rightPlatform = game.centerPlatform = Sprite();
            game.zeppelin = Child(elements, "zeppelin", typeof(SpriteRenderer));
            game.myCanvas = Child(elements, "canvas", typeof(RectTransform), typeof(Canvas));
            game.snowballsLimitText = Add<Text>(game.myCanvas, "limit");
            game.endLevelPoints = Add<Text>(game.myCanvas, "endLevelPoints");
            game.currentLevelPointsText = Add<Text>(game.myCanvas, "levelPoints");
            game.progressBar = Add<Image>(game.myCanvas, "progress");
            game.woodParticles = Add<ParticleSystem>(elements, "woodParticles");
            game.iceParticles = Add<ParticleSystem>(elements, "iceParticles");
            game.explosionSound = Audio(root, "explosionSound");
            game.iceBlocksSound = Audio(root, "iceSound");
            game.woodBlocksSound = Audio(root, "woodSound");
            game.stoneBlocksSound = Audio(root, "stoneSound");
            game.pointsSound = Audio(root, "pointsSound");

            // The input takes clicks through a collider on its own object.
            var inputObject = Child(elements, "input", typeof(BoxCollider2D));
            ((BoxCollider2D)inputObject.GetComponent<Collider2D>()).size = new Vector2(1920, 1080);
            var input = inputObject.AddComponent<BLO_Input>();
            // The link goes both ways: the controller reaches the input through game.input, and
            // the input reaches the controller through input.game.
            game.input = input;
            input.game = game;
            input.currentSnowballlCost = Add<Text>(game.myCanvas, "cost");
            input.arrow = Child(elements, "arrow", typeof(SpriteRenderer));
            // The arrow's "end" child lies 200 units along the arrow's local x axis, so it turns
            // with the arrow.
            Child(input.arrow, "end").transform.localPosition = new Vector3(200, 0);
            input.arrowHead = Child(elements, "arrowHead", typeof(SpriteRenderer));
            // Both buttons sit on the game's canvas and are wired through Button to the input's
            // own handlers.
            input.snowballBtn = Button(game.myCanvas, "snowballButton", input.SetSnowball);
            input.desintegrationBtn = Button(game.myCanvas, "desintegrationButton", input.SetDesintegrationBall);
        }

        /// <summary>
        /// Makes a physics block template under the prefabs holder; it is tagged and weighted by
        /// the caller.
        /// </summary>
        static GameObject Block(GameObject prefabs, string name, string tag, float mass)
        {
            var block = Prefab(prefabs, name, typeof(SpriteRenderer), typeof(BoxCollider2D), typeof(Rigidbody2D), typeof(BLO_Block));
            block.tag = tag;
            block.GetComponent<Rigidbody2D>().mass = mass;
            ((BoxCollider2D)block.GetComponent<Collider2D>()).size = new Vector2(87, 87);
            return block;
        }

        static GameObject Snowball(GameObject prefabs, string name)
        {
            // The ball template has a trail and physics, and a collider that is left at its
            // default size.
            var ball = Prefab(prefabs, name, typeof(SpriteRenderer), typeof(CircleCollider2D), typeof(Rigidbody2D), typeof(TrailRenderer), typeof(BLO_Snowball));
            var snowball = ball.GetComponent<BLO_Snowball>();
            // Both clips are set on the template, so every pooled copy carries them.
            snowball.swish = Clip("swish");
            snowball.beforeShoot = Clip("beforeShoot");
            return ball;
        }

        /// <summary>A named marker at a world point (the scene's start and end points).</summary>
        public static GameObject Marker(GameObject parent, string name, float x, float y)
        {
            // Marker is used throughout for the scene's named points and for objects that also
            // need a place, such as heads and trash cans.
            var marker = Child(parent, name);
            // This sets the world position, not the local one, so the parent's own place doesn't
            // move the marker.
            marker.transform.position = new Vector3(x, y);
            return marker;
        }

        /// <summary>
        /// Makes a SpriteRenderer child like Add does, but also gives it a sprite, so none of these
        /// renderers is left without one.
        /// </summary>
        static SpriteRenderer Renderer(GameObject parent, string name)
        {
            var renderer = Add<SpriteRenderer>(parent, name);
            renderer.sprite = Sprite();
            return renderer;
        }

        /// <summary>
        /// The collider goes on the given object itself, not on a new child, and is returned so
        /// that a caller can set isTrigger in the same statement.
        /// </summary>
        static BoxCollider2D Box(GameObject go, float width, float height)
        {
            var box = go.AddComponent<BoxCollider2D>();
            box.size = new Vector2(width, height);
            return box;
        }

        /// <summary>BR, a portrait game (in pixels: the camera shows 1080x1920): the manager on "game"; boats carry fish,
        /// meat or vege (ids 0..2) from startBoat to endBoat; dino01s (which want vege) rise from endYPos
        /// to startYdino01 at four start points; the shelves in the corner, which the game fills with food
        /// icons from their pools.</summary>
        public static void Br(GameObject elements)
        {
            // A z of -10 puts the camera in front of the markers and sprites, which all lie at z
            // 0.
            Camera(960).transform.position = new Vector3(0, 0, -10);
            var prefabs = Prefabs(elements);
            var go = Child(elements, "game");
            var game = go.AddComponent<BR_GameManager>();
            Audio(elements, "river");
            // Boats travel along y -400 from x -1200, past the checkpoint at 0, to x 1200.
            Marker(elements, "startBoat", -1200, -400);
            Marker(elements, "endBoat", 1200, -400);
            Marker(elements, "checkPointBoat", 0, -400);
            // Dinos rise from y -1200 up to y -300, the height of the four start points below.
            Marker(elements, "endYPos", 0, -1200);
            Marker(elements, "startYdino01", 0, -300);
            Marker(elements, "tipsPos", 0, 0);
            game.startPositions = new System.Collections.Generic.List<GameObject>();
            // The four start points lie 260 apart at y -300, and each is named from its x, so -390
            // gives "start-390".
            foreach (var x in new[] { -390, -130, 130, 390 }) game.startPositions.Add(Marker(elements, "start" + x, x, -300));
            game.eatLine = Marker(elements, "eatLine", 0, 0);

            var boat = Prefab(prefabs, "boat", typeof(SpriteRenderer), typeof(Animator), typeof(BR_Boat));
            Box(boat, 200, 100);
            var boatScript = boat.GetComponent<BR_Boat>();
            // The Animator is taken from the boat template itself, so every pooled copy uses its
            // own animator.
            boatScript.anim = boat.GetComponent<Animator>();
            boatScript.food = new System.Collections.Generic.List<GameObject>();
            // The food children are added in the order fish, meat, vege, so a food's index in the
            // list is its id, 0 to 2.
            foreach (var food in new[] { "fish", "meat", "vege" }) boatScript.food.Add(Renderer(boat, food).gameObject);
            // There are six boats and, on the next line, a list holding a single dino pool of
            // four.
            game.boatSpawner = Pool(go, "boats", boat, 6);
            game.dinosSpawner = new System.Collections.Generic.List<ObjectsPool> { Pool(go, "dinos", Dino(prefabs), 4) };

            game.bar = Add<Image>(elements, "bar");
            game.waterParticles = Add<ParticleSystem>(elements, "water");
            game.leafRiver = Child(elements, "leaf", typeof(SpriteRenderer), typeof(Animator));
            game.shell = Child(elements, "shell", typeof(SpriteRenderer));
            game.waves = Child(elements, "waves", typeof(SpriteRenderer), typeof(SpriteScroller));
            game.stegosaur = Renderer(elements, "stegosaur").gameObject;
            game.tips = Child(elements, "tips", typeof(MeshRenderer), typeof(TextMesh));
            game.happy = Child(elements, "happy", typeof(SpriteRenderer));
            game.angry = Child(elements, "angry", typeof(SpriteRenderer));
            // The mlask object carries an AudioSource, and the field receives the legacy Animation
            // component added to it.
            game.mlask = Child(elements, "mlask", typeof(AudioSource)).AddComponent<Animation>();
            game.shelfs = Child(elements, "shelfs");
            var shelfs = game.shelfs.AddComponent<BR_Shelf>();
            shelfs.foodSpawner = new System.Collections.Generic.List<ObjectsPool>();
            string[] icons = { "fishIcon", "meatIcon", "vegeIcon" };
            // One shelf, icon template and pool is made for each food id, in the same fish, meat,
            // vege order.
            for (int i = 0; i < 3; i++)
            {
                var shelf = Renderer(game.shelfs, "polka" + (i + 1));
                shelf.sprite = SizedSprite(150, 100);
                // The shelves polka1 to polka3 sit at local x 100, 300 and 500, at y -100 inside
                // the shelfs parent.
                shelf.transform.localPosition = new Vector3(100 + 200 * i, -100);
                var icon = Prefab(prefabs, icons[i]);
                Box(icon, 100, 100);
                // The icon's foodId is its loop index, so fishIcon gets 0 and vegeIcon gets 2.
                icon.AddComponent<BR_Food>().foodId = i;
                Child(icon, "count", typeof(MeshRenderer), typeof(TextMesh));
                // Each icon pool holds a single copy, and foodSpawner keeps the same order as the
                // ids.
                shelfs.foodSpawner.Add(Pool(go, icons[i], icon, 1));
            }
        }

        /// <summary>
        /// Builds the dino template: a tall 200x400 box with a cloud showing the food it wants, and
        /// a head with its own collider that eats.
        /// </summary>
        static GameObject Dino(GameObject prefabs)
        {
            var go = Prefab(prefabs, "dino01", typeof(SpriteRenderer), typeof(Animator), typeof(AudioSource));
            Box(go, 200, 400);
            var dino = go.AddComponent<BR_Dino>();
            dino.animator = go.GetComponent<Animator>();
            dino.audioSource = go.GetComponent<AudioSource>();
            // The clips are listed in the order up, happy, barf.
            dino.audioSources = new System.Collections.Generic.List<AudioClip> { Clip("up"), Clip("happy"), Clip("barf") };
            dino.cloud = Renderer(go, "cloud").gameObject;
            // The cloud sits 300 units above the dino and holds one icon for each food, in the
            // same id order as the boats.
            dino.cloud.transform.localPosition = new Vector3(0, 300);
            dino.foodToEat = new System.Collections.Generic.List<GameObject>();
            foreach (var food in new[] { "fish", "meat", "vege" }) dino.foodToEat.Add(Renderer(dino.cloud, food).gameObject);
            dino.head = Renderer(go, "head").gameObject;
            dino.head.transform.localPosition = new Vector3(0, 100);
            Box(dino.head, 200, 100);
            // BR_Eat on the head is pointed at the dino's root object, so the head's collider can
            // reach the whole dino.
            dino.head.AddComponent<BR_Eat>().parent = go;
            Child(dino.head, "point");
            dino.neck = new System.Collections.Generic.List<GameObject> { Renderer(go, "neck1").gameObject, Renderer(go, "neck2").gameObject };
            return go;
        }

        /// <summary>BRN (in pixels: the camera shows 1080x1920 and follows the boat): the manager with
        /// three wall pools (layer 11, 400x1200), a centre wall pool, two barrel pools, a gold pool and a
        /// boost pool (with its helper collider); the boat with its collider child, life bar and texts.</summary>
        public static void Brn(GameObject elements)
        {
            // The camera is kept so that the boat's follow script can be added to it and the boat
            // can be given its object.
            var camera = Camera(960, true);
            var prefabs = Prefabs(elements);
            Marker(elements, "startBoatPos", 0, -600);
            var game = Child(elements, "game").AddComponent<BRN_GameManager>();
            game.wallSpawner = new System.Collections.Generic.List<ObjectsPool>();
            // The wall pools walls0 to walls2 have four copies each; layer 11 makes each wall a
            // solid box, and each hit costs 0.5 of the boat's life.
            for (int i = 0; i < 3; i++) game.wallSpawner.Add(Pool(game.gameObject, "walls" + i, Stuff(prefabs, "wall" + i, 400, 1200, 11, 0.5f), 4));
            game.centerSpawner = new System.Collections.Generic.List<ObjectsPool> { Pool(game.gameObject, "center", Stuff(prefabs, "wallCenter", 300, 300, 11, 0.5f), 3) };
            game.barrierSpawner = new System.Collections.Generic.List<ObjectsPool>();
            // The two barrier kinds, beka0 and beka1, are 100x100 triggers on layer 4 that cost
            // 0.25 of the boat's life each.
            for (int i = 0; i < 2; i++) game.barrierSpawner.Add(Pool(game.gameObject, "barriers" + i, Stuff(prefabs, "beka" + i, 100, 100, 4, 0.25f), 6));
            // Gold is a layer 0 trigger that costs no life.
            game.goldSpawner = new System.Collections.Generic.List<ObjectsPool> { Pool(game.gameObject, "golds", Stuff(prefabs, "gold", 80, 80, 0, 0), 6) };
            var boost = Stuff(prefabs, "boost", 80, 80, 0, 0.25f);
            // The boost has a trigger circle on a helper child, which carries its own BRN_Stuff.
            var helper = Child(boost, "helper", typeof(SpriteRenderer), typeof(CircleCollider2D));
            helper.GetComponent<Collider2D>().isTrigger = true;
            var helperStuff = helper.AddComponent<BRN_Stuff>();
            helperStuff.colliderHelper = true;
            // Only the helper is marked colliderHelper, and the boost's own script is pointed at
            // it, so the two halves can find each other.
            boost.GetComponent<BRN_Stuff>().colliderHelperObjScript = helperStuff;
            game.boostSpawner = Pool(game.gameObject, "boosts", boost, 3);
            game.vikingClips = new System.Collections.Generic.List<AudioClip> { Clip("viking") };
            game.cieslaClip = Clip("ciesla");
            // The birds list starts empty, and no birds are added here.
            game.birds = new System.Collections.Generic.List<GameObject>();
            game.vikingAudioSource = Audio(elements, "viking");
            game.riverAudioSource = Audio(elements, "river");

            var go = Child(elements, "boat", typeof(SpriteRenderer), typeof(Rigidbody2D), typeof(Animator));
            var boat = go.AddComponent<BRN_Boat>();
            game.boatScript = boat;
            boat.gameManager = game;
            boat.boatStates = new System.Collections.Generic.List<Sprite>();
            // There are eight boat-state sprites, each 100x200.
            for (int i = 0; i < 8; i++) boat.boatStates.Add(SizedSprite(100, 200));
            boat.hitClips = new System.Collections.Generic.List<AudioClip> { Clip("hit") };
            boat.boatClips = new System.Collections.Generic.List<AudioClip> { Clip("row") };
            boat.explosionAudioClip = Clip("explosion");
            boat.myAudioHits = Audio(go, "hits");
            boat.myAudioSwim = Audio(go, "swim");
            boat.explosion = Child(elements, "explosion", typeof(SpriteRenderer), typeof(Animator));
            boat.cameraObject = camera.gameObject;
            boat.textPoints = Child(elements, "points", typeof(MeshRenderer), typeof(TextMesh));
            boat.cieslaIcon = Child(elements, "ciesla", typeof(SpriteRenderer));
            boat.wood = Add<ParticleSystem>(elements, "wood");
            var collider = Child(go, "collider");
            // The boat's hit box, 80x180, is on a child; boatCollider holds that child's
            // transform, not the collider.
            Box(collider, 80, 180);
            boat.boatCollider = collider.transform;
            boat.waves = Child(go, "waves").transform;
            // The trail is on the boat's own object, not on a child.
            boat.trail = go.AddComponent<TrailRenderer>();
            boat.lifeBar = Add<Image>(go, "life");
            // Camera2DFollow goes on the camera and tracks the boat's transform; verticalonly is
            // set to true.
            boat.camera2DFollowScript = camera.gameObject.AddComponent<UnityStandardAssets._2D.Camera2DFollow>();
            boat.camera2DFollowScript.target = go.transform;
            boat.camera2DFollowScript.verticalonly = true;
        }

        /// <summary>A river piece of BRN: its sprite, collider (a trigger unless it is a wall), layer and
        /// the share of the boat's life that hitting it costs.</summary>
        static GameObject Stuff(GameObject prefabs, string name, float width, float height, int layer, float life)
        {
            // Every river piece also gets an AudioSource.
            var go = Prefab(prefabs, name, typeof(SpriteRenderer), typeof(AudioSource));
            go.layer = layer;
            go.GetComponent<SpriteRenderer>().sprite = SizedSprite(width, height);
            // Layer 11, the walls, keeps a solid collider; every other layer gets a trigger, so
            // beka on layer 4 and gold on layer 0 are triggers.
            Box(go, width, height).isTrigger = layer != 11;
            var stuff = go.AddComponent<BRN_Stuff>();
            // getBoatLife is the share of life given by the caller: 0.5 for walls, 0.25 for
            // barriers and the boost, 0 for gold.
            stuff.getBoatLife = life;
            return go;
        }

        /// <summary>BUB (in pixels: the camera shows 1080x1920): the controller on game_root, the board's
        /// "balls" parent, the ball pool (balls tagged Player with a 45-unit collider and a trail), the
        /// slingshot with its rubber and pointer at (0, -500), the oil, the texts and sounds.</summary>
        public static void Bub(GameObject elements)
        {
            // At a size of 960 and an aspect of 9:16, the view is 1080x1920.
            Camera(960, true);
            var prefabs = Prefabs(elements);
            var root = Child(elements, "game_root");
            var game = root.AddComponent<BUB_GameController>();
            Child(elements, "balls");
            var ball = Prefab(prefabs, "ball", typeof(SpriteRenderer), typeof(Animator), typeof(Rigidbody2D), typeof(CircleCollider2D));
            // Balls are tagged Player and have a collider radius of 45.
            ball.tag = "Player";
            ((CircleCollider2D)ball.GetComponent<Collider2D>()).radius = 45;
            // Each ball's neighbors list starts empty on the template, so each pooled copy starts
            // with one.
            ball.AddComponent<BUB_Ball>().neighbors = new System.Collections.Generic.List<BUB_Ball>();
            Child(ball, "trail", typeof(TrailRenderer));
            // The ball pool holds 60 copies.
            game.ballsPool = Pool(root, "balls", ball, 60);
            var plus = Prefab(prefabs, "plus", typeof(RectTransform), typeof(BUB_PlusPoints));
            Child(plus, "plusPoints", typeof(RectTransform), typeof(Text));
            game.plusPointsPool = Pool(root, "plusPoints", plus);
            game.minigameCanvas = Child(elements, "canvas", typeof(RectTransform), typeof(Canvas));
            game.movesText = Add<Text>(game.minigameCanvas, "moves");
            game.comboText = Add<Text>(game.minigameCanvas, "combo");
            game.oil = Child(elements, "oil", typeof(SpriteRenderer), typeof(Animator));
            // For each name, the field named name + "Sound" (such as slingshotSound) gets its own
            // AudioSource; if a name has no public field of that name, GetField returns null and
            // SetValue throws.
            foreach (var sound in new[] { "slingshot", "hitWall", "hitBall", "destroy", "points", "slideDown" })
                typeof(BUB_GameController).GetField(sound + "Sound").SetValue(game, Audio(root, sound));
            // shotSound and pullSound are clips, not sources.
            game.shotSound = Clip("shot");
            game.pullSound = Clip("pull");

            var slingshotObject = Child(elements, "slingshot");
            // The slingshot's world position is (0, -500), and its rubber and pointer are children
            // that move with it.
            slingshotObject.transform.position = new Vector3(0, -500);
            var rubber = Renderer(slingshotObject, "rubber");
            // Only the rubber gets an Animator.
            rubber.gameObject.AddComponent<Animator>();
            var slingshot = slingshotObject.AddComponent<BUB_Slingshot>();
            // As with the other games, the slingshot and the controller each hold the other.
            slingshot.game = game;
            slingshot.pointer = Renderer(slingshotObject, "pointer").gameObject;
            game.slingshot = slingshot;
        }

        /// <summary>A particle system with its renderer (Unity's ParticleSystemRenderer, a Renderer).</summary>
        static ParticleSystem Particles(GameObject parent, string name)
        {
            var particles = Add<ParticleSystem>(parent, name);
            // The renderer goes on the particle system's own object.
            particles.gameObject.AddComponent<Renderer>();
            return particles;
        }

        /// <summary>CAR (in pixels: the camera shows 1080x1920): the controller with its background and
        /// the pools of gold and lava (20x20 boxes) and of the gold dropped on the tracks; the trolley at
        /// y -400 with its collector (tagged Player, 150x60, 50 above it), its wheels' collider below, its
        /// wheels, shadows, gold piles and tipped sprites.</summary>
        public static void Car(GameObject elements)
        {
            // At a size of 960 and an aspect of 9:16, the view is 1080x1920.
            Camera(960, true);
            var prefabs = Prefabs(elements);
            var root = Child(elements, "game");
            var game = root.AddComponent<CAR_GameController>();
            Renderer(Child(root, "background"), "bg01");
            // Gold and lava share Thrown's template layout and differ only in their script type.
            game.goldPool = Pool(root, "golds", Thrown(prefabs, "gold", typeof(CAR_Gold)));
            game.lavaPool = Pool(root, "lavas", Thrown(prefabs, "lava", typeof(CAR_Lava)));
            var dropped = Prefab(prefabs, "droppedGold", typeof(SpriteRenderer), typeof(Animator), typeof(CAR_DroppedGold));
            // Dropped gold has a solid 20x20 box, whereas thrown gold and lava get triggers.
            Box(dropped, 20, 20);
            game.droppedGoldPool = Pool(root, "droppedGolds", dropped);
            game.explosion = Add<Animator>(elements, "explosion");
            // The explosion's controller holds a single 0.5-second clip and leads to an "exploded"
            // state, whose behaviour disables the object when that state is entered.
            game.explosion.runtimeAnimatorController = new RuntimeAnimatorController
            {
                animationClips = new[] { new AnimationClip { name = "explosion", length = 0.5f } },
                exits = { { "explosion", "exploded" } },
                behaviours = { { "exploded", new StateMachineBehaviour[] { new DisableGameObjectOnStateEnter() } } },
            };
            game.points = Add<Text>(elements, "points");
            game.pointsParticle = Particles(elements, "pointsParticle");
            // Source fields are found as name + "Sound", such as sparksSound; the clip fields
            // below are found by the bare name, so the two lists follow different naming rules.
            foreach (var sound in new[] { "sparks", "trolley", "volcano", "tracks" })
                typeof(CAR_GameController).GetField(sound + "Sound").SetValue(game, Audio(root, sound));
            foreach (var clip in new[] { "collectGold", "collectLava", "turnOverFull", "turnOverMedium", "turnOverEmpty", "throwGold", "throwLava", "dropSmall", "dropBig" })
                typeof(CAR_GameController).GetField(clip).SetValue(game, Clip(clip));

            var go = Renderer(elements, "trolley").gameObject;
            // The trolley is at world y -400.
            go.transform.position = new Vector3(0, -400);
            var trolley = go.AddComponent<CAR_TrolleyController>();
            game.trolley = trolley;
            trolley.game = game;
            // The thirteen part renderers are only named children of the trolley and are kept in
            // no field here.
            foreach (var part in new[] { "tripped1left", "tripped2left", "tripped1right", "tripped2right", "goldPile1", "goldPile1.5", "goldPile2", "goldPile2.5", "goldPile3", "wheel1", "wheel2", "wheelShadow1", "wheelShadow2" })
                Renderer(go, part);
            var collector = Child(go, "collector");
            collector.tag = "Player";
            // The collector sits 50 units above the trolley and is a 150x60 trigger tagged Player.
            collector.transform.localPosition = new Vector3(0, 50);
            Box(collector, 150, 60).isTrigger = true;
            trolley.wheelsCollider = Child(go, "wheels");
            // The wheels' box, 40x20, sits 60 units below the trolley and is solid, unlike the
            // collector.
            trolley.wheelsCollider.transform.localPosition = new Vector3(0, -60);
            Box(trolley.wheelsCollider, 40, 20);
            trolley.wheelsParticle = Particles(go, "wheelsParticle");
        }

        /// <summary>
        /// Makes a falling-object template: physics, a trail, an animator, the given script and a
        /// 20x20 trigger box.
        /// </summary>
        static GameObject Thrown(GameObject prefabs, string name, Type script)
        {
            var go = Prefab(prefabs, name, typeof(SpriteRenderer), typeof(Animator), typeof(Rigidbody2D), typeof(TrailRenderer), script);
            Box(go, 20, 20).isTrigger = true;
            return go;
        }

        /// <summary>CS (in pixels: the camera shows 1920x1080): the manager on "game" with its bounds and
        /// start points, the scenery that it recycles, the ankh (+300), the ghost and the forks, the
        /// platform pool (layer 11) and the poof pool; the hero (the cow) on the start platform.</summary>
        public static void Cs(GameObject elements)
        {
            Camera(540);
            var prefabs = Prefabs(elements);
            // Each entry is "name:y", and the marker is placed at x 0 and that y, so
            // "boundHigh:400" gives boundHigh at (0, 400).
            foreach (var marker in new[] { "boundHigh:400", "boundCenterUp:150", "boundCenterDown:-100", "boundLow:-350", "startForksPoint:-450",
                "startFlames1:-500", "startTorch:0", "startSign:100", "startSignLong:0", "startColumn:-200", "startCamera:0", "startHeroPoint:-300" })
                Marker(elements, marker.Split(':')[0], 0, float.Parse(marker.Split(':')[1]));
            // The "start" marker at y -330 gets a solid 300x20 box.
            Box(Marker(elements, "start", 0, -330), 300, 20);
            Child(elements, "podest");
            var go = Child(elements, "game");
            var game = go.AddComponent<CS_GameManager>();
            // Each name is the exact field name of a public GameObject field, filled by reflection
            // with a renderer object.
            foreach (var part in new[] { "torch", "column", "sign", "signLong", "flames1", "flames2", "bat", "boundsUp", "boundsCenterUp" })
                typeof(CS_GameManager).GetField(part).SetValue(game, Renderer(elements, part).gameObject);
            // The Pickup ids are 3 for the ankh, 4 for the ghost and 1 for the forks.
            game.ankh = Pickup(elements, "ankh", 3);
            game.ghost = Pickup(elements, "ghost", 4);
            game.forks = Pickup(elements, "forks", 1);
            // The scene's forks get a solid collider, while the pooled forks made below keep the
            // trigger.
            game.forks.GetComponent<Collider2D>().isTrigger = false;
            game.stopSymbol = Child(elements, "stopSymbol");
            game.stopFront = Add<Image>(game.stopSymbol, "stopFront");
            game.stopIcons = new System.Collections.Generic.List<Image>();
            // The stop symbol carries a front image and three icon images, which go into stopIcons
            // in the order icon0 to icon2.
            for (int i = 0; i < 3; i++) game.stopIcons.Add(Add<Image>(game.stopSymbol, "icon" + i));
            game.textPoints = Child(elements, "points", typeof(MeshRenderer), typeof(TextMesh));
            game.platforms = new System.Collections.Generic.List<GameObject>();
            game.poofs = new System.Collections.Generic.List<GameObject>();
            // The platform template is a Pickup of id 0, moved to layer 11 and given a solid
            // collider.
            var platform = Pickup(prefabs, "platform", 0);
            platform.layer = 11;
            platform.GetComponent<Collider2D>().isTrigger = false;
            game.spawnerPlatform = Pool(go, "platforms", platform);
            // The fork pool holds two copies and the poof pool four.
            game.spawnerForks = Pool(go, "forks", Pickup(prefabs, "fork", 1), 2);
            game.spawnerPoof = Pool(go, "poofs", Prefab(prefabs, "poof", typeof(ParticleSystem)), 4);

            var hero = Renderer(elements, "hero").gameObject;
            // The hero gets a Rigidbody2D, and its 100x100 box is held in colCow.
            hero.AddComponent<Rigidbody2D>();
            var cow = hero.AddComponent<CS_Cow>();
            game.cow = hero;
            game.cowScrpit = cow;
            cow.gameManager = game;
            cow.colCow = Box(hero, 100, 100);
            // The animator is on a cow_anim child, with the chain body/head_0 under it.
            cow.animCow = Add<Animator>(hero, "cow_anim");
            Child(Child(cow.animCow.gameObject, "body"), "head_0");
            cow.poofNose1 = Add<ParticleSystem>(hero, "poofNose1");
            cow.poofNose2 = Add<ParticleSystem>(hero, "poofNose2");
            // poofStuff is placed under elements, not under the hero, so it doesn't move with the
            // cow.
            cow.poofStuff = Add<ParticleSystem>(elements, "poofStuff");
            cow.audioPlatform = new System.Collections.Generic.List<AudioClip> { Clip("platform") };
            cow.cowPoints = Clip("points");
            cow.cowDie = Clip("die");
            cow.cowStop = Clip("stop");
            cow.platformSuperJump = Clip("superJump");
            cow.audioPlayCow = Audio(hero, "cow");
            cow.audioPlayCow2 = Audio(hero, "cow2");
            cow.audioPlayPlatform = Audio(hero, "platform");
            cow.shieldCow = Child(hero, "shield");
            cow.buttonLeft = Add<Image>(elements, "left");
            cow.buttonRight = Add<Image>(elements, "right");
        }

        /// <summary>A CS_Stuff of that kind (0 platform, 1 forks, 3 ankh, 4 ghost) with its sprites and a
        /// trigger box.</summary>
        static GameObject Pickup(GameObject parent, string name, int id)
        {
            // Every pickup gets a 200x40 trigger box; callers turn it solid where needed.
            var go = Renderer(parent, name).gameObject;
            Box(go, 200, 40).isTrigger = true;
            var stuff = go.AddComponent<CS_Stuff>();
            stuff.id = id;
            // Both sprites are set, so switching between the normal and special look always has a
            // sprite to use.
            stuff.sprNormaln = Sprite();
            stuff.sprSpecial = Sprite();
            return go;
        }

        /// <summary>DP (in pixels: the camera shows 1920x1080): the manager on "game" with the grids'
        /// start points (a grid of r x c lays its dinosaurs at multiples of the point's x/c and y/r),
        /// the tip and the pool of dinosaurs ("trice": body, eye and splash, a 150-unit box).</summary>
        public static void Dp(GameObject elements)
        {
            Camera(540);
            var prefabs = Prefabs(elements);
            // All nine start markers share the point (600, 400); their names skip 02 and 05.
            foreach (var start in new[] { "01", "03", "04", "06", "07", "08", "09", "10", "11" }) Marker(elements, "start" + start, 600, 400);
            var go = Child(elements, "game");
            var game = go.AddComponent<DP_GameManager>();
            game.dinosList = new System.Collections.Generic.List<GameObject>();
            game.sounds = new System.Collections.Generic.List<AudioClip> { Clip("paint") };
            game.audio01 = Audio(go, "audio01");
            game.audio02 = Audio(go, "audio02");
            game.tips = Child(elements, "tips", typeof(MeshRenderer), typeof(TextMesh));
            // The template is named "trice" and has a 150x150 box, with body, eye (oko) and splash
            // renderers as children.
            var dino = Prefab(prefabs, "trice", typeof(Animator), typeof(DP_Dino));
            Box(dino, 150, 150);
            foreach (var part in new[] { "body", "oko", "splash" }) Renderer(dino, part);
            // The dino pool holds twelve copies.
            game.dinoToSpawn = Pool(go, "dinos", dino, 12);
        }

        /// <summary>HH (in pixels: the camera shows 1920x1080): the manager on "game" with its scenery,
        /// tutorial clouds, hearts and the food pool (good and bad sprites, thrown from three points on
        /// each side at x -900 and 900); the hydra's "body" with its animator's layers, its touch zones
        /// (left of -200, right of 200) and three heads, each with its tongue (a trigger at x -300, 0 or
        /// 300) and points text.</summary>
        public static void Hh(GameObject elements)
        {
            Camera(540);
            var prefabs = Prefabs(elements);
            // The four cloud start markers share (1000, 400), and the cloud end marker below is at
            // (-1000, 400).
            foreach (var marker in new[] { "startCloud1", "startCloud2", "startCloud1First", "startCloud2First" }) Marker(elements, marker, 1000, 400);
            Marker(elements, "fishStart", -1000, -400);
            Marker(elements, "boatStart", 1000, -300);
            var go = Child(elements, "game", typeof(AudioSource));
            var game = go.AddComponent<HH_GameManager>();
            // Each name is the exact name of a public GameObject field, filled by reflection with
            // a renderer object.
            foreach (var part in new[] { "boat", "fish", "monster", "cloud1", "cloud2", "heartBroken" })
                typeof(HH_GameManager).GetField(part).SetValue(game, Renderer(elements, part).gameObject);
            game.cloudTut1 = Child(elements, "cloudTut1", typeof(Animator));
            game.cloudTut2 = Child(elements, "cloudTut2", typeof(Animator));
            game.endPointCloud = Marker(elements, "endCloud", -1000, 400).transform;
            game.hydraWakeUp = Clip("wakeUp");
            game.foods = new System.Collections.Generic.List<GameObject>();
            game.leftPoints = new System.Collections.Generic.List<GameObject>();
            game.rightPoints = new System.Collections.Generic.List<GameObject>();
            for (int i = 0; i < 3; i++)
            {
                // i runs 0 to 2, so the throw points lie at y -50, 0 and 50 on each side.
                game.leftPoints.Add(Marker(elements, "left" + i, -900, 50 * (i - 1)));
                game.rightPoints.Add(Marker(elements, "right" + i, 900, 50 * (i - 1)));
            }
            game.hearts = new System.Collections.Generic.List<GameObject>();
            game.heartsBroken = new System.Collections.Generic.List<GameObject>();
            for (int i = 0; i < 3; i++)
            {
                // Each of the three hearts and broken hearts is an object carrying an Image.
                game.hearts.Add(Child(elements, "heart" + i, typeof(Image)));
                game.heartsBroken.Add(Child(elements, "heartBroken" + i, typeof(Image)));
            }
            game.texts = new System.Collections.Generic.List<GameObject>();
            var food = Prefab(prefabs, "food", typeof(SpriteRenderer), typeof(Rigidbody2D), typeof(AudioSource), typeof(CircleCollider2D));
            ((CircleCollider2D)food.GetComponent<Collider2D>()).radius = 30;
            var foodScript = food.AddComponent<HH_Food>();
            foodScript.good = Sprite();
            foodScript.bad = Sprite();
            foodScript.bubbles = Child(food, "bubbles", typeof(ParticleSystem));
            foodScript.waterUp = Child(food, "waterUp", typeof(ParticleSystem));
            game.foodSpawner = Pool(go, "foods", food);

            var body = Child(elements, "body", typeof(AudioSource));
            var animator = body.AddComponent<Animator>();
            // The controller lists ten layers: the base layer, then HeadLeft, HeadMid and
            // HeadRight in a normal, a Sleep and a Sick version.
            animator.runtimeAnimatorController = new RuntimeAnimatorController { layers = new[] { "Base Layer", "HeadLeft", "HeadMid", "HeadRight",
                "HeadLeftSleep", "HeadMidSleep", "HeadRightSleep", "HeadLeftSick", "HeadMidSick", "HeadRightSick" } };
            var hydra = body.AddComponent<HH_Hydra>();
            // The touch-zone points are at x -200 and 200.
            hydra.leftPoint = Marker(elements, "leftPoint", -200, 0);
            hydra.rightPoint = Marker(elements, "rightPoint", 200, 0);
            hydra.barf = Clip("barf");
            hydra.normal = Clip("normal");
            Renderer(elements, "icon_mid");
            // Each entry is "head:x"; the head marker sits under body at that world x, with y 0.
            foreach (var head in new[] { "HeadLeft:-300", "HeadMid:0", "HeadRight:300" })
            {
                var headObject = Marker(body, head.Split(':')[0], float.Parse(head.Split(':')[1]), 0);
                var tongue = Child(headObject, "tongue", typeof(AudioSource));
                // Each tongue is a 100x400 trigger with its own AudioSource and particles.
                Box(tongue, 100, 400).isTrigger = true;
                Child(tongue, "particles", typeof(ParticleSystem));
                var text = Child(headObject, "text", typeof(MeshRenderer), typeof(TextMesh));
                // game.texts receives the head texts in the order left, mid, right.
                game.texts.Add(text);
                Child(headObject, "textPoint");
            }
        }

        /// <summary>LW (in pixels: the camera shows 1080x1920): the belt on "game" (layer Player) with
        /// its three parts (x 300, 640 apart) carrying the items up from the spawn point (y -500) to the
        /// kill point (y 600); three trash cans (layer Enemies, tagged Interactive) at x -400 covering
        /// y -450 to 450; the item pool (an icon, a splash and the invalid mark).</summary>
        public static void Lw(GameObject elements)
        {
            // At a size of 960 and an aspect of 9:16, the view is 1080x1920.
            Camera(960, true);
            var prefabs = Prefabs(elements);
            Audio(elements, "sounds");
            var go = Child(elements, "game", typeof(AudioSource));
            // The belt's object is on the Player layer and the trash cans are on the Enemies
            // layer.
            go.layer = LayerMask.NameToLayer("Player");
            var belt = go.AddComponent<LW_Belt>();
            belt.killPoint = Marker(elements, "kill", 300, 600).transform;
            belt.spawnPoint = Marker(elements, "spawn", 300, -500).transform;
            belt.audioSource = Audio(elements, "beltSounds").gameObject;
            // All five clip fields share the single clip named "item".
            belt.fish = belt.exhaust = belt.shoe = belt.bottle = belt.fail = Clip("item");
            belt.foodSprites = new[] { Sprite(), Sprite() };
            belt.trashSprites = new[] { Sprite(), Sprite() };
            // The food sprites and colours each have two entries.
            belt.foodColors = new[] { Color.red, Color.green };
            belt.beltParts = new Transform[3];
            for (int i = 0; i < 3; i++)
            {
                // With i from 0 to 2, the parts lie at x 300 and y 0, -640 and -1280; each box is
                // 600x640, so they stack edge to edge.
                var part = Marker(go, "part_" + i, 300, -640 * i);
                Box(part, 600, 640);
                belt.beltParts[i] = part.transform;
            }
            belt.trashCans = new LW_Trash[3];
            for (int i = 0; i < 3; i++)
            {
                // The cans sit at y -300, 0 and 300; with boxes 300 tall, together they cover y
                // -450 to 450.
                var can = Marker(elements, "can" + i, -400, 300 * (i - 1));
                can.layer = LayerMask.NameToLayer("Enemies");
                can.tag = "Interactive";
                foreach (var type in new[] { typeof(SpriteRenderer), typeof(Animator), typeof(AudioSource) }) can.AddComponent(type);
                Box(can, 200, 300);
                var trash = can.AddComponent<LW_Trash>();
                trash.statusText = Add<TextMesh>(can, "status");
                // Every can shares the belt's beltSounds object as its audioSource.
                trash.audioSource = belt.audioSource;
                belt.trashCans[i] = trash;
            }
            var item = Prefab(prefabs, "item", typeof(Animator), typeof(CircleCollider2D));
            // When the item's animator enters its idle state, it clears the "splash" flag.
            item.GetComponent<Animator>().runtimeAnimatorController = new RuntimeAnimatorController
            {
                behaviours = { { "idle", new StateMachineBehaviour[] { new ClearFlagsBehaviour { flagsToClear = new[] { "splash" } } } } },
            };
            ((CircleCollider2D)item.GetComponent<Collider2D>()).radius = 50;
            var beltItem = item.AddComponent<LW_BeltItem>();
            beltItem.iconRenderer = Add<SpriteRenderer>(item, "icon");
            beltItem.splashRenderer = Add<SpriteRenderer>(item, "splash");
            beltItem.invalidObject = Child(item, "invalid");
            belt.pool = Pool(go, "items", item);
        }

        /// <summary>M3 (in pixels: the camera shows 1080x1920): the board at the origin (tiles 130
        /// apart from (-455, -530)) with its explosion and sounds, and the pools of tiles, bombs (tagged
        /// Deadly) and hourglasses (TimeObject): each a 130-unit box with its moves counter, ice, glow and
        /// sparkle.</summary>
        public static void M3(GameObject elements)
        {
            // At a size of 960 and an aspect of 9:16, the view is 1080x1920.
            Camera(960, true);
            var prefabs = Prefabs(elements);
            var go = Child(elements, "board");
            var board = go.AddComponent<M3_BoardControll>();
            // The pools hold 80 tiles, 8 bombs and 8 hourglasses.
            board.blocksPool = Pool(go, "blocks", Tile(prefabs, "block", "Untagged"), 80);
            board.bombsPool = Pool(go, "bombs", Tile(prefabs, "bomb", "Deadly"), 8);
            board.hourglassesPool = Pool(go, "hourglasses", Tile(prefabs, "hourglass", "TimeObject"), 8);
            board.explosion = Child(elements, "explosion", typeof(Animator));
            // For each name, the field named name + "Sound" gets its own AudioSource on the board;
            // each such field must exist.
            foreach (var sound in new[] { "bomb", "destroy", "swap", "slideDown", "hourglass", "ticking", "finalExplosion", "fire" })
                typeof(M3_BoardControll).GetField(sound + "Sound").SetValue(board, Audio(go, sound));
        }

        /// <summary>
        /// Every tile kind shares one layout (a 130x130 box, a moves counter with an effect, ice,
        /// glow and sparkle), and only its tag marks its kind.
        /// </summary>
        static GameObject Tile(GameObject prefabs, string name, string tag)
        {
            var tile = Prefab(prefabs, name, typeof(SpriteRenderer), typeof(Animator));
            tile.tag = tag;
            Box(tile, 130, 130);
            var block = tile.AddComponent<M3_BlockControll>();
            // The kind flags are derived from the tag, so an "Untagged" block has neither flag
            // set.
            block.isBomb = tag == "Deadly";
            block.isHourglass = tag == "TimeObject";
            var moves = Child(tile, "moves", typeof(Animator));
            Child(moves, "effect");
            Child(tile, "ice");
            Child(tile, "glow", typeof(Animator));
            Renderer(tile, "sparkle");
            return tile;
        }

        /// <summary>MEM (in pixels: the camera shows 1920x1080): the controller on "board" with its texts,
        /// icons and sounds, and the card pool (back, front, shadow and symbol); a bug that crawls over
        /// the board.</summary>
        public static void Mem(GameObject elements)
        {
            // At a size of 540 the view is 1080 units tall.
            Camera(540);
            var prefabs = Prefabs(elements);
            var go = Child(elements, "board");
            var game = go.AddComponent<MEM_GameController>();
            // The text fields and the sound fields are filled by reflection, from the exact names
            // and from name + "Sound" respectively.
            foreach (var text in new[] { "movesText", "comboText", "bonusText", "toShuffleText", "nextRoundText" })
                typeof(MEM_GameController).GetField(text).SetValue(game, Add<Text>(elements, text));
            game.errors = Add<Image>(elements, "errors");
            game.shuffle = Add<Image>(elements, "shuffle");
            foreach (var sound in new[] { "turnOver", "shuffle", "fadeOut", "lose" })
                typeof(MEM_GameController).GetField(sound + "Sound").SetValue(game, Audio(go, sound));
            var card = Prefab(prefabs, "card", typeof(MEM_CardController));
            // Each card has a 200x280 box.
            Box(card, 200, 280);
            foreach (var side in new[] { "back_side", "front_side", "shadow", "symbol" }) Renderer(card, side);
            // Find only succeeds because the loop above has already made the "symbol" child.
            card.transform.Find("symbol").gameObject.AddComponent<Animator>();
            // The card pool holds twelve copies.
            game.cardsPool = Pool(go, "cards", card, 12);

            var bug = Child(elements, "bug");
            var mem = bug.AddComponent<MEM_Bug>();
            mem.smashBugSound = Audio(bug, "smash");
            // limbs holds a single entry, the legs, and dead_bug is a renderer that is kept in no
            // field.
            mem.limbs = new System.Collections.Generic.List<GameObject> { Renderer(bug, "legs").gameObject };
            Renderer(bug, "dead_bug");
        }
    }
}
