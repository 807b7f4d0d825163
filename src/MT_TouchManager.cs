/*
 * Turns a mouse or touch drag into a rune gesture and, when the gesture matches, strikes enemies
 * that carry the same shield symbol. While the button is held, Update draws the trail and tracks
 * the horizontal and vertical direction against minimum deltas. At each reversal, FirstPartSign
 * appends one direction code to finalSign and the turning point to signPositions. On release the
 * last segment is recorded, and CheckFinalSign matches the 2 to 4 codes against the symbol lists
 * with some tolerance, then checks the corner positions for level and spacing. Only
 * CheckSymbolSteps sets the shared isSign flag to true, and the position checks after it can only
 * clear it; a match sets createSymbol, and the 0.25 second timeToClik cooldown then blocks input
 * until the trail is wiped.
 */
using UnityEngine;
using System.Collections.Generic;

public class MT_TouchManager : MonoBehaviour {

	/// <summary>
	/// Trail of the current stroke; vertices are appended while the pointer moves and removed by
	/// ClearFinalSign.
	/// </summary>
	public LineRenderer lineRen;
	/// <summary>
	/// World-unit distance on x from startPosX before a horizontal direction counts; it is also the
	/// step in which lastPosX follows the pointer.
	/// </summary>
	public float minSwipeDeltaX;
	public float minSwipeDeltaY;
	/// <summary>
	/// Largest absolute difference CheckPointsMagnitude allows between the two coordinates of a
	/// pair.
	/// </summary>
	public float maxPointDifference;
	/// <summary>
	/// Smallest increase CheckPointsDepedence demands from the first to the second coordinate of a
	/// pair.
	/// </summary>
	public float distanceBetweenPoints;

    /// <summary>
    /// Rune recognised by CheckFinalSign: 0 for the N lists, 1 for M, 2 for W, 3 for V, 4 for Z.
    /// InitData resets it to -1, and CheckIfJotunDie compares it with each jotun's idShieldSymbol.
    /// </summary>
    internal int createSymbol = -1;

	/// <summary>
	/// Start of the current segment; the segment's direction is measured from this point.
	/// </summary>
	public float startPosX;
	public float startPosY;
	/// <summary>
	/// Trailing reference point; a move back past it flags a reversal.
	/// </summary>
	public float lastPosX;
	public float lastPosY;

	/// <summary>
	/// Direction flags of the current segment. Update sets them, FirstPartSign turns them into a
	/// code, and ClearData clears them.
	/// </summary>
	public bool up;
	public bool down;
	public bool right;
	public bool left;

	/// <summary>
	/// Set within a frame when the pointer moves against the current direction; handled and cleared
	/// in the same frame.
	/// </summary>
	public bool changeHorizontal;
    public bool changeVertical;

	public List<int> symbols;
	/// <summary>
	/// Direction codes of the finished segments, in drawing order.
	/// </summary>
	public List<int> finalSign;

	/// <summary>
	/// Expected code sequences, assigned outside this code. CheckSymbolSteps indexes each list with
	/// finalSign's indices, so a list needs at least as many entries as the segments drawn. The 1
	/// and 2 variants are tried in turn and give the same createSymbol.
	/// </summary>
	public List<int> symbolN1;
	public List<int> symbolN2;
	public List<int> symbolM1;
	public List<int> symbolM2;
	public List<int> symbolW1;
	public List<int> symbolW2;
    public List<int> symbolV1;
    public List<int> symbolV2;
    public List<int> symbolZ1;
    public List<int> symbolZ2;

    /// <summary>
    /// World points of the gesture: the press point at index 0, then one per FirstPartSign call.
    /// CheckFinalSign reads the corners from here by index.
    /// </summary>
    public List<Vector2> signPositions;

	/// <summary>
	/// Only jotuns at or left of this x can be hit.
	/// </summary>
	public Transform vikingTransform;

    public MT_GameManager gameManager;

    public Animator vikingAnim;
    public Animator lightiningHammerAnim;

    public ParticleSystem touchParticles;

    public GameObject hammerGlow;
    public GameObject lightiningHammer;

	/// <summary>
	/// Vertex count of lineRen, kept in step with every SetVertexCount call.
	/// </summary>
	private int vertexCount;
	private int symbolIndex;
	private int countVikingMoves;

    /// <summary>
    /// Position of the last trail vertex, used to space vertices.
    /// </summary>
    private Vector2 lastMousePos;

