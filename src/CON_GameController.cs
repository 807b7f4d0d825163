/*
 * Runs a 5x5 board where six kinds of animal each have two endpoints joined by a path of tiles.
 * The puzzle is built by laying out a fully covered solution and then scrambling it. Start calls
 * Init to give each kind its color and a shared path list, GenerateBoard to create the tiles, and
 * GenerateAnimalsPositions. That method calls PlaceAnimals for a fixed layout, then repeatedly
 * moves endpoints one step into their own path with SwapPlaces, and finally blanks the path tiles.
 * Each frame while the minigame runs, CheckEnd judges completion, EndLevel plays a one-second win
 * sequence and builds a new board, and ShowEmpty marks tiles that have no line.
 */
using static Minigame;
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Every method below reads and writes the shared board array, the six path lists and the animals'
/// x/y fields, so those three must be kept in step with each other.
/// </summary>
public class CON_GameController : MonoBehaviour 
{
    /// <summary>
    /// RGB components in the 0..1 range; Init copies each color onto both animals of a kind, and
    /// PlaceAnimals and SwapPlaces copy it onto the tiles and line sprites those animals own.
    /// </summary>
    public Color crabColor = new Color(0.00f, 0.71f, 0.34f);
    public Color fishColor = new Color(0.73f, 0.03f, 0.00f);
    public Color octopusColor = new Color(1.00f, 0.26f, 0.46f);
    public Color snailColor = new Color(0.06f, 0.31f, 0.87f);
    public Color toadColor = new Color(0.91f, 0.44f, 0.00f);
    public Color turtleColor = new Color(1.00f, 1.00f, 0.14f);

    /// <summary>
    /// Used only by RestartGame, which resets it and clears the input's visited tiles.
    /// </summary>
    public CON_Background bg;   
    public CON_Input input;
    /// <summary>
    /// Two animals per kind. The name switches in GenerateAnimalsPositions and SwapPlaces treat the
    /// animal whose GameObject name ends in 1 as sitting at the head of its kind's path list, and
    /// the one ending in 2 as sitting at the tail.
    /// </summary>
    public CON_Animal crab1;
    public CON_Animal crab2;
    public CON_Animal fish1;
    public CON_Animal fish2;
    public CON_Animal octopus1;
    public CON_Animal octopus2;    
    public CON_Animal snail1;   
    public CON_Animal snail2;      
    public CON_Animal toad1;   
    public CON_Animal toad2;  
    public CON_Animal turtle1; 
    public CON_Animal turtle2;
    
    /// <summary>
    /// Prefab that GenerateBoard clones 25 times.
    /// </summary>
    public CON_Tile tile;
    public Transform boardTransform;       
    /// <summary>
    /// Indexed [x, y], with x as the column. CheckNeighbors and PlaceAnimals hard-code indices
    /// 0..4, so a size change needs them changed as well.
    /// </summary>
    public CON_Tile[,] board = new CON_Tile[5, 5];    
    /// <summary>
    /// Filled by Init with one animal per kind, the ones ending in 1; PlaceAnimals reaches each
    /// kind's other endpoint through toPair.
    /// </summary>
    List<CON_Animal> availableAnimals = new List<CON_Animal>();

    public AudioSource gameSound;
    public AudioSource winSound;
    public AudioClip startClip;
    public AudioClip connectClip;
    public AudioClip interruptClip;
    public AudioClip levelEndClip;

    /// <summary>
    /// Refreshed every frame in Update and read by EndLevel to size the time change.
    /// </summary>
    private float stars;
    /// <summary>
    /// This class only clears these flags; CheckEnd needs all six true before the level can end.
    /// </summary>
    public bool crabConnected;
    public bool fishConnected;
    public bool octopusConnected;
    public bool snailConnected;
    public bool toadConnected;
    public bool turtleConnected;
    /// <summary>
    /// Set by CheckEnd when the board is solved; while it is true, EndLevel runs its win sequence.
    /// </summary>
    private bool endLevel;
    /// <summary>
    /// True when all pairs are connected but some tiles still have no line; ShowEmpty then marks
    /// those tiles.
    /// </summary>
    private bool showEmpty;
    /// <summary>
    /// World position of tile [0, 0]; the tiles and the endpoints placed by PlaceAnimals are laid
    /// out from it.
    /// </summary>
    Vector3 firstPos = new Vector3(-380, -370, 0);
    /// <summary>
    /// Distance between tile centres in world units. SwapPlaces also moves an animal by exactly
    /// this amount to shift it one tile.
    /// </summary>
    private float offset = 185f;
    /// <summary>
    /// Ordered tiles between a kind's two endpoints, endpoints excluded: element 0 is adjacent to
    /// the head animal, and the last element to the tail animal. Init hands these same list objects
    /// to the animals as path, so adding through an animal changes these fields.
    /// </summary>
    public List<CON_Tile> crabPath;
    public List<CON_Tile> fishPath;
    public List<CON_Tile> octopusPath;
    public List<CON_Tile> snailPath;
    public List<CON_Tile> toadPath;
    public List<CON_Tile> turtlePath;
    /// <summary>
    /// Seconds left in the win sequence. EndLevel treats exactly 1 as the first frame of that
    /// sequence.
    /// </summary>
    float endLevelTimer = 1f;

	/// <summary>
	/// The order matters: Init must set up the path lists and availableAnimals, and GenerateBoard
	/// must fill board, before GenerateAnimalsPositions uses either.
	/// </summary>
	void Start () 
	{
        // Registers both audio sources with the current minigame object using the Stop behaviour.
        IslandsManager.Instance.currentGameObject.RegisterManagedItem(gameSound, ManagedItemBehaviour.Stop);
        IslandsManager.Instance.currentGameObject.RegisterManagedItem(winSound, ManagedItemBehaviour.Stop);

        Init();
        GenerateBoard();
        GenerateAnimalsPositions(100);
	}

    /// <summary>
    /// CheckEnd runs first because the endLevel and showEmpty flags it sets are read by EndLevel
    /// and ShowEmpty in the same frame.
    /// </summary>
    void Update()
    {
        if (IslandsManager.Instance.currentGameObject.isRunning)
        {
            stars = IslandsManager.Instance.currentGameObject.GetStars();
            CheckEnd();
            EndLevel();
            ShowEmpty();
        }
    }

