/*
 * Drives the scrolling background of a vertical runner. Stones, plants, bushes and trees come from
 * four object pools and are laid out in fragments along y. While the current game is running,
 * Update moves every element down each frame, removes elements that have fallen below set heights,
 * and spawns a new fragment when the newest canyon drops low enough. Each fragment after the first
 * asks the canyon controller for a canyon and the enemy spawner controller for spawners at fixed y
 * offsets. How dense the fragment is and how many enemies it has depend on the star count read
 * from the running game. Start and Reset both build a fixed opening layout and then one zero-star
 * fragment at y 1000.
 */
using UnityEngine;
using System.Collections.Generic;

public class SAV_BgLoop : MonoBehaviour {
    public SAV_GameController game;
	
    public SAV_CanyonController canyons;
    public SAV_EnemySpawnersController spawners;

	/// <summary>
	/// Every spawned element is taken from one of these pools and is only deactivated again, never
	/// destroyed.
	/// </summary>
	public ObjectsPool stonesPool;
	public ObjectsPool plantsPool;
	public ObjectsPool bushesPool;
	public ObjectsPool treesPool;
	
	/// <summary>
	/// This is the distance moved per frame at 60 fps, because Move multiplies it by deltaTime and
	/// factorSpeed.
	/// </summary>
	public float speed;
	/// <summary>
	/// Each list keeps its elements in spawn order. Removal only looks at index 0, and the next
	/// fragment is placed from the last entry of currentBigElements.
	/// </summary>
	public List<GameObject> currentBigElements;
	public List<GameObject> currentBushes;
	public List<GameObject> currentTrees;

    /// <summary>
    /// This multiplier turns the frame-rate independent movement back into per-frame units. At 60
    /// fps, speed * (1/60) * 60 equals speed.
    /// </summary>
    private float factorSpeed = 60;

    /// <summary>
    /// The star count is read every frame in Update and chooses which layout SpawnFragment builds.
    /// </summary>
    private float stars;

    /// <summary>
    /// While this is true, SpawnFragment builds the fixed opening layout instead of a canyon
    /// fragment.
    /// </summary>
    private bool start = true;
	// Use this for initialization
	void Start () {
		currentBigElements = new List<GameObject>();
		currentBushes = new List<GameObject>();
		currentTrees = new List<GameObject>();
		currentBushes = new List<GameObject>();
        // The opening layout places elements around y -900 to 600 and ignores its argument.
        SpawnFragment(0);
        start = false;
        // stars is still 0 here, so the first real fragment is always the easiest layout, with its
        // canyon at y 1000.
        SpawnFragment(1000);
	}
	
	// Update is called once per frame
	void Update () {
        if (IslandsManager.Instance.currentGameObject.isRunning == true)
        {
            // The star count is refreshed before moving and spawning, so a new fragment follows
            // the current score.
            stars = IslandsManager.Instance.currentGameObject.GetStars();
            Move();
            HandleBackgroundElements();
        }
   }

