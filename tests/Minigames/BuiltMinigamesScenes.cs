// The host's part for the minigames that built before anyone played them (BF, BOU, CF, CON, DU,
// GOLF, HY, LJ, SPI, WTC, TowerBuilder2): the objects that each game's scene holds, with the
// inspector fields, children and prefabs that its classes read. Art is left blank.
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static Game.Tests.PooledScenesII;
using TB2 = Assets.Minigames.Dinosaurs.TowerBuilder2.Scripts;
using static Start.Scenes;
using static UnityEditor.Events.UnityEventTools;

namespace Game.Tests
{
    /// <summary>
    /// Builds, in code, the scene objects that each minigame's scripts expect, with one public
    /// method per game. Each method first sets up the main camera, then creates the game's objects
    /// under the given elements parent through the Add, Child and Prefab helpers. It fills the
    /// scripts' fields with those objects, prefabs and sprites, and returns the component that a
    /// caller drives the game through. Objects that a game copies or shows later are made as
    /// prefabs, switched off or placed far from the camera, and TowerBuilder2's root stays inactive
    /// until its fields are filled. Private helpers build the parts needed more than once: the BOU
    /// balls, the HY mallets and the BF enemy prefabs.
    /// </summary>
    static class BuiltMinigamesScenes
    {
        /// <summary>BOU: the ball (with its glow, sparks, sounds, canvas and shadow) over the ground,
        /// the second ball that shows from one star on, the game's controller and the background's bubbles.</summary>
        public static BOU_Ball Bou(GameObject elements)
        {
            // Every method starts with MainCamera. BOU, CON, DU, HY, LJ, SPI, WTC and BF pass 960
            // as the first argument, while CF, GOLF and TowerBuilder2 pass 540; BF alone raises
            // the camera to y 480.
            MainCamera(960, new Vector3(0, 0, -10));
            // The controller is created before the balls because each ball stores it in its game
            // field.
            var game = Add<BOU_GameController>(elements, "game");
            // A single points prefab is made here and handed to both balls, so ball1 and ball2
            // hold the same pointText object.
            var points = Prefab("points", typeof(RectTransform), typeof(Text));
            var first = BouBall(elements, "ball1", game, points, false);
            // The second ball is built the same way as the first. Its shadow is copied into the
            // controller's secondShadow, and the ball is then switched off, so only ball1 is
            // active when the scene starts.
            game.secondBall = BouBall(elements, "ball2", game, points, true);
            game.secondShadow = game.secondBall.shadow;
            game.secondBall.gameObject.SetActive(false);
            Child(elements, "ground_collider", typeof(BoxCollider2D));
            // The background gets both bubble prefabs in one array.
            Add<BOU_bgAnimations>(elements, "bg").bubbles = new[] { Prefab("bubble"), Prefab("bubble2") };
            return first;
        }

        /// <summary>
        /// Builds one ball with its Rigidbody2D, AudioSource and CircleCollider2D and fills its
        /// fields. The second flag sets both the start x and isSecond, so the two must be passed
        /// together.
        /// </summary>
        static BOU_Ball BouBall(GameObject parent, string name, BOU_GameController game, GameObject points, bool second)
        {
            var ball = Add<BOU_Ball>(parent, name, typeof(Rigidbody2D), typeof(AudioSource), typeof(CircleCollider2D));
            // ball1 starts at (0, 300) and ball2 at (200, 300).
            ball.transform.position = new Vector3(second ? 200 : 0, 300);
            ball.game = game;
            ball.isSecond = second;
            ball.force = 50000;
            ball.pointText = points;
            // The shadow, both sparks and both sounds are created under parent, not under the
            // ball, so they do not move with the ball's transform. Both balls' shadows start at
            // the same point, (0, -600).
            ball.shadow = Child(parent, name + "shadow");
            ball.shadow.transform.position = new Vector3(0, -600);
            ball.sparks = Add<ParticleSystem>(parent, name + "sparks");
            ball.sparksFront = Add<ParticleSystem>(parent, name + "sparksFront");
            ball.ball1Sound = Add<AudioSource>(parent, name + "sound1");
            ball.ball2Sound = Add<AudioSource>(parent, name + "sound2");
            // The glow and the ballCanvas are children of the ball itself, unlike the objects
            // created above.
            ball.glow = Add<SpriteRenderer>(ball.gameObject, "glow");
            Child(ball.gameObject, "ballCanvas", typeof(RectTransform), typeof(Canvas));
            return ball;
        }