    /// <summary>
    /// Puts flags, the win countdown and tile visuals back to their starting state, then builds a
    /// fresh scrambled board.
    /// </summary>
    void RestartGame()
    {
        bg.Reset();
        input.visitedTiles.Clear();
        crabConnected = false;
        fishConnected = false;
        octopusConnected = false;
        snailConnected = false;
        toadConnected = false;
        turtleConnected = false;
        endLevel = false;
        showEmpty = false;
        endLevelTimer = 1f;

        // Hides every drawn line and both ring children. Only tiles marked "line" lose their
        // object and color here; endpoint tiles are overwritten later by PlaceAnimals.
        foreach (CON_Tile tile in board)
        {
            tile.line.GetComponent<SpriteRenderer>().sprite = null;
            tile.line.SetActive(false);
            tile.transform.FindChild("up_ring").gameObject.SetActive(false);
            tile.transform.FindChild("down_ring").gameObject.SetActive(false);

            if (tile.currentObject == "line")
            {
                tile.currentObject = "none";
                tile.currentColor = Color.white;
            }

            // Empty markers are hidden here directly, because showEmpty has just been cleared and
            // ShowEmpty would only hide them on the next frame.
            if (tile.empty.activeSelf)
            {
                tile.empty.SetActive(false);
            }
        }

		// Regenerates with the same 100 swap rounds used by Start and EndLevel.
		GenerateAnimalsPositions(100);
    }

    void ContinueGame(ContinueGameParam param)
    {
        // Grants a 15-second time bonus through the parameter object.
        param.TimeBonus = 15f;
    }

    /// <summary>
    /// Runs once from Start. A second call would add the six animals to availableAnimals again.
    /// </summary>
    void Init()
    {
        crab1.color = crabColor;
        // List<T> is a reference type, so both animals of a kind and the matching path field all
        // share one list.
        crab1.path = crabPath;
        crab2.color = crabColor;
        crab2.path = crabPath;
        fish1.color = fishColor;
        fish1.path = fishPath;
        fish2.color = fishColor;
        fish2.path = fishPath;
        octopus1.color = octopusColor;
        octopus1.path = octopusPath;
        octopus2.color = octopusColor;
        octopus2.path = octopusPath;
        snail1.color = snailColor;
        snail1.path = snailPath;
        snail2.color = snailColor;
        snail2.path = snailPath;
        toad1.color = toadColor;
        toad1.path = toadPath;
        toad2.color = toadColor;
        toad2.path = toadPath;
        turtle1.color = turtleColor;
        turtle1.path = turtlePath;
        turtle2.color = turtleColor;
        turtle2.path = turtlePath;

        // Only the first animal of each kind is listed; PlaceAnimals reaches its partner through
        // toPair.
        availableAnimals.Add(crab1);
        availableAnimals.Add(fish1);
        availableAnimals.Add(octopus1);
        availableAnimals.Add(snail1);
        availableAnimals.Add(toad1);
        availableAnimals.Add(turtle1);
    }

    /// <summary>
    /// Fills the 5x5 grid column by column. For example, tile [2, 3] is placed at (-380 + 185*2,
    /// -370 + 185*3) = (-10, 185).
    /// </summary>
    void GenerateBoard()
    {
        for (int x = 0; x < board.GetLongLength(0); x++)
        {
            for (int y = 0; y < board.GetLongLength(1); y++)
            {                
                CON_Tile tl = Instantiate(tile);
                tl.transform.position = new Vector3(firstPos.x + offset * x, firstPos.y + offset * y, 0);
                tl.transform.parent = boardTransform;
                // Gives each tile a readable name in the scene hierarchy; the logic uses the x and
                // y fields, not the name.
                tl.gameObject.name = "tile[" + x + ", " + y + "]";
                tl.x = x;
                tl.y = y;
                board[x, y] = tl;     
            }
        }
    }

