// The host's part for the pooled minigames II (CAT, DODO, FIST, FLA, INV, JOT, JP): small builders of
// the objects that their scenes hold (children, pools and their prefabs, the main camera) and the
// touches that their input classes read. Art is left blank.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static Game.Tests.PooledScenesII;
using static Start.Scenes;
using static UnityEditor.Events.UnityEventTools;

namespace Game.Tests
{
    /// <summary>
    /// Shared helpers that the scene builders below reach through the static import. Each one
    /// returns the object it makes, so a builder can create, configure and wire an object in one
    /// expression.
    /// </summary>
    static class PooledScenesII
    {
        /// <summary>The component T on a new child of that name.</summary>
        public static T Add<T>(GameObject parent, string name, params Type[] components) where T : Component
        {
            // The listed component types go to Child first and T is added last. When the parent
            // chain is active, Unity runs T's Awake inside AddComponent, so those components
            // already exist when it looks for them. Under an inactive holder, Awake waits until
            // the object becomes active in the hierarchy.
            return Child(parent, name, components).AddComponent<T>();
        }

        /// <summary>A prefab: an object kept under an inactive holder, as an asset that nothing runs.</summary>
        public static GameObject Prefab(string name, params Type[] components)
        {
            // Each call makes its own root-level holder named "prefabs". Twenty prefabs give
            // twenty separate holders.
            var holder = new GameObject("prefabs");
            // The holder is switched off before the child is made. The child is therefore never
            // active in the hierarchy, and none of its scripts' Awake, Start or Update run on the
            // source object itself.
            holder.SetActive(false);
            return Child(holder, name, components);
        }

        /// <summary>An ObjectsPool of that prefab, on a new child of parent (inactive until parent's scene wakes).</summary>
        public static ObjectsPool Pool(GameObject parent, string name, GameObject source, int size = 10)
        {
            var go = Child(parent, name);
            // The child's own active flag is recorded so it can be put back after the pool is
            // configured.
            bool active = go.activeSelf;
            // While the object is off, adding ObjectsPool does not run any Awake or OnEnable it
            // has. Those would otherwise run before sourceObject and singlePoolSize below are set.
            go.SetActive(false);
            var pool = go.AddComponent<ObjectsPool>();
            pool.sourceObject = source;
            pool.singlePoolSize = size;
            // Restoring the recorded flag only reactivates the object itself. A pool under an
            // inactive parent still stays asleep until that parent wakes. Default size is 10;
            // CAT's path points use 15 and JP's platforms 25.
            go.SetActive(active);
            return pool;
        }

        /// <summary>The scene's orthographic camera tagged MainCamera.</summary>
        public static Camera MainCamera(float size, Vector3 position, params Type[] components)
        {
            // Passing null as the parent puts the camera at the scene root rather than under the
            // game's elements. Any follow script in components is added before the Camera.
            var go = Child(null, "Main Camera", components);
            // Camera.main returns the first enabled camera with this tag. The tests use it to
            // convert between screen and world points.
            go.tag = "MainCamera";
            go.transform.position = position;
            var camera = go.AddComponent<Camera>();
            // orthographicSize is half the visible height in world units for an orthographic view.
            // Size 540 spans 1080 units, and 960 spans 1920.
            camera.orthographicSize = size;
            return camera;
        }

        /// <summary>One finger's touch in that phase, for frames frames, then no touch.</summary>
        public static void Touch(TouchPhase phase, Vector2 position, int frames = 1)
        {
            // The same touch stays set for every frame of the call, so a Began touch held for 3
            // frames reports Began on each of them. fingerId is 0 and tapCount is 1.
            Input.SetTouches(new Touch { fingerId = 0, phase = phase, position = position, tapCount = 1 });
            Host.Frames(frames);
            // Clearing the touches afterwards leaves no finger down, so the next call starts from
            // an empty screen.
            Input.SetTouches();
        }

        /// <summary>A drag of one finger from one screen point to another, held a few frames at each end.</summary>
        public static void Drag(Vector2 from, Vector2 to)
        {
            // Seven frames in all: Began for 2, Moved for 3, then Ended for 2 through Touch, which
            // also clears the touches.
            Input.SetTouches(new Touch { fingerId = 0, phase = TouchPhase.Began, position = from });
            Host.Frames(2);
            // deltaPosition is the whole displacement, not a per-frame step. For example, from
            // (100, 100) to (300, 100) gives a delta of (200, 0) on each Moved frame.
            Input.SetTouches(new Touch { fingerId = 0, phase = TouchPhase.Moved, position = to, deltaPosition = to - from });
            Host.Frames(3);
            Touch(TouchPhase.Ended, to, 2);
        }
    }