        /// <summary>CF: the colour buttons (red, green, blue, black, each with its collider and label)
        /// that hold the game's variables and input, the fish with its parts, the shark and skeleton
        /// that the game copies (kept far off), and a wave.</summary>
        public static CF_Variables Cf(GameObject elements)
        {
            MainCamera(540, new Vector3(0, 0, -10));
            var buttons = Child(elements, "buttons", typeof(AudioSource));
            // CF_Variables and CF_InputController share the buttons object and its AudioSource,
            // and this variables component is the one the method returns.
            var variables = buttons.AddComponent<CF_Variables>();
            // sharks starts as an empty list, not null.
            variables.sharks = new System.Collections.Generic.List<GameObject>();
            buttons.AddComponent<CF_InputController>();
            string[] colours = { "red", "green", "blue", "black" };
            // The four buttons are spaced 300 apart along y -400, with x = -450 + 300 * i: red at
            // -450, green at -150, blue at 150 and black at 450. Each gets a 150 by 150 collider
            // and a Text child named text.
            for (int i = 0; i < colours.Length; i++)
            {
                var button = Child(buttons, colours[i], typeof(Image), typeof(BoxCollider2D));
                button.transform.position = new Vector3(-450 + 300 * i, -400);
                button.GetComponent<BoxCollider2D>().size = new Vector2(150, 150);
                Child(button, "text", typeof(Text));
            }
            Child(buttons, "krzyz", typeof(Image));

            // The fish carries its renderer, Animator, sound, collider and CF_Shoot, and sits at
            // (-600, -75); its parts are created directly beneath it.
            var fish = Child(elements, "fish", typeof(SpriteRenderer), typeof(Animator), typeof(AudioSource), typeof(BoxCollider2D), typeof(CF_Shoot));
            fish.transform.position = new Vector3(-600, -75);
            foreach (var part in new[] { "shot", "szczeka", "droplet", "oczy1", "oczy2", "powieki1", "powieki2", "ogon", "pletwa1", "pletwa2", "pletwa3" })
                Child(fish, part, typeof(SpriteRenderer));
            // The shot child is scaled to zero instead of being switched off. It stays active in
            // the scene but draws nothing at that scale.
            fish.transform.Find("shot").localScale = Vector3.zero;
            // szczeka_srodek is created one level deeper, under the szczeka part, not under the
            // fish.
            Child(fish.transform.Find("szczeka").gameObject, "szczeka_srodek", typeof(SpriteRenderer));
            Child(fish, "bubbles", typeof(ParticleSystem));
            // CF_SetColor is added only after every part above exists on the fish.
            fish.AddComponent<CF_SetColor>();

            // The shark has a 200 by 100 collider and no script of its own. It sits at (5000,
            // 5000), and the skeleton sits at (-5000, 5000).
            var shark = Child(elements, "shark", typeof(BoxCollider2D));
            shark.transform.position = new Vector3(5000, 5000);
            shark.GetComponent<BoxCollider2D>().size = new Vector2(200, 100);
            var body = Child(shark, "body", typeof(SpriteRenderer));
            // oko, zeby_gora and ogon sit under body, while zeby_dol sits under a separate szczeka
            // child of the shark.
            foreach (var part in new[] { "oko", "zeby_gora", "ogon" }) Child(body, part, typeof(SpriteRenderer));
            Child(Child(shark, "szczeka", typeof(SpriteRenderer)), "zeby_dol", typeof(SpriteRenderer));
            var skeleton = Child(elements, "sharkDead", typeof(AudioSource), typeof(CF_Skeleton));
            skeleton.transform.position = new Vector3(-5000, 5000);
            // The skeleton's bone child carries both its sprite and CF_SharkDestruction.
            Child(skeleton, "bone", typeof(SpriteRenderer), typeof(CF_SharkDestruction));
            Child(elements, "wave", typeof(CF_Wave));
            return variables;
        }