    /// <summary>
    /// Match result shared by the check methods during one CheckFinalSign call.
    /// </summary>
    private bool isSign;

	/// <summary>
	/// Jotuns left of this x cannot be hit; computed in InitData.
	/// </summary>
	private float leftBound;
    private float coeChangeVikingPosX;
    /// <summary>
    /// Cooldown with sentinel states: at 0 or above it counts down; between -10 and 0 it clears the
    /// trail once; at -20 it is idle and input is accepted.
    /// </summary>
    private float timeToClik;

    void Start () 
	{
	}
	
	void Update () 
	{
        // Gestures are read only while the current minigame has started and its tutorial object is
        // hidden.
        if(IslandsManager.Instance.currentGameObject.isGameStarted && !IslandsManager.Instance.currentGameObject.tutorialObject.isActiveAndEnabled)
        {
            // CheckFinalSign sets this to 0.25. Once it drops below zero but is still above -10,
            // the trail is cleared once and the value moves to -20, which re-enables the input
            // block below.
            if (timeToClik >= 0)
            {
                timeToClik -= Time.deltaTime;
            }
            else if (timeToClik > -10)
            {
                ClearFinalSign();
                timeToClik = -20;
            }
            if(hammerGlow.activeSelf)
            {
                // The lightning hammer starts once per swing: while the glow is active and the
                // viking's layer 0 state is between 30% and 50% of its normalized time. The
                // activeSelf check stops Play from restarting every frame.
                if (vikingAnim.GetCurrentAnimatorStateInfo(0).normalizedTime >= 0.3f)
                {
                    if (vikingAnim.GetCurrentAnimatorStateInfo(0).normalizedTime <= 0.5f && !lightiningHammer.activeSelf)
                    {
                        SetLightiningHammer();
                    }
                }
            }
            // Input waits out the cooldown (timeToClik must be below -10) and ignores presses over
            // the pause button.
            if (!IslandsManager.Instance.currentGameObject.IsOverPauseButton() && timeToClik < -10)
            {
                if (Input.GetMouseButtonDown(0))
                {
                    // A new press discards any previous gesture, so the press point becomes
                    // signPositions[0] and the first trail vertex.
                    ClearFinalSign();
                    startPosX = Camera.main.ScreenToWorldPoint(Input.mousePosition).x;
                    startPosY = Camera.main.ScreenToWorldPoint(Input.mousePosition).y;
                    lastPosX = startPosX;
                    lastPosY = startPosY;

                    lastMousePos = Camera.main.ScreenToWorldPoint(Input.mousePosition);

                    lineRen.SetVertexCount(vertexCount + 1);
                    lineRen.SetPosition(vertexCount, new Vector2(startPosX, startPosY));
                    vertexCount++;
                    signPositions.Add(Camera.main.ScreenToWorldPoint(Input.mousePosition));

                    touchParticles.transform.position = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                }
                else if (Input.GetMouseButtonUp(0))
                {
                    // The final segment is recorded before evaluation, so the last stroke's
                    // direction is in finalSign.
                    CheckPartSign ();
                    CheckFinalSign ();
                }
                else if (Input.GetMouseButton(0))
                {
                    // A trail vertex is added only when the pointer is more than 5 world units
                    // from the previous vertex, and the particle emitter follows it.
                    if ((new Vector2 (Camera.main.ScreenToWorldPoint (Input.mousePosition).x, Camera.main.ScreenToWorldPoint (Input.mousePosition).y) - 
                        new Vector2 (lastMousePos.x, lastMousePos.y)).magnitude > 5)
                    {
                        lineRen.SetVertexCount (vertexCount + 1);
                        lineRen.SetPosition (vertexCount, new Vector3 (Camera.main.ScreenToWorldPoint (Input.mousePosition).x, Camera.main.ScreenToWorldPoint (Input.mousePosition).y, 0));
                        vertexCount++;
                        lastMousePos = Camera.main.ScreenToWorldPoint (Input.mousePosition);

                        touchParticles.transform.position = lastMousePos;
                    }

                    // Emits 3 particles every frame the button is held, even when the pointer is
                    // still.
                    touchParticles.Emit(3);

                    // Reversal test against the trailing lastPosX or lastPosY. For example, a
                    // rightward stroke with lastPosX at 125 is flagged once the pointer's x falls
                    // below 125.
                    if (right) {
                        if (Camera.main.ScreenToWorldPoint (Input.mousePosition).x < lastPosX) {
                            changeHorizontal = true;
                        }
                    }
                    if (left) {
                        if (Camera.main.ScreenToWorldPoint (Input.mousePosition).x > lastPosX) {
                            changeHorizontal = true;
                        }
                    }
                    if (up) {
                        if (Camera.main.ScreenToWorldPoint (Input.mousePosition).y < lastPosY) {
                            changeVertical = true;
                        }
                    }
                    if (down) {
                        if (Camera.main.ScreenToWorldPoint (Input.mousePosition).y > lastPosY) {
                            changeVertical = true;
                        }
                    }

                    // The segment that ends here is recorded while the direction flags still
                    // describe it.
                    if (changeHorizontal || changeVertical) {
                        CheckPartSign ();
                    }

                    // A horizontal reversal starts a new segment at the current point. ClearData
                    // right after resets all four flags, so the checks further down take the next
                    // direction again from this new start.
                    if (changeHorizontal) {
                        if (right) {
                            right = false;
                            left = true;

                            startPosX = Camera.main.ScreenToWorldPoint (Input.mousePosition).x;
                            startPosY = Camera.main.ScreenToWorldPoint (Input.mousePosition).y;
                            lastPosX = startPosX;
                            lastPosY = startPosY;
                        } else if (left) {
                            right = true;
                            left = false;

                            startPosX = Camera.main.ScreenToWorldPoint (Input.mousePosition).x;
                            startPosY = Camera.main.ScreenToWorldPoint (Input.mousePosition).y;
                            lastPosX = startPosX;
                            lastPosY = startPosY;
                        }

                        changeHorizontal = false;
                        // ClearData also clears changeVertical, so if both axes reversed in this
                        // frame, the vertical branch is skipped; the start point reset above
                        // already covers both axes.
                        ClearData ();
                    }
        
                    // A vertical reversal starts a new segment at the current point in the same
                    // way.
                    if (changeVertical) {                
                        if (up) {
                            startPosX = Camera.main.ScreenToWorldPoint (Input.mousePosition).x;
                            startPosY = Camera.main.ScreenToWorldPoint (Input.mousePosition).y;
                            lastPosX = startPosX;
                            lastPosY = startPosY;

                            up = false;
                            down = true;
                        } else if (down) {
                            startPosX = Camera.main.ScreenToWorldPoint (Input.mousePosition).x;
                            startPosY = Camera.main.ScreenToWorldPoint (Input.mousePosition).y;
                            lastPosX = startPosX;
                            lastPosY = startPosY;

                            up = true;
                            down = false;
                        }
                
                        changeVertical = false;
                        ClearData ();
                    }

                    // lastPosX follows the pointer only in steps larger than minSwipeDeltaX. With
                    // a delta of 20 and lastPosX at 100, a pointer x of 115 leaves it at 100,
                    // while 125 moves it to 125.
                    if ((new Vector3 (Camera.main.ScreenToWorldPoint (Input.mousePosition).x, 0, 0) - new Vector3 (lastPosX, 0, 0)).magnitude > minSwipeDeltaX) {
                        lastPosX = Camera.main.ScreenToWorldPoint (Input.mousePosition).x;
                    }
            
                    if ((new Vector3 (0, Camera.main.ScreenToWorldPoint (Input.mousePosition).y, 0) - new Vector3 (0, lastPosY, 0)).magnitude > minSwipeDeltaY) {
                        lastPosY = Camera.main.ScreenToWorldPoint (Input.mousePosition).y;
                    }
            
                    // A direction is set only after the pointer has moved more than the minimum
                    // delta on that axis from the segment start. Both axes can be set at once,
                    // which gives the diagonal codes.
                    float magnX = (new Vector3 (Camera.main.ScreenToWorldPoint (Input.mousePosition).x, 0, 0) - new Vector3 (startPosX, 0, 0)).magnitude;

                    if (magnX > minSwipeDeltaX) {
                        float dX = Mathf.Sign (Camera.main.ScreenToWorldPoint (Input.mousePosition).x - startPosX);
                
                        if (dX > 0) {
                            right = true;
                            left = false;
                        } else if (dX < 0) {
                            right = false;
                            left = true;
                        }
                    }
                    float magnY = (new Vector3 (0, Camera.main.ScreenToWorldPoint (Input.mousePosition).y, 0) - new Vector3 (0, startPosY, 0)).magnitude;

                    if (magnY > minSwipeDeltaY) {
                        float dY = Mathf.Sign (Camera.main.ScreenToWorldPoint (Input.mousePosition).y - startPosY);
                
                        if (dY > 0) {
                            up = true;
                            down = false;
                        } else if (dY < 0) {
                            up = false;
                            down = true;
                        }            
                    }
                }
            }
        }
	}