    /// <summary>CAT's scene: the game root with the frog, its columns, gold, enemies, boosts, portal,
    /// clouds and input, and the camera that follows the frog.</summary>
    static class CatScene
    {
        /// <summary>
        /// The builder creates every object, then wires the cross-references at the end. Spawners,
        /// frog, portal and input point at each other, so the links can only be made once all of
        /// them exist.
        /// </summary>
        public static CAT_GameController Build(GameObject elements)
        {
            var root = Child(elements, "game_root");
            var game = root.AddComponent<CAT_GameController>();
            // The follow camera sits at x -35 and z -10, in front of sprites at z 0. Its frog
            // reference is set a few lines down, once the frog exists.
            var cameraFollow = MainCamera(600, new Vector3(-35, 0, -10), typeof(CAT_CameraFollow)).GetComponent<CAT_CameraFollow>();
            // The canvas is a child of elements, not of the game root.
            game.minigameCanvas = Child(elements, "canvas", typeof(RectTransform)).transform;
            foreach (var sound in new[] { "frog", "collect", "portal", "earthquake", "magnet" })
                Child(root, sound + "Sound", typeof(AudioSource));
            // Transform.Find looks only at direct children by exact name. Each sound object must
            // therefore be named the field's word plus "Sound", as the loop above makes them.
            game.frogSound = root.transform.Find("frogSound").GetComponent<AudioSource>();
            game.collectSound = root.transform.Find("collectSound").GetComponent<AudioSource>();
            game.portalSound = root.transform.Find("portalSound").GetComponent<AudioSource>();
            game.earthquakeSound = root.transform.Find("earthquakeSound").GetComponent<AudioSource>();
            game.magnetSound = root.transform.Find("magnetSound").GetComponent<AudioSource>();
            game.timers = new List<CAT_Timer>();

            // The label prefab's text lives on a child named "points"; its pool uses the default
            // size of 10.
            var points = Prefab("addPoints", typeof(RectTransform), typeof(CAT_AddPoints));
            Child(points, "points", typeof(Text));
            game.addPointsPool = Pool(root, "addPointsPool", points);
            var timer = Prefab("timer", typeof(RectTransform));
            // The fill image carries CAT_Timer, and "boost" is its sibling under the timer prefab.
            Child(timer, "filled", typeof(Image), typeof(CAT_Timer));
            Child(timer, "boost", typeof(Image));
            game.timersPool = Pool(root, "timersPool", timer);

            var frog = game.frog = Add<CAT_Frog>(root, "frog", typeof(Animator), typeof(Rigidbody2D), typeof(BoxCollider2D));
            frog.GetComponent<BoxCollider2D>().size = new Vector2(80, 80);
            // A small 40 by 10 collider on its own child object, separate from the frog's 80 by 80
            // body box.
            Child(frog.gameObject, "groundCollider", typeof(BoxCollider2D)).GetComponent<BoxCollider2D>().size = new Vector2(40, 10);
            // ~0 sets every bit of the layer mask, so colliders on any layer count as ground.
            frog.groundLayer = ~0;
            frog.game = game;
            frog.cameraFollow = cameraFollow;
            // Frog and camera hold each other, closing the link that MainCamera could not make.
            cameraFollow.frog = frog;
            foreach (var effect in new[] { "wallHit", "enemyHit", "collect" })
                Child(root, effect, typeof(Animator));
            // The effects are made as root children in the loop and then looked up by name. A
            // renamed entry in that array makes Find return null here.
            frog.wallHit = root.transform.Find("wallHit").gameObject;
            frog.enemyHit = root.transform.Find("enemyHit").gameObject;
            frog.collect = root.transform.Find("collect").gameObject;

            var column = Prefab("column", typeof(SpriteRenderer), typeof(BoxCollider2D), typeof(CAT_Column));
            column.tag = "Safe";
            column.GetComponent<BoxCollider2D>().size = new Vector2(200, 290); // its top 145 above its centre, where the frog stands
            // Three pools share the one column prefab. Each pool makes its own copies, so they are
            // independent sets of 10 identical columns.
            var columns = game.columnSpawner = Add<CAT_ColumnSpawner>(root, "columns");
            columns.column1pool = Pool(root, "column1", column);
            columns.column2pool = Pool(root, "column2", column);
            columns.column3pool = Pool(root, "column3", column);
            columns.currentColumns = new List<GameObject>();

            var gold = Prefab("gold", typeof(SpriteRenderer), typeof(CircleCollider2D), typeof(CAT_Gold));
            gold.tag = "PointsObject";
            // As a trigger, gold reports overlaps to scripts instead of physically blocking the
            // frog.
            gold.GetComponent<CircleCollider2D>().isTrigger = true;
            var golds = game.goldSpawner = Add<CAT_GoldSpawner>(root, "gold");
            golds.gold1Pool = Pool(root, "gold1", gold);
            golds.gold2Pool = Pool(root, "gold2", gold);
            golds.currentGold = new List<GameObject>();

            var enemy = Prefab("enemy", typeof(Animator), typeof(BoxCollider2D), typeof(CAT_Enemy));
            enemy.tag = "Enemy";
            Child(enemy, "sprite", typeof(SpriteRenderer));
            var enemies = game.enemySpawner = Add<CAT_EnemySpawner>(root, "enemies");
            // Bats and hornets are two pools of the same tagged prefab.
            enemies.batsPool = Pool(root, "bats", enemy);
            enemies.hornetsPool = Pool(root, "hornets", enemy);
            enemies.currentEnemys = new List<GameObject>();

            var boosts = game.boostSpawner = Add<CAT_BoostSpawner>(root, "boosts");
            foreach (var kind in new[] { "magnet", "earthquake" })
            {
                // Each boost kind gets its own prefab tagged Interactive, with a child named after
                // the kind.
                var boost = Prefab(kind + "Boost", typeof(SpriteRenderer), typeof(CircleCollider2D));
                boost.tag = "Interactive";
                Child(boost, kind);
                var pool = Pool(root, kind + "Boosts", boost);
                // The pool is chosen by the kind string: "magnet" goes to magnetBoostPool, and any
                // other kind to earthquakeBoostPool.
                if (kind == "magnet") boosts.magnetBoostPool = pool; else boosts.earthquakeBoostPool = pool;
            }
            boosts.currentBoosts = new List<GameObject>();

            var portal = game.portal = Add<CAT_Portal>(root, "portal", typeof(SpriteRenderer), typeof(Animator), typeof(CircleCollider2D));
            portal.tag = "Respawn";
            Child(portal.gameObject, "particle", typeof(ParticleSystem));
            // The exit portal is a root sibling rather than a child of the portal, so moving the
            // portal does not move it. It starts hidden.
            portal.exitPortal = Child(root, "exitPortal", typeof(Animator));
            Child(portal.exitPortal, "particle", typeof(ParticleSystem));
            portal.exitPortal.SetActive(false);

            var bg = game.bg = Add<CAT_Background>(root, "background");
            bg.cloud1 = Child(bg.gameObject, "cloud1", typeof(SpriteRenderer));
            bg.cloud2 = Child(bg.gameObject, "cloud2", typeof(SpriteRenderer));
            bg.cloud3 = Child(bg.gameObject, "cloud3", typeof(SpriteRenderer));
            bg.camera = cameraFollow;

            var input = game.input = Add<CAT_Input>(root, "input");
            // Path points get a pool of 15 instead of the default 10, under a "path" parent of
            // their own.
            input.pathPointPool = Pool(root, "pathPoints", Prefab("pathPoint", typeof(SpriteRenderer)), 15);
            input.pathParent = Child(root, "path").transform;
            input.game = game;
            input.cameraFollow = cameraFollow;
            input.frog = frog;

            // Chained assignments run right to left. columns.goldSpawner gets golds first, then
            // frog.goldSpawner gets the same spawner, so both hold one shared instance.
            frog.goldSpawner = columns.goldSpawner = golds;
            frog.columnSpawner = portal.columnSpawner = columns;
            frog.boostSpawner = columns.boostSpawner = boosts;
            frog.input = input;
            columns.game = golds.game = enemies.game = boosts.game = game;
            columns.frog = golds.frog = enemies.frog = boosts.frog = portal.frog = frog;
            // Enemies and portal refer to each other, which is why this pair is set only after
            // both exist.
            enemies.portal = portal;
            portal.enemySpawner = enemies;
            return game;
        }
    }

