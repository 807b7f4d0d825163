// The host's part for the pooled minigames III (MMM, MT, PEN, PM, RUN, SAV, SH): the objects that each
// game's scene holds, with the inspector fields, children, pools and prefabs that its classes read.
// Art is left blank.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using static Start.Scenes;
using static UnityEditor.Events.UnityEventTools;

namespace Game.Tests
{
    static class PooledScenesIII
    {
        /// <summary>
        /// Holder that parents every prefab made by Prefab. It is made on first use and kept
        /// inactive, so nothing inside it runs.
        /// </summary>
        static GameObject prefabs;

        /// <summary>A prefab, which the game only copies: an active object in a hidden holder, so
        /// that its copies wake as they are made.</summary>
        public static GameObject Prefab(string name, params Type[] components)
        {
            // Unity's == also reports a destroyed holder as null, so a fresh holder is made once
            // the old one has been destroyed, for example when its scene is unloaded.
            if (prefabs == null)
            {
                prefabs = new GameObject("prefabs");
                // The holder is deactivated, not the prefab. The prefab's components therefore get
                // no Awake or OnEnable while they sit inside, yet the prefab keeps activeSelf
                // true, so copies placed outside the holder start active.
                prefabs.SetActive(false);
            }
            var go = new GameObject(name, components);
            // Passing false for worldPositionStays keeps the prefab at local position zero under
            // the holder.
            go.transform.SetParent(prefabs.transform, false);
            return go;
        }

        /// <summary>
        /// Puts an ObjectsPool on a child called name under parent and sets it to copy source. The
        /// size defaults to 10; PEN passes 1 or 2 for its spikes, bonus and arrows.
        /// </summary>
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
            // A z of -10 keeps the camera in front of everything the builders place at z 0.
            go.transform.position = new Vector3(0, 0, -10);
            var camera = go.AddComponent<Camera>();
            // Each builder picks the size to fit its layout. With MMM's 960, the camera sees from
            // y -960 to y 960 around its centre.
            camera.orthographicSize = size;
            return camera;
        }

        /// <summary>MMM: the road's obstacle spawner with its six pools of obstacles (tagged Deadly), the
        /// sand at its sides, the scrolling background, the finger and its input, and the controller.</summary>
        public static MMM_GameController MMM(GameObject elements)
        {
            MainCamera(960);
            // The finger is shared. The spawner and the input take it as a GameObject, while the
            // controller takes its MMM_Finger component.
            var finger = Child(elements, "finger", typeof(CircleCollider2D), typeof(MMM_Finger));
            var scroller = Child(elements, "bgSprite", typeof(SpriteRenderer)).AddComponent<SpriteScroller>();

            var spawner = Child(elements, "spawner").AddComponent<MMM_ObstacleSpawner>();
            spawner.finger = finger;
            // The list is made here, so the spawner starts with an empty list rather than none.
            spawner.currentObstacles = new List<GameObject>();
            var obstacle = Prefab("obstacle", typeof(CircleCollider2D), typeof(MMM_Obstacle));
            // The tag is set on the prefab before pooling, so every copy made from it carries
            // Deadly.
            obstacle.tag = "Deadly";
            var at = spawner.gameObject;
            // All six pools copy the same obstacle prefab; only their names and the fields they
            // fill differ.
            spawner.circlePool = Pool(at, "circles", obstacle);
            spawner.squarePool = Pool(at, "squares", obstacle);
            spawner.trianglePool = Pool(at, "triangles", obstacle);
            spawner.shortPool = Pool(at, "shorts", obstacle);
            spawner.longPool = Pool(at, "longs", obstacle);
            spawner.emptyTargetsPool = Pool(at, "targets", obstacle);

            var bg = Child(elements, "background").AddComponent<MMM_Background>();
            bg.currentSand = new List<GameObject>();
            var sand = Prefab("sand", typeof(SpriteRenderer));
            // Both sand pools copy one plain sprite prefab.
            bg.bigSandPool = Pool(bg.gameObject, "bigSand", sand);
            bg.smallSandPool = Pool(bg.gameObject, "smallSand", sand);

            var input = Child(elements, "input").AddComponent<MMM_Input>();
            input.finger = finger;
            // The input gets the SpriteScroller as bg, while the controller gets both the
            // MMM_Background (bg) and the scroller (bgSprite).
            input.bg = scroller;

            var controller = Child(elements, "controller").AddComponent<MMM_GameController>();
            controller.spawner = spawner;
            controller.finger = finger.GetComponent<MMM_Finger>();
            controller.bg = bg;
            controller.bgSprite = scroller;
            return controller;
        }