	/// <summary>
	/// Resets the gesture state for a new round and puts the trail on the Foreground layer at order
	/// 20. It sets timeToClik to -20 so input is accepted at once, and hides both hammer objects;
	/// lastPosX, lastPosY and lastMousePos are left as they are.
	/// </summary>
	internal void InitData()
    {
        startPosX = 0;
        startPosY = 0;
        createSymbol = -1;

        changeHorizontal = false;
        changeVertical = false;
			
        up = false;
        down = false;

        right = false;
        left = false;

        finalSign.Clear();

		signPositions.Clear ();
		lineRen.SetVertexCount (0);
		vertexCount = 0;

		symbolIndex = 0;

        lineRen.sortingLayerName = "Foreground";
        lineRen.sortingOrder = 20;

        // Camera x minus 1.15 times half the orthographic view width. With camera x 0, size 5 and
        // aspect 1.6, the half width is 8, so leftBound is -9.2, just past the left edge of the
        // view.
        leftBound = Camera.main.transform.position.x - Camera.main.orthographicSize * Camera.main.aspect * 1.15f;

        touchParticles.Clear();

        timeToClik = -20;

        hammerGlow.SetActive(false);
        lightiningHammer.SetActive(false);
	}

	#region directions detection methods

	/// <summary>
	/// Called at each reversal and on release; it only forwards to FirstPartSign.
	/// </summary>
	void CheckPartSign()
	{
        FirstPartSign();
	}