    /// <summary>
    /// Builds a new puzzle. PlaceAnimals lays out a solved board, then each of swapCounter rounds
    /// moves one random endpoint a tile into its own path, trading places with an adjacent endpoint
    /// of another kind whose path grows by one tile. The result stays solvable: each path remains
    /// contiguous and every tile stays covered. At the end the path tiles are blanked so that only
    /// endpoints remain visible.
    /// </summary>
    void GenerateAnimalsPositions(int swapCounter)
    {
        // PlaceAnimals appends to these lists through animal.path, so they must be emptied first
        // or old tiles would remain.
        crabPath.Clear();
        fishPath.Clear();
        octopusPath.Clear();
        snailPath.Clear();
        toadPath.Clear();
        turtlePath.Clear();
        PlaceAnimals();

        for (int i = 0; i < swapCounter; i++)
        {
            // Candidates for this round: endpoints that touch at least one endpoint of another
            // kind, since only those can swap.
            List<CON_Animal> animalsToSwap = new List<CON_Animal>();

            // A path must have at least 2 tiles, because the swap takes one away. With 1 tile, the
            // path would become empty and the two endpoints would sit side by side.
            if (crabPath.Count > 1)
            {
                if (CheckNeighbors(crab1.x, crab1.y, crab1.animalName) != null)
                {
                    animalsToSwap.Add(crab1);
                }

                if (CheckNeighbors(crab2.x, crab2.y, crab2.animalName) != null)
                {
                    animalsToSwap.Add(crab2);
                }
            }

            if (fishPath.Count > 1)
            {
                if (CheckNeighbors(fish1.x, fish1.y, fish1.animalName) != null)
                {
                    animalsToSwap.Add(fish1);
                }

                if (CheckNeighbors(fish2.x, fish2.y, fish2.animalName) != null)
                {
                    animalsToSwap.Add(fish2);
                }
            }

            if (octopusPath.Count > 1)
            {
                if (CheckNeighbors(octopus1.x, octopus1.y, octopus1.animalName) != null)
                {
                    animalsToSwap.Add(octopus1);
                }

                if (CheckNeighbors(octopus2.x, octopus2.y, octopus2.animalName) != null)
                {
                    animalsToSwap.Add(octopus2);
                }
            }

            if (snailPath.Count > 1)
            {
                if (CheckNeighbors(snail1.x, snail1.y, snail1.animalName) != null)
                {
                    animalsToSwap.Add(snail1);
                }

                if (CheckNeighbors(snail2.x, snail2.y, snail2.animalName) != null)
                {
                    animalsToSwap.Add(snail2);
                }
            }

            if (toadPath.Count > 1)
            {
                if (CheckNeighbors(toad1.x, toad1.y, toad1.animalName) != null)
                {
                    animalsToSwap.Add(toad1);
                }

                if (CheckNeighbors(toad2.x, toad2.y, toad2.animalName) != null)
                {
                    animalsToSwap.Add(toad2);
                }
            }

            if (turtlePath.Count > 1)
            {
                if (CheckNeighbors(turtle1.x, turtle1.y, turtle1.animalName) != null)
                {
                    animalsToSwap.Add(turtle1);
                }

                if (CheckNeighbors(turtle2.x, turtle2.y, turtle2.animalName) != null)
                {
                    animalsToSwap.Add(turtle2);
                }
            }

            // Picks one candidate with RandomElement.
            CON_Animal chosen = animalsToSwap.RandomElement();
            CON_Animal neighbor = null;
            CON_Tile goal = null;

            // The goal is the path tile next to the chosen endpoint: the head for names ending in
            // 1, the tail for names ending in 2. An unmatched name leaves goal null, and the swap
            // below is skipped.
            switch (chosen.name)
            {
                case "crab1":
                    goal = crabPath[0];
                    break;
                case "crab2":
                    goal = crabPath[crabPath.Count - 1];
                    break;
                case "fish1":
                    goal = fishPath[0];
                    break;
                case "fish2":
                    goal = fishPath[fishPath.Count - 1];
                    break;
                case "octopus1":
                    goal = octopusPath[0];
                    break;
                case "octopus2":
                    goal = octopusPath[octopusPath.Count - 1];
                    break;
                case "snail1":
                    goal = snailPath[0];
                    break;
                case "snail2":
                    goal = snailPath[snailPath.Count - 1];
                    break;
                case "toad1":
                    goal = toadPath[0];
                    break;
                case "toad2":
                    goal = toadPath[toadPath.Count - 1];
                    break;
                case "turtle1":
                    goal = turtlePath[0];
                    break;
                case "turtle2":
                    goal = turtlePath[turtlePath.Count - 1];
                    break;
            }

            Vector2 swapDirection;
            // Not null here, because chosen was only added as a candidate when this same call
            // returned a list.
            List<CON_Animal> neighbors = CheckNeighbors(chosen.x, chosen.y, chosen.animalName);

            if (goal != null)
            {
                // Random.Range with int arguments excludes the upper bound, so rnd covers every
                // index from 0 to Count-1.
                if (neighbors.Count > 1)
                {
                    int rnd = UnityEngine.Random.Range(0, neighbors.Count);
                    neighbor = neighbors[rnd];
                }
                else if (neighbors.Count == 1)
                {
                    neighbor = neighbors[0];
                }
                else
                {
                    Debug.Log("CHYBA COŚ NIE TAK!!!");
                }

                // Turns the step to the adjacent goal tile into a unit vector. For example, chosen
                // at (0,0) with goal (0,1) gives (0,1), meaning up.
                if (goal.x == chosen.x)
                {
                    if (goal.y > chosen.y)
                    {
                        swapDirection = new Vector2(0, 1);
                    }
                    else
                    {
                        swapDirection = new Vector2(0, -1);
                    }
                }
                else if (goal.x > chosen.x)
                {
                    swapDirection = new Vector2(1, 0);
                }
                else
                {
                    swapDirection = new Vector2(-1, 0);
                }

                // The chosen endpoint moves onto goal, and the neighbor moves into the tile the
                // chosen endpoint left.
                SwapPlaces(chosen, neighbor, swapDirection);
            }

            // Second move in the same round: the chosen animal's toPair may also step into its
            // path. Its path length is looked up by the toPair's kind name, after the first swap
            // has already shortened the chosen kind's list.
            int path = 0;

            if (chosen.toPair.animalName == "crab")
            {
                path = crabPath.Count;
            }
            else if (chosen.toPair.animalName == "fish")
            {
                path = fishPath.Count;
            }
            else if (chosen.toPair.animalName == "octopus")
            {
                path = octopusPath.Count;
            }
            else if (chosen.toPair.animalName == "snail")
            {
                path = snailPath.Count;
            }
            else if (chosen.toPair.animalName == "toad")
            {
                path = toadPath.Count;
            }
            else if (chosen.toPair.animalName == "turtle")
            {
                path = turtlePath.Count;
            }

            // Unlike the first step, this may return null, which the test below guards against.
            neighbors = CheckNeighbors(chosen.toPair.x, chosen.toPair.y, chosen.toPair.animalName);

            // Requires more than 3 tiles, so the toPair only moves while at least 3 tiles would
            // remain after its step.
            if (path > 3 && neighbors != null && neighbors.Count > 0)
            {
                if (neighbors.Count > 1)
                {
                    int rnd = UnityEngine.Random.Range(0, neighbors.Count);
                    neighbor = neighbors[rnd];
                }
                else if (neighbors.Count == 1)
                {
                    neighbor = neighbors[0];
                }

                switch (chosen.toPair.name)
                {
                    case "crab1":
                        goal = crabPath[0];
                        break;
                    case "crab2":
                        goal = crabPath[crabPath.Count - 1];
                        break;
                    case "fish1":
                        goal = fishPath[0];
                        break;
                    case "fish2":
                        goal = fishPath[fishPath.Count - 1];
                        break;
                    case "octopus1":
                        goal = octopusPath[0];
                        break;
                    case "octopus2":
                        goal = octopusPath[octopusPath.Count - 1];
                        break;
                    case "snail1":
                        goal = snailPath[0];
                        break;
                    case "snail2":
                        goal = snailPath[snailPath.Count - 1];
                        break;
                    case "toad1":
                        goal = toadPath[0];
                        break;
                    case "toad2":
                        goal = toadPath[toadPath.Count - 1];
                        break;
                    case "turtle1":
                        goal = turtlePath[0];
                        break;
                    case "turtle2":
                        goal = turtlePath[turtlePath.Count - 1];
                        break;
                }

                if (goal != null)
                {
                    if (goal.x == chosen.toPair.x)
                    {
                        if (goal.y > chosen.toPair.y)
                        {
                            swapDirection = new Vector2(0, 1);
                        }
                        else
                        {
                            swapDirection = new Vector2(0, -1);
                        }
                    }
                    else if (goal.x > chosen.toPair.x)
                    {
                        swapDirection = new Vector2(1, 0);
                    }
                    else
                    {
                        swapDirection = new Vector2(-1, 0);
                    }

                    // Same move as above, with the toPair as the endpoint that moves.
                    SwapPlaces(chosen.toPair, neighbor, swapDirection);
                }
            }
        }

        // Path tiles are blanked here even though the path lists still hold them. This tests
        // currentAnimal, so endpoint tiles keep their object and color.
        foreach (CON_Tile tl in board)
        {
            if (tl.currentAnimal == null)
            {
                tl.currentColor = Color.white;
                tl.currentObject = "none";
            }
        }

        // Resumes the minigame timer once the new board is ready; EndLevel paused it.
        IslandsManager.Instance.currentGameObject.ResumeTimer();
    }