        /// <summary>CON: the controller with its tile prefab (line, empty mark and rings, a collider
        /// a tile), its board parent, the twelve animals in pairs, the input with its line pieces,
        /// and the water background with its waves.</summary>
        public static CON_GameController Con(GameObject elements)
        {
            MainCamera(960, new Vector3(0, 0, -10));
            // The AudioSource on the game object itself becomes gameSound, and the win sound lives
            // on a separate child.
            var game = Add<CON_GameController>(elements, "game", typeof(AudioSource));
            game.gameSound = game.GetComponent<AudioSource>();
            game.winSound = Add<AudioSource>(game.gameObject, "win");
            // The tile prefab has a 185 by 185 collider and four sprite parts that all start
            // switched off.
            var tile = Prefab("tile", typeof(BoxCollider2D));
            tile.GetComponent<BoxCollider2D>().size = new Vector2(185, 185);
            foreach (var part in new[] { "line", "empty", "up_ring", "down_ring" })
                Child(tile, part, typeof(SpriteRenderer)).SetActive(false);
            // game.tile holds the CON_Tile component on the prefab, not an object in the scene.
            game.tile = tile.AddComponent<CON_Tile>();
            game.boardTransform = Child(elements, "board").transform;
            // All six path lists start empty rather than null.
            game.crabPath = new System.Collections.Generic.List<CON_Tile>();
            game.fishPath = new System.Collections.Generic.List<CON_Tile>();
            game.octopusPath = new System.Collections.Generic.List<CON_Tile>();
            game.snailPath = new System.Collections.Generic.List<CON_Tile>();
            game.toadPath = new System.Collections.Generic.List<CON_Tile>();
            game.turtlePath = new System.Collections.Generic.List<CON_Tile>();
            var animals = new CON_Animal[12];
            string[] names = { "crab", "fish", "octopus", "snail", "toad", "turtle" };
            // Names come out as crab1, crab2, fish1 up to turtle2: i / 2 picks the animal and i %
            // 2 + 1 the number, so i = 5 gives octopus2, and each animal's animalName drops the
            // number.
            for (int i = 0; i < 12; i++)
            {
                animals[i] = Add<CON_Animal>(elements, names[i / 2] + (i % 2 + 1), typeof(SpriteRenderer));
                animals[i].animalName = names[i / 2];
            }
            // i ^ 1 flips the lowest bit, which pairs each animal with its twin: 0 with 1, 4 with
            // 5, 11 with 10. Every toPair link therefore points both ways.
            for (int i = 0; i < 12; i++) animals[i].toPair = animals[i ^ 1];
            // The twelve fields follow the order of the names array, two entries per animal.
            game.crab1 = animals[0]; game.crab2 = animals[1]; game.fish1 = animals[2]; game.fish2 = animals[3];
            game.octopus1 = animals[4]; game.octopus2 = animals[5]; game.snail1 = animals[6]; game.snail2 = animals[7];
            game.toad1 = animals[8]; game.toad2 = animals[9]; game.turtle1 = animals[10]; game.turtle2 = animals[11];

            // The input is stored in game.input and also points back to the game.
            var input = game.input = Add<CON_Input>(elements, "input");
            input.game = game;
            input.particles1 = Add<ParticleSystem>(elements, "particles1");
            input.particles2 = Add<ParticleSystem>(elements, "particles2");
            // The four line sprites come from Sprite(), one call per field.
            input.horizontalLine = Sprite();
            input.verticalLine = Sprite();
            input.crossedLine = Sprite();
            input.circleLine = Sprite();

            // The background is stored in game.bg; its light, surface and three waves sit beside
            // it under elements.
            var bg = game.bg = Add<CON_Background>(elements, "bg");
            bg.lightFlash = Add<SpriteRenderer>(elements, "light");
            bg.waterSurface = Add<SpriteRenderer>(elements, "surface");
            bg.wave1 = Add<CON_BgWave>(elements, "wave1");
            bg.wave2 = Add<CON_BgWave>(elements, "wave2");
            bg.wave3 = Add<CON_BgWave>(elements, "wave3");
            return game;
        }

        /// <summary>DU: the orbit with its two balls, the background loop (two tiles of 1920, their
        /// additions, bubbles) moving up 15 a step as its inspector sets it, the blocks (fifteen deadly
        /// prefabs), and the input colliders on the screen's two sides.</summary>
        public static DU_BgLoop Du(GameObject elements)
        {
            MainCamera(960, new Vector3(0, 0, -10));
            // orbit is an empty parent that only groups the two balls.
            var orbit = Child(elements, "orbit");
            foreach (var name in new[] { "kula_1", "kula_2" })
            {
                var ball = Add<DU_BallController>(orbit, name, typeof(SpriteRenderer), typeof(CircleCollider2D));
                // kula_1 sits at local x -150 and kula_2 at 150, so the pair is centred on the
                // orbit's origin.
                ball.transform.localPosition = new Vector3(name == "kula_1" ? -150 : 150, 0);
                ball.blockHitSound = Add<AudioSource>(ball.gameObject, "hit");
            }
            var loop = Add<DU_BgLoop>(elements, "bg");
            // movementVelocity is set to (0, 15).
            loop.movementVelocity = new Vector3(0, 15);
            loop.orbit = orbit;
            loop.tile = Prefab("tile");
            // The tile prefab's sprite comes from PooledScenes.SizedSprite(1080, 1920).
            loop.tile.AddComponent<SpriteRenderer>().sprite = PooledScenes.SizedSprite(1080, 1920);
            loop.currentTiles = new System.Collections.Generic.List<GameObject>();
            // Two tiles start in currentTiles and share the prefab's sprite: tile0 at local y 0
            // and tile1 at 1920 * 1 = 1920, directly above it.
            for (int i = 0; i < 2; i++)
            {
                var tile = Child(loop.gameObject, "tile" + i);
                tile.AddComponent<SpriteRenderer>().sprite = loop.tile.GetComponent<SpriteRenderer>().sprite;
                tile.transform.localPosition = new Vector3(0, 1920 * i);
                loop.currentTiles.Add(tile);
            }
            // bgAdds is a list holding one prefab, and the same bubble prefab goes to the blocks
            // below.
            loop.bgAdds = new System.Collections.Generic.List<GameObject> { Prefab("add") };
            loop.bubble = Prefab("bubble");

            // The blocks controller is stored in loop.blocks and points back to the loop and the
            // orbit.
            var blocks = loop.blocks = Add<DU_BlocksController>(elements, "blocks");
            blocks.controller = loop;
            blocks.orbit = orbit;
            blocks.bubble = loop.bubble;
            blocks.currentBlocks = new System.Collections.Generic.List<GameObject>();
            blocks.availableBlocks = new System.Collections.Generic.List<GameObject>();
            // Fifteen prefabs, block0 to block14, go into availableBlocks while currentBlocks
            // starts empty. Each is tagged Deadly, and Unity throws when a tag is set that the
            // project has not defined.
            for (int i = 0; i < 15; i++)
            {
                var block = Prefab("block" + i, typeof(BoxCollider2D));
                block.tag = "Deadly";
                blocks.availableBlocks.Add(block);
            }

            loop.inputs = new System.Collections.Generic.List<DU_InputController>();
            // Both side colliders point to the same loop and orbit and are added to loop.inputs in
            // the order left, then right.
            foreach (var side in new[] { "leftSideCollider", "rightSideCollider" })
            {
                var input = Add<DU_InputController>(elements, side, typeof(BoxCollider2D));
                input.controller = loop;
                input.orbit = orbit;
                input.rotateSound = Add<AudioSource>(input.gameObject, "rotate");
                input.endRotateSound = Add<AudioSource>(input.gameObject, "endRotate");
                loop.inputs.Add(input);
            }
            return loop;
        }

