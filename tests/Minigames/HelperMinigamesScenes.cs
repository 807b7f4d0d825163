// The host's part for the minigames that waited on helpers: the objects that each game's scene holds
// (its camera, the game's own objects with the inspector fields, children and prefabs that its
// classes read). Art is left blank.
using System;
using UnityEngine;
using UnityEngine.UI;
using static Start.Scenes;
using static UnityEditor.Events.UnityEventTools;

namespace Game.Tests
{
    static class HelperMinigamesScenes
    {
        public static Sprite Sprite(int size = 4)
        {
            return UnityEngine.Sprite.Create(new Texture2D(size, size), new Rect(0, 0, size, size), new Vector2(0.5f, 0.5f), 1);
        }

        /// <summary>The scene's top: its camera, tagged MainCamera, and its event system.</summary>
        public static Camera Scene(float size)
        {
            prefabs = null;
            new GameObject("EventSystem", typeof(UnityEngine.EventSystems.EventSystem));
            var camera = new GameObject("Main Camera", typeof(Camera)) { tag = "MainCamera" }.GetComponent<Camera>();
            camera.orthographicSize = size;
            camera.transform.position = new Vector3(0, 0, -10);
            return camera;
        }

        static GameObject prefabs;

        /// <summary>A prefab: a child of an inactive holder at the scene's top, so that it wakes only in
        /// its copies.</summary>
        public static GameObject Prefab(string name, params Type[] components)
        {
            if (prefabs == null) { prefabs = new GameObject("prefabs"); prefabs.SetActive(false); }
            return Child(prefabs, name, components);
        }

        static GameObject SpriteObject(GameObject parent, string name, params Type[] components)
        {
            var go = parent == null ? Prefab(name) : Child(parent, name);
            go.AddComponent<SpriteRenderer>().sprite = Sprite();
            foreach (var type in components) go.AddComponent(type);
            return go;
        }

        /// <summary>TTH: the road generator (with the pool of its landing effects) and the jumper
        /// below its parent; the scene's two buttons make it jump one or two platforms.</summary>
        public static Jumper TTH(GameObject elements, out Button jumpOne, out Button jumpTwo)
        {
            Scene(960);
            var generator = Child(elements, "roadgenerator");
            var pool = generator.AddComponent<ObjectsPool>();
            pool.singlePoolSize = 4;
            pool.sourceObject = Prefab("plusk", typeof(Animator), typeof(TTH_RoadPlusk));
            var road = generator.AddComponent<RoadGenerator>();
            road.RoadPrefab = SpriteObject(null, "road");
            var go = SpriteObject(Child(elements, "player"), "jumper", typeof(Animator));
            var jumper = go.AddComponent<Jumper>();
            jumper.ShortJumpSound = go.AddComponent<AudioSource>();
            jumper.LongJumpSound = go.AddComponent<AudioSource>();
            jumper.SplashSound = go.AddComponent<AudioSource>();
            jumpOne = Child(elements, "jumpOne", typeof(Image)).AddComponent<Button>();
            AddStringPersistentListener(jumpOne.onClick, jumper.Jump, "JumpOne");
            jumpTwo = Child(elements, "jumpTwo", typeof(Image)).AddComponent<Button>();
            AddStringPersistentListener(jumpTwo.onClick, jumper.Jump, "JumpTwo");
            return jumper;
        }

        /// <summary>A snake's part: its sprite and, below it, its shadow.</summary>
        static GameObject SnakePart(GameObject parent, string name, params Type[] components)
        {
            var go = SpriteObject(parent, name, components);
            Child(go, "shadow", typeof(SnakeShadow));
            return go;
        }