    //Spawn prefabs con sus respectivas lógicas dependiendo de la cantidad de estrellas
    void SpawnFragment(float firstCanyonY)
    {

        

        // All positions below are offsets from the y of the fragment's canyon. Integer
        // Random.Range excludes its upper bound, so Range(410, 450) gives 410 to 449.
        if (!start)//Si no es inicio se crea random 
        {

            // The canyon is requested first, at the fragment's base y. HandleBackgroundElements
            // later checks the newest canyon to decide when to spawn again.
            canyons.SpawnCanyon(firstCanyonY);

            //Si tiene 0 estrellas
            if (stars < 1)
            {
                //Los arboles que no tienen matorrales son la dificultad fácil , matorrales con limite de cubo y sin obstruir movimiento
                int treeRandom;

                //Primer Par de arboles y matorrales
                treeRandom = UnityEngine.Random.Range(0, 2);

                // The tree and its bush always end up on opposite sides. Either the tree is at x
                // 350 to 399 and the bush at -485 to -301, or the reverse.
                if (treeRandom == 0)
                {
                    SpawnTree(firstCanyonY + UnityEngine.Random.Range(410, 450), UnityEngine.Random.Range(350, 400), true);
                    SpawnBush(firstCanyonY + UnityEngine.Random.Range(270, 530), UnityEngine.Random.Range(-485, -300), false);
                }
                else
                {
                    SpawnTree(firstCanyonY + UnityEngine.Random.Range(410, 450), UnityEngine.Random.Range(-400, -350), false);
                    SpawnBush(firstCanyonY + UnityEngine.Random.Range(270, 530), UnityEngine.Random.Range(300, 485), true);
                }

                // With zero stars, stones or plants are placed on both sides at the same height.
                SpawnStoneAndPlants(firstCanyonY + 1050, true);
                SpawnStoneAndPlants(firstCanyonY + 1050, false);
                // The zero-star layout has just one enemy spawner. For a fragment at 1000 it
                // appears at y 2600.
                spawners.SpawnEnemySpawner(firstCanyonY + 1600);

                //Segundo par de arboles y matorrales
                treeRandom = UnityEngine.Random.Range(0, 2);

                if (treeRandom == 0)
                {
                    SpawnTree(firstCanyonY + UnityEngine.Random.Range(1950, 2000), UnityEngine.Random.Range(350, 400), true);
                    SpawnBush(firstCanyonY + UnityEngine.Random.Range(1820, 2080), UnityEngine.Random.Range(-485, -300), false);
                }
                else
                {
                    SpawnTree(firstCanyonY + UnityEngine.Random.Range(1950, 2000), UnityEngine.Random.Range(-400, -350), false);
                    SpawnBush(firstCanyonY + UnityEngine.Random.Range(1820, 2080), UnityEngine.Random.Range(300, 485), true);
                }

                // This final stone-and-plant row at +2600 is the last big element of the fragment,
                // so it anchors where the next fragment starts.
                SpawnStoneAndPlants(firstCanyonY + 2600, true);
                SpawnStoneAndPlants(firstCanyonY + 2600, false);
            }
            //Si tiene 1 estrella
            else if (stars < 2)
            {
                //Primer par de arboles y matorrales con limite de cubo
                int treeRandom;

                treeRandom = UnityEngine.Random.Range(0, 2);

                if (treeRandom == 0)
                {
                    SpawnTree(firstCanyonY + UnityEngine.Random.Range(410, 450), UnityEngine.Random.Range(350, 400), true);
                    SpawnBush(firstCanyonY + UnityEngine.Random.Range(270, 530), UnityEngine.Random.Range(-485, -300), false);
                }
                else
                {
                    SpawnTree(firstCanyonY + UnityEngine.Random.Range(410, 450), UnityEngine.Random.Range(-400, -350), false);
                    SpawnBush(firstCanyonY + UnityEngine.Random.Range(270, 530), UnityEngine.Random.Range(300, 485), true);
                }
                // With one star the layout has two enemy spawners, at +800 and +1900.
                spawners.SpawnEnemySpawner(firstCanyonY + 800);

                SpawnStoneAndPlants(firstCanyonY + 1350, true);
                SpawnStoneAndPlants(firstCanyonY + 1350, false);

                spawners.SpawnEnemySpawner(firstCanyonY + 1900);

                //Segundo par de Arboles o (piedras/plantas)

                treeRandom = UnityEngine.Random.Range(0, 4);

                // Each of the four outcomes puts the single stone-or-plant on one side and a tree
                // or bush on the other.
                if (treeRandom == 0)
                {
                    SpawnStoneAndPlants(firstCanyonY + 2450, false);
                    SpawnTree(firstCanyonY + UnityEngine.Random.Range(2250, 2650), UnityEngine.Random.Range(350, 400), true);
                }
                else if (treeRandom == 1)
                {
                    SpawnStoneAndPlants(firstCanyonY + 2450, true);
                    SpawnTree(firstCanyonY + UnityEngine.Random.Range(2250, 2650), UnityEngine.Random.Range(-400, -350), false);
                }
                else if (treeRandom == 2)
                {
                    SpawnStoneAndPlants(firstCanyonY + 2450, false);
                    SpawnBush(firstCanyonY + UnityEngine.Random.Range(2110, 2790), UnityEngine.Random.Range(300, 485), true);
                }
                else if (treeRandom == 3)
                {
                    SpawnStoneAndPlants(firstCanyonY + 2450, true);
                    SpawnBush(firstCanyonY + UnityEngine.Random.Range(2110, 2790), UnityEngine.Random.Range(-485, -300), false);
                }

             }
            //Si tiene 2 estrellas
            else if (stars < 3)
            {

                //Primer par de arboles y matorrales con limite de cubo
                int treeRandom;

                treeRandom = UnityEngine.Random.Range(0, 2);

                if (treeRandom == 0)
                {
                    SpawnTree(firstCanyonY + UnityEngine.Random.Range(410, 450), UnityEngine.Random.Range(350, 400), true);
                    SpawnBush(firstCanyonY + UnityEngine.Random.Range(270, 530), UnityEngine.Random.Range(-485, -300), false);
                }
                else
                {
                    SpawnTree(firstCanyonY + UnityEngine.Random.Range(410, 450), UnityEngine.Random.Range(-400, -350), false);
                    SpawnBush(firstCanyonY + UnityEngine.Random.Range(270, 530), UnityEngine.Random.Range(300, 485), true);
                }
                // With two stars the layout has three enemy spawners, at +800, +1900 and +2650.
                spawners.SpawnEnemySpawner(firstCanyonY + 800);

                SpawnStoneAndPlants(firstCanyonY + 1350, true);
                SpawnStoneAndPlants(firstCanyonY + 1350, false);

                spawners.SpawnEnemySpawner(firstCanyonY + 1900);

                //Segundo par de Arboles o Matorrales de limite de cubo
                treeRandom = UnityEngine.Random.Range(0, 2);

                if (treeRandom == 0)
                {
                    SpawnTree(firstCanyonY + UnityEngine.Random.Range(2250, 2300), UnityEngine.Random.Range(350, 400), true);
                    SpawnBush(firstCanyonY + UnityEngine.Random.Range(2120, 2380), UnityEngine.Random.Range(-485, -300), false);

                }
                else
                {
                    SpawnTree(firstCanyonY + UnityEngine.Random.Range(2250, 2300), UnityEngine.Random.Range(-400, -350), false);
                    SpawnBush(firstCanyonY + UnityEngine.Random.Range(2120, 2380), UnityEngine.Random.Range(300, 485), true);
                }

                spawners.SpawnEnemySpawner(firstCanyonY + 2650);

                //Tercer par de Arboles o (piedras/plantas)

                treeRandom = UnityEngine.Random.Range(0, 4);

                if (treeRandom == 0)
                {
                    // As in the one-star layout, the last row pairs a stone-or-plant on one side
                    // with a tree or bush on the other. Here it sits at +3200.
                    SpawnStoneAndPlants(firstCanyonY + 3200, false);
                    SpawnTree(firstCanyonY + UnityEngine.Random.Range(3000, 3400), UnityEngine.Random.Range(350, 400), true);
                }
                else if (treeRandom == 1)
                {
                    SpawnStoneAndPlants(firstCanyonY + 3200, true);
                    SpawnTree(firstCanyonY + UnityEngine.Random.Range(3000, 3400), UnityEngine.Random.Range(-400, -350), false);
                }
                else if (treeRandom == 2)
                {
                    SpawnStoneAndPlants(firstCanyonY + 3200, false);
                    SpawnBush(firstCanyonY + UnityEngine.Random.Range(2860, 3540), UnityEngine.Random.Range(300, 485), true);
                }
                else if (treeRandom == 3)
                {
                    SpawnStoneAndPlants(firstCanyonY + 3200, true);
                    SpawnBush(firstCanyonY + UnityEngine.Random.Range(2860, 3540), UnityEngine.Random.Range(-485, -300), false);
                }

            }
            //Si tiene 3 estrellas
            else
            {
                //Primer par de arboles y matorrales
                int treeRandom;

                // The three-star layout is the longest. Its last big element is at +4150, and it
                // has four enemy spawners.
                treeRandom = UnityEngine.Random.Range(0, 2);

                if (treeRandom == 0)
                {
                    SpawnTree(firstCanyonY + UnityEngine.Random.Range(410, 450), UnityEngine.Random.Range(350, 400), true);
                    SpawnBush(firstCanyonY + UnityEngine.Random.Range(270, 530), UnityEngine.Random.Range(-485, -300), false);
                }
                else
                {
                    SpawnTree(firstCanyonY + UnityEngine.Random.Range(410, 450), UnityEngine.Random.Range(-400, -350), false);
                    SpawnBush(firstCanyonY + UnityEngine.Random.Range(270, 530), UnityEngine.Random.Range(300, 485), true);
                }
                spawners.SpawnEnemySpawner(firstCanyonY + 800);
                //Segundo par de arboles

                treeRandom = UnityEngine.Random.Range(0, 2);

                if (treeRandom == 0)
                {
                    SpawnTree(firstCanyonY + UnityEngine.Random.Range(1150, 1200), UnityEngine.Random.Range(350, 400), true);
                    SpawnBush(firstCanyonY + UnityEngine.Random.Range(1020, 1280), UnityEngine.Random.Range(-485, -300), false);

                }
                else
                {
                    SpawnTree(firstCanyonY + UnityEngine.Random.Range(1150, 1200), UnityEngine.Random.Range(-400, -350), false);
                    SpawnBush(firstCanyonY + UnityEngine.Random.Range(1020, 1280), UnityEngine.Random.Range(300, 485), true);

                }

                // This spawner falls between the second tree pair and the stone row. The
                // three-star layout is the only one that places spawners this close together.
                spawners.SpawnEnemySpawner(firstCanyonY + 1550);

                //Tercer par de piedras/plantas
                SpawnStoneAndPlants(firstCanyonY + 2100, true);
                SpawnStoneAndPlants(firstCanyonY + 2100, false);
                spawners.SpawnEnemySpawner(firstCanyonY + 2650);

                //Cuarto par arboles
                treeRandom = UnityEngine.Random.Range(0, 2);

                if (treeRandom == 0)
                {
                    SpawnTree(firstCanyonY + UnityEngine.Random.Range(3000, 3050), UnityEngine.Random.Range(350, 400), true);
                    SpawnBush(firstCanyonY + UnityEngine.Random.Range(2870, 3130), UnityEngine.Random.Range(-485, -300), false);
                }
                else
                {
                    SpawnTree(firstCanyonY + UnityEngine.Random.Range(3000, 3050), UnityEngine.Random.Range(-400, -350), false);
                    SpawnBush(firstCanyonY + UnityEngine.Random.Range(2870, 3130), UnityEngine.Random.Range(300, 485), true);
                }
                spawners.SpawnEnemySpawner(firstCanyonY + 3600);

                //Quinto par de arboles o piedras/plantas


                treeRandom = UnityEngine.Random.Range(0, 4);

                // This is the same opposite-side choice as the other layouts, moved to +4150.
                if (treeRandom == 0)
                {
                    SpawnStoneAndPlants(firstCanyonY + 4150, false);
                    SpawnTree(firstCanyonY + UnityEngine.Random.Range(3950, 4350), UnityEngine.Random.Range(350, 400), true);
                }
                else if (treeRandom == 1)
                {
                    SpawnStoneAndPlants(firstCanyonY + 4150, true);
                    SpawnTree(firstCanyonY + UnityEngine.Random.Range(3950, 4350), UnityEngine.Random.Range(-400, -350), false);
                }
                else if (treeRandom == 2)
                {
                    SpawnStoneAndPlants(firstCanyonY + 4150, false);
                    SpawnBush(firstCanyonY + UnityEngine.Random.Range(3810, 4490), UnityEngine.Random.Range(300, 485), true);
                }
                else if (treeRandom == 3)
                {
                    SpawnStoneAndPlants(firstCanyonY + 4150, true);
                    SpawnBush(firstCanyonY + UnityEngine.Random.Range(3810, 4490), UnityEngine.Random.Range(-485, -300), false);
                }

            }

        }
        else
        {
            //Siempre arbol y matorral si o si
            int treeRandom;

            // The opening layout has no canyon and no enemy spawner. It always places two
            // tree-and-bush pairs with a row of stones or plants between them.
            treeRandom = UnityEngine.Random.Range(0, 2);

            if (treeRandom == 0)
            {
                SpawnTree(UnityEngine.Random.Range(-800, -700), UnityEngine.Random.Range(350, 400), true);
                SpawnBush(UnityEngine.Random.Range(-900, -600), UnityEngine.Random.Range(-485, -300), false);
            }
            else
            {
                SpawnTree(UnityEngine.Random.Range(-800, -700), UnityEngine.Random.Range(-400, -350), false);
                SpawnBush(UnityEngine.Random.Range(-900, -600), UnityEngine.Random.Range(300, 485), true);
            }

            //Siempre una roca o arbusto pero uno a cada lado
            SpawnStoneAndPlants(UnityEngine.Random.Range(-150, 50), true);
            // Both sides draw their own random height, so the two stone-or-plant pieces are not
            // lined up.
            SpawnStoneAndPlants(UnityEngine.Random.Range(-150, 50), false);

            treeRandom = UnityEngine.Random.Range(0, 2);

            if (treeRandom == 0)
            {
                SpawnTree(UnityEngine.Random.Range(500, 600), UnityEngine.Random.Range(350, 400), true);
                SpawnBush(UnityEngine.Random.Range(500, 700), UnityEngine.Random.Range(-485, -300), false);
            }
            else
            {
                SpawnTree(UnityEngine.Random.Range(500, 600), UnityEngine.Random.Range(-400, -350), false);
                SpawnBush(UnityEngine.Random.Range(500, 700), UnityEngine.Random.Range(300, 485), true);
            }

        }
    }