        /// <summary>GOLF: eight holes (each with its map bounds, hole and camera follower), the ball
        /// with its shadow, the putter, the aiming arrow, the stroke label, the input area with its
        /// touch panel, the camera's move button and the background's bubbles and drops.</summary>
        public static GOLF_GameControll Golf(GameObject elements)
        {
            // The camera is kept so that each level's follower can be given it.
            var camera = MainCamera(540, new Vector3(0, 0, -10));
            var game = Add<GOLF_GameControll>(elements, "game");
            game.ballSound = Add<AudioSource>(elements, "ballSound");
            game.shootSound = Add<AudioSource>(elements, "shootSound");
            game.crowdSound = Add<AudioSource>(elements, "crowdSound");
            game.strokeText = Add<Text>(elements, "strokes");
            game.putter = Child(elements, "putter", typeof(SpriteRenderer), typeof(BoxCollider2D));
            game.arrow = Child(elements, "arrow", typeof(SpriteRenderer));
            // The arrow's end child sits at local x 100 along the arrow.
            Child(game.arrow, "end").transform.localPosition = new Vector3(100, 0);
            game.arrowHead = Child(elements, "arrowHead", typeof(SpriteRenderer));

            var ball = game.ball = Add<GOLF_BallController>(elements, "ball", typeof(SpriteRenderer), typeof(Rigidbody2D), typeof(CircleCollider2D));
            ball.game = game;
            ball.putter = game.putter;
            ball.lavaBubble = Prefab("lavaBubble");
            ball.sandParticles = Add<ParticleSystem>(elements, "sand");
            // onBallShadow is a child of the ball. The shadow that GOLF_ShadowController moves is
            // made under elements, while the controller itself sits on a child of the ball.
            Child(ball.gameObject, "onBallShadow", typeof(SpriteRenderer));
            var shadow = Add<GOLF_ShadowController>(ball.gameObject, "shadowCaster");
            shadow.ball = ball;
            shadow.shadow = Child(elements, "shadow", typeof(SpriteRenderer));

            // The input object is stored as game.controll and gets the ball. Its touchPanel, with
            // an image inside, starts switched off.
            var input = game.controll = Add<GOLF_InputController>(elements, "input", typeof(BoxCollider2D));
            input.ball = ball;
            input.touchPanel = Child(input.gameObject, "touchPanel", typeof(RectTransform));
            Child(input.touchPanel, "image", typeof(Image));
            input.touchPanel.SetActive(false);
            // The move button is stored in input.move and gets the ball, the input and the game.
            var move = input.move = Add<GOLF_CameraMove>(elements, "move", typeof(RectTransform), typeof(CanvasRenderer));
            move.ball = ball;
            move.controller = input;
            move.game = game;
            // A press on the move button calls EnableMove and a release calls DisableMove.
            Trigger(move.gameObject, EventTriggerType.PointerDown, move.EnableMove);
            Trigger(move.gameObject, EventTriggerType.PointerUp, move.DisableMove);

            game.levels = new System.Collections.Generic.List<GameObject>();
            // game.cams and move.cams are the same list instance, so each follower added in the
            // loop appears in both.
            game.cams = move.cams = new System.Collections.Generic.List<GOLF_CameraFollow>();
            // Levels are named level1 to level8 and all start switched off. Each gets a 4000 by
            // 3000 trigger for its bounds, a hole at world x 600 and its own follower, and is
            // added to game.levels and the cams list in the same order.
            for (int i = 1; i <= 8; i++)
            {
                var level = Child(elements, "level" + i);
                level.SetActive(false);
                var bounds = Child(level, "bounds", typeof(BoxCollider2D)).GetComponent<BoxCollider2D>();
                bounds.isTrigger = true;
                bounds.size = new Vector2(4000, 3000);
                var hole = Child(level, "hole", typeof(BoxCollider2D));
                hole.transform.position = new Vector3(600, 0);
                var follow = Add<GOLF_CameraFollow>(level, "follow");
                follow.targetBall = ball.transform;
                follow.targetHole = hole.transform;
                follow.mapBounds = bounds;
                follow.cam = camera;
                follow.controller = input;
                follow.game = game;
                follow.move = move;
                // Backgrounds is an empty array, not null.
                follow.Backgrounds = new CompressedSprite[0];
                game.levels.Add(level);
                game.cams.Add(follow);
            }
            var bg = Add<GOLF_BgAnimations>(elements, "bg");
            bg.game = game;
            bg.bubble = Prefab("bubble");
            bg.drops = new[] { Prefab("drop"), Prefab("drop2") };
            return game;
        }