    /// <summary>
    /// Maps the flags to a code: up 0, down 1, left 2, right 3, and 4 to 7 for the diagonals. If no
    /// flag is set, no code is added but the position still is, so signPositions can grow faster
    /// than finalSign.
    /// </summary>
    void FirstPartSign()
    {
        if (up)
        {
            if (right)
            {
                finalSign.Add(5); // right up
            }
            else if (left)
            {
                finalSign.Add(6); // left up
            }
            else
            {
                finalSign.Add(0); // up
            }
            
        }
        else if (down)
        {
            if (right)
            {
                finalSign.Add(4); // right down
            }
            else if (left)
            {
                finalSign.Add(7); // left down
            }
            else
            {
                finalSign.Add(1); // down
            }
        }
        else if (right)
        {
            finalSign.Add(3); // right
        }
        else if (left)
        {
            finalSign.Add(2); // left
        }
        signPositions.Add(Camera.main.ScreenToWorldPoint (Input.mousePosition));
    }

	void CheckFinalSign()
    {
        // Only 2 to 4 segments are evaluated, and signPositions must hold at least one point more
        // than there are codes, which covers every index read below.
        if (finalSign.Count > 1 && finalSign.Count < 5 && signPositions.Count > finalSign.Count)
        {
            isSign = false;
            // Two segments make a V. The start and end must be at about the same height, and x
            // must rise by at least distanceBetweenPoints at each step. For example, x values 0,
            // 30 and 60 pass with a spacing of 20.
            if (finalSign.Count == 2)
            {
                CheckSymbolSteps(symbolV1);
                if (isSign)
                {
                    List<Vector2> points = new List<Vector2>();
                    points.Add(new Vector2(signPositions[0].y, signPositions[2].y));
                    CheckPointsMagnitude(points, false, 0, false);
                    points.Clear();

                    points.Add(new Vector2(signPositions[0].x, signPositions[1].x));
                    points.Add(new Vector2(signPositions[1].x, signPositions[2].x));
                    CheckPointsDepedence(points);
                    if (isSign)
                    {
                        createSymbol = 3;
                    }
                }
                if (!isSign)
                {
                    // Mirror of the V1 check: the pairs are swapped, so x must fall by the same
                    // margin.
                    CheckSymbolSteps(symbolV2);
                    List<Vector2> points = new List<Vector2>();
                    points.Add(new Vector2(signPositions[0].y, signPositions[2].y));
                    CheckPointsMagnitude(points, false, 0, false);
                    points.Clear();

                    points.Add(new Vector2(signPositions[1].x, signPositions[0].x));
                    points.Add(new Vector2(signPositions[2].x, signPositions[1].x));
                    CheckPointsDepedence(points);
                    if (isSign)
                    {
                        createSymbol = 3;
                    }
                    else
                    {
                        isSign = false;
                    }
                }
            }
            else if (finalSign.Count == 3)
            {
                // Three segments: for N, the tops and bottoms must be level (points 0 and 2,
                // points 1 and 3), and points 0 and 1, and points 2 and 3, must share x, so the
                // long strokes are vertical.
                CheckSymbolSteps(symbolN1);
                if (isSign)
                {
                    List<Vector2> points = new List<Vector2>();
                    points.Add(new Vector2(signPositions[0].y, signPositions[2].y));
                    points.Add(new Vector2(signPositions[1].y, signPositions[3].y));
                    points.Add(new Vector2(signPositions[0].x, signPositions[1].x));
                    points.Add(new Vector2(signPositions[2].x, signPositions[3].x));
                    CheckPointsMagnitude(points, false, 0, false);
                    if (isSign)
                    {
                        createSymbol = 0;
                    }
                }
                if (!isSign)
                {
                    CheckSymbolSteps(symbolN2);
                    List<Vector2> points = new List<Vector2>();
                    points.Add(new Vector2(signPositions[0].y, signPositions[2].y));
                    points.Add(new Vector2(signPositions[1].y, signPositions[3].y));
                    points.Add(new Vector2(signPositions[0].x, signPositions[1].x));
                    points.Add(new Vector2(signPositions[2].x, signPositions[3].x));
                    CheckPointsMagnitude(points, false, 0, false);
                    if (isSign)
                    {
                        createSymbol = 0;
                    }
                }
                if (!isSign)
                {
                    // Z swaps the axes of the N test, so the long strokes must be horizontal.
                    CheckSymbolSteps(symbolZ1);
                    if (isSign)
                    {
                        List<Vector2> points = new List<Vector2>();
                        points.Add(new Vector2(signPositions[0].x, signPositions[2].x));
                        points.Add(new Vector2(signPositions[1].x, signPositions[3].x));
                        points.Add(new Vector2(signPositions[0].y, signPositions[1].y));
                        points.Add(new Vector2(signPositions[2].y, signPositions[3].y));
                        CheckPointsMagnitude(points, false, 0, false);
                        if (isSign)
                        {
                            createSymbol = 4;
                        }
                    }
                }
                if (!isSign)
                {
                    CheckSymbolSteps(symbolZ2);
                    if (isSign)
                    {
                        List<Vector2> points = new List<Vector2>();
                        points.Add(new Vector2(signPositions[0].x, signPositions[2].x));
                        points.Add(new Vector2(signPositions[1].x, signPositions[3].x));
                        points.Add(new Vector2(signPositions[0].y, signPositions[1].y));
                        points.Add(new Vector2(signPositions[2].y, signPositions[3].y));
                        CheckPointsMagnitude(points, false, 0, false);
                        if (isSign)
                        {
                            createSymbol = 4;
                        }
                    }
                }
            }
            else if (finalSign.Count == 4)
            {
                // Four segments: for M, the outer points must be level and the outer strokes
                // vertical. The middle point 2 must not be lower than point 0, and x must rise
                // from point 1 through 2 to 3.
                CheckSymbolSteps(symbolM1);
                if (isSign)
                {
                    List<Vector2> points = new List<Vector2>();
                    points.Add(new Vector2(signPositions[0].y, signPositions[4].y));
                    points.Add(new Vector2(signPositions[1].y, signPositions[3].y));
                    points.Add(new Vector2(signPositions[0].x, signPositions[1].x));
                    points.Add(new Vector2(signPositions[3].x, signPositions[4].x));
                    CheckPointsMagnitude(points, true, 2, false);
                    points.Clear();
                    points.Add(new Vector2(signPositions[1].x, signPositions[2].x));
                    points.Add(new Vector2(signPositions[2].x, signPositions[3].x));
                    CheckPointsDepedence(points);
                    if (isSign)
                    {
                        createSymbol = 1;
                    }
                }
                if (!isSign)
                {
                    CheckSymbolSteps(symbolM2);
                    if (isSign)
                    {
                        List<Vector2> points = new List<Vector2>();
                        points.Add(new Vector2(signPositions[0].y, signPositions[4].y));
                        points.Add(new Vector2(signPositions[1].y, signPositions[3].y));
                        points.Add(new Vector2(signPositions[0].x, signPositions[1].x));
                        points.Add(new Vector2(signPositions[3].x, signPositions[4].x));
                        CheckPointsMagnitude(points, true, 2, false);
                        points.Clear();
                        points.Add(new Vector2(signPositions[3].x, signPositions[2].x));
                        points.Add(new Vector2(signPositions[2].x, signPositions[1].x));
                        CheckPointsDepedence(points);
                        if (isSign)
                        {
                            createSymbol = 1;
                        }
                    }
                }
                if (!isSign)
                {
                    // W uses the same layout with greater set to true, so the middle point 2 must
                    // not be higher than point 0.
                    CheckSymbolSteps(symbolW1);
                    if (isSign)
                    {
                        List<Vector2> points = new List<Vector2>();
                        points.Add(new Vector2(signPositions[0].y, signPositions[4].y));
                        points.Add(new Vector2(signPositions[1].y, signPositions[3].y));
                        points.Add(new Vector2(signPositions[0].x, signPositions[1].x));
                        points.Add(new Vector2(signPositions[3].x, signPositions[4].x));
                        CheckPointsMagnitude(points, true, 2, true);
                        points.Clear();
                        points.Add(new Vector2(signPositions[1].x, signPositions[2].x));
                        points.Add(new Vector2(signPositions[2].x, signPositions[3].x));
                        CheckPointsDepedence(points);
                        if (isSign)
                        {
                            createSymbol = 2;
                        }
                    }
                }
                if (!isSign)
                {
                    CheckSymbolSteps(symbolW2);
                    if (isSign)
                    {
                        List<Vector2> points = new List<Vector2>();
                        points.Add(new Vector2(signPositions[0].y, signPositions[4].y));
                        points.Add(new Vector2(signPositions[1].y, signPositions[3].y));
                        CheckPointsMagnitude(points, true, 2, true);
                        points.Clear();
                        points.Add(new Vector2(signPositions[3].x, signPositions[2].x));
                        points.Add(new Vector2(signPositions[2].x, signPositions[1].x));
                        CheckPointsDepedence(points);
                        if (isSign)
                        {
                            createSymbol = 2;
                        }
                    }
                }
            }
        }

        // A failed gesture clears the trail at once; a successful one stays visible until the
        // cooldown in Update clears it.
        if (isSign)
        {
            CheckIfJotunDie();
        }
        else
        {
            ClearFinalSign();
        }

        // The cooldown is set whatever the outcome, so input pauses for 0.25 seconds after every
        // release.
        timeToClik = 0.25f;
        
        isSign = false;
        ClearData();
    }