    /// <summary>DODO's scene: two lanes (up above, down below), each with three dodos (the first one
    /// big), its scrolling scenery and its plants.</summary>
    static class DodoScene
    {
        public static DODO_GameController Build(GameObject elements)
        {
            // A fixed camera at the origin; no follow script is added.
            MainCamera(540, new Vector3(0, 0, -10));
            var game = Add<DODO_GameController>(elements, "game");
            // 1 << 8 is 256, a mask of layer 8 alone. This matches the layer given to the plant
            // prefab.
            game.layer = 1 << 8;
            // Scenery and plants are built before the dodos, because each dodo is handed its
            // lane's plants controller.
            game.bgUp = Scenery(elements, true);
            game.bgDown = Scenery(elements, false);
            game.plantsUp = Plants(elements, game, true);
            game.plantsDown = Plants(elements, game, false);
            game.dodosUp = Dodos(elements, game, game.plantsUp, true);
            game.dodosDown = Dodos(elements, game, game.plantsDown, false);
            // The first dodo of each lane, id 0, is the big one.
            game.bigDodoUp = game.dodosUp[0];
            game.bigDodoDown = game.dodosDown[0];
            Add<DODO_Input>(elements, "input").game = game;
            return game;
        }

        /// <summary>
        /// Up lane at y 250, down lane at y -250.
        /// </summary>
        static float Lane(bool up) { return up ? 250 : -250; }