        /// <summary>HY: the table (its markers, centre line and side colliders, a wall with its ice
        /// particles), the disc, the player's mallet and the computer's, the two goals with their
        /// lights, the score labels, and the canvas where the player picks red or blue.</summary>
        public static HY_MovePlayer Hy(GameObject elements, out Button red)
        {
            MainCamera(960, new Vector3(0, 0, -10));
            Child(elements, "game", typeof(AudioSource));
            Child(elements, "playground");
            var marks = new[] { "startRed", "startRedDisc", "startBlueDisc", "startBlue" };
            // The four start marks are placed 200 apart from right to left, with x = 400 - 200 *
            // i: startRed at 400, startRedDisc at 200, startBlueDisc at 0 and startBlue at -200.
            for (int i = 0; i < 4; i++) Child(elements, marks[i]).transform.position = new Vector3(400 - 200 * i, 0);
            foreach (var side in new[] { "center", "right", "left" }) Child(elements, side, typeof(BoxCollider2D));
            // Each ice object carries both a ParticleSystem and HY_Ice.
            foreach (var ice in new[] { "iceDisc", "iceBlue", "iceRed" }) Child(elements, ice, typeof(ParticleSystem), typeof(HY_Ice));
            Child(elements, "wall", typeof(BoxCollider2D), typeof(HY_WallCollision)).transform.position = new Vector3(0, 900);
            foreach (var label in new[] { "score1", "score2", "roundId", "roundText", "points" }) Child(elements, label, typeof(Text));

            var disc = Child(elements, "disc", typeof(SpriteRenderer), typeof(Rigidbody2D), typeof(TrailRenderer), typeof(AudioSource), typeof(CircleCollider2D));
            // The disc's collider gets a new PhysicsMaterial2D of its own with default settings.
            disc.GetComponent<Collider2D>().sharedMaterial = new PhysicsMaterial2D();
            Child(disc, "cien", typeof(SpriteRenderer), typeof(AudioSource));
            // Both mallets are built alike by Mallet. The player's gets HY_MovePlayer and the
            // other gets HY_PlayerAI.
            var player = Mallet(elements, "player1").AddComponent<HY_MovePlayer>();
            var ai = Mallet(elements, "player2").AddComponent<HY_PlayerAI>();
            player.player1 = player.gameObject;
            player.player2 = ai.gameObject;
            player.canvas = Child(elements, "chooseCanvas", typeof(RectTransform), typeof(Canvas));
            player.bgStart = Child(player.canvas, "bg", typeof(Image));
            player.chooseObject = Add<Text>(player.canvas, "choose");
            // The red button is passed out so a caller can press it and start the game without the
            // choosing canvas.
            red = Add<Button>(player.canvas, "red", typeof(Image));
            // These are persistent listeners with an int argument: red calls ChoosePlayer(0) and
            // blue calls ChoosePlayer(1).
            AddIntPersistentListener(red.onClick, player.ChoosePlayer, 0);
            AddIntPersistentListener(Add<Button>(player.canvas, "blue", typeof(Image)).onClick, player.ChoosePlayer, 1);

            for (int i = 1; i <= 2; i++)
            {
                // bramka1 sits at x -700 and bramka2 at 700. Both are triggers and both refer to
                // the player's HY_MovePlayer.
                var goal = Add<HY_Goal>(elements, "bramka" + i, typeof(AudioSource), typeof(BoxCollider2D));
                goal.transform.position = new Vector3(i == 1 ? -700 : 700, 0);
                goal.GetComponent<Collider2D>().isTrigger = true;
                goal.player1Script = player;
                // Each goal gets off1 and off2 sprites, and each of those has its own light child.
                foreach (var off in new[] { "off1", "off2" })
                    Child(Child(goal.gameObject, off, typeof(SpriteRenderer)), "light", typeof(SpriteRenderer));
            }
            return player;
        }

        /// <summary>
        /// Returns the bare GameObject so the caller chooses the script to add, either the player's
        /// or the AI's.
        /// </summary>
        static GameObject Mallet(GameObject parent, string name)
        {
            var mallet = Child(parent, name, typeof(SpriteRenderer), typeof(Rigidbody2D), typeof(TrailRenderer), typeof(AudioSource), typeof(CircleCollider2D));
            Child(mallet, "cien", typeof(SpriteRenderer), typeof(AudioSource));
            return mallet;
        }