    /// <summary>
    /// Clears the segment flags and isSign but keeps finalSign and signPositions, so a gesture can
    /// continue collecting segments.
    /// </summary>
    void ClearData()
    {
        up = false;
        down = false;
        right = false;
        left = false;

        changeHorizontal = false;
        changeVertical = false;
        isSign = false;
    }

    /// <summary>
    /// Drops the collected codes, positions, trail vertices and particles.
    /// </summary>
    void ClearFinalSign()
    {
        finalSign.Clear();
        signPositions.Clear();
        lineRen.SetVertexCount(0);
        vertexCount = 0;

        touchParticles.Clear();
    }

    void CheckSymbolSteps(List<int> symbolIds)
    {
        // Does nothing once an earlier variant matched, so the first matching list wins. A
        // differing code that CheckIfGiveChance tolerates still counts as a match. For example,
        // drawn codes 7 and 5 match the expected codes 1 and 0.
        if (!isSign)
        {
            for (int i = 0; i < finalSign.Count; i++)
            {
                if (finalSign[i] != symbolIds[i])
                {
                    if (!CheckIfGiveChance(finalSign[i], symbolIds[i]))
                    {
                        isSign = false;
                        break;
                    }
                    else
                    {
                        isSign = true;
                    }
                }
                else
                {
                    isSign = true;
                }
            }
        }
    }