    /// <summary>
    /// Returns the animals on the up to four orthogonally adjacent tiles that hold an endpoint
    /// whose animalName differs from name, or null when there are none. It never returns an empty
    /// list. The x and y branches keep the index within 0..4: a corner checks two tiles, an edge
    /// three, and an interior tile four, in the order left, right, up, down.
    /// </summary>
    List<CON_Animal> CheckNeighbors(int x, int y, string name)
    {
        List<CON_Animal> animalList = new List<CON_Animal>();

        if (x == 0)
        {
            if (y == 0)
            {
                // The && short-circuits, so currentAnimal is read only on tiles that hold an
                // animal. This relies on such tiles always having a non-null currentAnimal.
                if (board[x + 1, y].currentObject != "none" && board[x + 1, y].currentObject != "line" && board[x + 1, y].currentAnimal.animalName != name)
                {
                    animalList.Add(board[x + 1, y].currentAnimal);
                }

                if (board[x, y + 1].currentObject != "none" && board[x, y + 1].currentObject != "line" && board[x, y + 1].currentAnimal.animalName != name)
                {
                    animalList.Add(board[x, y + 1].currentAnimal);
                }
            }
            else if (y == 4)
            {
                if (board[x + 1, y].currentObject != "none" && board[x + 1, y].currentObject != "line" && board[x + 1, y].currentAnimal.animalName != name)
                {
                    animalList.Add(board[x + 1, y].currentAnimal);
                }

                if (board[x, y - 1].currentObject != "none" && board[x, y - 1].currentObject != "line" && board[x, y - 1].currentAnimal.animalName != name)
                {
                    animalList.Add(board[x, y - 1].currentAnimal);
                }
            }
            else
            {

                if (board[x + 1, y].currentObject != "none" && board[x + 1, y].currentObject != "line" && board[x + 1, y].currentAnimal.animalName != name)
                {
                    animalList.Add(board[x + 1, y].currentAnimal);
                }

                if (board[x, y + 1].currentObject != "none" && board[x, y + 1].currentObject != "line" && board[x, y + 1].currentAnimal.animalName != name)
                {
                    animalList.Add(board[x, y + 1].currentAnimal);
                }

                if (board[x, y - 1].currentObject != "none" && board[x, y - 1].currentObject != "line" && board[x, y - 1].currentAnimal.animalName != name)
                {
                    animalList.Add(board[x, y - 1].currentAnimal);
                }
            }
        }
        else if (x == 4)
        {
            if (y == 0)
            {
                if (board[x - 1, y].currentObject != "none" && board[x - 1, y].currentObject != "line" && board[x - 1, y].currentAnimal.animalName != name)
                {
                    animalList.Add(board[x - 1, y].currentAnimal);
                }

                if (board[x, y + 1].currentObject != "none" && board[x, y + 1].currentObject != "line" && board[x, y + 1].currentAnimal.animalName != name)
                {
                    animalList.Add(board[x, y + 1].currentAnimal);
                }
            }
            else if (y == 4)
            {
                if (board[x - 1, y].currentObject != "none" && board[x - 1, y].currentObject != "line" && board[x - 1, y].currentAnimal.animalName != name)
                {
                    animalList.Add(board[x - 1, y].currentAnimal);
                }

                if (board[x, y - 1].currentObject != "none" && board[x, y - 1].currentObject != "line" && board[x, y - 1].currentAnimal.animalName != name)
                {
                    animalList.Add(board[x, y - 1].currentAnimal);
                }
            }
            else
            {
                if (board[x - 1, y].currentObject != "none" && board[x - 1, y].currentObject != "line" && board[x - 1, y].currentAnimal.animalName != name)
                {
                    animalList.Add(board[x - 1, y].currentAnimal);
                }

                if (board[x, y + 1].currentObject != "none" && board[x, y + 1].currentObject != "line" && board[x, y + 1].currentAnimal.animalName != name)
                {
                    animalList.Add(board[x, y + 1].currentAnimal);
                }

                if (board[x, y - 1].currentObject != "none" && board[x, y - 1].currentObject != "line" && board[x, y - 1].currentAnimal.animalName != name)
                {
                    animalList.Add(board[x, y - 1].currentAnimal);
                }
            }
        }
        else
        {
            if (y == 0)
            {
                if (board[x - 1, y].currentObject != "none" && board[x - 1, y].currentObject != "line" && board[x - 1, y].currentAnimal.animalName != name)
                {
                    animalList.Add(board[x - 1, y].currentAnimal);
                }

                if (board[x + 1, y].currentObject != "none" && board[x + 1, y].currentObject != "line" && board[x + 1, y].currentAnimal.animalName != name)
                {
                    animalList.Add(board[x + 1, y].currentAnimal);
                }

                if (board[x, y + 1].currentObject != "none" && board[x, y + 1].currentObject != "line" && board[x, y + 1].currentAnimal.animalName != name)
                {
                    animalList.Add(board[x, y + 1].currentAnimal);
                }
            }
            else if (y == 4)
            {
                if (board[x - 1, y].currentObject != "none" && board[x - 1, y].currentObject != "line" && board[x - 1, y].currentAnimal.animalName != name)
                {
                    animalList.Add(board[x - 1, y].currentAnimal);
                }

                if (board[x + 1, y].currentObject != "none" && board[x + 1, y].currentObject != "line" && board[x + 1, y].currentAnimal.animalName != name)
                {
                    animalList.Add(board[x + 1, y].currentAnimal);
                }

                if (board[x, y - 1].currentObject != "none" && board[x, y - 1].currentObject != "line" && board[x, y - 1].currentAnimal.animalName != name)
                {
                    animalList.Add(board[x, y - 1].currentAnimal);
                }
            }
            else
            {
                if (board[x - 1, y].currentObject != "none" && board[x - 1, y].currentObject != "line" && board[x - 1, y].currentAnimal.animalName != name)
                {
                    animalList.Add(board[x - 1, y].currentAnimal);
                }

                if (board[x + 1, y].currentObject != "none" && board[x + 1, y].currentObject != "line" && board[x + 1, y].currentAnimal.animalName != name)
                {
                    animalList.Add(board[x + 1, y].currentAnimal);
                }

                if (board[x, y + 1].currentObject != "none" && board[x, y + 1].currentObject != "line" && board[x, y + 1].currentAnimal.animalName != name)
                {
                    animalList.Add(board[x, y + 1].currentAnimal);
                }

                if (board[x, y - 1].currentObject != "none" && board[x, y - 1].currentObject != "line" && board[x, y - 1].currentAnimal.animalName != name)
                {
                    animalList.Add(board[x, y - 1].currentAnimal);
                }
            }
        }

        // Callers test for null rather than for Count == 0.
        if (animalList.Count > 0)
        {
            return animalList;
        }
        
        return null;
    }