        /// <summary>LJ: the game with its four totem looks, the first totem and the centre, the eskimo
        /// (its parts, its jump clip) below the game, the stars, the warmth bar, the snow, and the
        /// snow, amulets and icicle that the game copies.</summary>
        public static LJ_GameMechanism Lj(GameObject elements)
        {
            MainCamera(960, new Vector3(0, 0, -10));
            var game = Add<LJ_GameMechanism>(elements, "game", typeof(AudioSource));
            // All four totem sprites are 200 by 100, and the starting totem shows totem1 at (0,
            // -200).
            game.totem1 = PooledScenes.SizedSprite(200, 100);
            game.totem2 = PooledScenes.SizedSprite(200, 100);
            game.totem3 = PooledScenes.SizedSprite(200, 100);
            game.totem4 = PooledScenes.SizedSprite(200, 100);
            game.totemStart = Child(elements, "totemStart");
            game.totemStart.AddComponent<SpriteRenderer>().sprite = game.totem1;
            game.totemStart.transform.position = new Vector3(0, -200);
            game.center = Child(elements, "center");
            // The eskimo is created under the game object, not under elements.
            var eskimo = Add<LJ_Eskimo>(game.gameObject, "eskimos", typeof(AudioSource), typeof(Animation));
            eskimo.GetComponent<Animation>().clip = new AnimationClip { length = 0.2f };
            // The eskimo's five parts, eskimos1 to eskimos5, each carry a sprite and a sound.
            for (int i = 1; i <= 5; i++) Child(eskimo.gameObject, "eskimos" + i, typeof(SpriteRenderer), typeof(AudioSource));
            Child(Child(elements, "gwiazdy", typeof(Animation)), "star", typeof(SpriteRenderer));
            Child(elements, "state", typeof(Image));
            Child(elements, "snow", typeof(ParticleSystem));
            // The snow, the two amulets and the icicle start at x 3000, and the icicle is also
            // raised to y 900.
            Child(elements, "snowTotem", typeof(ParticleSystem)).transform.position = new Vector3(3000, 0);
            Child(elements, "bonusR", typeof(SpriteRenderer)).transform.position = new Vector3(3000, 0);
            Child(elements, "bonusL", typeof(SpriteRenderer)).transform.position = new Vector3(3000, 0);
            Child(elements, "icicleStart", typeof(Rigidbody2D)).transform.position = new Vector3(3000, 900);
            return game;
        }

        /// <summary>SPI: the two safe walls with twelve spikes each (right 0-11, left 12-23), the fish
        /// with its bubbles and points labels, the candy, the sounds, the background's fish and
        /// lights, and the input.</summary>
        public static SPI_GameController Spi(GameObject elements)
        {
            MainCamera(960, new Vector3(0, 0, -10));
            var game = Add<SPI_GameController>(elements, "game");
            game.spikesSound = Add<AudioSource>(elements, "spikesSound");
            game.fishSound = Add<AudioSource>(elements, "fishSound");
            game.bumpSound = Add<AudioSource>(elements, "bumpSound");
            game.spikes = new System.Collections.Generic.List<SPI_Spike>();
            // The right wall at x 500 is built first, so its spikes take list indices 0 to 11 and
            // the left wall's take 12 to 23. Both walls are tagged Safe.
            foreach (int x in new[] { 500, -500 })
            {
                var wall = Child(elements, x > 0 ? "rightWall" : "leftWall", typeof(BoxCollider2D));
                wall.tag = "Safe";
                wall.transform.position = new Vector3(x, 0);
                for (int i = 0; i < 12; i++)
                {
                    // All spikes are named spike and created under elements, not under their wall.
                    // Their y runs from -660 + 120 * 0 = -660 up to -660 + 120 * 11 = 660.
                    var spike = Add<SPI_Spike>(elements, "spike", typeof(PolygonCollider2D));
                    spike.tag = "Deadly";
                    spike.transform.position = new Vector3(x, -660 + 120 * i);
                    game.spikes.Add(spike);
                }
            }
            // The candy is tagged PointsObject and starts switched off.
            game.candy = Child(elements, "candy", typeof(CircleCollider2D));
            game.candy.tag = "PointsObject";
            game.candy.SetActive(false);

            // The fish is stored in game.fish and points back to the game.
            var fish = game.fish = Add<SPI_Fish>(elements, "fish", typeof(Rigidbody2D), typeof(Animator), typeof(CircleCollider2D));
            fish.game = game;
            fish.bubbles = Add<ParticleSystem>(elements, "bubbles");
            fish.deathBubbles = Add<ParticleSystem>(elements, "deathBubbles");
            fish.collectPointsText = Add<Text>(elements, "collectPoints");
            fish.wallPointsText = Add<Text>(elements, "wallPoints");
            // The background is stored in fish.background, so only the fish refers to it.
            var bg = fish.background = Add<SPI_Background>(elements, "bg");
            bg.bgFish1 = Child(elements, "bgFish1", typeof(SpriteRenderer));
            bg.bgFish2 = Child(elements, "bgFish2", typeof(SpriteRenderer));
            bg.lights1 = Add<SpriteRenderer>(elements, "lights1");
            bg.lights2 = Add<SpriteRenderer>(elements, "lights2");
            // The input holds both the fish and the game.
            var input = Add<SPI_Input>(elements, "input");
            input.fish = fish;
            input.game = game;
            return game;
        }