    //Metodos para Spawnear elementos (el nombre define muy bien)
    void SpawnStoneAndPlants(float y , bool right)
    {

        int r;

        // This picks one of three outcomes: a stone alone, a plant alone, or a stone with a plant
        // placed on it.
        r = UnityEngine.Random.Range(0, 3);

        if (r == 0)
        {
            GameObject stone;
            stone = stonesPool.Spawn();
            // This draws one of six frames. Play uses SpriteRandom * 0.2 as the normalized time,
            // giving 0, 0.2 and so on up to 1.0.
            int SpriteRandom = UnityEngine.Random.Range(0, 6);
            stone.GetComponent<Animator>().Play("stone", 0, SpriteRandom * 0.2f );
            stone.GetComponent<SAV_Element>().right = right;
            // Only stones record their side and frame index. Plants spawned alone do not set
            // either.
            stone.GetComponent<SAV_Element>().id = SpriteRandom;
            // The switch picks the horizontal distance from the centre that goes with the chosen
            // frame. The sign comes from the side.
            int x=0;
            switch (SpriteRandom) {
                case 0:
                    x = 475;

                    break;

                case 1:
                    x = 454;
                    break;

                case 2:
                    x = 477;
                    break;

                case 3:
                    x = 408;
                    break;

                case 4:
                    x = 415;
                    break;

                case 5:
                    x = 475;
                    break;
            }

            // On the right the sprite is mirrored by a negative x scale and placed at +x. On the
            // left it keeps its normal scale and is placed at -x.
            if (right)
            {
                stone.transform.localScale = new Vector3(-1, 1, 1);
                stone.transform.position = new Vector3(x, y);
            }
            else
            {
                stone.transform.localScale = Vector3.one;
                stone.transform.position = new Vector3(-x, y);
            }
            // The element is parented to this object and added to the list that Move and
            // HandleBackgroundElements go through.
            stone.transform.parent = transform;
            // A single element is given no partner link.
            stone.GetComponent<SAV_Element>().attachedObject = null;
            currentBigElements.Add(stone);
        }
        else if (r == 1)
        {
            GameObject plant;
            plant = plantsPool.Spawn();
            int SpriteRandom = UnityEngine.Random.Range(0, 6);
            plant.GetComponent<Animator>().Play("plant", 0, SpriteRandom * 0.2f);
            int x = 0;
            switch (SpriteRandom)
            {
                case 0:
                    x = 380;

                    break;

                case 1:
                    x = 452;
                    break;

                case 2:
                    x = 480;
                    break;

                case 3:
                    x = 415;
                    break;

                case 4:
                    x = 476;
                    break;

                case 5:
                    x = 460;
                    break;
            }

            if (right)
            {
                plant.transform.localScale = new Vector3(-1, 1, 1);
                plant.transform.position = new Vector3(x, y);
            }
            else
            {
                plant.transform.localScale = Vector3.one;
                plant.transform.position = new Vector3(-x, y);
            }

            plant.GetComponent<SAV_Element>().attachedObject = null;
            plant.transform.parent = transform;
            currentBigElements.Add(plant);
        }
        else
        {
            GameObject stone;
            GameObject plant;
            stone = stonesPool.Spawn();
            plant = plantsPool.Spawn();
            // Frame 0 is left out of the combined case, so the stone and plant both use frame 1 to
            // 5.
            int SpriteRandom = UnityEngine.Random.Range(1, 6);
            stone.GetComponent<Animator>().Play("stone", 0, SpriteRandom * 0.2f);
            plant.GetComponent<Animator>().Play("plant", 0, SpriteRandom * 0.2f);
            // Each frame places the plant at its own offset from the stone. The x offset changes
            // sign with the side, so the pair stays mirrored.
            if (SpriteRandom == 1)
            {
                int x = 454;
                if (right)
                {
                    stone.transform.localScale = new Vector3(-1, 1, 1);
                    plant.transform.localScale = new Vector3(-1, 1, 1);

                    stone.transform.position = new Vector3(x, y);
                    // The stone is positioned first, and its new position is read back to place
                    // the plant.
                    plant.transform.position = new Vector3(stone.transform.position.x -2, stone.transform.position.y + 125, 0);
                }
                else
                {
                    stone.transform.localScale = Vector3.one;
                    plant.transform.localScale = Vector3.one;
                    stone.transform.position = new Vector3(-x, y);
                    plant.transform.position = new Vector3(stone.transform.position.x + 2, stone.transform.position.y + 125, 0);
                }
            }
            else if (SpriteRandom == 2)
            {
                int x = 477;
                if (right)
                {
                    stone.transform.localScale = new Vector3(-1, 1, 1);
                    plant.transform.localScale = new Vector3(-1, 1, 1);


                    stone.transform.position = new Vector3(x, y);
                    plant.transform.position = new Vector3(stone.transform.position.x +3, stone.transform.position.y + 65, 0);
                }
                else
                {
                    stone.transform.localScale = Vector3.one;
                    plant.transform.localScale = Vector3.one;
                    stone.transform.position = new Vector3(-x, y);
                    plant.transform.position = new Vector3(stone.transform.position.x - 3, stone.transform.position.y + 65, 0);
                }
            }
            else if (SpriteRandom == 3)
            {
                int x = 408;
                if (right)
                {
                    stone.transform.localScale = new Vector3(-1, 1, 1);
                    plant.transform.localScale = new Vector3(-1, 1, 1);


                    stone.transform.position = new Vector3(x, y);
                    plant.transform.position = new Vector3(stone.transform.position.x + 7, stone.transform.position.y + 75, 0);
                }
                else
                {
                    stone.transform.localScale = Vector3.one;
                    plant.transform.localScale = Vector3.one;
                    stone.transform.position = new Vector3(-x, y);
                    plant.transform.position = new Vector3(stone.transform.position.x - 7, stone.transform.position.y + 75, 0);
                }
            }
            else if (SpriteRandom == 4)
            {
                int x = 415;
                if (right)
                {
                    stone.transform.localScale = new Vector3(-1, 1, 1);
                    plant.transform.localScale = new Vector3(-1, 1, 1);


                    stone.transform.position = new Vector3(x, y);
                    plant.transform.position = new Vector3(stone.transform.position.x + 61, stone.transform.position.y + 145, 0);
                }
                else
                {
                    stone.transform.localScale = Vector3.one;
                    plant.transform.localScale = Vector3.one;
                    stone.transform.position = new Vector3(-x, y);
                    plant.transform.position = new Vector3(stone.transform.position.x - 61, stone.transform.position.y + 145, 0);
                }
            }
            else if (SpriteRandom == 5)
            {
                int x = 460;
                if (right)
                {
                    stone.transform.localScale = new Vector3(-1, 1, 1);
                    plant.transform.localScale = new Vector3(-1, 1, 1);


                    stone.transform.position = new Vector3(x, y);
                    
                }
                else
                {
                    stone.transform.localScale = Vector3.one;
                    plant.transform.localScale = Vector3.one;
                    stone.transform.position = new Vector3(-x, y);
                    
                }
                // For frame 5 the plant sits straight above the stone at the same x. That is why a
                // single placement after the side branch covers both sides.
                plant.transform.position = new Vector3(stone.transform.position.x, stone.transform.position.y + 65, 0);
            }

            stone.transform.parent = transform;
            plant.transform.parent = transform;

            // Each piece of the pair points at the other.
            plant.GetComponent<SAV_Element>().attachedObject = stone;
            stone.GetComponent<SAV_Element>().attachedObject = plant;

            // The stone is added before the plant. A plant spawned in this way is therefore the
            // last big element and sets the y of the next fragment.
            currentBigElements.Add(stone);
            currentBigElements.Add(plant);
        }
    }