    /// <summary>
    /// Each Vector2 holds two coordinates to compare, not a point. With maxPointDifference 15, the
    /// pair (100, 120) differs by 20 and clears isSign. checkCenter compares the y of
    /// signPositions[idCenter] with the start: greater fails when the centre is higher, otherwise
    /// the check fails when it is lower.
    /// </summary>
    void CheckPointsMagnitude(List<Vector2> points, bool checkCenter, int idCenter, bool greater)
    {
        foreach (Vector2 point in points)
        {
            if (Mathf.Abs(point.x - point.y) > maxPointDifference)
            {
                isSign = false;
                break;
            }
        }
        if (checkCenter)
        { 
            if (greater)
            {
                if (signPositions[idCenter].y > signPositions[0].y)
                {
                    isSign = false;
                }
            }
            else if (signPositions[idCenter].y < signPositions[0].y)
            {
                isSign = false;
            }

        }
    }

    /// <summary>
    /// Each pair (a, b) needs b to be at least a plus distanceBetweenPoints. With a spacing of 20,
    /// the pair (0, 15) fails.
    /// </summary>
    void CheckPointsDepedence(List<Vector2> points)
    {
        foreach (Vector2 point in points)
        {
            if (point.y < point.x + distanceBetweenPoints)
            {
                isSign = false;
                break;
            }
        }
    }