        static DODO_BgLoop Scenery(GameObject elements, bool up)
        {
            var bg = Add<DODO_BgLoop>(elements, up ? "bgUp" : "bgDown");
            bg.up = up;
            bg.transform.position = new Vector3(0, Lane(up), 0);
            bg.front = Add<SpriteScroller>(bg.gameObject, "front", typeof(SpriteRenderer));
            bg.back = Add<SpriteScroller>(bg.gameObject, "back", typeof(SpriteRenderer));
            bg.elements = new List<DODO_BgElement>();
            var element = Prefab("element", typeof(SpriteRenderer), typeof(DODO_BgElement));
            // GetFields with no flags returns only public fields. Every public ObjectsPool field
            // on DODO_BgLoop gets its own pool of 3, named after the field, all copying one shared
            // element prefab.
            foreach (var field in typeof(DODO_BgLoop).GetFields())
                if (field.FieldType == typeof(ObjectsPool)) field.SetValue(bg, Pool(bg.gameObject, field.Name, element, 3));
            return bg;
        }

        static DODO_PlantsController Plants(GameObject elements, DODO_GameController game, bool up)
        {
            var plants = Add<DODO_PlantsController>(elements, up ? "plantsUp" : "plantsDown");
            plants.up = up;
            plants.game = game;
            plants.transform.position = new Vector3(0, Lane(up), 0);
            var plant = Prefab("plant", typeof(Animator), typeof(SpriteRenderer), typeof(BoxCollider2D));
            // Layer 8 puts plants inside the game's 1 << 8 mask.
            plant.layer = 8;
            plant.GetComponent<BoxCollider2D>().size = new Vector2(60, 100);
            // Each lane holds five plant copies at most.
            plants.plantPool = Pool(plants.gameObject, "plantPool", plant, 5);
            plants.currentPlants = new List<GameObject>();
            return plants;
        }

        /// <summary>Three dodos, each further behind the lane's runner: the big one ("dodo" with its
        /// root bone) and two small ones ("dodo_small"); each with its hidden "death" effect.</summary>
        static List<DODO_Dodo> Dodos(GameObject elements, DODO_GameController game, DODO_PlantsController plants, bool up)
        {
            var dodos = new List<DODO_Dodo>();
            for (int id = 0; id < 3; id++)
            {
                var dodo = Add<DODO_Dodo>(elements, "dodo" + (up ? "Up" : "Down") + id, typeof(AudioSource));
                // x moves 100 further from the centre per id. Up lane: -300, -400, -500; down
                // lane: 300, 400, 500. y is the lane minus 50, so 200 or -300.
                dodo.transform.position = new Vector3((up ? -300 : 300) + (up ? -100 : 100) * id, Lane(up) - 50, 0);
                dodo.game = game;
                dodo.plants = plants;
                dodo.id = id;
                dodo.up = up;
                // offset grows with the id: 0, 100, 200.
                dodo.offset = 100 * id;
                dodo.small = id > 0;
                // Only id 0 gets the nested "dodo" object with a "bone_000" raised 100 units. Ids
                // 1 and 2 get a single "dodo_small".
                if (id == 0)
                    Child(Child(dodo.gameObject, "dodo", typeof(Animator)), "bone_000", typeof(SpriteRenderer)).transform.localPosition = new Vector3(0, 100, 0);
                else
                    Child(dodo.gameObject, "dodo_small", typeof(Animator), typeof(SpriteRenderer));
                // The death effect is made inactive so it shows only when a script turns it on.
                Child(dodo.gameObject, "death", typeof(Animator)).SetActive(false);
                dodos.Add(dodo);
            }
            return dodos;
        }
    }

