/*
 * Turns mouse presses and drags over a grid of CON_Tile objects into coloured paths that join two
 * tiles holding the same animal, and records each finished pair in the CON_GameController flags.
 * Update calls Down to start a path on the pressed animal, then Drag to extend, shorten, finish or
 * drop it. LateUpdate then calls FixVisited to colour the listed tiles, shape middle tiles through
 * FixRotation and detect arrival at an animal tile. The fields canMove, firstAnimal,
 * firstAnimalTile, currentTile, currentColor and visitedTiles hold the path in progress and are
 * reset together when a path completes or is dropped, with Color.white and "none" written back to
 * tiles that are cleared.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Only one path is edited at a time, and Update and LateUpdate touch the board only while
/// IslandsManager.Instance.currentGameObject reports isRunning.
/// </summary>
public class CON_Input : MonoBehaviour {
    /// <summary>
    /// Gates Drag. It is set true only when a press in Down lands on an animal tile, and set false
    /// when a path completes, is rejected as too short, or the press starts on anything else.
    /// </summary>
    public bool canMove;
    /// <summary>
    /// Tile where the current path began. Drag never treats it as the path's end, and never
    /// backtracks onto it while more than two tiles are listed.
    /// </summary>
    public CON_Tile firstAnimalTile;
    /// <summary>
    /// Tile the pointer was last accepted on, and the point Drag measures each new step from. It
    /// can differ from the last entry of visitedTiles when a hit was accepted but not appended.
    /// </summary>
    public CON_Tile currentTile;
    /// <summary>
    /// Supplies the board array indexed [x, y], the per-animal connected flags and colours, and the
    /// audio sources and clips played here.
    /// </summary>
    public CON_GameController game;
    /// <summary>
    /// particles1 is moved to the start tile on press and particles2 to the end tile on completion;
    /// both emit 500 particles when a pair connects.
    /// </summary>
    public ParticleSystem particles1, particles2;
    /// <summary>
    /// Straight segment sprites. CheckVisited and FixRotation also compare tiles' current sprites
    /// against them to tell whether a tile already runs along x or along y.
    /// </summary>
    public Sprite horizontalLine, verticalLine;
    /// <summary>
    /// crossedLine is the corner sprite, and its z rotation (0, 90, 180 or 270) selects which two
    /// sides it joins. circleLine marks a path end on an animal tile.
    /// </summary>
    public Sprite crossedLine, circleLine;
    /// <summary>
    /// Ordered path: index 0 is the pressed animal tile and the last entry is the newest step. It
    /// is emptied every frame in which the button is up or canMove is false, and after each
    /// completion or abort.
    /// </summary>
    public List<CON_Tile> visitedTiles;

    /// <summary>
    /// True from the press until Drag first accepts a step onto another tile. The completion branch
    /// in Drag requires it to be false.
    /// </summary>
    private bool touchingFirstAnimal;

    /// <summary>
    /// currentObject of the pressed tile, compared against the six animal names. "none" means no
    /// path is in progress, which also keeps the release branch of Drag from erasing anything.
    /// </summary>
    public string firstAnimal = "none";
    /// <summary>
    /// Colour of the path being drawn. It is copied from the pressed tile and stamped onto every
    /// tile the path claims; white is the idle value.
    /// </summary>
    public Color currentColor = Color.white;
    private string enterSide = "none";

    /// <summary>
    /// Replaces whatever list the field held, so each run starts with an empty path.
    /// </summary>
    private void Start() {
        visitedTiles = new List<CON_Tile>();
    }

    /// <summary>
    /// Down runs before Drag, so a press both sets up the path and gets its first Drag pass in the
    /// same frame.
    /// </summary>
    private void Update() {
        // The first click before the game has started calls StartGame. Whether the same click also
        // reaches Down depends on isRunning once StartGame returns.
        if (!IslandsManager.Instance.currentGameObject.isGameStarted && Input.GetMouseButtonDown(0)) {
            IslandsManager.Instance.currentGameObject.StartGame();
        }
        if (IslandsManager.Instance.currentGameObject.isRunning) {
            Down();
            Drag();
        }
    }

    /// <summary>
    /// Runs after every Update of the frame, so FixVisited styles the list as Down and Drag left
    /// it, including a tile appended this frame.
    /// </summary>
    private void LateUpdate() {
        if (IslandsManager.Instance.currentGameObject.isRunning) {
            FixVisited();
        }
    }

    /// <summary>
    /// Starts a path when the button goes down over an animal tile. Pressing an animal whose pair
    /// is already connected first erases that pair's path and clears its flag, so the pair can be
    /// redrawn. Pressing anything that is not an animal undoes the tentative list entry and leaves
    /// dragging disabled.
    /// </summary>
    private void Down() {
        if (Input.GetMouseButtonDown(0)) {
            // A zero-length 2D raycast acts as a point query: it returns the collider under the
            // pointer's world position, or no collider over empty space. Each collider hit here is
            // expected to carry a CON_Tile.
            RaycastHit2D hit = Physics2D.Raycast(Camera.main.ScreenToWorldPoint(Input.mousePosition), Vector2.zero);
            if (hit.collider != null) {
                firstAnimal = hit.collider.GetComponent<CON_Tile>().currentObject;
                firstAnimalTile = hit.collider.GetComponent<CON_Tile>();
                currentTile = hit.collider.GetComponent<CON_Tile>();
                // The tile is listed before it is known to be an animal; the else branch below
                // empties the list again if it is not.
                visitedTiles.Add(currentTile);
                particles1.transform.position = currentTile.transform.position;
                // True only when the pressed animal's pair is already joined, so the old path must
                // be removed before a new one is drawn.
                if ((firstAnimal == "crab" && game.crabConnected) || (firstAnimal == "fish" && game.fishConnected) || (firstAnimal == "octopus" && game.octopusConnected)
                    || (firstAnimal == "snail" && game.snailConnected) || (firstAnimal == "toad" && game.toadConnected) || (firstAnimal == "turtle" && game.turtleConnected)) {
                    // Read before the erase loop, because that loop finds the old path by this
                    // colour.
                    currentColor = hit.collider.GetComponent<CON_Tile>().currentColor;
                    // Erases by colour. Every tile sharing the pressed tile's colour loses its
                    // rings, and each such tile apart from the pressed one loses its line sprite.
                    // Tiles marked "line" go back to white and "none", while animal tiles keep
                    // their object and colour so they can be pressed again.
                    foreach (CON_Tile tile in game.board) {
                        if (tile.currentColor == currentColor) {
                            if (tile != currentTile) {
                                tile.line.GetComponent<SpriteRenderer>().sprite = null;
                                tile.line.SetActive(false);
                            }
                            tile.transform.FindChild("up_ring").gameObject.SetActive(false);
                            tile.transform.FindChild("down_ring").gameObject.SetActive(false);
                            if (tile.currentObject == "line") {
                                tile.currentColor = Color.white;
                                tile.currentObject = "none";
                            }
                        }
                    }
                    // Clearing the flag marks the pair as unsolved again. If the button is
                    // released before the pair is reconnected, the release branch in Drag erases
                    // this colour.
                    if (firstAnimal == "crab") {
                        game.crabConnected = false;
                    }
                    else if (firstAnimal == "fish") {
                        game.fishConnected = false;
                    }
                    else if (firstAnimal == "octopus") {
                        game.octopusConnected = false;
                    }
                    else if (firstAnimal == "snail") {
                        game.snailConnected = false;
                    }
                    else if (firstAnimal == "toad") {
                        game.toadConnected = false;
                    }
                    else if (firstAnimal == "turtle") {
                        game.turtleConnected = false;
                    }
                    canMove = true;
                }
                // Accepts any object name other than "none" and "line" as a start, not only the
                // six listed above.
                if (firstAnimal != "none" && firstAnimal != "line") {
                    game.gameSound.clip = game.startClip;
                    game.gameSound.Play();
                    canMove = true;
                    currentColor = hit.collider.GetComponent<CON_Tile>().currentColor;
                    particles1.startColor = currentColor;
                    touchingFirstAnimal = true;
                    currentTile.transform.FindChild("up_ring").gameObject.SetActive(false);
                    currentTile.transform.FindChild("down_ring").gameObject.SetActive(false);
                    // The start tile shows circleLine unrotated in the path colour. Its rings stay
                    // hidden until ShowEndLine adds one once a second tile is listed.
                    currentTile.line.transform.localEulerAngles = Vector3.zero;
                    currentTile.line.GetComponent<SpriteRenderer>().sprite = circleLine;
                    currentTile.line.GetComponent<SpriteRenderer>().color = currentColor;
                    currentTile.line.SetActive(true);
                }
                else {
                    // Not an animal: drop the entry added above and leave canMove false, so Drag
                    // runs only its release branch until the next press.
                    currentTile = null;
                    firstAnimal = "none";
                    firstAnimalTile = null;
                    canMove = false;
                    visitedTiles.Clear();
                }
            }
        }
    }

    /// <summary>
    /// Runs every frame of the game. While the button is held after a valid press, an acceptable
    /// neighbouring tile extends or shortens the path. Resting on the current tile, or pointing at
    /// a blocked one, restyles the current tile or finishes the path on the matching animal. On
    /// release, or whenever canMove is false, an unfinished path is abandoned and visitedTiles is
    /// emptied.
    /// </summary>
    private void Drag() {
        if (Input.GetMouseButton(0) && canMove) {
            // Same point query as Down; when the pointer is over no collider, nothing changes this
            // frame.
            RaycastHit2D hit = Physics2D.Raycast(Camera.main.ScreenToWorldPoint(Input.mousePosition), Vector2.zero);
            if (hit.collider != null) {
                // A tile is acceptable when it is not currentTile and is empty, holds the same
                // animal as the start, or is already a line in this path's colour, which lets the
                // pointer move back along its own path. Lines of other colours and other animals
                // fall to the else branch below.
                if (currentTile != hit.collider.GetComponent<CON_Tile>() && (hit.collider.GetComponent<CON_Tile>().currentObject == "none" || hit.collider.GetComponent<CON_Tile>().currentObject == firstAnimal || (hit.collider.GetComponent<CON_Tile>().currentObject == "line" && hit.collider.GetComponent<CON_Tile>().currentColor == currentColor))) {
                    // direction runs from the hit tile to currentTile in world units. A step
                    // counts only when one component is exactly zero and the other lies within
                    // ±185. Example: currentTile at (0, 0) and hit at (0, -180) gives (0, 180),
                    // which is accepted; hit at (180, 180) gives two non-zero components, so
                    // diagonal moves never register.
                    Vector2 direction = currentTile.transform.position - hit.collider.transform.position;
                    if ((direction.x == 0 && (direction.y >= -185 && direction.y <= 185)) || (direction.y == 0 && (direction.x >= -185 && direction.x <= 185))) {
                        // Turning out of a straight tile: if the last listed tile shows a straight
                        // sprite and the new step leaves it on the other axis, that tile becomes a
                        // corner. The test is skipped when the hit is the last tile itself or the
                        // start tile.
                        if (visitedTiles.Count > 1 && visitedTiles[visitedTiles.Count - 1] != hit.collider.GetComponent<CON_Tile>() && hit.collider.GetComponent<CON_Tile>() != firstAnimalTile) {
                            if (visitedTiles[visitedTiles.Count - 1].line.GetComponent<SpriteRenderer>().sprite == horizontalLine) {
                                // newviewDir is the step about to be taken and newviewDir2 the
                                // step that entered the last tile. Example: entering along +x
                                // (newviewDir2.x > 0) and leaving along +y (newviewDir.y > 0)
                                // selects rotation 90.
                                Vector3 newviewDir = hit.collider.transform.position - visitedTiles[visitedTiles.Count - 1].transform.position;
                                Vector3 newviewDir2 = visitedTiles[visitedTiles.Count - 1].transform.position - visitedTiles[visitedTiles.Count - 2].transform.position;
                                if (newviewDir.x == 0) {
                                    visitedTiles[visitedTiles.Count - 1].transform.FindChild("up_ring").gameObject.SetActive(false);
                                    visitedTiles[visitedTiles.Count - 1].transform.FindChild("down_ring").gameObject.SetActive(false);
                                    visitedTiles[visitedTiles.Count - 1].line.GetComponent<SpriteRenderer>().sprite = crossedLine;
                                    if (newviewDir.y > 0) {
                                        if (newviewDir2.x > 0) {
                                            visitedTiles[visitedTiles.Count - 1].line.transform.localEulerAngles = new Vector3(0, 0, 90);
                                        }
                                        else {
                                            visitedTiles[visitedTiles.Count - 1].line.transform.localEulerAngles = new Vector3(0, 0, 0);
                                        }
                                    }
                                    else {
                                        if (newviewDir2.x > 0) {
                                            visitedTiles[visitedTiles.Count - 1].line.transform.localEulerAngles = new Vector3(0, 0, 180);
                                        }
                                        else {
                                            visitedTiles[visitedTiles.Count - 1].line.transform.localEulerAngles = new Vector3(0, 0, 270);
                                        }
                                    }
                                }
                            }
                            else if (visitedTiles[visitedTiles.Count - 1].line.GetComponent<SpriteRenderer>().sprite == verticalLine) {
                                Vector3 newviewDir = hit.collider.transform.position - visitedTiles[visitedTiles.Count - 1].transform.position;
                                Vector3 newviewDir2 = visitedTiles[visitedTiles.Count - 1].transform.position - visitedTiles[visitedTiles.Count - 2].transform.position;
                                if (newviewDir.y == 0) {
                                    visitedTiles[visitedTiles.Count - 1].transform.FindChild("up_ring").gameObject.SetActive(false);
                                    visitedTiles[visitedTiles.Count - 1].transform.FindChild("down_ring").gameObject.SetActive(false);
                                    visitedTiles[visitedTiles.Count - 1].line.GetComponent<SpriteRenderer>().sprite = crossedLine;
                                    if (newviewDir.x > 0) {
                                        if (newviewDir2.y > 0) {
                                            visitedTiles[visitedTiles.Count - 1].line.transform.localEulerAngles = new Vector3(0, 0, 270);
                                        }
                                        else {
                                            visitedTiles[visitedTiles.Count - 1].line.transform.localEulerAngles = new Vector3(0, 0, 0);
                                        }
                                    }
                                    else {
                                        if (newviewDir2.y > 0) {
                                            visitedTiles[visitedTiles.Count - 1].line.transform.localEulerAngles = new Vector3(0, 0, 180);
                                        }
                                        else {
                                            visitedTiles[visitedTiles.Count - 1].line.transform.localEulerAngles = new Vector3(0, 0, 90);
                                        }
                                    }
                                }
                            }
                        }
                        // From here on the hit tile becomes currentTile and takes the path colour,
                        // even if it is not appended below.
                        touchingFirstAnimal = false;
                        currentTile = hit.collider.GetComponent<CON_Tile>();
                        currentTile.currentColor = currentColor;
                        // Appends only an unlisted tile one board step from the last entry, in the
                        // same row or column (the other coordinate equal and the difference under
                        // 2). The test uses the tiles' x and y indices rather than world
                        // positions.
                        if (!visitedTiles.Contains(currentTile) && ((visitedTiles[visitedTiles.Count - 1].y == currentTile.y && Mathf.Abs((visitedTiles[visitedTiles.Count - 1].x - currentTile.x)) < 2) || (visitedTiles[visitedTiles.Count - 1].x == currentTile.x && Mathf.Abs(visitedTiles[visitedTiles.Count - 1].y - currentTile.y) < 2))) {
                            visitedTiles.Add(currentTile);
                        }
                        else if (visitedTiles.Contains(currentTile) && currentTile != visitedTiles[visitedTiles.Count - 1] && ((visitedTiles.Count > 2 && currentTile != firstAnimalTile) || visitedTiles.Count == 2)) {
                            visitedTiles[visitedTiles.Count - 1].currentColor = Color.white;
                            visitedTiles[visitedTiles.Count - 1].currentObject = "none";
                            visitedTiles[visitedTiles.Count - 1].line.GetComponent<SpriteRenderer>().sprite = null;
                            visitedTiles[visitedTiles.Count - 1].line.SetActive(false);
                            if (visitedTiles.Count == 2) {
                                if (visitedTiles[0].transform.FindChild("up_ring").gameObject.activeSelf) {
                                    visitedTiles[0].transform.FindChild("up_ring").gameObject.SetActive(false);
                                }
                                if (visitedTiles[0].transform.FindChild("down_ring").gameObject.activeSelf) {
                                    visitedTiles[0].transform.FindChild("down_ring").gameObject.SetActive(false);
                                }
                            }
                            visitedTiles.RemoveAt(visitedTiles.Count - 1);
                        }
                        // CheckVisited compares the last two entries, so it needs at least two.
                        if (visitedTiles.Count > 1) {
                            CheckVisited();
                        }
                        // With exactly two entries, the start tile gets its up or down ring toward
                        // the first step.
                        if(visitedTiles.Count == 2) {
                            ShowEndLine(visitedTiles, true);
                        }
                    }
                }
                else {
                    // The pointer is on currentTile or on a blocked tile. Nothing happens until
                    // the path has at least one step beyond the start.
                    if (visitedTiles.Count > 1) {
                        // Restyles currentTile as a straight segment by comparing the hit tile
                        // with the entry before the last: a zero y difference gives
                        // horizontalLine, a zero x difference gives verticalLine. When the pointer
                        // rests on currentTile and it is the last entry, this is the step that
                        // reached it. This is where the newest tile gets its sprite, because
                        // FixRotation shapes only tiles with a neighbour on both sides.
                        if (visitedTiles.Contains(currentTile) && (currentTile.currentObject == "none" || currentTile.currentObject == "line")) {
                            Vector3 newDirection = hit.collider.transform.position - visitedTiles[visitedTiles.Count - 2].transform.position;
                            if (newDirection.y == 0) {
                                currentTile.currentObject = "line";
                                currentTile.line.transform.localEulerAngles = Vector3.zero;
                                currentTile.transform.FindChild("up_ring").gameObject.SetActive(false);
                                currentTile.transform.FindChild("down_ring").gameObject.SetActive(false);
                                currentTile.line.GetComponent<SpriteRenderer>().sprite = horizontalLine;
                                currentTile.line.GetComponent<SpriteRenderer>().color = currentColor;
                                currentTile.line.SetActive(true);
                            }
                            else if (newDirection.x == 0) {
                                currentTile.currentObject = "line";
                                currentTile.line.transform.localEulerAngles = Vector3.zero;
                                currentTile.transform.FindChild("up_ring").gameObject.SetActive(false);
                                currentTile.transform.FindChild("down_ring").gameObject.SetActive(false);
                                currentTile.line.GetComponent<SpriteRenderer>().sprite = verticalLine;
                                currentTile.line.GetComponent<SpriteRenderer>().color = currentColor;
                                currentTile.line.SetActive(true);
                            }
                        }
                        else if (currentTile.currentObject == firstAnimal && !touchingFirstAnimal && currentTile != firstAnimalTile) {
                            // More than two entries means at least one path tile lies between the
                            // two animals. FixVisited carries out matching completion steps from
                            // LateUpdate when a newly listed entry holds an animal.
                            if (visitedTiles.Count > 2) {
                                if (firstAnimal == "crab") {
                                    game.crabConnected = true;
                                }
                                else if (firstAnimal == "fish") {
                                    game.fishConnected = true;
                                }
                                else if (firstAnimal == "octopus") {
                                    game.octopusConnected = true;
                                }
                                else if (firstAnimal == "snail") {
                                    game.snailConnected = true;
                                }
                                else if (firstAnimal == "toad") {
                                    game.toadConnected = true;
                                }
                                else if (firstAnimal == "turtle") {
                                    game.turtleConnected = true;
                                }
                                // Completion: set the pair's flag, play the connect clip, burst
                                // both particle systems, mark the end tile with circleLine, then
                                // reset the path state. ShowEndLine must run before
                                // visitedTiles.Clear because it reads the last two entries to
                                // place the end ring.
                                game.winSound.clip = game.connectClip;
                                game.winSound.Play();
                                particles2.transform.position = currentTile.transform.position;
                                particles2.startColor = currentColor;
                                particles1.Emit(500);
                                particles2.Emit(500);
                                currentTile.line.transform.localEulerAngles = Vector3.zero;
                                currentTile.line.GetComponent<SpriteRenderer>().sprite = circleLine;
                                currentTile.line.GetComponent<SpriteRenderer>().color = currentColor;
                                currentTile.line.SetActive(true);
                                currentTile.transform.FindChild("up_ring").gameObject.SetActive(false);
                                currentTile.transform.FindChild("down_ring").gameObject.SetActive(false);
                                // With canMove false, the following Drag frames take the release
                                // branch, which finds firstAnimal "none" and only empties the
                                // list.
                                canMove = false;
                                currentTile = null;
                                firstAnimalTile = null;
                                firstAnimal = "none";
                                currentColor = Color.white;
                                ShowEndLine(visitedTiles, false);
                                visitedTiles.Clear();
                            }
                            else {
                                // Two adjacent matching animals with no tile between them are not
                                // accepted. Every lit tile of this colour is cleared, line tiles
                                // return to white and "none", and the path state is reset without
                                // any sound.
                                foreach (CON_Tile tile in game.board) {
                                    if (tile.line.activeSelf && tile.currentColor == currentColor) {
                                        if (tile.currentObject == "line") {
                                            tile.currentColor = Color.white;
                                            tile.currentObject = "none";
                                        }
                                        tile.line.SetActive(false);
                                        tile.transform.FindChild("up_ring").gameObject.SetActive(false);
                                        tile.transform.FindChild("down_ring").gameObject.SetActive(false);
                                    }
                                }
                                canMove = false;
                                currentTile = null;
                                firstAnimalTile = null;
                                firstAnimal = "none";
                                currentColor = Color.white;
                                visitedTiles.Clear();
                            }
                        }
                    }
                }
            }
        }
        else {
            // Button released or dragging disabled. If an unfinished path is still named in
            // firstAnimal, play the interrupt clip and erase every tile in that animal's colour
            // from game, resetting line tiles and hiding lines and rings on all of them. After a
            // completed path firstAnimal is already "none", so only the list is emptied.
            if (firstAnimal == "crab" && !game.crabConnected) {
                game.gameSound.clip = game.interruptClip;
                game.gameSound.Play();
                firstAnimal = "none";
                foreach (CON_Tile tile in game.board) {
                    if (tile.currentColor == game.crabColor) {
                        if (tile.currentObject == "line") {
                            tile.currentColor = Color.white;
                            tile.currentObject = "none";
                        }
                        tile.line.SetActive(false);
                        tile.transform.FindChild("up_ring").gameObject.SetActive(false);
                        tile.transform.FindChild("down_ring").gameObject.SetActive(false);
                    }
                }
            }
            else if (firstAnimal == "fish" && !game.fishConnected) {
                game.gameSound.clip = game.interruptClip;
                game.gameSound.Play();
                firstAnimal = "none";
                foreach (CON_Tile tile in game.board) {
                    if (tile.currentColor == game.fishColor) {
                        if (tile.currentObject == "line") {
                            tile.currentColor = Color.white;
                            tile.currentObject = "none";
                        }
                        tile.line.SetActive(false);
                        tile.transform.FindChild("up_ring").gameObject.SetActive(false);
                        tile.transform.FindChild("down_ring").gameObject.SetActive(false);
                    }
                }
            }
            else if (firstAnimal == "octopus" && !game.octopusConnected) {
                game.gameSound.clip = game.interruptClip;
                game.gameSound.Play();
                firstAnimal = "none";
                foreach (CON_Tile tile in game.board) {
                    if (tile.currentColor == game.octopusColor) {
                        if (tile.currentObject == "line") {
                            tile.currentColor = Color.white;
                            tile.currentObject = "none";
                        }
                        tile.line.SetActive(false);
                        tile.transform.FindChild("up_ring").gameObject.SetActive(false);
                        tile.transform.FindChild("down_ring").gameObject.SetActive(false);
                    }
                }
            }
            else if (firstAnimal == "snail" && !game.snailConnected) {
                game.gameSound.clip = game.interruptClip;
                game.gameSound.Play();
                firstAnimal = "none";
                foreach (CON_Tile tile in game.board) {
                    if (tile.currentColor == game.snailColor) {
                        if (tile.currentObject == "line") {
                            tile.currentColor = Color.white;
                            tile.currentObject = "none";
                        }
                        tile.line.SetActive(false);
                        tile.transform.FindChild("up_ring").gameObject.SetActive(false);
                        tile.transform.FindChild("down_ring").gameObject.SetActive(false);
                    }
                }
            }
            else if (firstAnimal == "toad" && !game.toadConnected) {
                game.gameSound.clip = game.interruptClip;
                game.gameSound.Play();
                firstAnimal = "none";
                foreach (CON_Tile tile in game.board) {
                    if (tile.currentColor == game.toadColor) {
                        if (tile.currentObject == "line") {
                            tile.currentColor = Color.white;
                            tile.currentObject = "none";
                        }
                        tile.line.SetActive(false);
                        tile.transform.FindChild("up_ring").gameObject.SetActive(false);
                        tile.transform.FindChild("down_ring").gameObject.SetActive(false);
                    }
                }
            }
            else if (firstAnimal == "turtle" && !game.turtleConnected) {
                game.gameSound.clip = game.interruptClip;
                game.gameSound.Play();
                firstAnimal = "none";
                foreach (CON_Tile tile in game.board) {
                    if (tile.currentColor == game.turtleColor) {
                        if (tile.currentObject == "line") {
                            tile.currentColor = Color.white;
                            tile.currentObject = "none";
                        }
                        tile.line.SetActive(false);
                        tile.transform.FindChild("up_ring").gameObject.SetActive(false);
                        tile.transform.FindChild("down_ring").gameObject.SetActive(false);
                    }
                }
            }
            // Runs every frame the button is up or canMove is false, so each press begins with an
            // empty list apart from the tile Down adds.
            visitedTiles.Clear();
        }
    }

    /// <summary>
    /// Shows a ring on one end of the path, using board y only. With start true it marks tiles[0]
    /// against tiles[1]; otherwise it marks the last tile against the one before it. In both cases
    /// up_ring appears when that neighbour has the greater y and down_ring when it has the smaller.
    /// A neighbour in the same row shows nothing. The ring takes tiles[0].currentColor, and the
    /// list needs at least two entries.
    /// </summary>
    private void ShowEndLine(List<CON_Tile> tiles, bool start) {
        if (start) {
			if (tiles[1].y > tiles[0].y) {
				tiles[0].transform.FindChild("up_ring").gameObject.SetActive(true);
				tiles[0].transform.FindChild("up_ring").GetComponent<SpriteRenderer>().color = tiles[0].currentColor;
			}
			else if (tiles[1].y < tiles[0].y) {
				tiles[0].transform.FindChild("down_ring").gameObject.SetActive(true);
				tiles[0].transform.FindChild("down_ring").GetComponent<SpriteRenderer>().color = tiles[0].currentColor;
			}
		}
		else {
			if (tiles[tiles.Count - 2].y > tiles[tiles.Count - 1].y) {
				tiles[tiles.Count - 1].transform.FindChild("up_ring").gameObject.SetActive(true);
				tiles[tiles.Count - 1].transform.FindChild("up_ring").GetComponent<SpriteRenderer>().color = tiles[0].currentColor;
			}
			else if (tiles[tiles.Count - 2].y < tiles[tiles.Count - 1].y) {
				tiles[tiles.Count - 1].transform.FindChild("down_ring").gameObject.SetActive(true);
				tiles[tiles.Count - 1].transform.FindChild("down_ring").GetComponent<SpriteRenderer>().color = tiles[0].currentColor;
			}
		}
	}

    /// <summary>
    /// Looks at the world step between the last two entries and, when it is diagonal or longer than
    /// 185 units along one axis, lists a filler tile from game.board and styles the entry at index
    /// Count - 2. A straight step of at most 185 units does nothing. The filler is inserted at
    /// index Count - 2, ahead of the last two entries. The styled entry is therefore always the
    /// tile that was second to last, whether or not a filler was inserted.
    /// </summary>
    private void CheckVisited() {
        Vector2 newDirection = visitedTiles[visitedTiles.Count - 1].transform.position - visitedTiles[visitedTiles.Count - 2].transform.position;
        // Diagonal step: the filler is the board tile sharing the last tile's x or y. If the
        // second-to-last tile already runs horizontally (horizontalLine, or crossedLine at one of
        // two rotations), the filler comes from the last tile's column; otherwise it comes from
        // the last tile's row.
        if (newDirection.x != 0 && newDirection.y != 0) {
            if (newDirection.x > 0) {
                if (newDirection.y > 0) {
                    if (visitedTiles[visitedTiles.Count - 2].line.GetComponent<SpriteRenderer>().sprite == horizontalLine || (visitedTiles[visitedTiles.Count - 2].line.GetComponent<SpriteRenderer>().sprite == crossedLine && (visitedTiles[visitedTiles.Count - 2].line.transform.localEulerAngles.z == 270 || visitedTiles[visitedTiles.Count - 2].line.transform.localEulerAngles.z == 0))) {
                        // Example: last tile at board (4, 6) after a step with positive world x
                        // and y. If the tile before shows horizontalLine the filler is board[4,
                        // 5], otherwise board[3, 6].
                        if (!visitedTiles.Contains(game.board[visitedTiles[visitedTiles.Count - 1].x, visitedTiles[visitedTiles.Count - 1].y - 1])) {
                            visitedTiles.Insert(visitedTiles.Count - 2, (game.board[visitedTiles[visitedTiles.Count - 1].x, visitedTiles[visitedTiles.Count - 1].y - 1]));
                        }
                    }
                    else {
                        if (!visitedTiles.Contains(game.board[visitedTiles[visitedTiles.Count - 1].x - 1, visitedTiles[visitedTiles.Count - 1].y])) {
                            visitedTiles.Insert(visitedTiles.Count - 2, (game.board[visitedTiles[visitedTiles.Count - 1].x - 1, visitedTiles[visitedTiles.Count - 1].y]));
                        }
                    }
                    // Only tiles without an animal become line corners. An animal tile keeps its
                    // object and sprite, but still takes the path colour and has its line shown.
                    if (visitedTiles[visitedTiles.Count - 2].currentAnimal == null) {
                        visitedTiles[visitedTiles.Count - 2].currentObject = "line";
                        visitedTiles[visitedTiles.Count - 2].line.GetComponent<SpriteRenderer>().sprite = crossedLine;
                    }
                    visitedTiles[visitedTiles.Count - 2].currentColor = currentColor;
                    visitedTiles[visitedTiles.Count - 2].line.GetComponent<SpriteRenderer>().color = currentColor;
                    visitedTiles[visitedTiles.Count - 2].line.SetActive(true);
                }
                else {
                    // Negative world y step: the same choice, with the column filler at y + 1.
                    if (visitedTiles[visitedTiles.Count - 2].line.GetComponent<SpriteRenderer>().sprite == horizontalLine || (visitedTiles[visitedTiles.Count - 2].line.GetComponent<SpriteRenderer>().sprite == crossedLine && (visitedTiles[visitedTiles.Count - 2].line.transform.localEulerAngles.z == 270 || visitedTiles[visitedTiles.Count - 2].line.transform.localEulerAngles.z == 0))) {
                        if (!visitedTiles.Contains(game.board[visitedTiles[visitedTiles.Count - 1].x, visitedTiles[visitedTiles.Count - 1].y + 1])) {
                            visitedTiles.Insert(visitedTiles.Count - 2, (game.board[visitedTiles[visitedTiles.Count - 1].x, visitedTiles[visitedTiles.Count - 1].y + 1]));
                        }
                    }
                    else {
                        if (!visitedTiles.Contains(game.board[visitedTiles[visitedTiles.Count - 1].x - 1, visitedTiles[visitedTiles.Count - 1].y])) {
                            visitedTiles.Insert(visitedTiles.Count - 2, (game.board[visitedTiles[visitedTiles.Count - 1].x - 1, visitedTiles[visitedTiles.Count - 1].y]));
                        }
                    }
                    if (visitedTiles[visitedTiles.Count - 2].currentAnimal == null) {
                        visitedTiles[visitedTiles.Count - 2].currentObject = "line";
                        visitedTiles[visitedTiles.Count - 2].line.GetComponent<SpriteRenderer>().sprite = crossedLine;
                    }
                    visitedTiles[visitedTiles.Count - 2].currentColor = currentColor;
                    visitedTiles[visitedTiles.Count - 2].line.GetComponent<SpriteRenderer>().color = currentColor;
                    visitedTiles[visitedTiles.Count - 2].line.SetActive(true);
                }
            }
            else {
                if (newDirection.y > 0) {
                    // For a step toward lower world x, the corner rotations counted as horizontal
                    // are 180 and 90 instead of 270 and 0, and the row filler is at x + 1.
                    if (visitedTiles[visitedTiles.Count - 2].line.GetComponent<SpriteRenderer>().sprite == horizontalLine || (visitedTiles[visitedTiles.Count - 2].line.GetComponent<SpriteRenderer>().sprite == crossedLine && (visitedTiles[visitedTiles.Count - 2].line.transform.localEulerAngles.z == 180 || visitedTiles[visitedTiles.Count - 2].line.transform.localEulerAngles.z == 90))) {
                        if (!visitedTiles.Contains(game.board[visitedTiles[visitedTiles.Count - 1].x, visitedTiles[visitedTiles.Count - 1].y - 1])) {
                            visitedTiles.Insert(visitedTiles.Count - 2, (game.board[visitedTiles[visitedTiles.Count - 1].x, visitedTiles[visitedTiles.Count - 1].y - 1]));
                        }
                    }
                    else {
                        if (!visitedTiles.Contains(game.board[visitedTiles[visitedTiles.Count - 1].x + 1, visitedTiles[visitedTiles.Count - 1].y])) {
                            visitedTiles.Insert(visitedTiles.Count - 2, (game.board[visitedTiles[visitedTiles.Count - 1].x + 1, visitedTiles[visitedTiles.Count - 1].y]));
                        }
                    }
                    if (visitedTiles[visitedTiles.Count - 2].currentAnimal == null) {
                        visitedTiles[visitedTiles.Count - 2].currentObject = "line";
                        visitedTiles[visitedTiles.Count - 2].line.GetComponent<SpriteRenderer>().sprite = crossedLine;
                    }
                    visitedTiles[visitedTiles.Count - 2].currentColor = currentColor;
                    visitedTiles[visitedTiles.Count - 2].line.GetComponent<SpriteRenderer>().color = currentColor;
                    visitedTiles[visitedTiles.Count - 2].line.SetActive(true);
                }
                else {
                    if (visitedTiles[visitedTiles.Count - 2].line.GetComponent<SpriteRenderer>().sprite == horizontalLine || (visitedTiles[visitedTiles.Count - 2].line.GetComponent<SpriteRenderer>().sprite == crossedLine && (visitedTiles[visitedTiles.Count - 2].line.transform.localEulerAngles.z == 180 || visitedTiles[visitedTiles.Count - 2].line.transform.localEulerAngles.z == 90))) {
                        if (!visitedTiles.Contains(game.board[visitedTiles[visitedTiles.Count - 1].x, visitedTiles[visitedTiles.Count - 1].y + 1])) {
                            visitedTiles.Insert(visitedTiles.Count - 2, (game.board[visitedTiles[visitedTiles.Count - 1].x, visitedTiles[visitedTiles.Count - 1].y + 1]));
                        }
                    }
                    else {
                        if (!visitedTiles.Contains(game.board[visitedTiles[visitedTiles.Count - 1].x + 1, visitedTiles[visitedTiles.Count - 1].y])) {
                            visitedTiles.Insert(visitedTiles.Count - 2, (game.board[visitedTiles[visitedTiles.Count - 1].x + 1, visitedTiles[visitedTiles.Count - 1].y]));
                        }
                    }
                    if (visitedTiles[visitedTiles.Count - 2].currentAnimal == null) {
                        visitedTiles[visitedTiles.Count - 2].currentObject = "line";
                        visitedTiles[visitedTiles.Count - 2].line.GetComponent<SpriteRenderer>().sprite = crossedLine;
                    }
                    visitedTiles[visitedTiles.Count - 2].currentColor = currentColor;
                    visitedTiles[visitedTiles.Count - 2].line.GetComponent<SpriteRenderer>().color = currentColor;
                    visitedTiles[visitedTiles.Count - 2].line.SetActive(true);
                }
            }
        }
        else if (newDirection.x != 0) {
            // Straight step longer than 185 units along x. The filler is board[x + 1, y] of the
            // last tile for a step toward lower world x, and board[x - 1, y] for a step toward
            // higher. The styled entry becomes a horizontal line, and currentTile's line rotation
            // is zeroed.
            if (newDirection.x < -185) {
                if (!visitedTiles.Contains(game.board[visitedTiles[visitedTiles.Count - 1].x + 1, visitedTiles[visitedTiles.Count - 1].y])) {
                    visitedTiles.Insert(visitedTiles.Count - 2, (game.board[visitedTiles[visitedTiles.Count - 1].x + 1, visitedTiles[visitedTiles.Count - 1].y]));
                }
                currentTile.line.transform.localEulerAngles = Vector3.zero;
                if (visitedTiles[visitedTiles.Count - 2].currentAnimal == null) {
                    visitedTiles[visitedTiles.Count - 2].currentObject = "line";
                    visitedTiles[visitedTiles.Count - 2].line.GetComponent<SpriteRenderer>().sprite = horizontalLine;
                }
                visitedTiles[visitedTiles.Count - 2].currentColor = currentColor;
                visitedTiles[visitedTiles.Count - 2].line.GetComponent<SpriteRenderer>().color = currentColor;
                visitedTiles[visitedTiles.Count - 2].line.SetActive(true);
            }
            else if (newDirection.x > 185) {
                if (!visitedTiles.Contains(game.board[visitedTiles[visitedTiles.Count - 1].x - 1, visitedTiles[visitedTiles.Count - 1].y])) {
                    visitedTiles.Insert(visitedTiles.Count - 2, (game.board[visitedTiles[visitedTiles.Count - 1].x - 1, visitedTiles[visitedTiles.Count - 1].y]));
                }
                currentTile.line.transform.localEulerAngles = Vector3.zero;
                if (visitedTiles[visitedTiles.Count - 2].currentAnimal == null) {
                    visitedTiles[visitedTiles.Count - 2].currentObject = "line";
                    visitedTiles[visitedTiles.Count - 2].line.GetComponent<SpriteRenderer>().sprite = horizontalLine;
                }
                visitedTiles[visitedTiles.Count - 2].currentColor = currentColor;
                visitedTiles[visitedTiles.Count - 2].line.GetComponent<SpriteRenderer>().color = currentColor;
                visitedTiles[visitedTiles.Count - 2].line.SetActive(true);
            }
        }
        else if (newDirection.y != 0) {
            // Same handling for long vertical steps, using y + 1 or y - 1 and verticalLine.
            if (newDirection.y < -185) {
                if (!visitedTiles.Contains(game.board[visitedTiles[visitedTiles.Count - 1].x, visitedTiles[visitedTiles.Count - 1].y + 1])) {
                    visitedTiles.Insert(visitedTiles.Count - 2, (game.board[visitedTiles[visitedTiles.Count - 1].x, visitedTiles[visitedTiles.Count - 1].y + 1]));
                }
                currentTile.line.transform.localEulerAngles = Vector3.zero;
                if (visitedTiles[visitedTiles.Count - 2].currentAnimal == null) {
                    visitedTiles[visitedTiles.Count - 2].currentObject = "line";
                    visitedTiles[visitedTiles.Count - 2].line.GetComponent<SpriteRenderer>().sprite = verticalLine;
                }
                visitedTiles[visitedTiles.Count - 2].currentColor = currentColor;
                visitedTiles[visitedTiles.Count - 2].line.GetComponent<SpriteRenderer>().color = currentColor;
                visitedTiles[visitedTiles.Count - 2].line.SetActive(true);
            }
            else if (newDirection.y > 185) {
                if (!visitedTiles.Contains(game.board[visitedTiles[visitedTiles.Count - 1].x, visitedTiles[visitedTiles.Count - 1].y - 1])) {
                    visitedTiles.Insert(visitedTiles.Count - 2, (game.board[visitedTiles[visitedTiles.Count - 1].x, visitedTiles[visitedTiles.Count - 1].y - 1]));
                }
                currentTile.line.transform.localEulerAngles = Vector3.zero;
                if (visitedTiles[visitedTiles.Count - 2].currentAnimal == null) {
                    visitedTiles[visitedTiles.Count - 2].currentObject = "line";
                    visitedTiles[visitedTiles.Count - 2].line.GetComponent<SpriteRenderer>().sprite = verticalLine;
                }
                visitedTiles[visitedTiles.Count - 2].currentColor = currentColor;
                visitedTiles[visitedTiles.Count - 2].line.GetComponent<SpriteRenderer>().color = currentColor;
                visitedTiles[visitedTiles.Count - 2].line.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Runs every LateUpdate while the game is running. Middle entries are shaped through
    /// FixRotation. Any entry after the start whose line is still hidden, normally the one just
    /// appended, either completes the pair if it holds an animal or is marked as a line tile. Each
    /// such entry then gets the path colour and a visible line.
    /// </summary>
    private void FixVisited() {
        if (visitedTiles.Count > 0) {
            for (int i = 0; i < visitedTiles.Count; i++) {
                // Only entries with a neighbour on both sides can be given a straight or corner
                // shape; the first and last entries are styled in Down and Drag.
                if (i > 0 && i < visitedTiles.Count - 1) {
                    FixRotation(i);
                }
                // A hidden line on a listed tile marks it as newly reached, so this block runs
                // once for each tile.
                if (!visitedTiles[i].line.activeSelf && i > 0) {
                    // An animal tile reached with more than two entries listed finishes the path;
                    // index 0, the start, is never examined. The flag to set is chosen from that
                    // tile's own currentObject.
                    if (visitedTiles[i].currentAnimal != null && visitedTiles.Count > 2) {
                        visitedTiles[i].line.transform.localEulerAngles = Vector3.zero;
                        visitedTiles[i].line.GetComponent<SpriteRenderer>().sprite = circleLine;
                        if (visitedTiles[i].currentObject == "crab") {
                            game.crabConnected = true;
                        }
                        else if (visitedTiles[i].currentObject == "fish") {
                            game.fishConnected = true;
                        }
                        else if (visitedTiles[i].currentObject == "octopus") {
                            game.octopusConnected = true;
                        }
                        else if (visitedTiles[i].currentObject == "snail") {
                            game.snailConnected = true;
                        }
                        else if (visitedTiles[i].currentObject == "toad") {
                            game.toadConnected = true;
                        }
                        else if (visitedTiles[i].currentObject == "turtle") {
                            game.turtleConnected = true;
                        }
                        game.winSound.clip = game.connectClip;
                        game.winSound.Play();
                        particles2.transform.position = visitedTiles[i].transform.position;
                        particles2.startColor = currentColor;
                        particles1.Emit(500);
                        particles2.Emit(500);
                        visitedTiles[i].line.GetComponent<SpriteRenderer>().color = currentColor;
                        visitedTiles[i].line.SetActive(true);
                        visitedTiles[i].transform.FindChild("up_ring").gameObject.SetActive(false);
                        visitedTiles[i].transform.FindChild("down_ring").gameObject.SetActive(false);
                        canMove = false;
                        currentTile = null;
                        firstAnimalTile = null;
                        firstAnimal = "none";
                        currentColor = Color.white;
                        // ShowEndLine reads the last two entries, so it runs before the list is
                        // cleared.
                        ShowEndLine(visitedTiles, false);
                        visitedTiles.Clear();
                    }
                    else if (visitedTiles[i].currentAnimal == null) {
                        visitedTiles[i].currentObject = "line";
                    }
                    // After a completion the list is empty, so this guard keeps the index inside
                    // it, and the loop condition then ends the loop.
                    if (visitedTiles.Count > i) {
                        visitedTiles[i].currentColor = currentColor;
                        visitedTiles[i].line.GetComponent<SpriteRenderer>().color = currentColor;
                        visitedTiles[i].line.SetActive(true);
                    }
                }
            }
        }
    }
    /// <summary>
    /// Reshapes the entry at index i from its neighbours' board coordinates. The same x on both
    /// sides gives verticalLine, the same y gives horizontalLine, and otherwise crossedLine with a
    /// rotation for the two sides it joins. The rotation depends only on which sides the neighbours
    /// lie on, not on travel direction. Requires 0 &lt; i &lt; Count - 1.
    /// </summary>
    private void FixRotation(int i) {
        CON_Tile previous = visitedTiles[i - 1];
        CON_Tile next = visitedTiles[i + 1];
        CON_Tile current = visitedTiles[i];

        Sprite spritePrevious = previous.line.GetComponent<SpriteRenderer>().sprite;
        Sprite spriteCurrent = current.line.GetComponent<SpriteRenderer>().sprite;
        if (previous.x == next.x) {
            // Rotation is zeroed only when the sprite changes, so a tile turning from a corner
            // back to straight does not keep its corner angle.
            if (spriteCurrent != verticalLine) {
                spriteCurrent = verticalLine;
                current.line.transform.localEulerAngles = Vector3.zero;
            }
        }
        else if (previous.y == next.y) {
            if (spriteCurrent != horizontalLine) {
                spriteCurrent = horizontalLine;
                current.line.transform.localEulerAngles = Vector3.zero;
            }
        }
        else {
            // 180 joins the lower-x and lower-y sides, 0 the higher-y and higher-x, 270 the
            // lower-y and higher-x, and 90 the lower-x and higher-y. Example: previous (2, 3),
            // current (3, 3) and next (3, 2) give previous.x < current.x and next.y < current.y,
            // so 180.
            if ((previous.x < current.x && next.y < current.y) || (previous.y < current.y && next.x < current.x)) {
                if (current.line.transform.localEulerAngles.z != 180) {
                    current.line.transform.localEulerAngles = new Vector3(0, 0, 180);
                }
            }
            else if ((previous.y > current.y && next.x > current.x) || (previous.x > current.x && next.y > current.y)) {
                if (current.line.transform.localEulerAngles.z != 0) {
                    current.line.transform.localEulerAngles = new Vector3(0, 0, 0);
                }
            }
            else if ((previous.y < current.y && next.x > current.x) || (previous.x > current.x && next.y < current.y)) {
                if (current.line.transform.localEulerAngles.z != 270) {
                    current.line.transform.localEulerAngles = new Vector3(0, 0, 270);
                }
            }
            else if ((previous.x < current.x && next.y > current.y) || (previous.y > current.y && next.x < current.x)) {
                if (current.line.transform.localEulerAngles.z != 90) {
                    current.line.transform.localEulerAngles = new Vector3(0, 0, 90);
                }
            }
            // Any pair of neighbours not sharing x or y ends with the corner sprite, even if none
            // of the four tests above matched.
            spriteCurrent = crossedLine;
        }
        // Sprites are assigned only here at the end; the previous tile's sprite is written back as
        // it was read.
        previous.line.GetComponent<SpriteRenderer>().sprite = spritePrevious;
        current.line.GetComponent<SpriteRenderer>().sprite = spriteCurrent;
    }
}