    /// <summary>
    /// Every living jotun between leftBound and the viking's x whose shield symbol equals
    /// createSymbol is hit, so one gesture can hit several. Each hit adds points and restarts the
    /// hammer animation from frame 0. Returns whether any jotun was hit.
    /// </summary>
    bool CheckIfJotunDie()
    {
        bool isSuccess = false;

        if (gameManager.jotuns.Count == 0)
        {
            return false;
        }

        foreach (GameObject jotun in gameManager.jotuns)
        {
            if (jotun.transform.position.x >= leftBound)
            {
                if (jotun.transform.position.x <= vikingTransform.position.x)
                {
                    if (createSymbol == jotun.GetComponent<MT_Jotun>().idShieldSymbol && !jotun.GetComponent<MT_Jotun>().death)
                    {
                        gameManager.AddPoints();
                        jotun.GetComponent<MT_Jotun>().CheckSteps();
                        vikingAnim.Play("viking_hammer", 0, 0);
                        jotun.GetComponent<MT_Jotun>().SetSymbolShining();
                        isSuccess = true;
                    }
                }
            }
        }
        if (isSuccess)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// The drawn code comes first and the expected code second. An expected straight code accepts
    /// the diagonals on its axis, for example 5 or 6 for up. An expected diagonal accepts the
    /// straight vertical code in the same sense, for example 1 for 4.
    /// </summary>
    bool CheckIfGiveChance(int idPartSymbol, int finalSignSymbol)
    {
        //         upperRightSymbol = 5;
        //         upperLeftSymbol = 6;
        //         lowerRightSymbol = 4; 
        //         lowerLeftSymbol = 7;
        //         upSymbol = 0;
        //         downSymbol = 1;
        //         rightSymbol = 3;
        //         leftSymbol = 2;
        if (finalSignSymbol == idPartSymbol)
        {
            return true;
        }
        if (finalSignSymbol == 0)
        {
            if (idPartSymbol == 5 || idPartSymbol == 6)
            {
                return true;
            }
        }
        if (finalSignSymbol == 1)
        {
            if (idPartSymbol == 4 || idPartSymbol == 7)
            {
                return true;
            }
        }
        if (finalSignSymbol == 4)
        {
            if (idPartSymbol == 1)
            {
                return true;
            }
        }
        if (finalSignSymbol == 0)
        {
            if (idPartSymbol == 5)
            {
                return true;
            }
        }
        if (finalSignSymbol == 7)
        {
            if (idPartSymbol == 1)
            {
                return true;
            }
        }
        if (finalSignSymbol == 6)
        {
            if (idPartSymbol == 0)
            {
                return true;
            }
        }
        if (finalSignSymbol == 5)
        {
            if (idPartSymbol == 0)
            {
                return true;
            }
        }
        if (finalSignSymbol == 2)
        {
            if (idPartSymbol == 6 || idPartSymbol == 7)
            {
                return true;
            }
        }
        if (finalSignSymbol == 3)
        {
            if (idPartSymbol == 5 || idPartSymbol == 4)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Shows the lightning hammer and plays its animation from the start; Update calls this at most
    /// once while the hammer object stays inactive.
    /// </summary>
    internal void SetLightiningHammer()
    {
        lightiningHammer.SetActive(true);
        lightiningHammerAnim.Play("lightining_hammer", 0, 0);
    }

	#endregion
}