        /// <summary>FruitSnake: the field (its box the pickups' area) holding the snake's head (with its
        /// pool of body parts and its tail), a fruit and the trim pickup.</summary>
        public static FruitSnake FruitSnake(GameObject elements, out FruitSnakeApple apple)
        {
            var camera = Scene(500);
            var field = Child(elements, "field");
            field.AddComponent<BoxCollider2D>().size = new Vector2(600, 1000);
            var head = SnakePart(field, "snake", typeof(Animator), typeof(AudioSource), typeof(CircleCollider2D));
            head.tag = "Player";
            var snake = head.AddComponent<FruitSnake>();
            snake.camera = camera;
            snake.bodySpawner = Child(field, "body").AddComponent<ObjectsPool>();
            snake.bodySpawner.singlePoolSize = 10;
            snake.bodySpawner.sourceObject = SnakePart(null, "part", typeof(FruitSnakePart));
            snake.tailObject = SnakePart(field, "tail", typeof(FruitSnakePart));
            apple = Pickup(field, "fruit").AddComponent<FruitSnakeApple>();
            apple.GetComponent<Animator>().runtimeAnimatorController = new RuntimeAnimatorController { animationClips = new[] { new AnimationClip { name = "apple" } } };
            Pickup(field, "trim").AddComponent<FruitSnakeTrim>().snake = snake;
            return snake;
        }

        static GameObject Pickup(GameObject field, string name)
        {
            var go = SpriteObject(field, name, typeof(CircleCollider2D), typeof(Animator), typeof(AudioSource));
            go.tag = "Interactive";
            return go;
        }

        static AudioSource Sound(GameObject parent, string name) { return Child(parent, name, typeof(AudioSource)).GetComponent<AudioSource>(); }

        /// <summary>TowerBuilder: the crane (its bar and hooks, the signal light, the catch area under
        /// the finger), the manager with the lose walls and the TV, the ground, and a block prefab.</summary>
        public static TowerBuilder.Grasper Tower(GameObject elements, out BoxCollider2D ground, out TowerBuilder.LoseDetector lose)
        {
            Scene(960);
            var manager = Child(elements, "manager", typeof(AudioSource)).AddComponent<TowerBuilder.GameManager>();
            manager.LeftLoseCollider = Child(elements, "loseLeft", typeof(BoxCollider2D)).GetComponent<BoxCollider2D>();
            manager.RightLoseCollider = Child(elements, "loseRight", typeof(BoxCollider2D)).GetComponent<BoxCollider2D>();
            lose = manager.LeftLoseCollider.gameObject.AddComponent<TowerBuilder.LoseDetector>();
            lose.gameObject.AddComponent<AudioSource>();
            lose.Manager = manager;
            manager.TV = Child(elements, "tv", typeof(Animator));
            manager.BlockSounds = new[] { new AudioClip { name = "block" } };
            ground = Child(elements, "ground", typeof(BoxCollider2D)).GetComponent<BoxCollider2D>();
            ground.size = new Vector2(2000, 100);
            ground.transform.position = new Vector3(0, -50);

            var crane = Child(elements, "crane", typeof(AudioSource));
            crane.transform.position = new Vector3(0, 800);
            var bar = Child(crane, "metal_bar");
            Child(bar, "L_hook");
            Sound(bar, "R_hook");
            Child(crane, "holes");
            var grasper = crane.AddComponent<TowerBuilder.Grasper>();
            grasper.Manager = manager;
            grasper.wheel = Sound(crane, "wheel").gameObject;
            grasper.Signal = SpriteObject(crane, "signal", typeof(SpriteArray)).GetComponent<SpriteArray>();
            grasper.Signal.Sprites = new[] { Sprite(), Sprite() };
            grasper.InputCollider = Child(elements, "input", typeof(BoxCollider2D)).GetComponent<BoxCollider2D>();
            grasper.InputCollider.gameObject.AddComponent<TowerBuilder.InputCatcher>().grasper = grasper;
            var block = SpriteObject(null, "block", typeof(Rigidbody2D), typeof(BoxCollider2D), typeof(TowerBuilder.Block));
            block.GetComponent<BoxCollider2D>().size = new Vector2(200, 100);
            grasper.Blocks = new[] { block.GetComponent<TowerBuilder.Block>() };
            return grasper;
        }

        /// <summary>When the last scene was built (TPuzzle's shape timer counts from there).</summary>
        public static float BuiltAt;