    /// <summary>FIST's scene: the viking in the middle with his fists and punch wind, the bears'
    /// spawner at the four sides, the input and the points' labels.</summary>
    static class FistScene
    {
        public static FIST_GameController Build(GameObject elements)
        {
            // Size 960 spans 1920 units vertically, from y -960 to 960.
            MainCamera(960, new Vector3(0, 0, -10));
            var root = Child(elements, "game_root");
            var game = root.AddComponent<FIST_GameController>();
            game.waterfallSound = Add<AudioSource>(root, "waterfall");
            game.vikingSound = Add<AudioSource>(root, "viking");
            game.hitSound = Add<AudioSource>(root, "hit");
            game.bearSound = Add<AudioSource>(root, "bear");
            game.walkSound = Add<AudioSource>(root, "walk");
            game.pointsParent = Add<RectTransform>(root, "points");
            game.pointsPool = Pool(root, "pointsPool", Prefab("points", typeof(RectTransform), typeof(Text), typeof(FIST_Points)));

            var viking = game.viking = Add<FIST_Viking>(root, "viking", typeof(Animator), typeof(CircleCollider2D));
            // Tagged Player, the viking is told apart by tag from the Deadly punch wind below.
            viking.tag = "Player";
            // Of the five parts, only "helmet" and "vinking-idle" start visible; the three fist
            // sprites start hidden.
            foreach (var part in new[] { "fist", "fistBack", "fistSide", "helmet", "vinking-idle" })
                Child(viking.gameObject, part, typeof(SpriteRenderer)).SetActive(part == "helmet" || part == "vinking-idle");
            // The punch wind is a root child, not a child of the viking, and is tagged Deadly. It
            // starts hidden.
            viking.punchWind = Child(root, "punchWind", typeof(Animator), typeof(BoxCollider2D));
            viking.punchWind.tag = "Deadly";
            viking.punchWind.SetActive(false);

            game.input = Add<FIST_Input>(root, "input");
            game.input.viking = viking;

            var spawner = game.spawner = Add<FIST_EnemySpawner>(root, "spawner");
            spawner.viking = viking;
            spawner.game = game;
            var bear = Prefab("bear", typeof(CircleCollider2D), typeof(FIST_Enemy));
            Child(bear, "sprite", typeof(Animator), typeof(SpriteRenderer));
            // Up, down and side bears are three pools of one bear prefab.
            spawner.enemyUpPool = Pool(spawner.gameObject, "up", bear);
            spawner.enemyDownPool = Pool(spawner.gameObject, "down", bear);
            spawner.enemySidePool = Pool(spawner.gameObject, "side", bear);
            spawner.hitsPool = Pool(spawner.gameObject, "hits", Prefab("hit", typeof(Animator), typeof(FIST_Hit)));
            // With the camera spanning y -960 to 960, the up and down spawn points at ±1000 lie
            // just past the top and bottom edges.
            spawner.upSpawnPoint = new Vector3(0, 1000, 0);
            spawner.downSpawnPoint = new Vector3(0, -1000, 0);
            spawner.leftSpawnPoint = new Vector3(-700, 0, 0);
            spawner.rightSpawnPoint = new Vector3(700, 0, 0);
            // Both lists start empty so the spawner can add to them without creating them.
            spawner.currentEnemies = new List<GameObject>();
            spawner.currentHits = new List<GameObject>();
            return game;
        }
    }

    /// <summary>FLA's scene: the scrolling background (built before the game, whose start lays it
    /// out), the game with its towers' and candies' pools, the ufo with its smoke and explosion, the
    /// input and the camera that follows the ufo.</summary>
    static class FlaScene
    {
        public static FLA_GameController Build(GameObject elements)
        {
            // The background is built and given its pools before the game object exists; the game
            // is linked to it below.
            var bg = Add<FLA_BgLoop>(elements, "background");
            bg.towersPool = Pool(bg.gameObject, "towers", Prefab("bgTower", typeof(Animator), typeof(SpriteRenderer)), 5);
            bg.cloudsPool = Pool(bg.gameObject, "clouds", Prefab("cloud", typeof(Animator), typeof(SpriteRenderer)), 5);
            bg.shipsPool = Pool(bg.gameObject, "ships", Prefab("ship", typeof(Animator), typeof(SpriteRenderer)), 5);

            var root = Child(elements, "game");
            var game = root.AddComponent<FLA_GameController>();
            game.background = bg;
            // Empty children named "towers" and "candies" under the game root.
            Child(root, "towers");
            Child(root, "candies");
            game.minigameCanvas = Child(elements, "canvas", typeof(RectTransform));
            game.steamSound = Add<AudioSource>(root, "steam");
            game.explosionSound = Add<AudioSource>(root, "explosion");
            game.candySound = Add<AudioSource>(root, "candy");
            game.hitWallSound = Add<AudioSource>(root, "hitWall");
            var tower = Prefab("tower", typeof(SpriteRenderer), typeof(BoxCollider2D), typeof(FLA_Tower));
            tower.tag = "Deadly";
            Child(tower, "moving_part", typeof(SpriteRenderer));
            // Four pools of the one Deadly tower prefab, each holding 5 copies.
            game.blueTowersPool = Pool(root, "blue", tower, 5);
            game.orangeTowersPool = Pool(root, "orange", tower, 5);
            game.redTowersPool = Pool(root, "red", tower, 5);
            game.movingTowersPool = Pool(root, "moving", tower, 5);
            var candy = Prefab("candy", typeof(SpriteRenderer), typeof(Animator), typeof(CircleCollider2D), typeof(FLA_Candy));
            candy.tag = "PointsObject";
            // The candy's trigger collider reports the ufo passing through it without stopping it.
            candy.GetComponent<CircleCollider2D>().isTrigger = true;
            Child(candy, "candy_eye1", typeof(SpriteRenderer));
            Child(candy, "candy_eye2", typeof(SpriteRenderer));
            game.candiesPool = Pool(root, "candiesPool", candy);
            var points = Prefab("plusPoints", typeof(RectTransform), typeof(FLA_PlusPoints));
            Child(points, "plusPoints", typeof(Text));
            game.addPointsPool = Pool(root, "pointsPool", points, 5);

            // The ufo is set on both the game and the background in one chained assignment, so
            // both hold the same object.
            var ufo = game.ufo = bg.ufo = Add<FLA_Ufo>(root, "ufo", typeof(SpriteRenderer), typeof(Rigidbody2D), typeof(Animator), typeof(CircleCollider2D));
            // The ufo starts 550 units left of the centre.
            ufo.transform.position = new Vector3(-550, 0, 0);
            ufo.game = game;
            ufo.smoke = Child(ufo.gameObject, "smoke", typeof(Animator));
            ufo.explosion = Child(ufo.gameObject, "explosion", typeof(Animator));

            var input = Add<FLA_InputController>(root, "input");
            input.ufo = ufo;
            input.smoke = ufo.smoke;
            input.game = game;
            // The follow camera is built last and given the ufo's GameObject rather than its
            // FLA_Ufo component.
            MainCamera(540, new Vector3(0, 0, -10), typeof(FLA_CameraFollow)).GetComponent<FLA_CameraFollow>().ufo = ufo.gameObject;
            return game;
        }
    }

