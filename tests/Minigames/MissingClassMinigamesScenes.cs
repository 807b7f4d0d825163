// The host's part for the minigames of issue 15: the game's own objects that each scene holds, with
// the inspector fields, children and prefabs that its classes read. Art is left blank.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static Start.Scenes;

namespace Game.Tests
{
    /// <summary>
    /// Builds, for each minigame, the tree of objects its classes read: a main camera, a game_root
    /// child under the given elements object, the game's controller on it, and every field that
    /// controller reads, filled with children, sounds, sprites, pools and empty lists. Shared
    /// helpers do the repeated work, from blank sprites and world placement to inactive templates
    /// and the ObjectsPool that copies each one. Positions are given in world units and sized to
    /// the camera's half height, 960 or 540. Wherever a component's fields must be set before it
    /// runs, its object is kept inactive until they are.
    /// </summary>
    static class MissingClassScenes
    {
        /// <summary>
        /// Makes a new 4×4 texture and a centre-pivoted sprite at 100 pixels per unit, so the
        /// picture is 0.04 world units across; every call returns a fresh texture and sprite.
        /// </summary>
        public static Sprite Blank() { return UnityEngine.Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), new Vector2(0.5f, 0.5f), 100); }

        /// <summary>
        /// Creates a named child of parent and returns the component of type T added to it, so a
        /// caller gets the component and not the object.
        /// </summary>
        public static T Add<T>(GameObject parent, string name) where T : Component { return Child(parent, name).AddComponent<T>(); }

        /// <summary>
        /// Sets the world position, not the local one, and always writes z as 0; it returns the
        /// same object so placement can be chained inside a larger expression.
        /// </summary>
        public static GameObject At(GameObject go, float x, float y) { go.transform.position = new Vector3(x, y, 0); return go; }

        /// <summary>A sprite with a blank picture, optionally with a box collider of that size.</summary>
        public static GameObject SpriteObject(GameObject parent, string name, float colliderSize = 0)
        {
            // The collider is added only for a positive size; the default 0 leaves a plain
            // renderer. SpriteObject(parent, "fly", 80) gives an 80×80 box.
            var go = Child(parent, name);
            go.AddComponent<SpriteRenderer>().sprite = Blank();
            if (colliderSize > 0) go.AddComponent<BoxCollider2D>().size = new Vector2(colliderSize, colliderSize);
            return go;
        }

        /// <summary>The scene's main camera: orthographic, its half height in world units.</summary>
        public static Camera MainCamera(float size, float z = -10, string name = "Main Camera")
        {
            // The "MainCamera" tag is what makes Unity's Camera.main return this camera, whatever
            // name is passed.
            var go = new GameObject(name) { tag = "MainCamera" };
            go.transform.position = new Vector3(0, 0, z);
            var camera = go.AddComponent<Camera>();
            // An orthographic size of 960 shows 1920 world units from bottom to top; 540 shows
            // 1080.
            camera.orthographicSize = size;
            return camera;
        }

        /// <summary>A prefab: built inactive, outside the scene's play.</summary>
        public static GameObject Prefab(string name, params Type[] components)
        {
            // The types passed in are attached as the object is constructed; it starts at the
            // world origin with no parent.
            var go = new GameObject(name, components);
            // Deactivated so the template itself takes no part in play; components added to it
            // afterwards get no Awake until an active copy exists.
            go.SetActive(false);
            return go;
        }

        /// <summary>
        /// Wraps a template in an ObjectsPool on a new child of parent; size defaults to 50 copies
        /// per pool.
        /// </summary>
        public static ObjectsPool Pool(GameObject parent, string name, GameObject prefab, int size = 50)
        {
            var go = Child(parent, name);
            // Unity delays Awake and OnEnable of components added to an inactive object, so the
            // pool is kept inactive until its source object and size are set.
            go.SetActive(false);
            var pool = go.AddComponent<ObjectsPool>();
            pool.sourceObject = prefab;
            pool.singlePoolSize = size;
            // Reactivating here runs the pool's own start-up with the template and size already in
            // place.
            go.SetActive(true);
            return pool;
        }

        /// <summary>
        /// A named clip with its length set to half a second.
        /// </summary>
        public static AudioClip Clip(string name) { return new AudioClip { name = name, length = 0.5f }; }

        /// <summary>A rising "+points" label: the label's object with its text child.</summary>
        public static GameObject PointsLabel<T>(string child) where T : Component
        {
            // The label's root and its text child both carry RectTransform, so they can sit on a
            // UI canvas; T is the game's own points class.
            var go = Prefab("plusPoints", typeof(RectTransform), typeof(T));
            // The child's name comes from the caller: UMAN and BUB2 pass "points", EAS passes
            // "plusPoints".
            Child(go, child, typeof(RectTransform)).AddComponent<Text>();
            return go;
        }

        /// <summary>UMAN: the jellyfish with its bubbles, the controller with its pools of obstacles
        /// (with their body), collects and points labels, and the canvas for the labels.</summary>
        public static void Uman(GameObject elements)
        {
            // A half height of 960 gives a view 1920 units high centred on the origin.
            MainCamera(960);
            var root = Child(elements, "game_root");
            var game = root.AddComponent<UMAN_GameController>();
            game.gameSound = root.AddComponent<AudioSource>();
            game.collectClip = Clip("collect");
            game.dieClip = Clip("die");
            // Obstacles get a radius 80 circle, collects a radius 60 one, and the jellyfish below
            // a radius 70 one, so the sizes compare directly.
            var obstacle = Prefab("obstacle", typeof(SpriteRenderer), typeof(Animator), typeof(UMAN_Obstacle));
            obstacle.AddComponent<CircleCollider2D>().radius = 80;
            SpriteObject(obstacle, "body");
            // 150 obstacle copies against the default 50 collects and 5 points labels.
            game.obstaclesPool = Pool(root, "obstacles", obstacle, 150);
            var collect = Prefab("collect", typeof(SpriteRenderer), typeof(UMAN_Collect));
            collect.AddComponent<CircleCollider2D>().radius = 60;
            game.collectPool = Pool(root, "collects", collect);
            game.plusPointsPool = Pool(root, "plusPoints", PointsLabel<UMAN_PlusPoints>("points"), 5);
            game.obstaclesParent = Child(root, "obstaclesParent").transform;
            game.collectParent = Child(root, "collectParent").transform;
            game.pointsCanvas = Child(root, "pointsCanvas", typeof(RectTransform), typeof(Canvas)).transform;
            // The lists start empty rather than null.
            game.currentObstacles = new System.Collections.Generic.List<UMAN_Obstacle>();
            game.currentCollects = new System.Collections.Generic.List<UMAN_Collect>();

            // The jellyfish is a single scene object, not pooled; it and the controller hold
            // references to each other.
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
            // The pools created first here all hang on game_root beside the spawner.
            MainCamera(960);
            var root = Child(elements, "game_root");
            var spawner = root.AddComponent<EAS_PlatformSpawner>();
            // Each platform piece prefab is built by Piece on layer 8; the centre pool holds 100
            // copies, left and right the default 50.
            spawner.leftPool = Pool(root, "left", Piece("left"));
            spawner.rightPool = Pool(root, "right", Piece("right"));
            spawner.centerPool = Pool(root, "center", Piece("center"), 100);
            // The mushroom's trigger box is on the prefab itself; its "kapelusz" child only
            // carries the picture.
            var mushroom = Prefab("mushroom");
            mushroom.AddComponent<BoxCollider2D>().isTrigger = true;
            SpriteObject(mushroom, "kapelusz");
            spawner.mushroomsPool = Pool(root, "mushrooms", mushroom, 5);
            var egg = Prefab("egg", typeof(SpriteRenderer), typeof(Animator));
            egg.AddComponent<CircleCollider2D>().isTrigger = true;
            spawner.eggsPool = Pool(root, "eggs", egg);
            // A second child named "eggs" is made beside the pool object of that name; the field
            // keeps a direct reference to this one.
            spawner.eggsParent = Child(root, "eggs").transform;
            spawner.mushroomsParent = Child(root, "mushrooms").transform;
            // The first platform sits at (-500, -300), 50 below and 300 left of the bunny placed
            // at (-200, -250).
            spawner.firstPlatformPos = new Vector2(-500, -300);
            spawner.currentPlatforms = new List<GameObject>();
            spawner.currentEggs = new List<GameObject>();
            spawner.currentMushrooms = new List<GameObject>();

            // The bunny is placed before its component is added; At returns the object, so
            // AddComponent gets the EAS_Bunny straight from the chain.
            var bunny = At(Child(root, "bunny", typeof(Rigidbody2D), typeof(Animator)), -200, -250).AddComponent<EAS_Bunny>();
            bunny.gameObject.AddComponent<BoxCollider2D>().size = new Vector2(80, 100);
            // The sensor box 60×40 at offset -40 covers -60 to -20 below the bunny's centre; the
            // body box 80×100 ends at -50, so the sensor reaches 10 units below the body.
            var sensor = Child(bunny.gameObject, "groundCollider").AddComponent<BoxCollider2D>();
            sensor.size = new Vector2(60, 40);
            sensor.offset = new Vector2(0, -40);
            // A layer mask with bit 8 set (1 << 8 = 256), the same layer Piece gives every
            // platform piece, so the mask matches those pieces.
            bunny.groundLayer = 1 << GroundLayer;
            bunny.platforms = spawner;
            bunny.bunnySound = bunny.gameObject.AddComponent<AudioSource>();
            bunny.collectSound = bunny.gameObject.AddComponent<AudioSource>();
            bunny.runClip = Clip("run");
            bunny.jumpClip = Clip("jump");
            bunny.bounceClip = Clip("bounce");
            // The points label pool and its canvas are held by the bunny, not by the spawner.
            bunny.plusPointsPool = Pool(root, "plusPoints", PointsLabel<EAS_PlusPoints>("plusPoints"), 5);
            bunny.pointsParent = Child(root, "pointsCanvas", typeof(RectTransform), typeof(Canvas)).transform;
            spawner.bunny = bunny;
            // The spawner and the input each get the bunny reference after the bunny is fully set
            // up.
            var input = Child(root, "input").AddComponent<EAS_Input>();
            input.bunny = bunny;
        }

        /// <summary>
        /// The layer number shared by Piece and the bunny's groundLayer mask; both must change
        /// together.
        /// </summary>
        const int GroundLayer = 8;

        /// <summary>
        /// A ground piece template: sprite, animator, a 180×60 box, on layer GroundLayer.
        /// </summary>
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
            // The camera is named "camera" but still tagged MainCamera; its half height of 540
            // shows 1080 units.
            MainCamera(540, -10, "camera");
            // Created with no parent, at the scene's top level; At writes z 0, so the position is
            // set again to put z at -10, level with the camera.
            At(Child(null, "cameraStart", typeof(AudioSource)), 0, 0).transform.position = new Vector3(0, 0, -10);
            var root = Child(elements, "game_root", typeof(AudioSource));
            var game = root.AddComponent<RS_GameManager>();
            Child(root, "pointerEnd", typeof(AudioSource));
            Child(root, "pasek", typeof(AudioSource));
            // The stars text is a bare TextMesh; the watch text also carries a MeshRenderer and a
            // legacy Animation.
            Child(root, "textStars").AddComponent<TextMesh>();
            Child(root, "textWatch", typeof(MeshRenderer), typeof(UnityEngine.Animation)).AddComponent<TextMesh>();
            var board = Child(root, "tablica", typeof(AudioSource));
            Child(board, "tablica01", typeof(UnityEngine.Animation));
            foreach (var name in new[] { "cloud1", "cloud2", "plane" }) SpriteObject(root, name);
            SpriteObject(Child(root, "starsSmall"), "small");
            // The three fail lamps and the green, red and blue lamps are all children of the board
            // "tablica", so they move with it.
            game.fail1 = SpriteObject(board, "fail1");
            game.fail2 = SpriteObject(board, "fail2");
            game.fail3 = SpriteObject(board, "fail3");
            game.green = SpriteObject(board, "green");
            game.red = SpriteObject(board, "red");
            game.blue = SpriteObject(board, "blue");
            game.fail = Child(board, "failText");
            // One blank sprite assigned as the star picture.
            game.spriteStar = Blank();
            // Difficulties are stacked 2000 apart: simple at y 0, medium at 2000, hard at 4000.
            game.starsSimple = Constellations(root, "simple", 0);
            game.starsMedium = Constellations(root, "medium", 2000);
            game.starsHard = Constellations(root, "hard", 4000);
            game.stars = new List<GameObject>();
            game.constalations = new List<GameObject>();
            game.pointers = new List<GameObject>();
            // The star template has a radius 30 circle, its own sound source and two sprites, spr1
            // and spr2.
            var star = Prefab("star", typeof(SpriteRenderer), typeof(AudioSource));
            star.AddComponent<CircleCollider2D>().radius = 30;
            var rsStar = star.AddComponent<RS_Star>();
            rsStar.spr1 = Blank();
            rsStar.spr2 = Blank();
            game.star = Pool(root, "stars", star, 10);
            // Lines are drawn by LineRenderer copies from a second pool of 10, the same count as
            // the stars.
            game.pointerPref = Pool(root, "lines", Prefab("line", typeof(LineRenderer)), 10);
            game.star01 = Clip("star01"); game.star02 = Clip("star02"); game.star03 = Clip("star03");
            game.star04 = Clip("star04"); game.star05 = Clip("star05");
        }

        /// <summary>Two constellations of three stars ("1", "2", "3") in a row, 300 apart.</summary>
        static List<GameObject> Constellations(GameObject parent, string name, float y)
        {
            // Called three times, giving six constellations in all, two for each difficulty.
            var list = new List<GameObject>();
            for (int c = 0; c < 2; c++)
            {
                // Constellation c sits at x c·1000, so the two in a row are 1000 apart; names run
                // name0 and name1.
                var constellation = At(Child(parent, name + c), c * 1000, y);
                // Star positions are world ones: in "medium" (y 2000), star 2 of constellation 1
                // lands at (1000 + 600, 2000 + 200) = (1600, 2200).
                for (int i = 1; i <= 3; i++) At(SpriteObject(constellation, i.ToString()), c * 1000 + i * 300, y + i * 100);
                list.Add(constellation);
            }
            return list;
        }

        /// <summary>EGG: a board of two staggered rows (four fields, then three), the shape of two
        /// blocks side by side that the controller deals, and its spawn point.</summary>
        public static void Egg(GameObject elements)
        {
            // A half height of 540 shows 1080 units.
            MainCamera(540);
            var root = Child(elements, "game_root", typeof(AudioSource));
            var game = root.AddComponent<EGG_GameController>();
            // The sound source is the one added to game_root when it was created.
            game.gameSound = root.GetComponent<AudioSource>();
            game.placeClip = Clip("place");
            game.clearClip = Clip("clear");
            game.fields = new List<EGG_Field>();
            var board = Child(root, "fields");
            // First row: four fields at x 0, 150, 300, 450 and y 0.
            for (int i = 0; i < 4; i++) game.fields.Add(At(SpriteObject(board, "field"), i * 150, 0).AddComponent<EGG_Field>());
            // Second row: three fields at x 75, 225, 375 and y 130, each half a step (75) across
            // from the row below, so they sit between its fields.
            for (int i = 0; i < 3; i++) game.fields.Add(At(SpriteObject(board, "field"), 75 + i * 150, 130).AddComponent<EGG_Field>());
            game.currentBlocks = new List<GameObject>();
            // The pair template stays at the origin, so block b placed at world (150, 0) lies one
            // field step to the right of block a.
            var pair = Prefab("pair");
            // Each block records its place in the shape as text: "center" for a, "right" for b.
            SpriteObject(pair, "a").AddComponent<EGG_Block>().posFromCenter = "center";
            At(SpriteObject(pair, "b"), 150, 0).AddComponent<EGG_Block>().posFromCenter = "right";
            // The controller is given a single shape to deal.
            game.shapes = new List<GameObject> { pair };
            // New shapes appear at (200, -300), below the board's rows at y 0 and 130.
            game.spawnPoint = At(Child(root, "spawn"), 200, -300).transform;
            game.blocksParent = Child(root, "blocks").transform;
        }

        /// <summary>HC: the chameleon (body, tongue) on its backdrop, the enemy manager with one
        /// kind of fly (slow, never attacking, a 5 s penalty when it does), the points label, and
        /// the tap area beside the pause place.</summary>
        public static void Hc(GameObject elements)
        {
            // The camera is moved to y 540 with a half height of 540, so its view runs from y 0 to
            // 1080.
            At(MainCamera(540).gameObject, 0, 540);
            var root = Child(elements, "game_root");
            var backdrop = SpriteObject(root, "backdrop");
            var chameleon = Child(backdrop, "chameleon", typeof(Animator)).AddComponent<HC_Chameleon>();
            chameleon.CatchSound = chameleon.gameObject.AddComponent<AudioSource>();
            chameleon.DamageSound = chameleon.gameObject.AddComponent<AudioSource>();
            // The body is a separate animated child, apart from the chameleon's own Animator.
            Child(chameleon.gameObject, "chameleon_body", typeof(Animator));
            // The tongue's picture is 400 long: a catch 600 away stretches it to 1.5.
            Child(chameleon.gameObject, "chameleon_tongue").AddComponent<SpriteRenderer>().sprite = UnityEngine.Sprite.Create(new Texture2D(400, 20), new Rect(0, 0, 400, 20), new Vector2(0, 0.5f), 1);
            // The manager and the chameleon are linked both ways: the chameleon holds the manager
            // and the manager targets the chameleon.
            var manager = Child(root, "enemies").AddComponent<HC_EnemyManager>();
            chameleon.EnemyManager = manager;
            manager.Target = chameleon;

            // The fly and the label are built under this inactive holder, so neither is active in
            // the scene; they serve as the manager's templates.
            var prefabs = Child(root, "prefabs");
            prefabs.SetActive(false);
            var fly = SpriteObject(prefabs, "fly", 80);
            // Moved to the built-in "Ignore Raycast" layer, so raycasts using the default layer
            // mask pass over the fly.
            fly.layer = LayerMask.NameToLayer("Ignore Raycast");
            fly.AddComponent<Animator>();
            var enemy = fly.AddComponent<HC_Enemy>();
            // A short-lived trail: each particle lasts 1 second, and the object carries a
            // ParticlesAutoDestructor.
            var trail = Child(fly, "trail").AddComponent<ParticleSystem>();
            trail.startLifetime = 1;
            trail.gameObject.AddComponent<ParticlesAutoDestructor>();
            // With zero chance to attack, the 5-second penalty is set but never reached.
            enemy.ChanceToAttack = 0;
            enemy.TimePenatlyAfterAttack = 5;
            enemy.EnemySound = Clip("buzz");
            // The enemy data holds the fly's component, not its object, with a base speed of 0.25.
            manager.Enemies.Add(new HC_EnemyManager.HC_EnemyData { EnemyPrefab = enemy, BaseSpeed = 0.25f });
            var label = Child(prefabs, "label", typeof(Animator));
            label.AddComponent<HC_TimerAnimation>();
            Child(label, "text").AddComponent<TextMesh>();
            // The manager's template is the label's HC_TimerAnimation, found on the same object it
            // was just added to.
            manager.TimeAnimPrefab = label.GetComponent<HC_TimerAnimation>();

            var area = Child(root, "clickArea").AddComponent<HC_ClickArea>();
            // A 4000×4000 box, so taps anywhere in the 1080-high view fall on it.
            area.gameObject.AddComponent<BoxCollider2D>().size = new Vector2(4000, 4000);
            area.Chameleon = chameleon;
            // The pause place is a default-sized box at (5000, 5000), well outside the view.
            area.PausePlace = At(Child(root, "pausePlace"), 5000, 5000).AddComponent<BoxCollider2D>();
        }

        /// <summary>ICY: the tower's pools (small, big and cracked platforms with their particles,
        /// meat, cannons with their snowball), the jetpack, spring and bonus, the fox, the input with
        /// its hints, the scrolling wall behind and the camera that follows the fox.</summary>
        public static void Icy(GameObject elements)
        {
            // The camera is kept, to get the follow component added once the fox exists.
            var camera = MainCamera(960);
            var root = Child(elements, "game_root");
            var game = root.AddComponent<ICY_GameController>();
            // A "platforms" child is created but not assigned to any field.
            Child(root, "platforms");
            // Small and big platforms are both built as "Safe", from the same 200×40 template;
            // only the cracked pool uses "Deadly".
            game.smallPlatformsPool = Pool(root, "small", Platform("Safe"), 20);
            game.bigPlatformsPool = Pool(root, "big", Platform("Safe"), 20);
            game.crackedPlatformsPool = Pool(root, "cracked", Platform("Deadly"), 20);
            var meat = Prefab("meat", typeof(SpriteRenderer), typeof(Animator), typeof(ICY_Meat));
            // Meat and, in other scenes, balls use the "Interactive" tag.
            meat.tag = "Interactive";
            meat.AddComponent<BoxCollider2D>().size = new Vector2(60, 60);
            game.meatPool = Pool(root, "meat", meat, 20);
            var cannon = Prefab("cannon", typeof(SpriteRenderer), typeof(Animator), typeof(ICY_Cannon));
            // The snowball lives inside each cannon copy, with its own radius 20 circle and
            // ICY_Snowball.
            var snowball = SpriteObject(cannon, "snowball");
            snowball.AddComponent<Animator>();
            snowball.AddComponent<CircleCollider2D>().radius = 20;
            snowball.AddComponent<ICY_Snowball>();
            game.cannonsPool = Pool(root, "cannons", cannon, 5);
            // The jetpack, spring and bonus are single objects parked at x -800, stacked at y
            // -200, 20 and 300.
            game.jetpack = At(SpriteObject(root, "jetpack", 80), -800, -200);
            Child(game.jetpack, "flames");
            game.spring = At(Child(root, "spring", typeof(Animator)), -800, 20);
            SpriteObject(game.spring, "spring_platform", 80);
            game.bonus = At(SpriteObject(root, "bonus", 80), -800, 300);
            // The bonus starts with its picture hidden, though its object and 80 box stay active.
            game.bonus.GetComponent<SpriteRenderer>().enabled = false;
            var sounds = new AudioSource[6];
            // Six separate sources, taken in order by the six fields below; reordering the
            // assignments changes which sound plays through which source.
            for (int i = 0; i < 6; i++) sounds[i] = root.AddComponent<AudioSource>();
            game.jumpSound = sounds[0]; game.platformSound = sounds[1]; game.bonusSound = sounds[2];
            game.meatSound = sounds[3]; game.cannonSound = sounds[4]; game.snowballSound = sounds[5];
            game.normalJump = Clip("jump"); game.highJump = Clip("high"); game.springJump = Clip("spring");
            game.jetpackClip = Clip("jetpack"); game.snowballPlayer = Clip("hit"); game.snowballWall = Clip("wall");

            // The fox starts at (0, -483) with a 100 box, a Rigidbody2D and the "Player" tag.
            var fox = At(SpriteObject(root, "fox", 100), 0, -483);
            fox.tag = "Player";
            fox.AddComponent<Animator>();
            fox.AddComponent<Rigidbody2D>();
            Child(fox, "protection");
            game.fox = fox.AddComponent<ICY_Fox>();
            game.fox.game = game;
            // The input holds the fox and two UI images as its left and right hints; the
            // controller holds the input back.
            var input = Child(root, "input").AddComponent<ICY_Input>();
            input.fox = game.fox;
            input.right = Add<Image>(root, "rightHint");
            input.left = Add<Image>(root, "leftHint");
            game.input = input;
            // The wall's SpriteScroller is kept as the controller's background.
            game.bg = SpriteObject(root, "wall").AddComponent<SpriteScroller>();

            // Added to the camera itself, following the fox's transform and also holding the fox
            // object.
            var follow = camera.gameObject.AddComponent<ICY_CameraFollow>();
            follow.target = fox.transform;
            follow.fox = fox;
        }

        /// <summary>
        /// The tag passed in is the only difference between the platform templates.
        /// </summary>
        static GameObject Platform(string tag)
        {
            var platform = Prefab("platform", typeof(SpriteRenderer), typeof(Animator), typeof(ICY_Platform));
            platform.tag = tag;
            platform.AddComponent<BoxCollider2D>().size = new Vector2(200, 40);
            // Each platform copy carries a "particles" child with a ParticleSystem.
            Child(platform, "particles", typeof(ParticleSystem));
            return platform;
        }

        /// <summary>CD: the rooster with its tray, running and idle poses, the ground, the two rows
        /// of nests, five hens with their egg points, the lives, clouds and the marks the manager
        /// and the eggs look up, and the pool of eggs with their shadow and cracked pictures.</summary>
        public static void Cd(GameObject elements)
        {
            // A half height of 960 shows 1920 units, y from -960 to 960.
            MainCamera(960);
            var root = Child(elements, "game_root");
            // The manager lives on a "game" child, not on game_root.
            var game = Child(root, "game").AddComponent<CD_GameManager>();
            // Names and positions are paired by index; both arrays must stay the same length and
            // order. cockOriginY at (0, -700) matches where the cock is placed below.
            var marks = new[] { "cockOriginY", "eggShadowPos", "rayCastDown", "rayCastUp", "controlPointLeft", "controlPointRight",
                "cloudControlLeft", "cloudControlRight", "controlEggLeft", "controlEggRight" };
            var at = new[] { new Vector2(0, -700), new Vector2(0, -850), new Vector2(0, -200), new Vector2(0, 300), new Vector2(-400, 0),
                new Vector2(400, 0), new Vector2(-800, 0), new Vector2(800, 0), new Vector2(-540, 0), new Vector2(540, 0) };
            for (int i = 0; i < marks.Length; i++) At(Child(root, marks[i]), at[i].x, at[i].y);
            Child(root, "rope", typeof(AudioSource));
            // The ground is made with a 100 box, then found by name and widened to 2000×100 so it
            // spans the view.
            At(SpriteObject(root, "ground", 100), 0, -900).AddComponent<AudioSource>();
            root.transform.Find("ground").GetComponent<BoxCollider2D>().size = new Vector2(2000, 100);

            // The cock is placed at (0, -700), the same y as the cockOriginY mark.
            var cock = At(Child(root, "cock", typeof(AudioSource), typeof(Rigidbody2D)), 0, -700);
            // The tray sits at world y -550, 150 above the cock, as a 200×20 box.
            var tray = At(Child(cock, "tray"), 0, -550);
            tray.AddComponent<BoxCollider2D>().size = new Vector2(200, 20);
            // The two tray points are at x -100 and 100, the tray's ends for its 200 width.
            At(Child(tray, "leftPoint"), -100, -550);
            At(Child(tray, "rightPoint"), 100, -550);
            game.cock = cock;
            game.cockIdle = Child(cock, "idle");
            game.cockRun = Child(cock, "run", typeof(Animator), typeof(AudioSource));
            game.cockRun.GetComponent<Animator>().Play("watch"); // the controller's first state
            var body = SpriteObject(game.cockRun, "body");
            // Blank is 0.04 units wide, and 0.04 × 5000 gives the 200, the same as the tray's
            // width.
            body.transform.localScale = new Vector3(5000, 1, 1); // 200 wide
            game.cockRunSprites = new List<SpriteRenderer> { body.GetComponent<SpriteRenderer>() };

            game.nests = new List<GameObject>();
            foreach (var nest in new[] { "nest1l", "nest1r", "nest2l", "nest2r" })
            {
                // The name picks the place: ending in "l" gives x -400, else 400; starting "nest1"
                // gives y -300, else 100. "nest2r" lands at (400, 100).
                var go = At(SpriteObject(root, nest, 150), nest.EndsWith("l") ? -400 : 400, nest.StartsWith("nest1") ? -300 : 100);
                go.AddComponent<AudioSource>();
                go.AddComponent<CD_Nest>();
                game.nests.Add(go);
            }
            // The front piece goes only on nests[0], which is "nest1l", at that nest's own
            // position.
            At(Child(game.nests[0], "nest1l_front"), -400, -300);

            game.chickens = new List<GameObject>();
            for (int i = 0; i < 5; i++)
            {
                // Five hens from x -400 to 400, 200 apart, at y 800; each egg point is 50 below
                // its hen.
                var hen = At(Child(root, "chicken" + i, typeof(Animator)), -400 + i * 200, 800);
                At(Child(hen, "eggPoint"), -400 + i * 200, 750);
                game.chickens.Add(hen);
            }
            game.counter = new List<GameObject>();
            // SpriteObject returns the "icon" child, so its parent is taken to store the "life"
            // holder itself; the list holds four holders.
            for (int i = 0; i < 4; i++) game.counter.Add(SpriteObject(Child(root, "life" + i), "icon").transform.parent.gameObject);
            game.ropeAudioSources = new List<AudioSource> { root.AddComponent<AudioSource>(), root.AddComponent<AudioSource>() };
            game.ropeAudioClips = new List<AudioClip> { Clip("rope1"), Clip("rope2") };
            game.tips = Child(root, "tips");
            game.cloudUp = Child(root, "cloudUp");
            game.cloudDown = Child(root, "cloudDown");
            game.eggs = new List<GameObject>();
            game.eggsBroken = new List<GameObject>();

            // The egg template falls under a Rigidbody2D and has a radius 30 circle.
            var egg = Prefab("egg", typeof(SpriteRenderer), typeof(Rigidbody2D), typeof(AudioSource));
            egg.AddComponent<CircleCollider2D>().radius = 30;
            var cdEgg = egg.AddComponent<CD_Egg>();
            cdEgg.shadow = SpriteObject(egg, "shadow");
            // Chained assignment gives all five sprite fields one shared Blank instance.
            cdEgg.eggSpr = cdEgg.eggGoodSpr = cdEgg.eggBadSpr = cdEgg.eggSprBroken = cdEgg.eggBrokenBadSpr = Blank();
            cdEgg.eggBrokenSprites = new List<Sprite> { Blank(), Blank(), Blank() };
            cdEgg.eggGolgBrokenSprites = new List<Sprite> { Blank(), Blank(), Blank() };
            cdEgg.eggBadBrokenSprites = new List<Sprite> { Blank(), Blank(), Blank() };
            // Ten egg copies in the pool.
            game.eggSpawner = Pool(root, "eggs", egg, 10);
        }

        /// <summary>BUB2: the centre ball ("srodek") that carries the cluster, the bug with its
        /// launcher, the walls, the pools of balls (two colours) and points labels, the sounds and
        /// the input.</summary>
        public static void Bub2(GameObject elements)
        {
            // A half height of 960 shows 1920 units.
            MainCamera(960);
            var root = Child(elements, "game_root");
            var game = root.AddComponent<BUB2_GameController>();
            // Starts with one ring of balls.
            game.startRings = 1;
            game.ballSound = root.AddComponent<AudioSource>();
            game.gameSound = root.AddComponent<AudioSource>();
            game.shootClip = Clip("shoot"); game.hitBallClip = Clip("hit"); game.hitWallClip = Clip("wall");
            game.resetBallClip = Clip("reset"); game.loadClip = Clip("load"); game.lostClip = Clip("lost");
            // Two sprites, so balls come in two colours.
            game.ballSprites = new List<Sprite> { Blank(), Blank() };
            // The centre ball gets the same setup as every pooled ball, then is marked as the
            // centre.
            game.centerBall = Ball(At(Child(root, "srodek"), 0, 200));
            game.centerBall.isCenterBall = true;
            game.bug = At(Child(root, "bug", typeof(Animator)), 0, -500);
            Child(game.bug, "czolki3");
            var walls = new List<Collider2D>();
            // Only left, right and top walls; each is tagged "Wall" with a default box.
            foreach (var wall in new[] { "left", "right", "top" })
            {
                var go = Child(root, wall);
                go.tag = "Wall";
                walls.Add(go.AddComponent<BoxCollider2D>());
            }
            game.BoundsColliders = walls.ToArray();
            game.wallParticles = Add<ParticleSystem>(root, "wallParticles");
            // The ball template is made bare, then given its parts by Ball; the returned component
            // is not needed here.
            var ball = Prefab("ball");
            Ball(ball);
            // 60 ball copies and 10 points labels.
            game.ballsPool = Pool(root, "balls", ball, 60);
            game.plusPointsPool = Pool(root, "plusPoints", PointsLabel<BUB2_PlusPoints>("points"), 10);
            game.pointsParent = Child(root, "pointsCanvas", typeof(RectTransform), typeof(Canvas)).transform;
            game.currentBalls = new List<GameObject>();
            game.newBalls = new List<BUB2_Ball>();
            // The input holds the bug and the controller.
            var input = Child(root, "input").AddComponent<BUB2_Input>();
            input.bug = game.bug;
            input.game = game;
        }

        /// <summary>
        /// Gives any object the parts of a ball: "Interactive" tag, blank sprite, Rigidbody2D,
        /// radius 40 circle, Animator, and an empty neighbour list rather than null.
        /// </summary>
        static BUB2_Ball Ball(GameObject go)
        {
            go.tag = "Interactive";
            go.AddComponent<SpriteRenderer>().sprite = Blank();
            go.AddComponent<Rigidbody2D>();
            go.AddComponent<CircleCollider2D>().radius = 40;
            go.AddComponent<Animator>();
            var ball = go.AddComponent<BUB2_Ball>();
            ball.neighbors = new List<BUB2_Ball>();
            return ball;
        }

        /// <summary>ARK: the paddle in its three sizes carried by two cavemen (with their legs), the
        /// ball waiting on it with its trail, a wall of three blocks (red, orange, magneta), the
        /// walls with the trigger below, the lives, the drag area, the looks of the super and fire
        /// balls and the pools of power-ups and of their timers.</summary>
        public static void Ark(GameObject elements)
        {
            // A half height of 960 shows 1920 units.
            MainCamera(960);
            var root = Child(elements, "game_root", typeof(AudioSource));
            var game = root.AddComponent<ARK_GameController>();
            // Ball sounds play through the source added to game_root when it was created.
            game.ballSound = root.GetComponent<AudioSource>();
            game.hitPlatform = Clip("platform"); game.hitGlue = Clip("glue"); game.hitBlock = Clip("block");
            game.hitWall = Clip("wall"); game.explode = Clip("explode");
            // Three paddles with box lengths 350, 230 and 450, all at (0, -500); only the normal
            // one stays active and is the current one.
            game.platformNormal = Paddle(root, "platformNormal", 350);
            game.platformShort = Paddle(root, "platformShort", 230);
            game.platformExtended = Paddle(root, "platformExtended", 450);
            game.platformShort.SetActive(false);
            game.platformExtended.SetActive(false);
            game.currentPlatform = game.platformNormal;
            // The cavemen stand at x -120 and 107, level at y -560.
            game.caveman1 = At(Child(root, "caveman1"), -120, -560);
            game.caveman2 = At(Child(root, "caveman2"), 107, -560);
            Child(game.caveman1, "legs", typeof(Animator));
            Child(game.caveman2, "legs", typeof(Animator));
            game.extraLife1 = Child(root, "extraLife1");
            game.extraLife2 = Child(root, "extraLife2");
            game.rope = Child(root, "rope");

            // The ball is a child of the normal paddle, at y -460: 40 above the paddle's centre.
            // The paddle's half height is 15 and the ball's radius 20, leaving 5 units between
            // them.
            var ball = At(SpriteObject(game.platformNormal, "ball"), 0, -460);
            ball.tag = "Interactive";
            ball.AddComponent<CircleCollider2D>().radius = 20;
            // Kinematic, so physics forces do not move the ball.
            ball.AddComponent<Rigidbody2D>().isKinematic = true;
            Child(ball, "trail").AddComponent<TrailRenderer>();
            // The controller starts with this one ball in its list.
            game.balls = new List<ARK_Ball> { ball.AddComponent<ARK_Ball>() };

            game.currentBlocks = new List<ARK_Block>();
            var colours = new[] { "red", "orange", "magneta" };
            for (int i = 0; i < 3; i++)
            {
                // Blocks at x -200, 0, 200 on y 400, each a 100 box tagged "Deadly", with colours
                // taken by index from the array above.
                var block = At(SpriteObject(root, "block" + i, 100), -200 + i * 200, 400);
                block.tag = "Deadly";
                block.AddComponent<Animator>();
                Child(block, "nextBlockSprite");
                var arkBlock = block.AddComponent<ARK_Block>();
                arkBlock.startColor = colours[i];
                game.currentBlocks.Add(arkBlock);
            }
            foreach (var wall in new[] { "left", "right", "top", "bottom" })
            {
                var go = Child(root, wall);
                go.tag = "Wall";
                // Only "bottom" is a trigger; the other three are solid.
                go.AddComponent<BoxCollider2D>().isTrigger = wall == "bottom";
            }
            game.currentBoosts = new List<GameObject>();
            game.timers = new List<ARK_Timer>();
            // The normal ball's look is the sprite already on the ball.
            game.normalBall = ball.GetComponent<SpriteRenderer>().sprite; game.superBall = Blank(); game.fireBall = Blank();
            game.normalTrail = new Material(); game.superTrail = new Material(); game.fireTrail = new Material();
            // Eight boost sprites, the same number as timers in the timer pool.
            game.boostSprites = new Sprite[8];
            for (int i = 0; i < 8; i++) game.boostSprites[i] = Blank();
            game.boostsPool = Pool(root, "boostsPool", Prefab("boost", typeof(SpriteRenderer)), 5);
            var timer = Prefab("timerHolder", typeof(RectTransform));
            // A timer copy is three levels deep: holder, "timer" with Image and ARK_Timer, then
            // "boost" with its own Image.
            Child(Child(timer, "timer", typeof(RectTransform), typeof(Image), typeof(ARK_Timer)), "boost", typeof(RectTransform), typeof(Image));
            // The timer pool sits under a new canvas child, since the timers are UI images.
            game.timersPool = Pool(Child(root, "canvas", typeof(RectTransform), typeof(Canvas)), "timersPool", timer, 8);
            // Timers start from (-400, 800).
            game.firstTimerPos = new Vector2(-400, 800);
            var input = Child(root, "dragArea").AddComponent<ARK_InputController>();
            // A 2000×2000 drag area covering the view; the input and the controller are linked
            // both ways.
            input.gameObject.AddComponent<BoxCollider2D>().size = new Vector2(2000, 2000);
            input.game = game;
            game.input = input;
        }

        /// <summary>
        /// One paddle at (0, -500) with a length × 30 box, plus inactive glue and left and right
        /// cannon children.
        /// </summary>
        static GameObject Paddle(GameObject root, string name, float length)
        {
            var paddle = At(SpriteObject(root, name), 0, -500);
            paddle.AddComponent<BoxCollider2D>().size = new Vector2(length, 30);
            foreach (var part in new[] { "glue", "cannon_left", "cannon_right" }) Child(paddle, part).SetActive(false);
            return paddle;
        }

        /// <summary>A sprite of that size in world units.</summary>
        static GameObject Picture(GameObject parent, string name, int width, int height)
        {
            var go = Child(parent, name);
            // At 1 pixel per unit, width and height are world units: 100×2000 for each gradient.
            go.AddComponent<SpriteRenderer>().sprite = UnityEngine.Sprite.Create(new Texture2D(width, height), new Rect(0, 0, width, height), new Vector2(0.5f, 0.5f), 1);
            return go;
        }

        /// <summary>BC: the octopus with its shield, the walls that go with the camera, two wall
        /// beams on each side with their top and turning points, two background gradients, the far
        /// background, the pools of columns, creatures, fish, gold and shields, the texts and the
        /// marks the manager looks up.</summary>
        public static void Bc(GameObject elements)
        {
            // A half height of 960 shows 1920 units.
            var camera = MainCamera(960);
            var follow = camera.gameObject.AddComponent<BC_CameraFollow>();
            foreach (var wall in new[] { "wallLeft", "wallRight" })
                Child(camera.gameObject, wall).AddComponent<BoxCollider2D>().size = new Vector2(40, 4000);
            var root = Child(elements, "game_root");
            var game = root.AddComponent<BC_GameManager>();
            // The follow component and the manager are linked both ways.
            follow.gameManager = game;
            game.cameraFollow = follow;
            // Names and positions are paired by index; both arrays must keep the same length and
            // order.
            var marks = new[] { "cameraStart", "startPoint", "gradient1Start", "gradient2Start", "bg2Start", "plantLeft", "plantRight", "fish1Start", "fish2Start" };
            var at = new[] { new Vector2(0, 0), new Vector2(0, -300), new Vector2(0, 0), new Vector2(0, 2000), new Vector2(0, 0),
                new Vector2(-450, 0), new Vector2(450, 0), new Vector2(-300, 500), new Vector2(300, 500) };
            for (int i = 0; i < marks.Length; i++) At(Child(root, marks[i]), at[i].x, at[i].y);
            // At writes z 0, so cameraStart is set again to z -10, the camera's depth.
            root.transform.Find("cameraStart").position = new Vector3(0, 0, -10);
            Child(root, "bg2").AddComponent<BC_BackgroundParallax>();

            var octopus = Child(root, "octopus", typeof(Rigidbody2D), typeof(Animator), typeof(ParticleSystem), typeof(AudioSource));
            octopus.AddComponent<CircleCollider2D>().radius = 50;
            Child(octopus, "shieldOcto", typeof(SpriteRenderer), typeof(Animator));
            // The manager is given both the octopus object and its Rigidbody2D as fishBody, and
            // the octopus gets the manager back.
            game.octoScript = octopus.AddComponent<BC_Octopus>();
            game.octoScript.gameManager = game;
            game.octopus = octopus;
            game.fishBody = octopus.GetComponent<Rigidbody2D>();
            // The start point is found by name among the marks just made, at (0, -300).
            game.octopusStartPos = root.transform.Find("startPoint");
            follow.target = octopus.transform;

            game.gradient01 = Picture(root, "gradient01", 100, 2000);
            game.gradient02 = Picture(root, "gradient02", 100, 2000);
            game.gradients = new List<Transform> { game.gradient01.transform, game.gradient02.transform };
            // Only the two left beams keep their turning point; the right beams' points go into a
            // throwaway variable.
            game.leftBeams1 = Beams(root, "leftBeams1", out game.lastLeftBeam1, out game.beamPoint1);
            game.leftBeams2 = Beams(root, "leftBeams2", out game.lastLeftBeam2, out game.beamPoint2);
            Transform unused;
            game.rightBeams1 = Beams(root, "rightBeams1", out game.lastRightBeam1, out unused);
            game.rightBeams2 = Beams(root, "rightBeams2", out game.lastRightBeam2, out unused);
            // Barrier points at x -450 and 450, the same x as the plant marks.
            game.barrierPointLeft = At(Child(root, "barrierLeft"), -450, 0).transform;
            game.barrierPointRight = At(Child(root, "barrierRight"), 450, 0).transform;

            game.shieldTimer = Child(root, "shieldTimer");
            Child(game.shieldTimer, "timer_front").AddComponent<Image>();
            game.pointsText = Child(root, "pointsText", typeof(MeshRenderer), typeof(TextMesh));
            game.superJump = Child(root, "superJump", typeof(RectTransform), typeof(Text));
            game.waves = Child(root, "waves");
            game.fish1 = Child(root, "fish1");
            game.fish2 = Child(root, "fish2");
            game.collectAnim = Child(root, "collect", typeof(SpriteRenderer)).AddComponent<Animator>();
            // A controller whose one clip, "collect" (0.5 s), leads into "collected", a state that
            // carries a DisableSpriteOnStateEnter behaviour.
            game.collectAnim.runtimeAnimatorController = new RuntimeAnimatorController
            {
                animationClips = new[] { new AnimationClip { name = "collect", length = 0.5f } },
                exits = { { "collect", "collected" } },
                behaviours = { { "collected", new StateMachineBehaviour[] { new DisableSpriteOnStateEnter() } } },
            };
            game.audioOcto = root.AddComponent<AudioSource>();
            game.clipShield = Clip("shield"); game.clipWall = Clip("wall"); game.clipGold = Clip("gold");
            game.clipSuperJump = Clip("superJump"); game.clipEnd = Clip("end");
            // Three jump clips in a list.
            game.clipJump = new List<AudioClip> { Clip("jump1"), Clip("jump2"), Clip("jump3") };

            // Each pool's template has its own id, 0 to 6; columns use the default 50 copies, the
            // others 10 or 5.
            game.leftSpawner = Pool(root, "columnsLeft", Barrier("column", 0, false));
            game.rightSpawner = Pool(root, "columnsRight", Barrier("column", 1, false));
            game.goldSpawner = Pool(root, "gold", Barrier("gold", 2, true), 10);
            game.shieldSpawner = Pool(root, "shields", Barrier("shield", 3, true), 5);
            game.purpleLeftSpawner = Pool(root, "purpleLeft", Barrier("purple", 4, false), 10);
            game.purpleRightSpawner = Pool(root, "purpleRight", Barrier("purple", 5, false), 10);
            game.fishSpawner = Pool(root, "fishes", Barrier("fish", 6, false), 10);
            game.barriersLeft = new List<GameObject>(); game.barriersRight = new List<GameObject>();
            game.gold = new List<GameObject>(); game.shields = new List<GameObject>();
            game.purpleCreaturesLeft = new List<GameObject>(); game.purpleCreaturesRight = new List<GameObject>();
            game.fishes = new List<GameObject>();
        }

        /// <summary>A wall beam 3000 high: its top, and the point the camera passes once it is all
        /// below the view.</summary>
        static GameObject Beams(GameObject root, string name, out GameObject top, out Transform point)
        {
            // The top is set 3000 above the beams object and the point 3960 above it.
            var beams = Child(root, name);
            top = Child(beams, "top");
            top.transform.localPosition = new Vector3(0, 3000);
            point = Child(beams, "point").transform;
            // 3960 is 3000 plus the camera's half height of 960: with the camera's centre at the
            // point, the view's bottom edge is at the top, so the whole beam is below.
            point.localPosition = new Vector3(0, 3960);
            return beams;
        }

        /// <summary>
        /// A template with a 100 box, which is a trigger only when pickUp is true, as for gold and
        /// shields; columns, creatures and fish stay solid.
        /// </summary>
        static GameObject Barrier(string name, int id, bool pickUp)
        {
            var barrier = Prefab(name, typeof(SpriteRenderer));
            barrier.AddComponent<BoxCollider2D>().size = new Vector2(100, 100);
            barrier.GetComponent<BoxCollider2D>().isTrigger = pickUp;
            // The id is stored on the BC_Barrier component.
            barrier.AddComponent<BC_Barrier>().idBarrier = id;
            return barrier;
        }
    }
}