        /// <summary>TPuzzle: the "Game" object with its config, four pieces in a row below, two easy
        /// shapes of four cells in a row above (the cells are the pieces' final places), the shape
        /// manager and the input.</summary>
        public static TPuzzle.MinigameConfig Puzzle(GameObject elements)
        {
            Scene(5);
            BuiltAt = Time.time;
            var game = Child(elements, "Game", typeof(AudioSource));
            var config = game.AddComponent<TPuzzle.MinigameConfig>();
            config.RoundText = Child(elements, "round", typeof(Text)).GetComponent<Text>();
            config.GetSound = config.RotateSound = config.FlipSound = config.MoveShapeSound = config.OnPlaceSound = new AudioClip { name = "sound" };
            config.Elements = new TPuzzle.MovableElement[4];
            for (int i = 0; i < 4; i++)
            {
                var piece = Child(elements, "piece" + i);
                piece.transform.position = new Vector3(i - 1.5f, -3);
                var element = SpriteObject(piece, "element", typeof(BoxCollider2D));
                element.layer = LayerMask.NameToLayer("TpuzzleElement");
                config.Elements[i] = element.AddComponent<TPuzzle.MovableElement>();
                config.Elements[i].Index = i + 1;
                config.Elements[i].RotatingCircleSprite = SpriteObject(element, "circle");
                config.Elements[i].MirrorSprite = Child(element, "mirror");
            }
            var shapes = Child(elements, "shapes").AddComponent<TPuzzle.ShapeManager>();
            shapes.EasyShapes = new[] { Shape(elements, "shapeA"), Shape(elements, "shapeB") };
            shapes.MediumShapes = shapes.HardShapes = new TPuzzle.ShapeParent[0];
            Child(elements, "input").AddComponent<TPuzzle.InputManager>().shapesLayer = LayerMask.GetMask("TpuzzleElement", "TpuzzleCircle", "TpuzzleMirror");
            return config;
        }

        static TPuzzle.ShapeParent Shape(GameObject elements, string name)
        {
            var go = SpriteObject(elements, name);
            go.SetActive(false);
            var set = Child(go, "set").AddComponent<TPuzzle.Shape>();
            set.Grid = new TPuzzle.GridElement[4];
            for (int i = 0; i < 4; i++)
            {
                var cell = Child(set.gameObject, "cell" + i, typeof(BoxCollider2D));
                cell.transform.position = new Vector3(i - 1.5f, 1);
                set.Grid[i] = cell.AddComponent<TPuzzle.GridElement>();
                set.Grid[i].ElementIndex = i + 1;
            }
            set.ElementsFinalTransform = Array.ConvertAll(set.Grid, c => c.transform);
            var shape = go.AddComponent<TPuzzle.ShapeParent>();
            shape.PossibleSets = new[] { set };
            return shape;
        }

        static Collider2D Orbit(GameObject go, string tag)
        {
            var orbit = go.AddComponent<CircleCollider2D>();
            orbit.radius = 150;
            orbit.isTrigger = true;
            go.tag = tag;
            return orbit;
        }

        /// <summary>SpaceJourney: the scrolling camera, the space station with its spawn point, the
        /// astronaut with its jetpack and particles, the screen's tap area, four planets in a row
        /// with their orbits and a black hole after them.</summary>
        public static SpaceJourney.SpaceJourneyPlayer Space(GameObject elements, out SpaceJourney.SpaceJourneyPlayerInput input, out Collider2D[] orbits)
        {
            Scene(540).gameObject.AddComponent<CameraHorizontalScroller>();
            var station = Child(elements, "SpaceStation", typeof(Animator), typeof(AudioSource));
            Child(station, "Spawn").transform.localPosition = new Vector3(100, 0);
            var go = SpriteObject(elements, "astronaut", typeof(Rigidbody2D), typeof(Animator), typeof(CircleCollider2D));
            var player = go.AddComponent<SpaceJourney.SpaceJourneyPlayer>();
            player.spaceStation = station;
            player.jetpack = Child(go, "jetpack", typeof(Animator)).GetComponent<Animator>();
            player.particles = Child(go, "particles", typeof(ParticleSystem)).GetComponent<ParticleSystem>();
            player.jetpackSound = player.explosion = player.dieInHole = player.orbitSound = new AudioClip { name = "sound" };
            input = Child(elements, "input", typeof(Image)).AddComponent<SpaceJourney.SpaceJourneyPlayerInput>();
            input.player = player;
            orbits = new Collider2D[5];
            for (int i = 0; i < 4; i++)
            {
                var planet = Child(elements, "planet" + i);
                planet.transform.position = new Vector3(-400 + i * 400, 0, 0);
                planet.AddComponent<SpaceJourney.SpaceJourneyOrbit>().planetIndex = i;
                orbits[i] = Orbit(Child(planet, "orbit"), "Orbit");
            }
            var hole = Child(elements, "blackhole");
            hole.transform.position = new Vector3(1200, 0, 0);
            orbits[4] = Orbit(hole, "Orbit");
            hole.AddComponent<SpaceJourney.SpaceJourneyBlackHole>();
            return player;
        }