    void SpawnBush(float y , float x , bool right)
    {
        GameObject bush;
        bush = bushesPool.Spawn();
        bush.transform.parent = transform;
        // This draws one of five frames, at normalized times 0, 0.25, 0.5, 0.75 and 1.0.
        int SpriteRandom = UnityEngine.Random.Range(0, 5);
        bush.GetComponent<Animator>().Play("bush", 0, SpriteRandom * 0.25f);
        bush.transform.position = new Vector3(x, y, 0);
        bush.GetComponent<SAV_Element>().attachedObject = null;
        currentBushes.Add(bush);
    }
    void SpawnTree(float y , float x , bool right)
    {
        GameObject tree;
        tree = treesPool.Spawn();
        tree.transform.parent = transform;
        // A tree uses one of two frames, at normalized time 0 or 1.
        int SpriteRandom = UnityEngine.Random.Range(0, 2);
        tree.GetComponent<Animator>().Play("tree", 0, (float) SpriteRandom );
        tree.transform.position = new Vector3(x, y, 0);
        tree.GetComponent<SAV_Element> ().attachedObject = null;
        currentTrees.Add(tree);
    }

    //Movimiento de los elementos del background
    void Move()
    {
        if (currentBigElements.Count > 0) {
            foreach (GameObject e in currentBigElements) {
                // Only y changes, and z is forced to 0. At speed 5 and 60 fps an element moves
                // down 5 units per frame.
                e.transform.position = new Vector3(e.transform.position.x, e.transform.position.y - speed * Time.deltaTime * factorSpeed, 0);
            }
        }

        if (currentBushes.Count > 0)
        {
            foreach (GameObject e in currentBushes)
            {
                e.transform.position = new Vector3(e.transform.position.x, e.transform.position.y - speed * Time.deltaTime * factorSpeed, 0);
            }
        }
        if (currentTrees.Count > 0)
        {
            foreach (GameObject e in currentTrees)
            {
                e.transform.position = new Vector3(e.transform.position.x, e.transform.position.y - speed * Time.deltaTime * factorSpeed, 0);
            }
        }
    }