        /// <summary>A blank sprite, size world units wide and high, centred on its pivot.</summary>
        public static Sprite Sprite(float size = 0.04f) { return UnityEngine.Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), new Vector2(0.5f, 0.5f), 4 / size); }

        /// <summary>
        /// Every sprite takes the default size of 0.04. Four pixels at 4 / 0.04 = 100 pixels per
        /// unit span 0.04 units.
        /// </summary>
        public static List<Sprite> Sprites(int n)
        {
            var sprites = new List<Sprite>();
            for (int i = 0; i < n; i++) sprites.Add(Sprite());
            return sprites;
        }

        /// <summary>
        /// Places a child at world position (x, y, 0) and returns its T, reusing one already there.
        /// For At&lt;Transform&gt; that is always the child's own transform, which the builders use
        /// as bare marks.
        /// </summary>
        public static T At<T>(GameObject parent, string name, float x, float y) where T : Component
        {
            var go = Child(parent, name);
            go.transform.position = new Vector3(x, y, 0);
            return go.GetComponent<T>() ?? go.AddComponent<T>();
        }

        /// <summary>An animator controller whose states play clips of these names, a second long.</summary>
        public static RuntimeAnimatorController Controller(params string[] states)
        {
            // Each state name becomes a looping clip of that name. The clips and the two layer
            // names are all the controller holds.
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
            // There is one pool per jotun type, and the index equals the type that Jotun(type)
            // writes into idType. For example, jotunsSpawners[2] copies jotuns of idType 2.
            game.jotunsSpawners = new ObjectsPool[3];
            for (int type = 0; type < 3; type++) game.jotunsSpawners[type] = Pool(go, "jotuns" + type, Jotun(type));
            // The three effect pools come from Light: big lightning (not puff, big), small
            // lightning (neither) and puff (puff, not big).
            game.lightinigBigSpawner = Pool(go, "lightBig", Light(false, true));
            game.lightiningSmallSpawner = Pool(go, "lightSmall", Light(false, false));
            game.puffSpawner = Pool(go, "puffs", Light(true, false));
            game.lightiningsBig = new List<GameObject>();
            game.lightiningsSmall = new List<GameObject>();
            game.puffs = new List<GameObject>();
            // Five symbol sprites, as many as the pairs of rune templates set on the touch manager
            // below.
            game.symbolsSprites = Sprites(5).ToArray();

            Child(elements, "startPoint");
            // The four lane starts stand 100 units apart, from y 0 down to y -300, all at x 0.
            game.startPointUp = At<Transform>(elements, "up", 0, 0);
            game.startPointMiddleUp = At<Transform>(elements, "middleUp", 0, -100);
            game.startPointMiddleDown = At<Transform>(elements, "middleDown", 0, -200);
            game.startPointDown = At<Transform>(elements, "down", 0, -300);

            // The viking stands at x 400, y -150, midway between the middleUp (-100) and
            // middleDown (-200) lanes.
            var viking = At<SpriteRenderer>(elements, "viking", 400, -150);
            game.vikingSprRen = viking;
            game.vikingBody = Child(viking.gameObject, "body");
            game.dyingPieces = Child(viking.gameObject, "dying");
            game.vikingBodiesDying = new List<SpriteRenderer>();
            // Two dying pieces under dying, matching the two sprites in each of the three dying
            // sprite lists below.
            for (int i = 0; i < 2; i++) game.vikingBodiesDying.Add(Child(game.dyingPieces, "piece" + i).AddComponent<SpriteRenderer>());
            game.spritesVikingDying1 = Sprites(2);
            game.spritesVikingDying2 = Sprites(2);
            game.spritesVikingDying3 = Sprites(2);
            game.vikingExplo = Child(viking.gameObject, "explo").AddComponent<Animator>();
            game.particles = Child(go, "particles").AddComponent<ParticleSystem>();
            game.lifesHeads = new List<UnityEngine.UI.Image>();
            // Three life heads, each an Image with a glow Image as its child.
            for (int i = 0; i < 3; i++)
            {
                var head = Child(go, "head" + i).AddComponent<UnityEngine.UI.Image>();
                Child(head.gameObject, "glow").AddComponent<UnityEngine.UI.Image>();
                game.lifesHeads.Add(head);
            }
            // Two thunder clips shared by three audio sources.
            game.lightiningClips = new List<AudioClip> { new AudioClip { name = "thunder1" }, new AudioClip { name = "thunder2" } };
            game.lightiningAudioSource = new List<AudioSource>();
            for (int i = 0; i < 3; i++) game.lightiningAudioSource.Add(Child(go, "thunder" + i).AddComponent<AudioSource>());

            var touch = game.touchManager = Child(elements, "touch").AddComponent<MT_TouchManager>();
            touch.gameManager = game;
            touch.lineRen = touch.gameObject.AddComponent<LineRenderer>();
            // Both swipe minimums are 30 units, the point difference is 100 and the spacing 50,
            // all in the world units of the 500-size camera.
            touch.minSwipeDeltaX = touch.minSwipeDeltaY = 30;
            touch.maxPointDifference = 100;
            touch.distanceBetweenPoints = 50;
            touch.symbols = new List<int>();
            touch.finalSign = new List<int>();
            touch.signPositions = new List<Vector2>();
            // Each rune has two templates, the second being the first mirrored left to right: 2
            // and 3 swap, as do 4 and 7, and 5 and 6, while 0 and 1 stay. For instance, Z1 {3, 7,
            // 3} (right, left-down, right) mirrors to Z2 {2, 4, 2} (left, right-down, left).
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
            // The touch manager works on the same viking object as the game manager: it takes that
            // object's transform and an Animator added to it here.
            touch.vikingTransform = viking.transform;
            touch.vikingAnim = viking.gameObject.AddComponent<Animator>();
            touch.touchParticles = Child(touch.gameObject, "particles").AddComponent<ParticleSystem>();
            // The hammer glow and the hammer hang under the viking, and the hammer gets its own
            // Animator.
            touch.hammerGlow = Child(viking.gameObject, "hammerGlow");
            touch.lightiningHammer = Child(viking.gameObject, "hammer");
            touch.lightiningHammerAnim = touch.lightiningHammer.AddComponent<Animator>();
            return game;
        }

        /// <summary>
        /// Builds one jotun prefab of the given type. Its animator plays walk and hit, and its
        /// shield object carries a main renderer, a symbol renderer in a child, and particles.
        /// </summary>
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
            // Gathers the body's renderer with both shield renderers, in that order.
            jotun.childrensSprRen = new[] { jotun.jotunBody.AddComponent<SpriteRenderer>(), jotun.shieldMainRenderer, jotun.shieldRenderer };
            jotun.shields = Sprites(3).ToArray();
            return go;
        }

        /// <summary>
        /// Each call makes its own prefab, so each effect pool owns a separate source; only puff
        /// changes the name.
        /// </summary>
        static GameObject Light(bool puff, bool big)
        {
            var go = Prefab(puff ? "puff" : "light", typeof(Animator));
            var light = go.AddComponent<MT_Lightining>();
            light.isPuff = puff;
            light.isBig = big;
            // destroy is set on all three kinds.
            light.destroy = true;
            return go;
        }
            /// <summary>
            /// Makes a child like Child does, but places it at world position (x, y, 0), not a
            /// local one, and gives it a blank sprite size units across. A SpriteRenderer already
            /// added through components is reused. Because the position is in world space, parts
            /// placed at their parent's coordinates sit on its centre, as the hero's face at (-600,
            /// -300) does.
            /// </summary>
            static GameObject Sprited(GameObject parent, string name, float x, float y, float size, params Type[] components)
        {
            var go = Child(parent, name, components);
            go.transform.position = new Vector3(x, y, 0);
            (go.GetComponent<SpriteRenderer>() ?? go.AddComponent<SpriteRenderer>()).sprite = Sprite(size);
            return go;
        }

        /// <summary>
        /// A named sound clip one second long, used for every game's AudioClip fields.
        /// </summary>
        static AudioClip Clip(string name) { return new AudioClip { name = name, length = 1 }; }

        /// <summary>PEN: the yeti on the start cliff with his arm, gun, rope and harpoon (its rest
        /// points along the gun's line, 70 degrees below the arm's), the platforms' pools (200 units wide),
        /// the bonus, spikes and arrows, the chain, bat and rock, and the camera's and level's marks.</summary>
        public static PEN_Yeti PEN(GameObject elements)
        {
            var camera = MainCamera(1000);
            camera.name = "camera";
            // Camera2DFollow from the Standard Assets is added now and gets the hero as its target
            // once the hero exists, further down.
            camera.gameObject.AddComponent<UnityStandardAssets._2D.Camera2DFollow>();
            // Each mark is "name:x:y". The loop splits on ':' and places a bare Transform there;
            // for example, "fogPoint:0:-900" puts fogPoint at (0, -900), where the fog sprite also
            // sits.
            foreach (var mark in new[] { "startPosCam:0:1000", "endPosCam:0:-1500", "bgPos:0:0", "fogPoint:0:-900", "chainStart:-300:800",
                "startForCam:0:0", "startForHero:-600:-300", "startPoint:0:500", "pointUp:0:700", "pointDown:0:300", "movePoint:0:600",
                "startSpike:0:-1800", "shadowEnd:-300:-400", "heroPosition:0:0" })
            {
                var parts = mark.Split(':');
                At<Transform>(elements, parts[0], float.Parse(parts[1]), float.Parse(parts[2]));
            }
            // The end-of-game trigger, 1000 units square at y -2000, lies below the spike start at
            // y -1800.
            Sprited(elements, "endGame", 0, -2000, 1000, typeof(BoxCollider2D)).GetComponent<BoxCollider2D>().isTrigger = true;
            Sprited(elements, "start_cliff", -600, -450, 200, typeof(BoxCollider2D));
            Sprited(elements, "bgGame", 0, 0, 2000);
            Sprited(elements, "fog", 0, -900, 2000);
            Sprited(elements, "bat", 0, -2000, 100, typeof(Animation), typeof(AudioSource));
            Sprited(elements, "rock", 0, 0, 100, typeof(CircleCollider2D));
            Sprited(elements, "yeti_shadow", 0, 0, 100);
            Child(elements, "addPoints", typeof(TextMesh));
            Child(elements, "collect", typeof(Animation));
            Child(elements, "particles", typeof(ParticleSystem));
            Child(elements, "particles2", typeof(ParticleSystem));
            Sprited(elements, "harpoonSprite", 0, 0, 20);
            var chain = Child(elements, "chainInGame");
            Child(chain, "chain_part", typeof(BoxCollider2D));
            // The chain's link carries a rigidbody and a hinge joint, while chain_part has only a
            // box collider.
            Child(chain, "link", typeof(BoxCollider2D), typeof(Rigidbody2D), typeof(HingeJoint2D));

            var hero = Sprited(elements, "hero", -600, -300, 100, typeof(Rigidbody2D), typeof(BoxCollider2D), typeof(Animator), typeof(AudioSource));
            var start = hero.AddComponent<Animation>();
            // Two one-second start clips, each added under its own name on the hero's Animation.
            start.AddClip(new AnimationClip { name = "startAnimation", length = 1 }, "startAnimation");
            start.AddClip(new AnimationClip { name = "startAnimation2", length = 1 }, "startAnimation2");
            var yeti = hero.AddComponent<PEN_Yeti>();
            yeti.happy1 = Clip("happy1"); yeti.happy2 = Clip("happy2"); yeti.happy3 = Clip("happy3");
            yeti.sad1 = Clip("sad1"); yeti.sad2 = Clip("sad2"); yeti.steps = Clip("steps");
            yeti.wow = Clip("wow"); yeti.eat = Clip("eat"); yeti.snowSlide = Clip("snowSlide");
            // The face and legs sit at the hero's own position, (-600, -300).
            foreach (var part in new[] { "face", "happy_face", "scared_face", "l_leg", "r_leg" }) Sprited(hero, part, -600, -300, 50);
            Child(hero, "posForHand");
            var arm = Child(hero, "r_arm");
            var gun = Child(arm, "gun");
            var ropeController = Child(gun, "ropeController", typeof(AudioSource));
            // Turning the rope controller by -70 degrees about z sets the line along which the
            // rope, the harpoon and the rest marks lie.
            ropeController.transform.localEulerAngles = new Vector3(0, 0, -70);
            Sprited(ropeController, "rope", 0, 0, 10, typeof(AudioSource)).transform.localPosition = Vector3.zero;
            var harpoon = Child(ropeController, "harpoon", typeof(AudioSource), typeof(CircleCollider2D));
            // The harpoon rests 15 units out along that line, with its roundPoint 2 units further
            // in the harpoon's own space.
            harpoon.transform.localPosition = new Vector3(15, 0, 0);
            var harpoonScript = harpoon.AddComponent<PEN_Harpoon>();
            harpoonScript.gunGo = Clip("gunGo"); harpoonScript.gunBack = Clip("gunBack"); harpoonScript.chain = Clip("chain"); harpoonScript.pain = Clip("pain");
            Child(harpoon, "roundPoint").transform.localPosition = new Vector3(2, 0, 0);
            // The rest marks repeat those distances: startPointHarpoon sits at 15 like the
            // harpoon, and orgRoundPoint and roundPointPos at 17 = 15 + 2, where roundPoint sits
            // while the harpoon rests.
            foreach (var mark in new[] { "startPointHarpoon:15", "orgRoundPoint:17", "roundPointPos:17" })
                Child(ropeController, mark.Split(':')[0]).transform.localPosition = new Vector3(float.Parse(mark.Split(':')[1]), 0, 0);
            camera.GetComponent<UnityStandardAssets._2D.Camera2DFollow>().target = hero.transform;
            // after the hero, whose harpoon is set up first (the game's start puts the rope back)
            var game = Child(elements, "game").AddComponent<PEN_GameManager>();

            var at = game.gameObject;
            // Each platform pool copies its own Piece, and the bonus pool holds 2.
            game.platformLeft = Pool(at, "left", Piece("platform_left"));
            game.platformCenter = Pool(at, "center", Piece("platform_center"));
            game.platformRight = Pool(at, "right", Piece("platform_right"));
            game.bonusPoints = Pool(at, "bonus", Piece("bonus"), 2);
            // One spike prefab feeds three pools of a single copy each, and all three of its spike
            // sprites are the same 200-unit blank.
            var spike = Piece("spike");
            var spikes = spike.GetComponent<PEN_Platform>();
            spikes.spike1 = spikes.spike2 = spikes.spike3 = Sprite(200);
            game.spike01 = Pool(at, "spike01", spike, 1);
            game.spike02 = Pool(at, "spike02", spike, 1);
            game.spike03 = Pool(at, "spike03", spike, 1);
            // Arrows are plain sprites, 50 units across, pooled two at a time.
            var arrow = Prefab("arrow", typeof(SpriteRenderer));
            arrow.GetComponent<SpriteRenderer>().sprite = Sprite(50);
            game.arrow = Pool(at, "arrows", arrow, 2);
            return yeti;
        }

        /// <summary>A level piece of PEN, 200 units wide: its kind is read from its name.</summary>
        static GameObject Piece(string name)
        {
            var piece = Prefab(name, typeof(BoxCollider2D), typeof(PEN_Platform));
            piece.AddComponent<SpriteRenderer>().sprite = Sprite(200);
            // The collider is 200 by 50, while the sprite is 200 square.
            piece.GetComponent<BoxCollider2D>().size = new Vector2(200, 50);
            return piece;
        }
            /// <summary>
            /// Gives go a single clip of that name and length, reusing an Animation already on it.
            /// Loop picks WrapMode.Loop, otherwise Default. The Animation is returned so callers
            /// can chain on its gameObject.
            /// </summary>
            static Animation Clip(GameObject go, string name, float length, bool loop = false)
        {
            var animation = go.GetComponent<Animation>() ?? go.AddComponent<Animation>();
            animation.clip = new AnimationClip { name = name, length = length, wrapMode = loop ? WrapMode.Loop : WrapMode.Default };
            return animation;
        }

        /// <summary>
        /// Adds a circle collider of the given radius and leaves it solid; callers set isTrigger
        /// where they need a trigger.
        /// </summary>
        static CircleCollider2D Circle(GameObject go, float radius)
        {
            var circle = go.AddComponent<CircleCollider2D>();
            circle.radius = radius;
            return circle;
        }

        /// <summary>PM: the ship at the centre with its hole (scope, radius 100), its cannon (dzialko, whose
        /// gradient is its mouth, 40 units up), tail and explosion; the enemies' pool, the scene's idle
        /// "enemy", the comet and its button, and the cannon's two buttons.</summary>
        public static PM_GameManager PM(GameObject elements)
        {
            MainCamera(500);
            // The ship stands at the origin, so the world positions given to its parts below equal
            // their offsets from it.
            var ship = Sprited(elements, "ship", 0, 0, 60, typeof(AudioSource));
            // The ship's own hitbox is a 15-radius trigger, and PMHost finds it by the name
            // "ship".
            Circle(ship, 15).isTrigger = true;
            var shipScript = ship.AddComponent<PM_Ship>();
            shipScript.spr1 = Sprite(60); shipScript.spr2 = Sprite(60); shipScript.spr3 = Sprite(60);
            shipScript.dzialkoSpr1 = Sprite(20); shipScript.dzialkoSpr2 = Sprite(20); shipScript.dzialkoSpr3 = Sprite(20);
            shipScript.explo = Clip("explo"); shipScript.die = Clip("die");
            // The scope's 100-radius trigger is what PMHost tests the moving enemies against,
            // finding it by the name "scope".
            var scope = Sprited(ship, "scope", 0, 0, 200, typeof(PM_Scope));
            Circle(scope, 100).isTrigger = true;
            Sprited(scope, "dust", 0, 0, 200, typeof(ParticleSystem));
            // dzialko carries the input manager and a 100-radius trigger. PMHost finds it by this
            // name and its child by "gradient".
            var dzialko = Child(ship, "dzialko", typeof(AudioSource), typeof(PM_InputManager));
            Circle(dzialko, 100).isTrigger = true;
            // The gradient box, 40 by 20 at y 45, starts as a trigger. PMHost bounces bullets off
            // it only while isTrigger is false.
            var gradient = Sprited(dzialko, "gradient", 0, 45, 20, typeof(BoxCollider2D)).GetComponent<BoxCollider2D>();
            gradient.size = new Vector2(40, 20);
            gradient.isTrigger = true;
            Sprited(ship, "dzialkoGrafika", 0, 0, 20);
            // The tail's clip loops, and its flame sits 40 units below the ship.
            Sprited(Clip(Child(ship, "tail"), "tail", 1, true).gameObject, "flame", 0, -40, 20);
            var explosion = Clip(Child(ship, "explosion"), "explosion", 0.5f).gameObject;
            Sprited(explosion, "blast", 0, 0, 60);

            // The comet starts at y 1000 with a seven-second clip and a 50 by 50 box.
            var comet = Clip(Sprited(elements, "comet", 0, 1000, 50, typeof(BoxCollider2D)), "comet", 7);
            comet.GetComponent<BoxCollider2D>().size = new Vector2(50, 50);
            var button = Child(elements, "cometButton", typeof(UnityEngine.UI.Image));
            // The glow under the button's icon plays a looping "ready" clip and holds three Images
            // named 1, 2 and 3.
            var icon = Clip(Child(Child(button, "icon"), "glow"), "ready", 1, true).gameObject;
            for (int i = 1; i <= 3; i++) Child(icon, i.ToString(), typeof(UnityEngine.UI.Image));
            Child(button, "comButtonFrame", typeof(UnityEngine.UI.Image));
            Child(elements, "buttonL", typeof(UnityEngine.UI.Image));
            Child(elements, "buttonR", typeof(UnityEngine.UI.Image));
            Child(elements, "ice", typeof(ParticleSystem));

            // A live enemy in the scene, renamed "enemy" so that PMHost, which skips objects of
            // that name, leaves it idle.
            Enemy(elements).name = "enemy";
            var game = Child(elements, "game", typeof(AudioSource)).AddComponent<PM_GameManager>();
            // The Button is added only once game exists, because its persistent onClick listener
            // points at game.UseComet.
            AddPersistentListener(button.AddComponent<UnityEngine.UI.Button>().onClick, game.UseComet);
            game.comButtonStart = Sprite(); game.comButtonStartBg = Sprite();
            game.gas = Clip("gas"); game.startGas = Clip("startGas");
            // The pool copies a prefab named "enemies" whose child is an enemy ship, five at a
            // time. The same pool is the only entry in enemiesSpawner.
            game.enemyToSpawn = Pool(game.gameObject, "enemies", Enemy(Prefab("enemies")), 5);
            game.enemiesSpawner = new List<ObjectsPool> { game.enemyToSpawn };
            // PMHost drives this scene's triggers and bullets each fixed step.
            Child(elements, "host").AddComponent<PMHost>();
            return game;
        }

        /// <summary>An enemy ship of PM, 40 units wide, loaded with its bullet.</summary>
        static GameObject Enemy(GameObject parent)
        {
            // The ship sits at (0, 2000) with a 20-radius trigger. Its parts are placed at (0,
            // 2000) as well, so they land on its centre.
            var go = Sprited(parent, "enemyShip", 0, 2000, 40, typeof(AudioSource));
            Circle(go, 20).isTrigger = true;
            var enemy = go.AddComponent<PM_Enemy>();
            enemy.spr1 = Sprite(40); enemy.spr2 = Sprite(40); enemy.spr3 = Sprite(40);
            enemy.comButtonFinal = Sprite(); enemy.comButtonFinalBg = Sprite();
            enemy.fire = Clip("fire"); enemy.die = Clip("die"); enemy.hole = Clip("hole");
            Sprited(Clip(Child(go, "explosion"), "explosion", 0.5f).gameObject, "blast", 0, 2000, 40);
            Sprited(Clip(Child(go, "tail"), "tail", 1, true).gameObject, "flame", 0, 2000, 20);
            Sprited(go, "gase", 0, 2000, 10, typeof(ParticleSystem));
            Sprited(go, "sparks", 0, 2000, 40);
            // The point lies 20 units to the left, on the edge of the 20-radius circle.
            Child(go, "point").transform.localPosition = new Vector3(-20, 0, 0);
            // The bullet waits kinematic with a solid 5-radius circle. PMHost moves only bullets
            // whose body is not kinematic.
            var bullet = Sprited(go, "bullet", 0, 2000, 10, typeof(Rigidbody2D), typeof(TrailRenderer));
            Circle(bullet, 5);
            bullet.GetComponent<Rigidbody2D>().isKinematic = true;
            Child(bullet, "scopeEffect", typeof(ParticleSystem));
            return go;
        }

        /// <summary>RUN: the viking on the board's first tile, the rune on the second, the ravens' pool
        /// (tagged Enemy), the points' pool on a canvas, and the host's triggers for the viking.</summary>
        public static RUN_GameController RUN(GameObject elements)
        {
            MainCamera(1000);
            var game = Child(elements, "game").AddComponent<RUN_GameController>();
            // tiles starts as an empty list.
            game.tiles = new List<Vector3>();
            game.ravensSound = Child(elements, "ravensSound").AddComponent<AudioSource>();
            game.vikingSound = Child(elements, "vikingSound").AddComponent<AudioSource>();
            game.runeSound = Child(elements, "runeSound").AddComponent<AudioSource>();
            game.hitClip = Clip("hit");
            game.moveClip = Clip("move");
            // The canvas's RectTransform is both pointsParent and the parent of the points pool.
            game.pointsParent = Child(elements, "canvas", typeof(RectTransform), typeof(Canvas)).GetComponent<RectTransform>();
            var points = Prefab("points", typeof(RectTransform), typeof(UnityEngine.UI.Text), typeof(RUN_Points));
            game.pointsPool = Pool(game.pointsParent.gameObject, "points", points, 3);

            // The viking at (-120, 35) and the rune at (5, 35) stand 125 units apart on one row,
            // each with a 100 by 100 box.
            var viking = game.viking = Sprited(game.gameObject, "viking", -120, 35, 100, typeof(BoxCollider2D)).AddComponent<RUN_Viking>();
            viking.GetComponent<BoxCollider2D>().size = new Vector2(100, 100);
            Child(viking.gameObject, "viking_shadow");
            var rune = game.rune = Sprited(elements, "rune", 5, 35, 100, typeof(BoxCollider2D)).AddComponent<RUN_Rune>();
            // The rune is tagged Interactive here, and the raven prefab gets Enemy below.
            rune.tag = "Interactive";
            rune.GetComponent<BoxCollider2D>().size = new Vector2(100, 100);
            Sprited(rune.gameObject, "symbol", 5, 35, 100);
            Child(rune.gameObject, "runeParticles", typeof(ParticleSystem));
            var input = game.input = Child(elements, "input").AddComponent<RUN_Input>();
            var spawner = game.spawner = Child(elements, "spawner").AddComponent<RUN_RavenSpawner>();
            spawner.currentRavens = new List<GameObject>();
            var raven = Prefab("raven", typeof(BoxCollider2D), typeof(Animator), typeof(RUN_Raven));
            raven.tag = "Enemy";
            raven.GetComponent<BoxCollider2D>().size = new Vector2(100, 100);
            // Five ravens are pooled under the spawner.
            spawner.ravensPool = Pool(spawner.gameObject, "ravens", raven, 5);
            // The three scripts point back at the game. The viking and the rune point at each
            // other, and the input and the spawner point at the viking.
            viking.game = rune.game = spawner.game = game;
            viking.rune = rune;
            rune.viking = input.viking = spawner.viking = viking;
            // Only the viking's collider receives trigger messages; the lambda is called again
            // every step.
            Child(elements, "host").AddComponent<TriggerHost>().receivers = () => new[] { viking.GetComponent<Collider2D>() };
            return game;
        }

        /// <summary>
        /// Adds a trigger box, width by height, and tags the whole object when a tag is given.
        /// </summary>
        static BoxCollider2D Box(GameObject go, float width, float height, string tag = null)
        {
            var box = go.AddComponent<BoxCollider2D>();
            box.size = new Vector2(width, height);
            box.isTrigger = true;
            if (tag != null) go.tag = tag;
            return box;
        }

        /// <summary>
        /// A prefab with an Animator added after the listed components.
        /// </summary>
        static GameObject Animated(string name, params Type[] components)
        {
            var go = Prefab(name, components);
            go.AddComponent<Animator>();
            return go;
        }

        /// <summary>SAV: the elephant on the road, the canyons (their gap tagged Deadly) with their
        /// bridges (a Safe trigger below the gap, a Finish one above it), the creatures' spawners, the
        /// scenery's pools, and the host's triggers for the elephant.</summary>
        public static SAV_GameController SAV(GameObject elements)
        {
            MainCamera(1000);
            var game = Child(elements, "game_root").AddComponent<SAV_GameController>();
            game.elephantSound = Child(elements, "elephantSound").AddComponent<AudioSource>();
            game.bridgeSound = Child(elements, "bridgeSound").AddComponent<AudioSource>();
            game.enemysSound = Child(elements, "enemysSound").AddComponent<AudioSource>();
            game.pickUpClip = Clip("pickUp"); game.putDownBridgeClip = Clip("putDown");
            game.runClip = Clip("run"); game.woodRunClip = Clip("woodRun"); game.stopClip = Clip("stop");
            game.bg = Child(elements, "bg", typeof(SpriteRenderer)).AddComponent<SpriteScroller>();

            // The elephant stands at (0, -600) with a 100 by 60 trigger box.
            var elephant = game.elephant = Sprited(elements, "elephant", 0, -600, 100, typeof(Animator)).AddComponent<SAV_Elephant>();
            Box(elephant.gameObject, 100, 60);
            elephant.game = game;
            Child(elephant.gameObject, "dust", typeof(ParticleSystem));
            // The poof child starts inactive.
            Child(elephant.gameObject, "poof").SetActive(false);

            var canyons = game.canyons = Child(elements, "canyons").AddComponent<SAV_CanyonController>();
            canyons.currentCanyons = new List<GameObject>();
            canyons.currentBridges = new List<GameObject>();
            var canyon = Prefab("canyon", typeof(Animator), typeof(SAV_Canyon));
            // The canyon's 1200 by 100 trigger is tagged Deadly on the canyon object itself.
            Box(canyon, 1200, 100, "Deadly");
            Child(canyon, "woda");
            Child(canyon, "mask");
            canyons.canyonPool = Pool(canyons.gameObject, "canyons", canyon, 4);
            var bridge = Prefab("bridge", typeof(Animator), typeof(SAV_Bridge));
            // The bridge's own box is untagged. Its children's boxes, 50 high, are shifted by
            // their offsets to 100 below (Safe) and 120 above (Finish).
            Box(bridge, 150, 100);
            Box(Child(bridge, "safe"), 150, 50, "Safe").offset = new Vector2(0, -100);
            Box(Child(bridge, "finish"), 150, 50, "Finish").offset = new Vector2(0, 120);
            canyons.bridgePool = Pool(canyons.gameObject, "bridges", bridge, 4);
            // Each dot pool gets its own dot prefab.
            canyons.dots1Pool = Pool(canyons.gameObject, "dots1", Prefab("dot", typeof(SpriteRenderer)), 4);
            canyons.dots2Pool = Pool(canyons.gameObject, "dots2", Prefab("dot", typeof(SpriteRenderer)), 4);

            var spawners = game.spawners = Child(elements, "spawners").AddComponent<SAV_EnemySpawnersController>();
            spawners.canyons = canyons;
            // The spawner prefab carries SAV_Element, an Animator and a SAV_EnemySpawner whose
            // enemies list starts empty.
            var spawner = Animated("spawner", typeof(SAV_Element));
            spawner.AddComponent<SAV_EnemySpawner>().currentEnemies = new List<GameObject>();
            spawners.enemySpawnersPool = Pool(spawners.gameObject, "spawners", spawner, 3);
            // The creature has two 100 by 60 triggers: its own, tagged Enemy, and an untagged one
            // on its "collider" child. Three pools share this prefab.
            var creature = Prefab("creature", typeof(Animator), typeof(SAV_Enemy));
            Box(creature, 100, 60, "Enemy");
            Box(Child(creature, "collider"), 100, 60);
            Sprited(Child(creature, "creature"), "body", 0, 0, 100);
            spawners.enemys1Pool = Pool(spawners.gameObject, "creatures1", creature, 3);
            spawners.enemys2Pool = Pool(spawners.gameObject, "creatures2", creature, 3);
            spawners.enemys3Pool = Pool(spawners.gameObject, "creatures3", creature, 3);

            var background = game.background = Child(elements, "background").AddComponent<SAV_BgLoop>();
            background.game = game;
            background.canyons = canyons;
            background.spawners = spawners;
            // The scenery pools hold 8 stones, 8 plants, 4 bushes and 4 trees, each an animated
            // SAV_Element.
            background.stonesPool = Pool(background.gameObject, "stones", Animated("stone", typeof(SAV_Element)), 8);
            background.plantsPool = Pool(background.gameObject, "plants", Animated("plant", typeof(SAV_Element)), 8);
            background.bushesPool = Pool(background.gameObject, "bushes", Animated("bush", typeof(SAV_Element)), 4);
            background.treesPool = Pool(background.gameObject, "trees", Animated("tree", typeof(SAV_Element)), 4);

            Child(elements, "input").AddComponent<SAV_Input>().game = game;
            // Only the elephant's collider receives trigger messages.
            Child(elements, "host").AddComponent<TriggerHost>().receivers = () => new[] { elephant.GetComponent<Collider2D>() };
            return game;
        }

        /// <summary>SH: the character on the first platform, the three platforms' pools (200, 100 and
        /// 150 wide, their top a Safe trigger with a perfect zone, 60 wide, in its middle and a good one
        /// on either side), the bridge and its segments' pool (14 units long when laid down), the
        /// background's layers, and the host's triggers for the segments.</summary>
        public static SH_GameController SH(GameObject elements)
        {
            MainCamera(600);
            // The character is kinematic, so physics forces leave it alone, and its legs and eye
            // sit at its own position.
            var character = Sprited(elements, "character", -255, -96, 50, typeof(Rigidbody2D), typeof(Animator));
            character.GetComponent<Rigidbody2D>().isKinematic = true;
            foreach (var part in new[] { "leg1", "leg2", "eye0" }) Sprited(character, part, -255, -96, 10, typeof(Animator));
            // The game controller lives on the character itself.
            var game = character.AddComponent<SH_GameController>();
            // Each name maps by reflection to the public field name + "Sound", e.g. "perfect" to
            // perfectSound. GetField returns null for a name with no such field, and SetValue then
            // throws.
            foreach (var sound in new[] { "segment", "hitGround", "perfect", "lost", "footsteps", "fire" })
            {
                var source = Child(elements, sound + "Sound").AddComponent<AudioSource>();
                typeof(SH_GameController).GetField(sound + "Sound").SetValue(game, source);
            }

            var platforms = game.platforms = Child(elements, "platforms").AddComponent<SH_PlatformsController>();
            platforms.currentPlatforms = new List<GameObject>();
            // Three platform pools of 4, with widths 200, 100 and 150.
            platforms.platform1 = Pool(platforms.gameObject, "platforms1", Platform(200), 4);
            platforms.platform2 = Pool(platforms.gameObject, "platforms2", Platform(100), 4);
            platforms.platform3 = Pool(platforms.gameObject, "platforms3", Platform(150), 4);

            var bridge = game.bridgeController = Child(elements, "bridgeController").AddComponent<SH_BridgeController>();
            bridge.game = game;
            // The bridge object is a kinematic body placed in the scene, not pooled; only its
            // segments are pooled.
            bridge.bridgeObject = Child(elements, "bridge", typeof(Rigidbody2D));
            bridge.bridgeObject.GetComponent<Rigidbody2D>().isKinematic = true;
            var segment = Prefab("segment", typeof(SpriteRenderer), typeof(SH_Segment));
            // Each segment carries a 20 by 20 trigger.
            Box(segment, 20, 20);
            bridge.segments = Pool(bridge.gameObject, "segments", segment, 10);

            var background = game.background = Child(elements, "background").AddComponent<SH_BackgroundLoop>();
            var layers = background.gameObject;
            // Seven background pools of 4 copies each, except the lava glows with 6. The front
            // tiles carry a sparks child.
            background.bgBackTiles = Pool(layers, "back", Animated("back", typeof(SpriteRenderer)), 4);
            var front = Animated("front", typeof(SpriteRenderer));
            Child(front, "sparks", typeof(SpriteRenderer));
            background.bgFrontTiles = Pool(layers, "front", front, 4);
            background.chains = Pool(layers, "chains", Animated("chain", typeof(SpriteRenderer)), 4);
            background.rocks = Pool(layers, "rocks", Animated("rock", typeof(SpriteRenderer)), 4);
            background.rocks2 = Pool(layers, "rocks2", Animated("rock2", typeof(SpriteRenderer)), 4);
            background.lavaPool = Pool(layers, "lava", Animated("lava", typeof(SpriteRenderer)), 4);
            background.lavaGlowPool = Pool(layers, "glows", Animated("glow", typeof(SpriteRenderer), typeof(SH_LavaGlow)), 6);
            background.currentBackTiles = new List<GameObject>();
            background.currentFrontTiles = new List<GameObject>();
            background.currentChains = new List<GameObject>();
            background.currentRocks = new List<GameObject>();
            background.currentRocks2 = new List<GameObject>();
            background.currentLava = new List<GameObject>();
            background.currentLavaGlow = new List<GameObject>();

            // The segments are looked up afresh each step, so segments taken from the pool after
            // setup get trigger messages too.
            Child(elements, "host").AddComponent<TriggerHost>().receivers = () => UnityEngine.Object.FindObjectsOfType<SH_Segment>().Select(s => s.GetComponent<Collider2D>());
            return game;
        }

        /// <summary>
        /// Builds a platform prefab whose zones sit 146 units above its centre. The top is a Safe
        /// trigger as wide as the platform. Perfect covers -30 to 30, and the two children both
        /// named good cover -90 to -30 and 30 to 90. On the 200 platform the top spans -100 to 100.
        /// </summary>
        static GameObject Platform(float width)
        {
            var platform = Prefab("platform" + width, typeof(SpriteRenderer));
            // At places by world position, but the prefab sits at the origin, so these are also
            // the local offsets.
            Box(At<Transform>(platform, "top", 0, 146).gameObject, width, 10, "Safe");
            Box(At<Transform>(platform, "perfect", 0, 146).gameObject, 60, 10);
            Box(At<Transform>(platform, "good", -60, 146).gameObject, 60, 10);
            Box(At<Transform>(platform, "good", 60, 146).gameObject, 60, 10);
            return platform;
        }
    }

    /// <summary>The host's physics and rendering for PM, each fixed step: bullets fly by their
    /// velocity and bounce off a solid collider (the cannon's mouth once it has sent one back); the
    /// triggers that touch hear of it (an enemy at the hole or hit by a bullet, a bullet in the
    /// cannon's reach, at its mouth or at the ship).</summary>
    class PMHost : MonoBehaviour
    {
        /// <summary>
        /// Holds the bullets that touched the cannon last step, so the cannon hears OnTriggerExit2D
        /// once when one leaves.
        /// </summary>
        readonly HashSet<Component> inCannon = new HashSet<Component>();
        /// <summary>
        /// Pairs of receiver and collider already announced by Enter.
        /// </summary>
        readonly HashSet<KeyValuePair<Component, Component>> entered = new HashSet<KeyValuePair<Component, Component>>();

        /// <summary>
        /// Everything is found by name and type each step (ship, scope, dzialko and its gradient
        /// child), matching the names PM builds.
        /// </summary>
        void FixedUpdate()
        {
            var ship = GameObject.Find("ship");
            var scope = GameObject.Find("scope").GetComponent<Collider2D>();
            var cannon = GameObject.Find("dzialko");
            var gradient = cannon.transform.Find("gradient").GetComponent<Collider2D>();
            // The idle scene enemy named "enemy" is left out of every test.
            var enemies = Array.FindAll(FindObjectsOfType<PM_Enemy>(), e => e.name != "enemy");
            // Each moving enemy hears OnTriggerEnter2D when it first touches the scope.
            foreach (var enemy in enemies) Enter(enemy, scope);
            foreach (var bullet in FindObjectsOfType<PM_Bullet>())
            {
                var body = bullet.GetComponent<Rigidbody2D>();
                var collider = bullet.GetComponent<Collider2D>();
                // A dynamic bullet is moved here by hand, by velocity times the fixed step. At
                // velocity (0, 300) and a step of 0.02 it moves 6 units up.
                if (!body.isKinematic) bullet.transform.position += (Vector3)(body.velocity * Time.fixedDeltaTime);
                // A bullet bounces only if the gradient is solid, the bullet touches it and it
                // heads toward the gradient's centre, i.e. the dot product is negative. A bullet
                // 10 above moving (0, -5) gives -50 and turns to (0, 5). A bullet already moving
                // away is left alone, so it is not flipped back on the next step.
                if (!gradient.isTrigger && collider.IsTouching(gradient) && Vector3.Dot(body.velocity, bullet.transform.position - gradient.transform.position) < 0)
                    body.velocity = -body.velocity;
                // While touching the cannon's circle, the cannon hears OnTriggerStay2D every step.
                // On the first step apart it hears OnTriggerExit2D once, since Remove succeeds
                // only for a bullet in the set.
                if (collider.IsTouching(cannon.GetComponent<Collider2D>())) { inCannon.Add(bullet); cannon.SendMessage("OnTriggerStay2D", collider); }
                else if (inCannon.Remove(bullet)) cannon.SendMessage("OnTriggerExit2D", collider);
                // Unity's bool conversion is false for a destroyed object, so these checks skip a
                // bullet that an earlier handler in this step destroyed.
                if (bullet && collider.IsTouching(gradient)) bullet.SendMessage("OnTriggerStay2D", gradient);
                if (bullet && collider.IsTouching(ship.GetComponent<Collider2D>())) ship.SendMessage("OnTriggerStay2D", collider);
                // Each enemy hears OnTriggerEnter2D once per stretch of touching this bullet.
                foreach (var enemy in enemies) if (bullet) Enter(enemy, collider);
            }
        }

        /// <summary>
        /// Sends OnTriggerEnter2D to receiver once per stretch of touching other. When they part,
        /// the pair is dropped, so a later touch is announced again.
        /// </summary>
        void Enter(Component receiver, Collider2D other)
        {
            var own = receiver.GetComponent<Collider2D>();
            var pair = new KeyValuePair<Component, Component>(receiver, other);
            if (!own.IsTouching(other)) entered.Remove(pair);
            else if (entered.Add(pair)) receiver.SendMessage("OnTriggerEnter2D", other);
        }
    }

    /// <summary>The host's physics for triggers, each fixed step: each receiver hears OnTriggerEnter2D
    /// from a collider that comes to touch it, and OnTriggerExit2D once they part.</summary>
    class TriggerHost : MonoBehaviour
    {
        /// <summary>
        /// Called each step to get the receiving colliders, so it can include objects made after
        /// setup.
        /// </summary>
        public Func<IEnumerable<Collider2D>> receivers;
        /// <summary>
        /// The pairs that were touching at the end of the last step.
        /// </summary>
        HashSet<KeyValuePair<Collider2D, Collider2D>> touching = new HashSet<KeyValuePair<Collider2D, Collider2D>>();

        void FixedUpdate()
        {
            // Every collider in the scene is tested against every receiver.
            var colliders = FindObjectsOfType<Collider2D>();
            var now = new HashSet<KeyValuePair<Collider2D, Collider2D>>();
            // ToArray fixes the receivers before any message goes out. now.Add fails for a pair
            // seen already this step, and Enter goes only to pairs absent last step, so each touch
            // is announced once.
            foreach (var receiver in receivers().ToArray())
                foreach (var other in colliders)
                    if (receiver.IsTouching(other) && now.Add(new KeyValuePair<Collider2D, Collider2D>(receiver, other)) && !touching.Contains(new KeyValuePair<Collider2D, Collider2D>(receiver, other)))
                        receiver.SendMessage("OnTriggerEnter2D", other);
            // Exit goes to each pair from last step that no longer touches, skipping receivers
            // whose object is inactive, such as a pooled segment put away. DontRequireReceiver
            // lets a receiver lack the handler.
            foreach (var pair in touching)
                if (!now.Contains(pair) && pair.Key.gameObject.activeInHierarchy) pair.Key.SendMessage("OnTriggerExit2D", pair.Value, SendMessageOptions.DontRequireReceiver);
            // This step's pairs become the baseline for the next step.
            touching = now;
        }
    }
}