    /// <summary>INV's scene: the player's machine on the right with its gears, the fruit choppers'
    /// spawner on the left, the bonus crate on its parachute, the clouds and the camera.</summary>
    static class InvScene
    {
        /// <summary>The object with its hidden "explosion".</summary>
        static GameObject Exploding(GameObject go)
        {
            // The explosion child is hidden. The same object is returned, so calls can chain
            // through Exploding.
            Child(go, "explosion", typeof(Animator), typeof(SpriteRenderer)).SetActive(false);
            return go;
        }

        public static INV_GameController Build(GameObject elements)
        {
            MainCamera(540, new Vector3(0, 0, -10));
            // A root-level EventSystem is created for this scene.
            Child(null, "EventSystem", typeof(UnityEngine.EventSystems.EventSystem));
            var root = Child(elements, "game_root");
            var game = root.AddComponent<INV_GameController>();
            // Every public AudioSource field of the controller gets its own child named after the
            // field, found by reflection rather than listed.
            foreach (var field in typeof(INV_GameController).GetFields())
                if (field.FieldType == typeof(AudioSource)) field.SetValue(game, Add<AudioSource>(root, field.Name));
            // The banana prefab is tagged Player, with a 40 by 40 trigger box; its sprite is a
            // child also named "banana".
            var bullet = Prefab("banana", typeof(BoxCollider2D), typeof(INV_Bullet));
            bullet.tag = "Player";
            bullet.GetComponent<BoxCollider2D>().size = new Vector2(40, 40);
            bullet.GetComponent<BoxCollider2D>().isTrigger = true;
            Child(bullet, "banana", typeof(SpriteRenderer));
            game.bulletsPool = Pool(root, "bullets", bullet);
            game.currentBullets = new List<GameObject>();
            game.boost = Child(root, "boost");
            Child(game.boost, "antena");
            Child(game.boost, "antenaDamaged");
            Child(game.boost, "smoke", typeof(Animator));

            // Child builds the player object, Exploding gives it the hidden explosion, and
            // AddComponent adds the controller last.
            var player = game.player = Exploding(Child(root, "player", typeof(Animator), typeof(Rigidbody2D), typeof(SpriteRenderer), typeof(BoxCollider2D))).AddComponent<INV_PlayerController>();
            // The player starts 637 units right of the centre.
            player.transform.position = new Vector3(637, 0, 0);
            // Kinematic bodies are moved by scripts, not by gravity or collisions.
            player.GetComponent<Rigidbody2D>().isKinematic = true;
            player.playerCollider = player.GetComponent<BoxCollider2D>();
            ((BoxCollider2D)player.playerCollider).size = new Vector2(150, 150);
            // The 150 by 150 box becomes a trigger.
            player.playerCollider.isTrigger = true;
            player.treeCollider = Add<BoxCollider2D>(player.gameObject, "tree");
            player.sparks = Add<ParticleSystem>(player.gameObject, "sparks");
            player.sparks2 = Add<ParticleSystem>(player.gameObject, "sparks2");
            // Each of the four gears gets a kinematic body and a sprite.
            foreach (var gear in new[] { "gearUpRight", "gearUpLeft", "gearDownRight", "gearDownLeft" })
                Child(player.gameObject, gear, typeof(Rigidbody2D), typeof(SpriteRenderer)).GetComponent<Rigidbody2D>().isKinematic = true;
            Child(player.gameObject, "boost");

            // One spawner is shared by the game and the player through the chained assignment.
            var spawner = game.spawner = player.spawner = Add<INV_EnemiesSpawner>(root, "enemies");
            var enemy = Exploding(Prefab("chopper", typeof(SpriteRenderer), typeof(BoxCollider2D), typeof(INV_Enemy)));
            enemy.tag = "Deadly";
            enemy.GetComponent<BoxCollider2D>().size = new Vector2(150, 100);
            enemy.GetComponent<BoxCollider2D>().isTrigger = true;
            Child(enemy, "chopper", typeof(SpriteRenderer));
            // Bananas, melons and pears are three pools of one chopper prefab. The prefab is
            // tagged Deadly, has a 150 by 100 trigger box and a hidden explosion.
            spawner.enemyBananasPool = Pool(spawner.gameObject, "bananas", enemy);
            spawner.enemyMelonsPool = Pool(spawner.gameObject, "melons", enemy);
            spawner.enemyPearsPool = Pool(spawner.gameObject, "pears", enemy);
            var enemyBullet = Prefab("enemyBullet", typeof(SpriteRenderer), typeof(BoxCollider2D));
            enemyBullet.GetComponent<BoxCollider2D>().size = new Vector2(30, 30);
            spawner.enemyBulletsPool = Pool(spawner.gameObject, "enemyBullets", enemyBullet);
            spawner.currentBullets = new List<GameObject>();

            // The bonus spawner starts at (-1230, 750).
            var bonus = game.bonusSpawner = Add<INV_BonusSpawner>(root, "bonus", typeof(SpriteRenderer));
            bonus.transform.position = new Vector3(-1230, 750, 0);
            bonus.game = game;
            bonus.rotationPoint = Child(bonus.gameObject, "rotationPoint");
            // Parachute and crate both sit under the rotation point, so turning that point swings
            // them together. Each has its own hidden explosion.
            bonus.parachute = Exploding(Child(bonus.rotationPoint, "parachute", typeof(SpriteRenderer), typeof(BoxCollider2D)));
            bonus.crate = Exploding(Child(bonus.rotationPoint, "crate", typeof(SpriteRenderer), typeof(BoxCollider2D)));

            var clouds = Add<INV_BackgroundClouds>(root, "clouds");
            var cloud = Prefab("cloud", typeof(SpriteRenderer));
            // Three cloud pools of 3, all from one cloud prefab.
            clouds.clouds1 = Pool(clouds.gameObject, "clouds1", cloud, 3);
            clouds.clouds2 = Pool(clouds.gameObject, "clouds2", cloud, 3);
            clouds.clouds3 = Pool(clouds.gameObject, "clouds3", cloud, 3);
            return game;
        }
    }