        /// <summary>Cell: the director (with its pool of cells, the sound slots and the inspector's
        /// tuning), the player cell with an arrow, the power-up with its arrow and bar, the scrolled
        /// background, the "green" level-up sound and the tap-to-start area.</summary>
        public static CellDirector Cell(GameObject elements, out CellTouchArea touch)
        {
            var camera = Scene(500);
            var go = Child(elements, "director");
            var director = go.AddComponent<CellDirector>();
            director.camera = camera;
            director.cellsCount = director.minCellsCount = 30;
            director.gridSize = 2;
            director.gameAreaSize = 1500;
            director.levelScaleDiff = 0.1f; // the player starts at half scale
            director.moveSpeed = 300;
            director.minSeeDistance = director.maxSeeDistance = 0;
            var clip = new AudioClip { name = "cell" };
            director.SoundSlots = new AudioSource[6];
            for (int i = 0; i < 6; i++) (director.SoundSlots[i] = Sound(go, "slot" + i)).clip = clip;
            var pool = Child(go, "cells").AddComponent<ObjectsPool>();
            pool.singlePoolSize = 30;
            pool.sourceObject = SpriteObject(null, "cell", typeof(CircleCollider2D), typeof(Animator));
            pool.sourceObject.layer = LayerMask.NameToLayer("Enemies");
            pool.sourceObject.GetComponent<CircleCollider2D>().radius = 100;
            pool.sourceObject.AddComponent<CellBehaviour>().cellsound = clip;

            director.playerObject = SpriteObject(elements, "player", typeof(CircleCollider2D));
            director.playerObject.GetComponent<CircleCollider2D>().radius = 100;
            var arrow = SpriteObject(director.playerObject, "arrow", typeof(CellArrow));
            arrow.SetActive(false);
            director.arrows = new[] { arrow.GetComponent<CellArrow>() };
            var powerup = SpriteObject(elements, "powerup", typeof(CircleCollider2D), typeof(AudioSource)).AddComponent<CellPowerUp>();
            powerup.tag = "Interactive";
            powerup.level = director;
            director.powerupArrow = SpriteObject(director.playerObject, "powerupArrow", typeof(CellPowerupArrow)).GetComponent<CellPowerupArrow>();
            director.powerupArrow.powerup = powerup;
            director.powerUpProgress = Child(Child(elements, "powerupBar"), "fill", typeof(Image)).GetComponent<Image>();
            var background = Child(elements, "background", typeof(MeshRenderer));
            background.transform.localScale = new Vector3(2000, 2000, 1);
            director.background = background.AddComponent<UVScrolledBackground>();
            Sound(elements, "green");
            touch = Child(elements, "touch", typeof(Image)).AddComponent<CellTouchArea>();
            director.touchObject = touch.gameObject;
            return director;
        }

        /// <summary>Counts the balls that hear they popped (a test's listener on the ball prefab).</summary>
        public class PopCounter : MonoBehaviour
        {
            public static int Count;
            void OnBallPopped() { Count++; }
        }

        /// <summary>An image below a holder that its owner shows and hides.</summary>
        static Image Bar(GameObject parent, string name) { return Child(Child(parent, name), "fill", typeof(Image)).GetComponent<Image>(); }