    /// <summary>
    /// Moves chosen one tile in swapDirection and puts neighbor on chosen's old tile. Example:
    /// chosen crab1 at (0,0) with crab path [(0,1),(0,2),(0,3)], neighbor fish1 at (1,0), direction
    /// up. Crab moves to (0,1) and its path becomes [(0,2),(0,3)]; fish moves to (0,0), and (1,0)
    /// is inserted at the head of fish's path.
    /// </summary>
    void SwapPlaces(CON_Animal chosen, CON_Animal neighbor, Vector2 swapDirection)
    {
        // Saves chosen's old world position, which is later used to work out the neighbor's new
        // coordinates and to place it.
        Vector3 pos = chosen.transform.position;

        // Checks x first: a direction with x of 0 and any y other than 1 is treated as down.
        if (swapDirection.x == 1)
        {
            chosen.transform.position = new Vector3(chosen.transform.position.x + offset, chosen.transform.position.y, 0);
        }
        else if (swapDirection.x == -1)
        {
            chosen.transform.position = new Vector3(chosen.transform.position.x - offset, chosen.transform.position.y, 0);
        }
        else if (swapDirection.y == 1)
        {
            chosen.transform.position = new Vector3(chosen.transform.position.x, chosen.transform.position.y + offset, 0);
        }
        else
        {
            chosen.transform.position = new Vector3(chosen.transform.position.x, chosen.transform.position.y - offset, 0);
        }

        // These writes must run while chosen.x and chosen.y still hold the old tile, which now
        // belongs to the neighbor.
        board[chosen.x, chosen.y].currentAnimal = neighbor;
        board[chosen.x, chosen.y].currentColor = neighbor.color;
        board[chosen.x, chosen.y].currentObject = neighbor.animalName;
        board[chosen.x, chosen.y].line.GetComponent<SpriteRenderer>().color = neighbor.color;
        // The neighbor's old tile becomes a path tile. Its currentColor and line color already
        // match the neighbor, so they are left as they are.
        board[neighbor.x, neighbor.y].currentAnimal = null;
        board[neighbor.x, neighbor.y].currentObject = "line";
		// Chosen has stepped onto its end path tile, so that tile leaves the path: the head for a
		// name ending in 1, the tail for a name ending in 2.
		switch (chosen.name)
        {
            case "crab1":
                crabPath.RemoveAt(0);
                break;
            case "crab2":
                crabPath.RemoveAt(crabPath.Count - 1);
                break;
            case "fish1":
                fishPath.RemoveAt(0);
                break;
            case "fish2":
                fishPath.RemoveAt(fishPath.Count - 1);
                break;
            case "octopus1":
                octopusPath.RemoveAt(0);
                break;
            case "octopus2":
                octopusPath.RemoveAt(octopusPath.Count - 1);
                break;
            case "snail1":
                snailPath.RemoveAt(0);
                break;
            case "snail2":
                snailPath.RemoveAt(snailPath.Count - 1);
                break;
            case "toad1":
                toadPath.RemoveAt(0);
                break;
            case "toad2":
                toadPath.RemoveAt(toadPath.Count - 1);
                break;
            case "turtle1":
                turtlePath.RemoveAt(0);
                break;
            case "turtle2":
                turtlePath.RemoveAt(turtlePath.Count - 1);
                break;
        }

        // Reads neighbor.x and neighbor.y before they change below, so the tile added is the one
        // the neighbor is leaving. That tile is adjacent to the neighbor's new spot, so its path
        // stays contiguous.
        switch (neighbor.name)
        {
            case "crab1":
                crabPath.Insert(0, board[neighbor.x, neighbor.y]);
                break;
            case "crab2":
                crabPath.Add(board[neighbor.x, neighbor.y]);
                break;
            case "fish1":
                fishPath.Insert(0, board[neighbor.x, neighbor.y]);
                break;
            case "fish2":
                fishPath.Add(board[neighbor.x, neighbor.y]);
                break;
            case "octopus1":
                octopusPath.Insert(0, board[neighbor.x, neighbor.y]);
                break;
            case "octopus2":
                octopusPath.Add(board[neighbor.x, neighbor.y]);
                break;
            case "snail1":
                snailPath.Insert(0, board[neighbor.x, neighbor.y]);
                break;
            case "snail2":
                snailPath.Add(board[neighbor.x, neighbor.y]);
                break;
            case "toad1":
                toadPath.Insert(0, board[neighbor.x, neighbor.y]);
                break;
            case "toad2":
                toadPath.Add(board[neighbor.x, neighbor.y]);
                break;
            case "turtle1":
                turtlePath.Insert(0, board[neighbor.x, neighbor.y]);
                break;
            case "turtle2":
                turtlePath.Add(board[neighbor.x, neighbor.y]);
                break;
        }

        // Uses the same direction test as the move above, so the grid coordinates follow the world
        // position.
        if (swapDirection.x == 1)
        {
            chosen.x += 1;
        }
        else if (swapDirection.x == -1)
        {
            chosen.x -= 1;
        }
        else if (swapDirection.y == 1)
        {
            chosen.y += 1;
        }
        else
        {
            chosen.y -= 1;
        }
        // Claims the tile chosen has stepped onto, overwriting its path role.
        board[chosen.x, chosen.y].currentAnimal = chosen;
        board[chosen.x, chosen.y].currentColor = chosen.color;
        board[chosen.x, chosen.y].currentObject = chosen.animalName;
        board[chosen.x, chosen.y].line.GetComponent<SpriteRenderer>().color = chosen.color;

        // Works out the neighbor's new grid coordinates from world positions, using a tolerance of
        // 10 units against the 185 spacing. If the neighbor is above pos, it moves down one row;
        // if it is to the right, it moves left one column. This assumes the neighbor is
        // orthogonally adjacent to pos.
        if (neighbor.transform.position.x >= pos.x - 10 && neighbor.transform.position.x <= pos.x + 10)
        {
            if (neighbor.transform.position.y > pos.y)
            {
                neighbor.y -= 1;
            }
            else
            {
                neighbor.y += 1;
            }
        }
        else if (neighbor.transform.position.y >= pos.y - 10 && neighbor.transform.position.y <= pos.y + 10)
        {
            if (neighbor.transform.position.x > pos.x)
            {
                neighbor.x -= 1;
            }
            else
            {
                neighbor.x += 1;
            }
        }

        // The coordinates are computed from the old world position first, and only then is the
        // neighbor moved.
        neighbor.transform.position = pos;
    }