        /// <summary>WTC: the table with its cup and coin prefabs, the get-ready label and the sounds,
        /// and the background's lava drops.</summary>
        public static WTC_GameMechanic Wtc(GameObject elements)
        {
            MainCamera(960, new Vector3(0, 0, -10));
            var table = Add<WTC_GameMechanic>(elements, "table");
            // game.cup holds the WTC_Cup component on the cup prefab.
            table.cup = Prefab("cup", typeof(SpriteRenderer), typeof(BoxCollider2D)).AddComponent<WTC_Cup>();
            // The cube field holds the coin prefab.
            table.cube = Prefab("coin", typeof(SpriteRenderer));
            table.getReadyText = Add<Text>(elements, "getReady");
            table.shuffleSound = Add<AudioSource>(elements, "shuffleSound");
            table.cupSound = Add<AudioSource>(elements, "cupSound");
            table.putDownSound = Add<AudioSource>(elements, "putDownSound");
            table.crowdSound = Add<AudioSource>(elements, "crowdSound");
            // The background owns the lava sound and both drop prefabs.
            var bg = Add<WTC_bgAnimations>(elements, "bg");
            bg.lavaSound = Add<AudioSource>(elements, "lavaSound");
            bg.drops = new[] { Prefab("drop"), Prefab("drop2") };
            return table;
        }

        /// <summary>TowerBuilder2: the controller on the tapped area, its scrolling root (the cleaner,
        /// with the bounds and the spawn point kept apart from what it cleans), the floor prefab of
        /// ten 100-wide piles with its ornaments and bonus sign, the clouds and the sounds.</summary>
        public static TB2.TowerBuilderController Tower2(GameObject elements)
        {
            MainCamera(540, new Vector3(0, 0, -10));
            var go = Child(elements, "tower", typeof(BoxCollider2D));
            go.SetActive(false);
            var tower = go.AddComponent<TB2.TowerBuilderController>();
            var root = Child(go, "root");
            tower.ScrollableRoot = root.transform;
            // The Cleaner sits on the scrolling root itself.
            var cleaner = root.AddComponent<TB2.Cleaner>();
            // The bounds and the spawn point go under fixed, and the limit goes under elements,
            // outside the root. The limit is placed at y -5000.
            cleaner.IndestructibleObjects = Child(root, "fixed").transform;
            cleaner.PositionLimit = Child(elements, "limit").transform;
            cleaner.PositionLimit.position = new Vector3(0, -5000);
            tower.LeftBound = Child(cleaner.IndestructibleObjects.gameObject, "left").transform;
            // The bounds sit at x -450 and 450 on y -400, and the spawn point sits at x 650, past
            // the right bound.
            tower.LeftBound.position = new Vector3(-450, -400);
            tower.RightBound = Child(cleaner.IndestructibleObjects.gameObject, "right").transform;
            tower.RightBound.position = new Vector3(450, -400);
            var spawn = Child(cleaner.IndestructibleObjects.gameObject, "spawn").transform;
            spawn.position = new Vector3(650, -300);
            // The same spawn transform is used for floors and for sky objects.
            tower.SpawnPoints = new[] { spawn };
            tower.SkyObjectsSpawnPoints = new[] { spawn };

            var floor = tower.FloorPrefab = Prefab("floor").AddComponent<TB2.BuildingLayer>();
            // Piles holds one PileSet with one 100 by 100 sprite, and PilesOffset of 100 matches
            // that width.
            floor.Piles = new[] { new TB2.PileSet { Piles = new[] { PooledScenes.SizedSprite(100, 100) } } };
            floor.PilesOffset = 100;
            // The chained assignment gives WindowsOrnaments, OtherOrnaments and SideOrnaments the
            // same one-element array instance.
            floor.WindowsOrnaments = floor.OtherOrnaments = floor.SideOrnaments = new[] { new TB2.Ornament { OrnamentPrefab = Prefab("ornament").AddComponent<SpriteRenderer>() } };
            // The bonus sign prefab carries a TextMesh child named text.
            var sign = Prefab("sign");
            Child(sign, "text", typeof(TextMesh));
            floor.BonusScoreSign = new TB2.Ornament { OrnamentPrefab = sign.AddComponent<SpriteRenderer>() };
            // The remaining tuning values are set directly: 10 piles per floor at the start, 100
            // between floors, a start speed of 300 raised by 10 per click, and a minimum scroll
            // speed of 50.
            tower.InitialFloorSize = 10;
            tower.FloorsOffset = 100;
            tower.FloorInitSpeed = 300;
            tower.FloorOnClickSpeedIncrease = 10;
            tower.ScrollSpeedMin = 50;
            tower.SkyTargetColorHeight = 10000;
            tower.SkyObjectsSpawnInterval = new Vector2(1, 2);
            tower.SkyObjectsMovementTime = new Vector2(5, 10);
            // The only sky object is a cloud prefab whose sprite is 300 by 100.
            var cloud = Prefab("cloud").AddComponent<SpriteRenderer>();
            cloud.sprite = PooledScenes.SizedSprite(300, 100);
            tower.SkyObjectsPrefabs = new[] { cloud };
            tower.TapToBeginText = Add<Text>(elements, "tapToBegin");
            tower.StopSound = Add<AudioSource>(elements, "stopSound");
            tower.DropPileSound = Add<AudioSource>(elements, "dropSound");
            // Switching the object back on runs the controller's Awake and OnEnable with every
            // field already filled.
            go.SetActive(true);
            return tower;
        }

