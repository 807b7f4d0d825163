/*
 * Runs a minigame in which one sea fish stands on a chain of blocks while the other circles it,
 * and each call to ChangeSeaFish tries to swap their roles. While the game object is running,
 * Update runs four steps every frame: RotateAround moves the circling fish, HandleChanging waits
 * out the slide before refilling the chain, ShrinkSeaFish counts down the idle timer, and End
 * plays out a loss. SpawnBlock appends pooled blocks to currentBlocks, placing each one relative
 * to the last by their IDs and rolling moving, clock and arrow variants with odds set by the
 * current star count. A successful swap drops every block before the landed one, scores them,
 * slides the chain so the landed block sits at (0,-300), and queues the same number of new blocks.
 * These methods share the flags changing, endGame, onClock and wideMoving, along with
 * rotateDistance and rotateSpeed, and RestartGame resets them together.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

public class WAT_GameController : MonoBehaviour {

    public GameObject seaFishBlue;
    public GameObject seaFishPurple;
    public ObjectsPool block1Pool;
    public ObjectsPool block2Pool;
    public ObjectsPool block3Pool;
    public Transform blocksParent;
    public AudioSource blocksSound;
    public AudioSource seafishSound;
    public AudioClip normalClip;
    public AudioClip timerClip;
    public AudioClip arrowsClip;
    public AudioClip deathClip;
    public ParticleSystem bubbles;
    public LayerMask blocksLayer;
    /// <summary>
    /// Chain of live blocks, starting at index 0 with the block under the centre fish; SpawnBlock
    /// places each new block relative to the last entry, and ChangeSeaFish removes entries from the
    /// front.
    /// </summary>
    public List<WAT_Block> currentBlocks;
    /// <summary>
    /// Number of blocks spawned by Start and RestartGame; it must be at least 1 because both read
    /// currentBlocks[0] straight afterwards.
    /// </summary>
    public int startingBlocks;
    /// <summary>
    /// Gate for RotateAround; RestartGame clears it, and the circling fish stays still until it is
    /// true.
    /// </summary>
    public bool started;
    /// <summary>
    /// True for the delay after a successful swap; it blocks further swaps and pauses the shrink
    /// countdown until HandleChanging spawns the replacement blocks.
    /// </summary>
    public bool changing;
    /// <summary>
    /// The fish standing on a block; it trades places with currentRotatingSeafish on each
    /// successful ChangeSeaFish.
    /// </summary>
    public GameObject currentCenterSeafish;
    public GameObject currentRotatingSeafish;

    /// <summary>
    /// Star rating copied from the game object every Update; SpawnBlock uses it to set the odds for
    /// clock, moving and arrow blocks, so it is still 0 for the blocks spawned in Start.
    /// </summary>
    private float stars;
    /// <summary>
    /// Delay after a swap before the chain is refilled; it is restored to 0.5 once it runs out.
    /// </summary>
    private float changeTimer = .5f;
    /// <summary>
    /// Idle countdown in seconds: the first 2 s change nothing on screen, the last 3 s shrink the
    /// circling fish, and reaching 0 loses the game. Every ChangeSeaFish call resets it to 5.
    /// </summary>
    private float shrinkTimer = 5;
    /// <summary>
    /// Seconds of falling animation before EndGame is reported; the exact value 1 marks the first
    /// End frame.
    /// </summary>
    private float endTimer = 1;
    /// <summary>
    /// Multiplied by speedfactor and deltaTime to give degrees per frame, so 3 * 60 gives 180
    /// degrees per second; it is halved while wideMoving is set.
    /// </summary>
    private float rotateSpeed = 3;
    private float speedfactor = 60;
    /// <summary>
    /// Points per removed block, before the per-block multiplier in ChangeSeaFish is applied.
    /// </summary>
    private int blockPoints = 40;
    /// <summary>
    /// How many blocks the last swap removed; HandleChanging spawns that many once the change delay
    /// ends.
    /// </summary>
    private int toSpawnCounter;
    private Vector3 movingSeaFishAngle = Vector3.zero;
    /// <summary>
    /// Offset from the centre fish to the circling fish; it is rotated every frame and doubled or
    /// halved when the fish lands on or leaves an arrows block.
    /// </summary>
    private Vector3 rotateDistance = Vector3.zero;
    /// <summary>
    /// Set when an ID 2 block follows an ID 3 block; it forces the next ID-2-after-ID-2 placement
    /// onto the right-hand branch.
    /// </summary>
    private bool mustBeRight2 = false;
    /// <summary>
    /// When false, the next SpawnBlock picks only ID 1 or 2 and then sets it back to true, so the
    /// restriction lasts exactly one spawn.
    /// </summary>
    private bool canSpawn3 = true;
    private bool endGame;
    /// <summary>
    /// True while the centre fish stands on a clock block; ShrinkSeaFish does nothing while it is
    /// set.
    /// </summary>
    private bool onClock;
    /// <summary>
    /// True while the radius is doubled for an arrows block, so the doubling is applied once and
    /// undone once.
    /// </summary>
    private bool wideMoving;
    /// <summary>
    /// Set when a static block wins the clock roll; the next spawned block is then made a moving
    /// block and this flag is cleared.
    /// </summary>
    private bool spawnMoving;
    private bool spawnWide;

    // Use this for initialization
    void Start () {
        // Registers blocksSound with the current game object under the Stop behaviour.
        IslandsManager.Instance.currentGameObject.RegisterManagedItem(blocksSound, Minigame.ManagedItemBehaviour.Stop);
        currentCenterSeafish = seaFishBlue;
        currentRotatingSeafish = seaFishPurple;
        // Radius vector taken from the scene positions of the two fish before any rotation.
        rotateDistance = currentRotatingSeafish.transform.position - currentCenterSeafish.transform.position;
        for (int i = 0; i < startingBlocks; i++)
        {
            SpawnBlock();
        }
        // Turns the centre fish to match the first block's shape: ID 1 faces 0 degrees, ID 2 faces
        // 90 and ID 3 faces 270.
        if(currentBlocks[0].ID == 1)
        {
            currentCenterSeafish.transform.localEulerAngles = new Vector3(0, 0, 0);
        }
        else if (currentBlocks[0].ID == 2)
        {
            currentCenterSeafish.transform.localEulerAngles = new Vector3(0, 0, 90);
        }
        else
        {
            currentCenterSeafish.transform.localEulerAngles = new Vector3(0, 0, 270);
        }
    }

    // Update is called once per frame
    void Update () {


        // Stars are refreshed even when the game is not running, so SpawnBlock uses the value from
        // the latest frame.
        stars = IslandsManager.Instance.currentGameObject.GetStars();
        if(IslandsManager.Instance.currentGameObject.isRunning)
        {
            // End runs after ShrinkSeaFish, so when the countdown sets endGame this frame, the end
            // sequence also starts this frame.
            RotateAround();
            HandleChanging();
            ShrinkSeaFish();
            End();
        }
    }

    /// <summary>
    /// Puts both fish back at fixed start positions, centre at (0,-300) and circling at (0,-100),
    /// which makes rotateDistance (0,200,0), and restores full scale. It then resets every flag and
    /// timer and rebuilds the starting chain the same way Start does.
    /// </summary>
    private void RestartGame()
    {
        // Emptying the list makes the next SpawnBlock take the first-block branch at (0,-300).
        currentBlocks.Clear();
        block1Pool.KillAll();
        block2Pool.KillAll();
        block3Pool.KillAll();
        currentCenterSeafish = seaFishBlue;
        currentCenterSeafish.transform.position = new Vector3(0, -300, 0);
        currentCenterSeafish.transform.localEulerAngles = Vector3.zero;
        currentRotatingSeafish = seaFishPurple;
        currentRotatingSeafish.transform.position = new Vector3(0, -100, 0);
        currentRotatingSeafish.transform.localEulerAngles = Vector3.zero;
        seaFishPurple.transform.FindChild("seafish_fiolet").localScale = Vector3.one;
        seaFishBlue.transform.FindChild("seafish_blue").localScale = Vector3.one;
        shrinkTimer = 5;
        endTimer = 1;
        changeTimer = .5f;
        rotateSpeed = Mathf.Abs(rotateSpeed);
        onClock = false;
        endGame = false;
        mustBeRight2 = false;
        canSpawn3 = true;
        changing = false;
        started = false;
        spawnMoving = false;
        wideMoving = false;
        rotateDistance = currentRotatingSeafish.transform.position - currentCenterSeafish.transform.position;
        rotateSpeed = 3;
        movingSeaFishAngle = Vector3.zero;
        toSpawnCounter = 0;
        // With stars at 0, the rebuilt chain uses the lowest odds until Update refreshes the
        // value.
        stars = 0;
        for (int i = 0; i < startingBlocks; i++)
        {
            SpawnBlock();
        }
        if (currentBlocks[0].ID == 1)
        {
            currentCenterSeafish.transform.localEulerAngles = new Vector3(0, 0, 0);
        }
        else if (currentBlocks[0].ID == 2)
        {
            currentCenterSeafish.transform.localEulerAngles = new Vector3(0, 0, 90);
        }
        else
        {
            currentCenterSeafish.transform.localEulerAngles = new Vector3(0, 0, 270);
        }
    }

    /// <summary>
    /// Turns rotateDistance about the centre fish's forward axis by deltaTime * rotateSpeed *
    /// speedfactor degrees, then places the circling fish at the new offset. At 60 fps with
    /// rotateSpeed 3 this is 1/60 * 3 * 60 = 3 degrees per frame. The fish stops once endGame is
    /// set.
    /// </summary>
    private void RotateAround()
    {
        if (started && !endGame)
        {
            Vector3 vectorToTarget = Quaternion.AngleAxis(Time.deltaTime * rotateSpeed * speedfactor, currentCenterSeafish.transform.forward) * rotateDistance;
            currentRotatingSeafish.transform.position = currentCenterSeafish.transform.position + vectorToTarget;
            // Reading the offset back from the actual positions keeps the next frame's rotation in
            // step with where the fish was placed.
            rotateDistance = currentRotatingSeafish.transform.position - currentCenterSeafish.transform.position;
        }
    }

    /// <summary>
    /// Counts shrinkTimer down only while no swap is pending and the centre fish is not on a clock
    /// block. Between 3 and 0 the circling fish's sprite child is scaled to shrinkTimer / 3, so 1.5
    /// s left gives a scale of 0.5. At 0 or below, endGame is set.
    /// </summary>
    private void ShrinkSeaFish()
    {
        if (!onClock && !changing)
        {
            if (shrinkTimer > 3)
            {
                shrinkTimer -= Time.deltaTime;
            }
            else if (shrinkTimer > 0)
            {
                // The child to scale depends on which fish is circling: the purple sprite when
                // blue is in the centre, the blue sprite otherwise.
                if(currentCenterSeafish == seaFishBlue)
                {
                    currentRotatingSeafish.transform.FindChild("seafish_fiolet").localScale = new Vector3(shrinkTimer / 3, shrinkTimer / 3, shrinkTimer / 3);
                }
                else
                {
                    currentRotatingSeafish.transform.FindChild("seafish_blue").localScale = new Vector3(shrinkTimer / 3, shrinkTimer / 3, shrinkTimer / 3);
                }
                shrinkTimer -= Time.deltaTime;
            }
            else
            {
                endGame = true;
            }
        }
    }

    /// <summary>
    /// After a swap, waits changeTimer, which matches the 0.5 s DOMove in MoveBlocks. It then
    /// re-arms the timer, clears changing and spawns toSpawnCounter blocks to replace the ones
    /// removed. It halts once endGame is set.
    /// </summary>
    private void HandleChanging()
    {
        if (changing && !endGame)
        {
            if (changeTimer > 0)
            {
                changeTimer -= Time.deltaTime;
            }
            else
            {
                changeTimer = .5f;
                changing = false;
                for (int i = 0; i < toSpawnCounter; i++)
                {
                    SpawnBlock();
                }
            }
        }
    }

    /// <summary>
    /// Plays out a loss. On its first frame it tweens both fish sprites to zero scale over 1 s and
    /// releases every block to fall; it then counts endTimer down and reports EndGame(false) once
    /// the timer reaches 0.
    /// </summary>
    private void End()
    {
        if(endGame)
        {
            // endTimer only ever decreases from 1, so this exact comparison is true on the first
            // End frame alone.
            if(endTimer == 1)
            {
                seaFishPurple.transform.FindChild("seafish_fiolet").DOScale(0, 1);
                seaFishBlue.transform.FindChild("seafish_blue").DOScale(0, 1);
                int i = 0;
                foreach (WAT_Block block in currentBlocks)
                {
                    block.drop = true;
                    // Random.Range with ints excludes the upper bound, so fall speeds range from 5
                    // to 14.
                    block.fallSpeed = Random.Range(5, 15);
                    // Sorting orders are renumbered in list order so each later block draws above
                    // earlier ones. A block with a clock or arrows takes one extra slot so its
                    // overlays sit above it.
                    block.GetComponent<SpriteRenderer>().sortingOrder = i;
                    i++;
                    if(block.clock || block.arrows)
                    {
                        block.transform.FindChild("arrows").GetComponent<SpriteRenderer>().sortingOrder = i;
                        block.transform.FindChild("time").GetComponent<SpriteRenderer>().sortingOrder = i;
                        i++;
                    }
                }
                endTimer -= Time.deltaTime;
            }
            else if (endTimer > 0)
            {
                endTimer -= Time.deltaTime;
            }
            else
            {
                IslandsManager.Instance.currentGameObject.EndGame(false);
            }
        } 
    }

    /// <summary>
    /// Attempts a swap and is ignored while a change is pending or the game is ending. Every
    /// attempt restores both fish to full size and restarts the 5 s countdown. If the circling
    /// fish's collider touches the blocks layer the fish trade roles; otherwise the game is lost
    /// and the death clip plays.
    /// </summary>
    public void ChangeSeaFish()
    {
        if(!changing && !endGame)
        {
            changing = true;
            seaFishPurple.transform.FindChild("seafish_fiolet").localScale = Vector3.one;
            seaFishBlue.transform.FindChild("seafish_blue").localScale = Vector3.one;
            shrinkTimer = 5;
            if(currentRotatingSeafish.GetComponent<BoxCollider2D>().IsTouchingLayers(blocksLayer))
            {
                movingSeaFishAngle = currentCenterSeafish.transform.eulerAngles;

                // Trades the roles, then recomputes the radius from the new centre.
                GameObject temp = currentCenterSeafish; 
                currentCenterSeafish = currentRotatingSeafish;
                currentRotatingSeafish = temp;
                rotateDistance = currentRotatingSeafish.transform.position - currentCenterSeafish.transform.position;

                // Finds the block nearest the new centre in 2D. Because the search starts at 1000,
                // index 0 is used when no block is closer than 1000 units.
                float dis = 1000;
                int i = 0;
                for (int m = 0; m < currentBlocks.Count; m++)
                {
                    if(Vector2.Distance(currentBlocks[m].transform.position, currentCenterSeafish.transform.position) < dis)
                    {
                        dis = Vector2.Distance(currentBlocks[m].transform.position, currentCenterSeafish.transform.position);
                        i = m;
                    }
                }

                // The landed block's type sets the next state: a clock freezes the countdown and
                // arrows widen the circle.
                currentBlocks[i].currentSeaFish = currentCenterSeafish;
                if(currentBlocks[i].clock)
                {
                    onClock = true;
                }
                else
                {
                    onClock = false;
                }
                // Landing on arrows doubles the radius and halves the angular speed, which keeps
                // the circling fish's linear speed the same; leaving arrows undoes both. Staying
                // on arrows changes nothing, so the radius is never doubled twice.
                if(currentBlocks[i].arrows && !wideMoving)
                {
                    rotateDistance *= 2;
                    rotateSpeed /= 2;
                    wideMoving = true;
                }
                else if(!currentBlocks[i].arrows && wideMoving)
                {
                    rotateDistance /= 2;
                    rotateSpeed *= 2;
                    wideMoving = false;
                }
                else if(currentBlocks[i].arrows && wideMoving)
                {
                    wideMoving = true;
                }
                // The sound choice gives arrows priority over a clock.
                if(currentBlocks[i].arrows)
                {
                    seafishSound.clip = arrowsClip;
                }
                else if(currentBlocks[i].clock)
                {
                    seafishSound.clip = timerClip;
                }
                else
                {
                    seafishSound.clip = normalClip;
                }
                seafishSound.Play();

                // Every block before the landed one is released to fall at speed 10 and detached
                // from the fish.
                for (int m = 0; m < i; m++)
                {
                    currentBlocks[m].drop = true;
                    currentBlocks[m].currentSeaFish = null;
                    currentBlocks[m].fallSpeed = 10;
                }
                // MoveBlocks runs before the removal loop, so it still moves the dropped blocks
                // and emits bubbles at currentBlocks[0], the block the fish left.
                MoveBlocks(currentBlocks[i]);
                // HandleChanging later spawns this many blocks, bringing the chain back to its
                // previous length.
                toSpawnCounter = i;
                float multiplier = 0;
                // Removes the i leading blocks one at a time, always reading index 0. Each adds
                // 1.5 if it has arrows, 2 if it moves and 1 otherwise. For example, dropping a
                // plain block and an arrows block gives 2.5, scored as RoundToInt(40 * 2.5) = 100.
                // If i is 0, nothing is removed and 0 points are added.
                for (int m = 0; m < i; m++)
                {
                    if(currentBlocks[0].arrows)
                    {
                        multiplier += 1.5f;
                    }
                    else if(currentBlocks[0].movingHorizontal || currentBlocks[0].movingVertical)
                    {
                        multiplier += 2;
                    }
                    else
                    {
                        multiplier += 1;
                    }
                    currentBlocks.RemoveAt(0);
                }
                IslandsManager.Instance.currentGameObject.ChangeScore(Mathf.RoundToInt(blockPoints * multiplier));
            }
            else
            {
                // Missing every block ends the game, and End then runs the falling sequence.
                endGame = true;
                seafishSound.clip = deathClip;
                seafishSound.Play();
            }
        }
    }

    /// <summary>
    /// Builds one block and appends it to currentBlocks. It picks an ID, resets the pooled object's
    /// flags and overlays, places it relative to the last block, and may then make it a moving,
    /// clock or arrows block. The first block goes to (0,-300) under the centre fish and never gets
    /// a special type.
    /// </summary>
    private void SpawnBlock()
    {
        // Picks ID 1, 2 or 3, because Random.Range with ints excludes the upper bound.
        int random = Random.Range(1, 4);
        if(!canSpawn3)
        {
            random = Random.Range(1, 3);
            canSpawn3 = true;
        }
        GameObject block;
        if(random == 1)
        {
            block = block1Pool.Spawn();
        }
        else if (random == 2)
        {
            block = block2Pool.Spawn();
        }
        else
        {
            block = block3Pool.Spawn();
        }
        // A pooled object can come back with old state, so each flag and overlay is reset before
        // the block is reused.
        block.GetComponent<WAT_Block>().ID = random;
        block.transform.FindChild("arrows").gameObject.SetActive(false);
        block.transform.FindChild("time").gameObject.SetActive(false);
        block.GetComponent<WAT_Block>().clock = false;
        block.GetComponent<WAT_Block>().arrows = false;
        block.GetComponent<WAT_Block>().drop = false;
        block.GetComponent<WAT_Block>().movingHorizontal = false;
        block.GetComponent<WAT_Block>().movingVertical = false;
        // previousBlock starts as the new block only so that it is assigned; the placement and
        // moving code reads it only when the list already has a last block.
        WAT_Block previousBlock = block.GetComponent<WAT_Block>();

        if(currentBlocks.Count > 0)
        {
            previousBlock = currentBlocks[currentBlocks.Count - 1];
            block.GetComponent<WAT_Block>().currentSeaFish = null;
        }

        // The position is the last block's position plus an offset chosen by both IDs and the
        // side. If the last block moves, the offset is taken from its startPos with one more
        // travel step added; after an arrows block the step is doubled, to match the doubled
        // radius. For example, after a static ID 1 at (0,-300), a right-hand ID 1 goes to
        // (160,-208); after a vertically moving ID 1, it goes to startPos + (320,184).
        if(currentBlocks.Count == 0)
        {
            block.GetComponent<WAT_Block>().currentSeaFish = currentCenterSeafish;
            block.transform.position = new Vector3(0, -300, 0);
            block.GetComponent<SpriteRenderer>().sortingOrder = 0;
        }
        else if(previousBlock.ID == 1)
        {
            if (random == 1)
            {
                int rnd = Random.Range(0, 2);
                if(rnd == 0)
                {
                    if(previousBlock.movingVertical || previousBlock.arrows)
                    {
                        block.transform.position = new Vector3(previousBlock.startPos.x + 160 + 160, previousBlock.startPos.y + 92 + 92, 0);
                    }
                    else if (previousBlock.movingHorizontal)
                    {
                        block.transform.position = new Vector3(previousBlock.startPos.x, previousBlock.startPos.y + 190, 0);
                    }
                    else
                    {
                        block.transform.position = new Vector3(previousBlock.transform.position.x + 160, previousBlock.transform.position.y + 92, 0);
                    }
                    block.GetComponent<WAT_Block>().right = true;
                }
                else
                {
                    if(previousBlock.movingVertical)
                    {
                        block.transform.position = new Vector3(previousBlock.startPos.x, previousBlock.startPos.y + 190, 0);
                    }
                    else if (previousBlock.movingHorizontal || previousBlock.arrows)
                    {
                        block.transform.position = new Vector3(previousBlock.startPos.x - 160 - 160, previousBlock.startPos.y + 92 + 92, 0);
                    }
                    else
                    {
                        block.transform.position = new Vector3(previousBlock.transform.position.x - 160, previousBlock.transform.position.y + 92, 0);
                    }
                    block.GetComponent<WAT_Block>().right = false;
                }
                // The sorting order is set relative to the last block, equal, one higher or two
                // lower, depending on the branch taken.
                block.GetComponent<SpriteRenderer>().sortingOrder = currentBlocks[currentBlocks.Count - 1].GetComponent<SpriteRenderer>().sortingOrder - 2;
            }
            else if (random == 2)
            {
                if (previousBlock.movingVertical)
                {
                    block.transform.position = new Vector3(previousBlock.startPos.x + 104 + 160, previousBlock.startPos.y + 180 + 92, 0);
                }
                else if (previousBlock.movingHorizontal)
                {
                    block.transform.position = new Vector3(previousBlock.startPos.x + 104 - 160, previousBlock.startPos.y + 180 + 92, 0);
                }
                else if (previousBlock.arrows)
                {
                    block.transform.position = new Vector3(previousBlock.startPos.x + 104 + 160 + 52.8f, previousBlock.startPos.y + 180 + 92 + 54.4f, 0);
                }
                else
                {
                    block.transform.position = new Vector3(previousBlock.transform.position.x + 104, previousBlock.transform.position.y + 180, 0);
                }
                block.GetComponent<WAT_Block>().right = true;
                block.GetComponent<SpriteRenderer>().sortingOrder = currentBlocks[currentBlocks.Count - 1].GetComponent<SpriteRenderer>().sortingOrder;
            }
            else if (random == 3)
            {
                if (previousBlock.movingVertical)
                {
                    block.transform.position = new Vector3(previousBlock.startPos.x - 75 + 160, previousBlock.startPos.y + 92 + 186, 0);
                }
                else if (previousBlock.movingHorizontal)
                {
                    block.transform.position = new Vector3(previousBlock.startPos.x - 75 - 160, previousBlock.startPos.y + 184 + 92, 0);
                }
                else if (previousBlock.arrows)
                {
                    block.transform.position = new Vector3(previousBlock.startPos.x - 75 - 160 - 11.75f, previousBlock.startPos.y + 184 + 92 + 18.8f, 0);
                }
                else
                {
                    block.transform.position = new Vector3(previousBlock.transform.position.x - 75, previousBlock.transform.position.y + 184, 0);
                }
                block.GetComponent<WAT_Block>().right = false;
                block.GetComponent<SpriteRenderer>().sortingOrder = currentBlocks[currentBlocks.Count - 1].GetComponent<SpriteRenderer>().sortingOrder;
            }
        }
        else if (previousBlock.ID == 2)
        {
            if (random == 1)
            {
                if (previousBlock.movingVertical)
                {
                    block.transform.position = new Vector3(previousBlock.startPos.x + 59, previousBlock.startPos.y + 152 + 186, 0);
                }
                else if (previousBlock.movingHorizontal)
                {
                    block.transform.position = new Vector3(previousBlock.transform.position.x + 105 - 163, previousBlock.transform.position.y + 128 + 94, 0);
                }
                else if (previousBlock.arrows)
                {
                    block.transform.position = new Vector3(previousBlock.startPos.x + 59 + 5.9f, previousBlock.startPos.y + 102 + 186 + 28.8f, 0);
                }
                else
                {
                    block.transform.position = new Vector3(previousBlock.transform.position.x + 59, previousBlock.transform.position.y + 102, 0);
                }
                block.GetComponent<WAT_Block>().right = true;
                block.GetComponent<SpriteRenderer>().sortingOrder = currentBlocks[currentBlocks.Count - 1].GetComponent<SpriteRenderer>().sortingOrder + 1;
            }
            else if (random == 2)
            {
                // Chooses left or right at random, but mustBeRight2 forces the right-hand branch.
                int rnd = Random.Range(0, 2);
                if(mustBeRight2)
                {
                    rnd = 0;
                }
                if(rnd == 0)
                {
                    if (previousBlock.movingVertical || previousBlock.arrows)
                    {
                        block.transform.position = new Vector3(previousBlock.startPos.x, previousBlock.startPos.y + 186 + 186, 0);
                    }
                    else if (previousBlock.movingHorizontal)
                    {
                        block.transform.position = new Vector3(previousBlock.startPos.x - 163, previousBlock.startPos.y + 186 + 94, 0);
                    }
                    else
                    {
                        block.transform.position = new Vector3(previousBlock.transform.position.x, previousBlock.transform.position.y + 186, 0);
                    }
                    block.GetComponent<WAT_Block>().right = true;
                    block.GetComponent<SpriteRenderer>().sortingOrder = currentBlocks[currentBlocks.Count - 1].GetComponent<SpriteRenderer>().sortingOrder + 1;
                }
                else
                {
                    if (previousBlock.movingVertical)
                    {
                        block.transform.position = new Vector3(previousBlock.startPos.x - 163, previousBlock.startPos.y + 94 + 186, 0);
                    }
                    else if (previousBlock.movingHorizontal)
                    {
                        block.transform.position = new Vector3(previousBlock.startPos.x - 163 - 163, previousBlock.startPos.y + 94 + 94, 0);
                    }
                    else if (previousBlock.arrows)
                    {
                        block.transform.position = new Vector3(previousBlock.startPos.x - 163 - 163, previousBlock.startPos.y + 94 + 94, 0);
                    }
                    else
                    {
                        block.transform.position = new Vector3(previousBlock.transform.position.x - 163, previousBlock.transform.position.y + 94, 0);
                    }
                    block.GetComponent<WAT_Block>().right = false;
                    block.GetComponent<SpriteRenderer>().sortingOrder = currentBlocks[currentBlocks.Count - 1].GetComponent<SpriteRenderer>().sortingOrder - 2;
                    // A left-hand ID 2 rules out ID 3 for the next spawn.
                    canSpawn3 = false;
                }
                mustBeRight2 = false;
            }
            else if (random == 3)
            {
                if (previousBlock.movingVertical)
                {
                    block.transform.position = new Vector3(previousBlock.startPos.x + 192, previousBlock.startPos.y + 29 + 186, 0);
                }
                else if (previousBlock.movingHorizontal)
                {
                    block.transform.position = new Vector3(previousBlock.startPos.x + 147 - 163, previousBlock.startPos.y + 3 + 94, 0);
                }
                else if (previousBlock.arrows)
                {
                    block.transform.position = new Vector3(previousBlock.startPos.x + 192 + 57.6f, previousBlock.startPos.y + 29 + 186 + 64.5f, 0);
                }
                else
                {
                    block.transform.position = new Vector3(previousBlock.transform.position.x + 147, previousBlock.transform.position.y + 3, 0);
                }
                block.GetComponent<WAT_Block>().right = true;
                block.GetComponent<SpriteRenderer>().sortingOrder = currentBlocks[currentBlocks.Count - 1].GetComponent<SpriteRenderer>().sortingOrder + 1;
            }
        }
        else if (previousBlock.ID == 3)
        {
            if (random == 1)
            {
                if (previousBlock.movingVertical || previousBlock.arrows)
                {
                    block.transform.position = new Vector3(previousBlock.startPos.x - 88, previousBlock.startPos.y + 99 + 186 + 50, 0);
                }
                else if (previousBlock.movingHorizontal)
                {
                    block.transform.position = new Vector3(previousBlock.transform.position.x - 133 + 164, previousBlock.transform.position.y + 124 + 95, 0);
                }
                else
                {
                    block.transform.position = new Vector3(previousBlock.transform.position.x - 88, previousBlock.transform.position.y + 99, 0);
                }
                block.GetComponent<WAT_Block>().right = false;
                block.GetComponent<SpriteRenderer>().sortingOrder = currentBlocks[currentBlocks.Count - 1].GetComponent<SpriteRenderer>().sortingOrder + 1;
            }
            else if (random == 2)
            {
                if (previousBlock.movingVertical)
                {
                    block.transform.position = new Vector3(previousBlock.startPos.x + 179, previousBlock.startPos.y - 4 + 186, 0);
                }
                else if (previousBlock.movingHorizontal || previousBlock.arrows)
                {
                    block.transform.position = new Vector3(previousBlock.startPos.x + 179 + 164, previousBlock.startPos.y - 4 + 95, 0);
                }
                else
                {
                    block.transform.position = new Vector3(previousBlock.transform.position.x + 179, previousBlock.transform.position.y - 4, 0);
                }
                block.GetComponent<WAT_Block>().right = true;
                block.GetComponent<SpriteRenderer>().sortingOrder = currentBlocks[currentBlocks.Count - 1].GetComponent<SpriteRenderer>().sortingOrder;
                // Forces the next ID-2-after-ID-2 placement onto the right-hand branch.
                mustBeRight2 = true;
            }
            else if (random == 3)
            {
                int rnd = Random.Range(0, 2);
                // After an arrows ID 3, the first branch is forced.
                if(previousBlock.arrows)
                {
                    rnd = 0;
                }
                if(rnd == 0)
                {
                    if (previousBlock.movingVertical || previousBlock.arrows)
                    {
                        block.transform.position = new Vector3(previousBlock.startPos.x, previousBlock.startPos.y + 186 + 186, 0);
                    }
                    else if (previousBlock.movingHorizontal)
                    {
                        block.transform.position = new Vector3(previousBlock.startPos.x + 164, previousBlock.startPos.y + 186 + 95, 0);
                    }
                    else
                    {
                        block.transform.position = new Vector3(previousBlock.transform.position.x, previousBlock.transform.position.y + 186, 0);
                    }
                    block.GetComponent<WAT_Block>().right = false;
                    block.GetComponent<SpriteRenderer>().sortingOrder = currentBlocks[currentBlocks.Count - 1].GetComponent<SpriteRenderer>().sortingOrder + 1;
                }
                else
                {
                    if (previousBlock.movingVertical)
                    {
                        block.transform.position = new Vector3(previousBlock.startPos.x + 164, previousBlock.startPos.y + 95 + 186, 0);
                    }
                    else if (previousBlock.movingHorizontal || previousBlock.arrows)
                    {
                        block.transform.position = new Vector3(previousBlock.startPos.x + 164 + 164, previousBlock.startPos.y + 95 + 95, 0);
                    }
                    else
                    {
                        block.transform.position = new Vector3(previousBlock.transform.position.x + 164, previousBlock.transform.position.y + 95, 0);
                    }
                    block.GetComponent<WAT_Block>().right = true;
                    block.GetComponent<SpriteRenderer>().sortingOrder = currentBlocks[currentBlocks.Count - 1].GetComponent<SpriteRenderer>().sortingOrder - 2;
                }
                
            }
        }

        // startPos records the resting position before any moving adjustments; moving blocks
        // travel between it and targetPos.
        block.GetComponent<WAT_Block>().startPos = block.transform.position;

        if (currentBlocks.Count > 0)
        {
            //spawn moving
            if (spawnMoving)
            {
                int rndMove = Random.Range(0, 2);

                if (rndMove == 1)
                {
                    block.GetComponent<WAT_Block>().movingHorizontal = true;
                    if (random == 1)
                    {
                        if(previousBlock.ID != 1)
                        {
                            // An ID 1 that follows a different ID is lifted 50 units in both
                            // startPos and its live position, so the two stay equal.
                            block.GetComponent<WAT_Block>().startPos = block.GetComponent<WAT_Block>().startPos + new Vector3(0, 50, 0);
                            block.transform.position = block.transform.position + new Vector3(0, 50, 0);
                        }
                        block.GetComponent<WAT_Block>().targetPos = new Vector3(block.GetComponent<WAT_Block>().startPos.x - 160, block.GetComponent<WAT_Block>().startPos.y + 92, 0);
                    }
                    else if (random == 2)
                    {
                        // A horizontal ID 2 slides up-left and rules out ID 3 next; after an ID 3
                        // it becomes a vertical mover instead.
                        if(previousBlock.ID != 3)
                        {
                            block.GetComponent<WAT_Block>().targetPos = new Vector3(block.transform.position.x - 163, block.transform.position.y + 94, 0);
                            canSpawn3 = false;
                        }
                        else
                        {
                            block.GetComponent<WAT_Block>().movingHorizontal = false;
                            block.GetComponent<WAT_Block>().movingVertical = true;
                            block.GetComponent<WAT_Block>().targetPos = new Vector3(block.transform.position.x, block.transform.position.y + 186, 0);
                        }

                    }
                    else
                    {
                        // An ID 3 that follows an ID 2 is shifted by (45,26) and drawn three
                        // sorting orders lower.
                        if(previousBlock.ID == 2)
                        {
                            block.GetComponent<WAT_Block>().startPos = block.GetComponent<WAT_Block>().startPos + new Vector3(45, 26, 0);
                            block.transform.position = block.transform.position + new Vector3(45, 26, 0);
                            SpriteRenderer sr = block.GetComponent<SpriteRenderer>();
                            sr.sortingOrder = sr.sortingOrder - 3;
                        }
                        block.GetComponent<WAT_Block>().targetPos = new Vector3(block.GetComponent<WAT_Block>().startPos.x + 164, block.GetComponent<WAT_Block>().startPos.y + 95, 0);
                    }
                }
                else
                {
                    block.GetComponent<WAT_Block>().movingVertical = true;
                    if (random == 1)
                    {
                        if(previousBlock.ID != 1)
                        {
                            block.GetComponent<WAT_Block>().startPos = block.GetComponent<WAT_Block>().startPos + new Vector3(0, 50, 0);
                            block.transform.position = block.transform.position + new Vector3(0, 50, 0);
                        }
                        block.GetComponent<WAT_Block>().targetPos = new Vector3(block.GetComponent<WAT_Block>().startPos.x + 160, block.GetComponent<WAT_Block>().startPos.y + 92, 0);
                    }
                    else if (random == 2)
                    {
                        block.GetComponent<WAT_Block>().targetPos = new Vector3(block.transform.position.x, block.transform.position.y + 186, 0);
                    }
                    else
                    {
                        if(previousBlock.ID == 2)
                        {
                            block.GetComponent<WAT_Block>().startPos = block.GetComponent<WAT_Block>().startPos + new Vector3(45, 26, 0);
                            block.transform.position = block.transform.position + new Vector3(45, 26, 0);
                            SpriteRenderer sr = block.GetComponent<SpriteRenderer>();
                            sr.sortingOrder = sr.sortingOrder - 3;
                        }
                        block.GetComponent<WAT_Block>().targetPos = new Vector3(block.transform.position.x, block.transform.position.y + 186, 0);
                    }
                }
                // movingToTarget starts true; MoveBlocks reads it to choose which end to tween to.
                block.GetComponent<WAT_Block>().movingToTarget = true;
                spawnMoving = false;
            }

            //rows time arrows
            bool timeForSure = false;
            // Only a static block can win the clock roll; a win gives it a clock and makes the
            // next block a mover. The odds rise with stars, from 1 in 200 below 0.5 to 1 in 3 at 3
            // or more.
            if (!spawnMoving && !block.GetComponent<WAT_Block>().movingVertical && !block.GetComponent<WAT_Block>().movingHorizontal)
            {
                int timeRnd = 0;
                if(stars < .5f)
                {
                    timeRnd = Random.Range(0, 200);
                }
                else if (stars < 1f)
                {
                    timeRnd = Random.Range(0, 25);
                }
                else if (stars < 1.5f)
                {
                    timeRnd = Random.Range(0, 20);
                }
                else if (stars < 2f)
                {
                    timeRnd = Random.Range(0, 15);
                }
                else if (stars < 2.5f)
                {
                    timeRnd = Random.Range(0, 10);
                }
                else if (stars < 3f)
                {
                    timeRnd = Random.Range(0, 5);
                }
                else
                {
                    timeRnd = Random.Range(0, 3);
                }
                if (timeRnd == 0)
                {
                    spawnMoving = true;
                    timeForSure = true;
                }
            }

            // The arrows roll has odds from 1 in 50 below 0.5 stars up to 1 in 3 at 3 or more.
            int rnd = 0;
            if (stars < .5f)
            {
                rnd = Random.Range(0, 50);
            }
            else if (stars < 1f)
            {
                rnd = Random.Range(0, 30);
            }
            else if (stars < 1.5f)
            {
                rnd = Random.Range(0, 20);
            }
            else if (stars < 2f)
            {
                rnd = Random.Range(0, 15);
            }
            else if (stars < 2.5f)
            {
                rnd = Random.Range(0, 10);
            }
            else if (stars < 3f)
            {
                rnd = Random.Range(0, 5);
            }
            else
            {
                rnd = Random.Range(0, 3);
            }
            // Moving blocks get no arrows, since rnd is forced to 100 and cannot be 0, and they
            // get a clock half the time.
            if(block.GetComponent<WAT_Block>().movingHorizontal || block.GetComponent<WAT_Block>().movingVertical)
            {
                rnd = 100;
                int timeRnd = Random.Range(0, 2);
                if(timeRnd == 0)
                {
                    timeForSure = true;
                }
            }
            // A clock takes priority over arrows when both rolls succeed.
            if(timeForSure)
            {
                block.transform.FindChild("time").gameObject.SetActive(true);
                block.transform.FindChild("time").GetComponent<SpriteRenderer>().sortingOrder = block.GetComponent<SpriteRenderer>().sortingOrder + 1;
                block.GetComponent<WAT_Block>().clock = true;
            }
            else if (rnd == 0)
            {
                block.transform.FindChild("arrows").gameObject.SetActive(true);
                block.transform.FindChild("arrows").GetComponent<SpriteRenderer>().sortingOrder = block.GetComponent<SpriteRenderer>().sortingOrder + 1;
                block.GetComponent<WAT_Block>().arrows = true;
                // An arrows ID 2 rules out ID 3 for the next spawn.
                if(random == 2)
                {
                    canSpawn3 = false;
                }
            }
        }

        // Overlay orders are set again, two above the base order, replacing the +1 set above; this
        // also applies to the first block.
        block.transform.parent = blocksParent;
        block.transform.FindChild("time").GetComponent<SpriteRenderer>().sortingOrder = block.GetComponent<SpriteRenderer>().sortingOrder + 2;
        block.transform.FindChild("arrows").GetComponent<SpriteRenderer>().sortingOrder = block.GetComponent<SpriteRenderer>().sortingOrder + 2;

        currentBlocks.Add(block.GetComponent<WAT_Block>());
    }

    /// <summary>
    /// Slides the whole chain so nextBlock ends at (0,-300), and bursts bubbles from the first
    /// block at an angle taken from the direction from nextBlock to (0,-300), plus 90 degrees.
    /// targetOffset is how far nextBlock sits from (0,-300); every startPos, and targetPos for
    /// movers, is shifted by it and tweened over 0.5 s. For example, nextBlock at (160,-208) gives
    /// an offset of (160,92) and a bubble angle of atan2(-92,-160) in degrees plus 90, about -60.
    /// </summary>
    private void MoveBlocks(WAT_Block nextBlock)
    {
        blocksSound.Play();
        Vector3 targetOffset = nextBlock.transform.position - new Vector3(0, -300, 0);
        float xOffset = -nextBlock.transform.position.x;
        float yOffset = -300 - nextBlock.transform.position.y;
        bubbles.transform.position = currentBlocks[0].transform.position;
        bubbles.transform.localEulerAngles = new Vector3(0, 0, Mathf.Atan2(yOffset, xOffset) * 180 / Mathf.PI + 90);
        bubbles.Emit(150);
        foreach (WAT_Block block in currentBlocks)
        {
            block.startPos = new Vector3(block.startPos.x - targetOffset.x, block.startPos.y - targetOffset.y, 0);
            // Movers tween to the shifted end they were heading for, so they keep travelling
            // between their ends; static blocks simply shift by the offset.
            if(block.movingHorizontal || block.movingVertical)
            {
                block.targetPos = new Vector3(block.targetPos.x - targetOffset.x, block.targetPos.y - targetOffset.y, 0);
                if (block.movingToTarget)
                {
                    block.transform.DOMove(block.targetPos, .5f);
                }
                else
                {
                    block.transform.DOMove(block.startPos, .5f);
                }
            }
            else
            {
                block.transform.DOMove(new Vector3(block.transform.position.x - targetOffset.x, block.transform.position.y - targetOffset.y, 0), .5f);
            }
        }
    }
}