    /// <summary>
    /// Lays out a solved board with all 25 tiles covered. Each slot index gets a fixed route, and
    /// the shuffle decides which kind fills it. Slots 0-2 run up columns 0-2, from y=0 to y=4 with
    /// 3 path tiles each. Slot 3 runs from (3,2) through (3,3) to (3,4). Slot 4 runs from (4,0)
    /// through (3,0) to (3,1). Slot 5 runs from (4,1) through (4,2) and (4,3) to (4,4).
    /// </summary>
    void PlaceAnimals()
    {
        // Shuffles availableAnimals to choose which kind fills each slot. Slot index i below
        // always means availableAnimals[i].
        availableAnimals.Shuffle();

        for (int x = 0; x < 5; x++)
        {
            for (int y = 0; y < 5; y++)
            {
                // Columns 0-2 share one pattern: the slot's animal at y=0, its toPair at y=4, and
                // path tiles y=1..3 added in ascending order, so element 0 is next to the y=0
                // animal.
                if (x == 0)
                {
                    if (y == 0)
                    {
                        availableAnimals[0].transform.position = firstPos;
                        availableAnimals[0].x = x;
                        availableAnimals[0].y = y;
                        board[x, y].currentObject = availableAnimals[0].animalName;
                        board[x, y].currentColor = availableAnimals[0].color;
                        board[x, y].currentAnimal = availableAnimals[0];
                        board[x, y].line.GetComponent<SpriteRenderer>().color = board[x, y].currentColor;
                    }
                    else if (y == 4)
                    {
                        availableAnimals[0].toPair.transform.position = new Vector3(firstPos.x, firstPos.y + offset * 4, 0);
                        availableAnimals[0].toPair.x = x;
                        availableAnimals[0].toPair.y = y;
                        board[x, y].currentObject = availableAnimals[0].toPair.animalName;
                        board[x, y].currentColor = availableAnimals[0].toPair.color;
                        board[x, y].currentAnimal = availableAnimals[0].toPair;
                        board[x, y].line.GetComponent<SpriteRenderer>().color = board[x, y].currentColor;
                    }
                    else
                    {
                        // Path tiles hold no animal but take the slot's color, so a later swap can
                        // read the color of its kind.
                        board[x, y].currentObject = "line";
                        board[x, y].currentAnimal = null;
                        availableAnimals[0].path.Add(board[x, y]);
                        board[x, y].currentColor = availableAnimals[0].color;
                        board[x, y].line.GetComponent<SpriteRenderer>().color = board[x, y].currentColor;
                    }
                }
                else if (x == 1)
                {
                    if (y == 0)
                    {
                        availableAnimals[1].transform.position = new Vector3(firstPos.x + offset * 1, firstPos.y, 0);
                        availableAnimals[1].x = x;
                        availableAnimals[1].y = y;
                        board[x, y].currentObject = availableAnimals[1].animalName;
                        board[x, y].currentColor = availableAnimals[1].color;
                        board[x, y].currentAnimal = availableAnimals[1];
                        board[x, y].line.GetComponent<SpriteRenderer>().color = board[x, y].currentColor;
                    }
                    else if (y == 4)
                    {
                        availableAnimals[1].toPair.transform.position = new Vector3(firstPos.x + offset * 1, firstPos.y + offset * 4, 0);
                        availableAnimals[1].toPair.x = x;
                        availableAnimals[1].toPair.y = y;
                        board[x, y].currentObject = availableAnimals[1].toPair.animalName;
                        board[x, y].currentColor = availableAnimals[1].toPair.color;
                        board[x, y].currentAnimal = availableAnimals[1].toPair;
                        board[x, y].line.GetComponent<SpriteRenderer>().color = board[x, y].currentColor;
                    }
                    else
                    {
                        board[x, y].currentObject = "line";
                        board[x, y].currentAnimal = null;
                        availableAnimals[1].path.Add(board[x, y]);
                        board[x, y].currentColor = availableAnimals[1].color;
                        board[x, y].line.GetComponent<SpriteRenderer>().color = board[x, y].currentColor;
                    }
                }
                else if (x == 2)
                {
                    if (y == 0)
                    {
                        availableAnimals[2].transform.position = new Vector3(firstPos.x + offset * 2, firstPos.y, 0);
                        availableAnimals[2].x = x;
                        availableAnimals[2].y = y;
                        board[x, y].currentObject = availableAnimals[2].animalName;
                        board[x, y].currentColor = availableAnimals[2].color;
                        board[x, y].currentAnimal = availableAnimals[2];
                        board[x, y].line.GetComponent<SpriteRenderer>().color = board[x, y].currentColor;
                    }
                    else if (y == 4)
                    {
                        availableAnimals[2].toPair.transform.position = new Vector3(firstPos.x + offset * 2, firstPos.y + offset * 4, 0);
                        availableAnimals[2].toPair.x = x;
                        availableAnimals[2].toPair.y = y;
                        board[x, y].currentObject = availableAnimals[2].toPair.animalName;
                        board[x, y].currentColor = availableAnimals[2].toPair.color;
                        board[x, y].currentAnimal = availableAnimals[2].toPair;
                        board[x, y].line.GetComponent<SpriteRenderer>().color = board[x, y].currentColor;
                    }
                    else
                    {
                        board[x, y].currentObject = "line";
                        board[x, y].currentAnimal = null;
                        availableAnimals[2].path.Add(board[x, y]);
                        board[x, y].currentColor = availableAnimals[2].color;
                        board[x, y].line.GetComponent<SpriteRenderer>().color = board[x, y].currentColor;
                    }
                }
                else if (x == 3)
                {
                    // Column 3 holds parts of two routes. (3,0) is slot 4's only path tile,
                    // linking (4,0) to (3,1). (3,2), (3,3) and (3,4) are slot 3's start, single
                    // path tile and end.
                    if (y == 0)
                    {
                        availableAnimals[4].path.Add(board[x, y]);
                        board[x, y].currentObject = "line";
                        board[x, y].currentAnimal = null;
                        board[x, y].currentColor = availableAnimals[4].color;
                        board[x, y].line.GetComponent<SpriteRenderer>().color = board[x, y].currentColor;
                    }
                    else if (y == 1)
                    {
                        availableAnimals[4].toPair.transform.position = new Vector3(firstPos.x + offset * 3, firstPos.y + offset * 1, 0);
                        availableAnimals[4].toPair.x = x;
                        availableAnimals[4].toPair.y = y;
                        board[x, y].currentObject = availableAnimals[4].toPair.animalName;
                        board[x, y].currentColor = availableAnimals[4].toPair.color;
                        board[x, y].currentAnimal = availableAnimals[4].toPair;
                        board[x, y].line.GetComponent<SpriteRenderer>().color = board[x, y].currentColor;
                    }
                    else if (y == 2)
                    {
                        availableAnimals[3].transform.position = new Vector3(firstPos.x + offset * 3, firstPos.y + offset * 2, 0);
                        availableAnimals[3].x = x;
                        availableAnimals[3].y = y;
                        board[x, y].currentObject = availableAnimals[3].animalName;
                        board[x, y].currentColor = availableAnimals[3].color;
                        board[x, y].currentAnimal = availableAnimals[3];
                        board[x, y].line.GetComponent<SpriteRenderer>().color = board[x, y].currentColor;
                    }
                    else if (y == 3)
                    {
                        availableAnimals[3].path.Add(board[x, y]);
                        board[x, y].currentObject = "line";
                        board[x, y].currentAnimal = null;
                        board[x, y].currentColor = availableAnimals[3].color;
                    }
                    else if (y == 4)
                    {
                        availableAnimals[3].toPair.transform.position = new Vector3(firstPos.x + offset * 3, firstPos.y + offset * 4, 0);
                        availableAnimals[3].toPair.x = x;
                        availableAnimals[3].toPair.y = y;
                        board[x, y].currentObject = availableAnimals[3].toPair.animalName;
                        board[x, y].currentColor = availableAnimals[3].toPair.color;
                        board[x, y].currentAnimal = availableAnimals[3].toPair;
                        board[x, y].line.GetComponent<SpriteRenderer>().color = board[x, y].currentColor;
                    }
                }
                else if (x == 4)
                {
                    if (y == 0)
                    {
                        availableAnimals[4].transform.position = new Vector3(firstPos.x + offset * 4, firstPos.y, 0);
                        availableAnimals[4].x = x;
                        availableAnimals[4].y = y;
                        board[x, y].currentObject = availableAnimals[4].animalName;
                        board[x, y].currentColor = availableAnimals[4].color;
                        board[x, y].currentAnimal = availableAnimals[4];
                        board[x, y].line.GetComponent<SpriteRenderer>().color = board[x, y].currentColor;
                    }
                    else if (y == 1)
                    {
                        availableAnimals[5].transform.position = new Vector3(firstPos.x + offset * 4, firstPos.y + offset * 1, 0);
                        availableAnimals[5].x = x;
                        availableAnimals[5].y = y;
                        board[x, y].currentObject = availableAnimals[5].animalName;
                        board[x, y].currentColor = availableAnimals[5].color;
                        board[x, y].currentAnimal = availableAnimals[5];
                        board[x, y].line.GetComponent<SpriteRenderer>().color = board[x, y].currentColor;
                    }
                    else if (y == 4)
                    {
                        availableAnimals[5].toPair.transform.position = new Vector3(firstPos.x + offset * 4, firstPos.y + offset * 4, 0);
                        availableAnimals[5].toPair.x = x;
                        availableAnimals[5].toPair.y = y;
                        board[x, y].currentObject = availableAnimals[5].toPair.animalName;
                        board[x, y].currentColor = availableAnimals[5].toPair.color;
                        board[x, y].currentAnimal = availableAnimals[5].toPair;
                        board[x, y].line.GetComponent<SpriteRenderer>().color = board[x, y].currentColor;
                    }
                    else
                    {
                        availableAnimals[5].path.Add(board[x, y]);
                        board[x, y].currentObject = "line";
                        board[x, y].currentAnimal = null;
                        board[x, y].currentColor = availableAnimals[5].color;
                        board[x, y].line.GetComponent<SpriteRenderer>().color = board[x, y].currentColor;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Counts the tiles whose line object is active. Once all six pairs report connected, it ends
    /// the level if all 25 tiles are filled; otherwise it asks ShowEmpty to mark the gaps.
    /// </summary>
    void CheckEnd()
    {
        int connectedLines = 0;
        foreach (CON_Tile tl in board)
        {
            if (tl.line.activeSelf)
            {
                connectedLines++;
            }
        }

        // The !endLevel test stops a finished board from being judged again during the win
        // sequence; in that case the else branch also keeps the markers hidden.
        if (!endLevel && crabConnected && fishConnected && octopusConnected && snailConnected && toadConnected && turtleConnected)
        {
            if (connectedLines == 25)
            {
                endLevel = true;
                showEmpty = false;
            }
            else
            {
                // Every pair is joined, but some tiles have no line; ShowEmpty marks those tiles
                // this frame.
                showEmpty = true;
            }
        }
        else
        {
            showEmpty = false;
        }
    }

    /// <summary>
    /// Runs for about one second of frames once endLevel is set. On the first frame it starts the
    /// win sound and shrinks the animals. When the countdown passes zero, it scores the level,
    /// adjusts the remaining time, clears the lines, builds a new board and grows the animals back.
    /// </summary>
    void EndLevel()
    {
        if (endLevel)
        {
            // Called every frame of the sequence; the timer resumes at the end of
            // GenerateAnimalsPositions.
            IslandsManager.Instance.currentGameObject.PauseTimer();

            // True only on the first frame: endLevelTimer is set to exactly 1f and any decrement
            // makes it smaller.
            if (endLevelTimer == 1)
            {
                winSound.clip = levelEndClip;
                winSound.Play();

                foreach (CON_Animal animal in availableAnimals)
                {
                    // DOScale(0, 1) tweens both endpoints of every pair to zero scale over one
                    // second, matching the countdown.
                    animal.transform.DOScale(0, 1);
                    animal.toPair.transform.DOScale(0, 1);
                }
            }

            // Subtracts frame time. For example, at 60 frames per second the countdown finishes
            // after about 60 frames.
            if (endLevelTimer > 0)
            {
                endLevelTimer -= Time.deltaTime;
            }
            else
            {
                // The flags are cleared before regenerating so that CheckEnd cannot end the new
                // board straight away.
                crabConnected = false;
                fishConnected = false;
                octopusConnected = false;
                snailConnected = false;
                toadConnected = false;
                turtleConnected = false;  
                // Adds 200 points for each finished board.
                IslandsManager.Instance.currentGameObject.ChangeScore(200);

                // A negative change adds time: higher star ratings give less back. For example,
                // stars = 1.2 falls in [1, 1.5) and adds 6, and 3 or more adds 1.
                if (stars < 0.5f)
                {
                    IslandsManager.Instance.currentGameObject.ChangeRemainingTime(-9, true, 1);
                }
                else if (stars < 1f)
                {
                    IslandsManager.Instance.currentGameObject.ChangeRemainingTime(-8, true, 1);
                }
                else if (stars < 1.5f)
                {
                    IslandsManager.Instance.currentGameObject.ChangeRemainingTime(-6, true, 1);
                }
                else if (stars < 2f)
                {
                    IslandsManager.Instance.currentGameObject.ChangeRemainingTime(-5, true, 1);
                }
                else if (stars < 2.5f)
                {
                    IslandsManager.Instance.currentGameObject.ChangeRemainingTime(-3, true, 1);
                }
                else if (stars < 3f)
                {
                    IslandsManager.Instance.currentGameObject.ChangeRemainingTime(-2, true, 1);
                }
                else
                {
                    IslandsManager.Instance.currentGameObject.ChangeRemainingTime(-1, true, 1);
                }

                // Hides all drawn lines and rings, and frees tiles marked "line", before the new
                // board is laid out.
                foreach (CON_Tile tl in board)
                {
                    tl.line.GetComponent<SpriteRenderer>().sprite = null;
                    tl.line.SetActive(false);
                    tl.transform.FindChild("up_ring").gameObject.SetActive(false);
                    tl.transform.FindChild("down_ring").gameObject.SetActive(false);

                    if (tl.currentObject == "line")
                    {
                        tl.currentObject = "none";
                        tl.currentColor = Color.white;
                    }
                }

                // Regenerating here also calls ResumeTimer, which ends the pause set at the start
                // of this sequence.
                GenerateAnimalsPositions(100);

                // Tweens the animals back to a scale of 0.8 over half a second.
                foreach (CON_Animal animal in availableAnimals)
                {
                    animal.transform.DOScale(0.8f, 0.5f);
                    animal.toPair.transform.DOScale(0.8f, 0.5f);
                }

                // Resets the sequence, so the next endLevel again starts with the first-frame
                // branch.
                endLevelTimer = 1f;
                endLevel = false;
            }
        }
    }

    /// <summary>
    /// Runs every frame. While showEmpty is true, each tile without an active line shows its empty
    /// marker; otherwise every visible marker is hidden.
    /// </summary>
    void ShowEmpty()
    {
        if (showEmpty)
        {
            foreach (CON_Tile tl in board)
            {
                if (!tl.line.activeSelf)
                {
                    tl.empty.SetActive(true);
                }
            }
        }
        else
        {
            foreach (CON_Tile tl in board)
            {
                // Only touches markers that are active, so the frames where nothing changes make
                // no SetActive calls.
                if (tl.empty.activeSelf)
                {
                    tl.empty.SetActive(false);
                }
            }
        }
    }
}