        /// <summary>BF: the game's logic (two spawn points, three kinds of enemy, the slow and shield
        /// bars, the ufo and its bolt), the combo counter, two path nodes, the hero's sound, and the
        /// player with its balloons and shields.</summary>
        public static BFGameLogic Bf(GameObject elements)
        {
            MainCamera(960, new Vector3(0, 480, -10));
            var game = Add<BFGameLogic>(elements, "game", typeof(AudioSource));
            game.backgroundSound = Add<AudioSource>(elements, "background");
            game.extraAudioSource = Add<AudioSource>(elements, "extra");
            // The left spawn point sits at x -300 and the right one at 300, both on y 0.
            game.spawnPoints = new[] { Child(elements, "spawnLeft").transform, Child(elements, "spawnRight").transform };
            game.spawnPoints[0].position = new Vector3(-300, 0);
            game.spawnPoints[1].position = new Vector3(300, 0);
            // The pool holds three enemy prefabs, one for each AI kind, each built separately by
            // BfEnemy.
            game.enemyPool = new[] { BfEnemy<BFAiNeutral>(), BfEnemy<BFAiChase>(), BfEnemy<BFAiDiver>() };
            // The slow and shield bars are parent objects, and the Image fields point to their
            // fill children.
            game.slowDisplay = Add<Image>(Child(elements, "slow"), "fill");
            game.shieldDisplay = Add<Image>(Child(elements, "shield"), "fill");
            var ufo = game.ufo = Add<BFUfo>(elements, "ufo", typeof(AudioSource));
            // The ufo starts at (-2000, 1200), and its cannon is a child with its own sound.
            ufo.transform.position = new Vector3(-2000, 1200);
            ufo.cannon = Child(ufo.gameObject, "cannon", typeof(AudioSource)).transform;
            // ufo.bolt holds the BFUfoBolt component on the bolt prefab.
            ufo.bolt = Prefab("bolt", typeof(CircleCollider2D)).AddComponent<BFUfoBolt>();
            // The two ufo spawn points are created without a position of their own.
            game.ufoSpawnPoints = new[] { Child(elements, "ufoLeft").transform, Child(elements, "ufoRight").transform };

            var combo = Add<BFComboLogic>(elements, "combo");
            // The combo bar is also a parent whose fill child is the Image the combo logic reads.
            combo.comboDisplay = Add<Image>(Child(elements, "comboBar"), "fill");
            combo.multiplierDisplay = Add<Text>(elements, "multiplier");
            var paths = Add<BFPathfinding>(elements, "paths");
            var a = Add<BFPathNode>(paths.gameObject, "nodeA", typeof(SpriteRenderer));
            var b = Add<BFPathNode>(paths.gameObject, "nodeB", typeof(SpriteRenderer));
            a.transform.position = new Vector3(-400, 600);
            b.transform.position = new Vector3(400, 600);
            // The two nodes, at (-400, 600) and (400, 600), list each other as neighbours, which
            // forms one link usable in both directions.
            a.neighbours = new[] { b };
            b.neighbours = new[] { a };
            Child(elements, "audioHero", typeof(AudioSource));

            var player = Child(elements, "BF_player", typeof(SpriteRenderer), typeof(Animator), typeof(Rigidbody2D), typeof(BoxCollider2D));
            player.transform.position = new Vector3(0, 400);
            // The player's BFCharacter is set as not an enemy. BFPlayerController and BFPlayer are
            // added to the same object after it.
            player.AddComponent<BFCharacter>().isEnemy = false;
            player.AddComponent<BFPlayerController>();
            var balloons = Child(player, "balloons", typeof(SpriteRenderer), typeof(BoxCollider2D), typeof(Animator), typeof(BFPlayerBalloon));
            var hero = player.AddComponent<BFPlayer>();
            // The hero's balloonsDisplay is the renderer on the balloons child, which also carries
            // BFPlayerBalloon.
            hero.balloonsDisplay = balloons.GetComponent<SpriteRenderer>();
            hero.shieldDisplay = Add<SpriteRenderer>(player, "shield");
            hero.shield2Display = Add<SpriteRenderer>(player, "shield2");
            return game;
        }

        /// <summary>A BF enemy prefab with the AI of that kind: its body, its balloon and its goo.</summary>
        static GameObject BfEnemy<TAi>() where TAi : BFAiBase
        {
            // Each call makes a separate enemy prefab with the AI type TAi and a BFCharacter, so
            // the three kinds share no objects. Its balloon child carries BFEnemyBalloon, and
            // BFEnemy is added last, after the AI and BFCharacter.
            var enemy = Prefab("BF_enemy", typeof(SpriteRenderer), typeof(Animator), typeof(Rigidbody2D), typeof(BoxCollider2D), typeof(TAi), typeof(BFCharacter));
            var balloon = Child(enemy, "balloon", typeof(SpriteRenderer), typeof(CircleCollider2D), typeof(Animator), typeof(BFEnemyBalloon));
            var logic = enemy.AddComponent<BFEnemy>();
            logic.balloonsDisplay = balloon.GetComponent<SpriteRenderer>();
            logic.goo = Add<SpriteRenderer>(enemy, "goo");
            // Every enemy built here is worth 50 points.
            logic.pointValue = 50;
            return enemy;
        }
    }
}