        /// <summary>Zuma: the logic with its spawner and path (left to right across the top, then
        /// down), a ball of one colour, a power-up; the combo counter; the monkey with its launcher,
        /// aimed by the mouse.</summary>
        public static ZumaLogic Zuma(GameObject elements, out ZA_RotateMonkey monkey)
        {
            Scene(540);
            PopCounter.Count = 0;
            var go = Child(elements, "zuma", typeof(AudioSource));
            var path = go.AddComponent<CurvedPath>();
            path.points = new[] { new Vector3(-600, 400), new Vector3(0, 400), new Vector3(600, 400), new Vector3(600, 0) };
            var ball = SpriteObject(null, "ball", typeof(CircleCollider2D), typeof(Rigidbody2D), typeof(MoveAlongPath), typeof(UVScrolledBackground), typeof(AutoScroller), typeof(ZumaBall), typeof(ZM2BallTrail), typeof(PopCounter));
            ball.GetComponent<ZM2BallTrail>().trail = Child(ball, "trail");
            var spawner = go.AddComponent<ZumaSpawner>();
            spawner.path = path;
            spawner.balls = new[] { ball.GetComponent<ZumaBall>() };
            var logic = go.AddComponent<ZumaLogic>();
            logic.stopDisplay = Bar(elements, "stop");
            logic.powerups = new[] { SpriteObject(null, "rewind", typeof(ZumaPowerupRewind)) };
            logic.ballArrivalSounds = logic.ballPopSounds = new AudioClip[0];
            var combo = Child(elements, "combo").AddComponent<BFComboLogic>();
            combo.comboDisplay = Bar(elements, "comboBar");
            combo.multiplierDisplay = Child(elements, "multiplier", typeof(Text)).GetComponent<Text>();

            var body = Child(elements, "monkey", typeof(AudioSource));
            body.transform.position = new Vector3(0, -300);
            var launcher = body.AddComponent<ZumaLauncher>();
            launcher.currentBallParent = Child(body, "current").transform;
            launcher.nextBallParent = Child(body, "next").transform;
            launcher.launchSounds = new AudioClip[0];
            monkey = body.AddComponent<ZA_RotateMonkey>();
            monkey.bazooka = launcher.currentBallParent;
            monkey.blink = Child(body, "blink");
            return logic;
        }

        /// <summary>FPD: the map (its box takes the swipes, its pool the fires), the health bar, the
        /// fireman with his hose and the car below the building, and the prefabs of the windows,
        /// bricks with their pointers and people who wait at the windows.</summary>
        public static FPD_Map Fire(GameObject elements)
        {
            Scene(500);
            var go = Child(elements, "map", typeof(BoxCollider2D));
            go.GetComponent<BoxCollider2D>().size = new Vector2(600, 845);
            var pool = go.AddComponent<ObjectsPool>();
            pool.singlePoolSize = 9;
            pool.sourceObject = SpriteObject(null, "fire ", typeof(ParticleSystem), typeof(BoxCollider2D), typeof(FPD_Fire));
            var map = go.AddComponent<FPD_Map>();
            map.Healthbar = Child(elements, "health", typeof(RectTransform));
            map.Fireman = SpriteObject(elements, "fireman", typeof(Animator), typeof(BoxCollider2D), typeof(FPD_Fireman)).GetComponent<FPD_Fireman>();
            map.Fireman.transform.position = new Vector3(0, -500);
            Child(map.Fireman.gameObject, "hose", typeof(ParticleSystem), typeof(FPD_Hose));
            map.Car = SpriteObject(elements, "car", typeof(Animator), typeof(FPD_Fireman)).GetComponent<FPD_Fireman>();
            map.Car.transform.position = new Vector3(0, -550);
            map.Window = SpriteObject(null, "window", typeof(FPD_Window));
            map.Pointer = SpriteObject(null, "pointer", typeof(FPD_Pointer));
            var brick = SpriteObject(null, "brick", typeof(Rigidbody2D), typeof(BoxCollider2D), typeof(FPD_Brick));
            brick.GetComponent<FPD_Brick>().fireman = map.Fireman;
            map.Elements = new[] { brick, brick, brick };
            var person = SpriteObject(null, "person", typeof(Animator), typeof(Rigidbody2D), typeof(BoxCollider2D), typeof(FPD_Person));
            person.GetComponent<FPD_Person>().warning = SpriteObject(person, "warning", typeof(FPD_Warning));
            map.people = new[] { person, person, person };
            return map;
        }
    }
}