    /// <summary>JOT's scene: the game root with the giants' spawner ("enemys"), the balista with its
    /// pointer and arrows, the two vikings, the hits, the lives and the points' labels.</summary>
    static class JotScene
    {
        public static JOT_GameController Build(GameObject elements)
        {
            MainCamera(960, new Vector3(0, 0, -10));
            var root = Child(elements, "game_root");
            var game = root.AddComponent<JOT_GameController>();
            // As in INV, each public AudioSource field gets a child named after it.
            foreach (var field in typeof(JOT_GameController).GetFields())
                if (field.FieldType == typeof(AudioSource)) field.SetValue(game, Add<AudioSource>(root, field.Name));
            game.gingerViking = Add<Animator>(root, "ginger");
            Child(root, "torch", typeof(Light)).AddComponent<LightFlicker>();
            game.blondeViking = Add<Animator>(root, "blonde");
            // Each hit object is stored by reflection in the controller's public field of the same
            // name. GetField returns null when no such public field exists, and the following
            // SetValue call then throws.
            foreach (var name in new[] { "hit", "hit2", "hit3" })
            {
                var hit = Child(root, name, typeof(Animator));
                Child(hit, "hitParticles", typeof(ParticleSystem));
                hit.SetActive(false);
                typeof(JOT_GameController).GetField(name).SetValue(game, hit);
            }
            game.pointsParent = Add<RectTransform>(root, "points");
            game.pointsPool = Pool(root, "pointsPool", Prefab("points", typeof(RectTransform), typeof(Text), typeof(JOT_Points)));
            // Three life images, in field order life1 to life3.
            game.life1 = Add<Image>(root, "life1");
            game.life2 = Add<Image>(root, "life2");
            game.life3 = Add<Image>(root, "life3");

            var spawner = game.spawner = Add<JOT_EnemySpawner>(root, "enemys");
            spawner.game = game;
            var giant = Prefab("jotun", typeof(Animator), typeof(BoxCollider2D), typeof(JOT_Enemy));
            // The giant's 200 by 400 box is a trigger.
            giant.GetComponent<BoxCollider2D>().size = new Vector2(200, 400);
            giant.GetComponent<BoxCollider2D>().isTrigger = true;
            Child(giant, "body", typeof(SpriteRenderer), typeof(JOT_EnemySprite));
            // Brown, ice and pale giants are three pools of 4 copies of one prefab.
            spawner.jotunBrownPool = Pool(spawner.gameObject, "brown", giant, 4);
            spawner.jotunIcePool = Pool(spawner.gameObject, "ice", giant, 4);
            spawner.jotunPalePool = Pool(spawner.gameObject, "pale", giant, 4);
            spawner.currentEnemys = new List<GameObject>();

            var balista = game.balista = Add<JOT_Balista>(root, "balista", typeof(Animator), typeof(AudioSource));
            // The balista sits 500 units below the centre.
            balista.transform.position = new Vector3(0, -500, 0);
            balista.game = game;
            balista.pointer = Child(balista.gameObject, "pointer");
            // The pointer gets five sprite segments, named segment0 to segment4.
            for (int i = 0; i < 5; i++) Child(balista.pointer, "segment" + i, typeof(SpriteRenderer));
            var arrow = Prefab("arrow", typeof(Rigidbody2D), typeof(BoxCollider2D), typeof(JOT_Arrow));
            arrow.tag = "Deadly";
            arrow.GetComponent<BoxCollider2D>().isTrigger = true;
            // The arrow pool is a child of the game root rather than of the balista.
            balista.arrowsPool = Pool(root, "arrows", arrow, 5);
            balista.currentArrows = new List<GameObject>();

            var input = game.input = Add<JOT_Input>(root, "input");
            input.balista = balista;
            input.spawner = spawner;
            return game;
        }
    }