    //Maneja la destrucción de elementos del background cuando pasan el límite del cubo ó limita el spawn de los nevos elementos del background.
    void HandleBackgroundElements()
    {
        // A new fragment is only spawned when at least one canyon and one big element exist.
        if (canyons.currentCanyons.Count > 0 && currentBigElements.Count >0)
        {
            // A new fragment is added once the newest canyon has scrolled below y 500. The newer
            // fragment's canyon then sits higher, which stops the check from firing again straight
            // away.
            if (canyons.currentCanyons[canyons.currentCanyons.Count - 1].transform.position.y < 500 )
            {
                // The next fragment starts 610 above the last big element. If that element is at y
                // 2400, the new canyon goes to 3010.
                SpawnFragment(currentBigElements[currentBigElements.Count -1].transform.position.y + 610 );
            }
        }
        if (currentBigElements.Count > 0) {
            // Only index 0 is checked, so at most one element leaves each list per frame. Elements
            // behind it wait until the one in front has been removed.
            if (currentBigElements[0].transform.position.y < -1500) {
                currentBigElements[0].SetActive(false);
                currentBigElements.RemoveAt(0);
            }
        }
        if (currentBushes.Count > 0)
        {
            // Bushes are removed at -1100, trees at -1200 and big elements at -1500.
            if (currentBushes[0].transform.position.y < -1100)
            {
                currentBushes[0].SetActive(false);
                currentBushes.RemoveAt(0);
            }
        }
        if (currentTrees.Count > 0)
        {
            if (currentTrees[0].transform.position.y < -1200)
            {
                currentTrees[0].SetActive(false);
                currentTrees.RemoveAt(0);
            }
        }
    }

    //Nos permite restablecer al valor inicial los elementos del background (Spawn inicial)
    public void Reset()
    {
        // Every pooled element is returned before the lists are cleared, so nothing left over from
        // the last run keeps moving.
        stonesPool.KillAll(null);
        plantsPool.KillAll(null);
        bushesPool.KillAll(null);
        treesPool.KillAll(null);

        currentBigElements.Clear();
        currentBushes.Clear();
        currentTrees.Clear();

        // This repeats Start. With stars set to 0, the fragment at y 1000 is always the easiest
        // layout, whatever score the previous run ended on.
        start = true;
        stars = 0;
        SpawnFragment(0);
        start = false;
        SpawnFragment(1000);
    }
}