    /// <summary>JP's scene: the game ("game") with its platforms' pool, the hero, the death splash,
    /// the scenery at the sides, the three columns (p1, p2, p3), the start marks, the water, the
    /// camera that follows the hero and the three symbol buttons (left, centre, right).</summary>
    static class JpScene
    {
        public static JP_GameManager Build(GameObject elements, out Button[] buttons)
        {
            // The root's AudioSource is made before JP_GameManager is added, so the manager finds
            // it already there.
            var root = Child(elements, "game", typeof(AudioSource));
            var game = root.AddComponent<JP_GameManager>();
            game.platforms = new List<GameObject>();
            game.idsSymbolsPlatforms = new List<int>();
            // Two clips, in the order jump then splash, with lengths 0.3 and 1.
            game.audioClips = new List<AudioClip> { new AudioClip { name = "jump", length = 0.3f }, new AudioClip { name = "splash", length = 1 } };
            var platform = Prefab("platform", typeof(SpriteRenderer));
            // A platform 200 units high (its art left blank): the steps between platforms follow its height.
            platform.GetComponent<SpriteRenderer>().sprite = UnityEngine.Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), new Vector2(0.5f, 0.5f), 0.02f);
            Child(platform, "symbol", typeof(SpriteRenderer));
            // The platform script is added after its symbol child exists. Its three sprites come
            // from Sprite().
            var platforms = platform.AddComponent<JP_Platform>();
            platforms.sprLeft = Sprite();
            platforms.sprCenter = Sprite();
            platforms.sprRight = Sprite();
            // The platform pool holds 25 copies.
            game.platformSpawner = Pool(root, "platforms", platform, 25);

            game.hero = Child(root, "hero", typeof(Animator), typeof(SpriteRenderer));
            game.heroScript = game.hero.AddComponent<JP_Hero>();
            game.death = Child(root, "death");
            Child(game.death, "skull", typeof(Animator));
            game.stuffsLeft = Child(root, "stuffsLeft");
            game.stuffsRight = Child(root, "stuffsRight");
            for (int i = 0; i < 2; i++)
            {
                // Left stuff gets ids 0 and 1, right stuff gets ids 2 and 3.
                Add<JP_Stuff>(game.stuffsLeft, "stuff" + i, typeof(SpriteRenderer)).id = i;
                Add<JP_Stuff>(game.stuffsRight, "stuff" + i, typeof(SpriteRenderer)).id = i + 2;
            }
            // Columns p1, p2 and p3 stand at x -300, 0 and 300.
            for (int i = 1; i <= 3; i++) Child(root, "p" + i).transform.position = new Vector3(300 * (i - 2), 0, 0);
            // The start mark and the camera's start mark share the point (0, 400).
            Child(root, "start").transform.position = new Vector3(0, 400, 0);
            Child(root, "cameraStart").transform.position = new Vector3(0, 400, 0);
            Child(root, "bg2", typeof(SpriteRenderer));
            Child(root, "bgz", typeof(SpriteRenderer));
            Child(root, "bg_water", typeof(SpriteRenderer), typeof(SpriteScroller));

            var follow = MainCamera(960, new Vector3(0, 0, -10), typeof(UnityStandardAssets._2D.JP_Camera2DFollow)).GetComponent<UnityStandardAssets._2D.JP_Camera2DFollow>();
            follow.target = game.hero.transform;
            // The camera follows the hero on the vertical axis only.
            follow.verticalonly = true;

            var canvas = Child(elements, "buttons", typeof(RectTransform));
            buttons = new Button[3];
            foreach (var i in new[] { 0, 1, 2 })
            {
                buttons[i] = Add<Button>(canvas, new[] { "left", "center", "right" }[i], typeof(Image), typeof(AudioSource));
                // A persistent listener calls game.OnButtonClik with a fixed int: 0 for left, 1
                // for center, 2 for right. The value is stored with the listener, not captured
                // from the loop.
                AddIntPersistentListener(buttons[i].onClick, game.OnButtonClik, i);
            }
            // The centre button's object is also kept on the game. The out array lets tests press
            // any of the three buttons.
            game.centerButton = buttons[1].gameObject;
            return game;
        }
    }
}
