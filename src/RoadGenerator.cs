/*
 * Keeps a fixed set of road pieces in a linked list, one JumpDistance apart, and moves pieces that
 * scroll past the camera's left edge to the right end. A hole is made by putting the generator's
 * own GameObject into the list as a marker. Jumper calls Init once, ReInit on restart, Step after
 * each landing to extend the road and find the player's node, and ReachNode for the landing
 * effects and power-up pickup. Each power-up entry spawns when the count of generated elements
 * reaches its threshold.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using Random = UnityEngine.Random;


public class RoadGenerator : MonoBehaviour
{
    public GameObject RoadPrefab;

    public float BaseHoleProbability = 0.2f;

    [Serializable]
    public class TTH_PowerUpData
    {
        public TTH_PowerUp PowerUpPrefab;
        public AudioSource PowerUpSoundSource;
        /// <summary>
        /// Base spacing, in generated elements, between spawns of this power-up.
        /// </summary>
        public int BaseDistance = 20;

        /// <summary>
        /// Element count at which this power-up next spawns; ReInit sets it from BaseDistance and
        /// difficulty, and each spawn raises it.
        /// </summary>
        internal int mNextPowerUpDistance;

        public TTH_PowerUpData(TTH_PowerUp prefab, int BaseDistance = 20)
        {
            this.BaseDistance = BaseDistance;
            this.PowerUpPrefab = prefab;
            this.mNextPowerUpDistance = BaseDistance;
        }
        public TTH_PowerUpData()
        {
            this.BaseDistance = 20;
            this.PowerUpPrefab = null;
            this.mNextPowerUpDistance = BaseDistance;
        }
    }

    public List<TTH_PowerUpData> PowerUpList = new List<TTH_PowerUpData>();

	/// <summary>
	/// Road from left to right; entries equal to mEmpty are holes.
	/// </summary>
	private LinkedList<GameObject> mRoad = new LinkedList<GameObject>();
    private ObjectsPool mPool;

    /// <summary>
    /// Net cells the player has advanced; this is the distance used for scoring.
    /// </summary>
    private int mStepCounter = 0;

    private Vector2 mScreenBoundsX;
    private GameObject mEmpty;
    private Jumper mPlayer;
    private LinkedListNode<GameObject> mPlayerNode;

    /// <summary>
    /// Elements generated since the last reset, compared with the power-up thresholds.
    /// </summary>
    private int mAllGeneratedRoadElements = 0;

    private Vector3 mCameraStartPosition;
    private Vector3 mPlayerStartPosition;
    private Vector3 mPlayerStartSize;

    void Start ()
	{
	    mPool = GetComponent<ObjectsPool>();
	    mEmpty = gameObject;
	}

    public void Init(Jumper player)
    {
        mPlayer = player;

        // View width in world units, but never less than the view height; e.g. orthographic size
        // 540 at 16:9 gives 1920.
        float screenBoundsX = Mathf.Max(2 * Camera.main.orthographicSize * Camera.main.aspect, 2 * Camera.main.orthographicSize);
	    // E.g. a width of 1920 with a 200 cell gives 9 + 4 = 13 pieces.
	    int elementsNum = Mathf.FloorToInt(screenBoundsX / mPlayer.JumpDistance) + 4; // 3 for left hole  and 1 for center jump

        for (int i = 0; i < elementsNum; i++)
        {
            GameObject obj = Instantiate(RoadPrefab);
            mRoad.AddLast(obj);
        }

        // The start camera position, player position and sprite size are stored once so ReInit can
        // restore them.
        mCameraStartPosition = Camera.main.transform.position;
        mPlayerStartPosition = mPlayer.transform.parent.position;
        mPlayerStartSize = mPlayer.GetComponent<SpriteRenderer>().bounds.size;

        ReInit();
    }

    public void ReInit()
    {
        //kill extra empty elements
        while (mRoad.Remove(mEmpty));

        //clean up road
        foreach (var obj in mRoad)
        {
            // Power-ups left on pieces are destroyed so a restart begins with a clear road.
            TTH_PowerUp[] children = obj.GetComponentsInChildren<TTH_PowerUp>();
            foreach (var t in children)
            {
                Destroy(t.gameObject);
            }
        }

        mPlayerNode = mRoad.First;

        Camera.main.transform.position = mCameraStartPosition;
        mPlayer.transform.parent.position = mPlayerStartPosition;
        mPlayer.transform.localPosition = Vector3.zero;

        // The road row sits 0.45 of the player's sprite height below the parent's start y.
        float posY = mPlayerStartPosition.y-0.45f*mPlayerStartSize.y;

        mScreenBoundsX.x = Camera.main.transform.position.x - Camera.main.orthographicSize * Camera.main.aspect;
        mScreenBoundsX.y = mScreenBoundsX.x + 2 * Camera.main.orthographicSize * Camera.main.aspect;

        //set initial roads position
        float curPos = mPlayer.transform.position.x - mRoad.Count * mPlayer.JumpDistance;
        // Pieces are laid out from Count cells left of the player, so the last one lands one cell
        // left of the player; e.g. 13 pieces 200 apart span x - 2600 to x - 200. The generation
        // pass below then moves the off-screen ones to the right.
        var tmp = mRoad.First;
        int i = 0;
        do
        {
            tmp.Value.transform.position = new Vector3(curPos + (i++) * mPlayer.JumpDistance, posY, mPlayer.transform.position.z);
            tmp = tmp.Next;
        } while (tmp != null);

        //set spawn distances for powerups
        foreach (var curPowerUp in PowerUpList)
        {
            // E.g. BaseDistance 20 at difficulty 0.5 gives floor(40 + 20) = 60.
            curPowerUp.mNextPowerUpDistance = Mathf.FloorToInt(2f * curPowerUp.BaseDistance + curPowerUp.BaseDistance * 2f * IslandsManager.Instance.currentGameObject.GetDifficulty());
        }

        mAllGeneratedRoadElements = 0;
        mStepCounter = 0;

        // The first fill passes false so no power-ups appear at the start.
        GenerateRoadElements(false);

        // If the player stands over a hole, the next node becomes the player's node and every
        // piece shifts one cell left, which puts that piece under the player.
        if (!FindPlayerNode())
        {
            mPlayerNode = mPlayerNode.Next;
            ShiftRoad(-1);
        }

        // The count restarts as the number of nodes to the right of the player.
        mAllGeneratedRoadElements = 0;
        var curNode = mPlayerNode;
        while (curNode.Next != null)
        {
            curNode = curNode.Next;
            ++mAllGeneratedRoadElements;
        }
    }

    /// <summary>
    /// A hole has no transform of its own, so its x comes from a neighbouring real piece one cell
    /// away.
    /// </summary>
    private float GetNodePosition(LinkedListNode<GameObject> node)
    {
        if (node.Value != mEmpty)
        {
            return node.Value.transform.localPosition.x;
        }
        else if (node.Previous != null)
        {
            return node.Previous.Value.transform.localPosition.x + mPlayer.JumpDistance;
        }
        else
        {
            return node.Next.Value.transform.localPosition.x - mPlayer.JumpDistance;
        }
    }

    /// <summary>
    /// Resets piece tints, then walks left to right and stops at the first node within half a cell
    /// of the player, e.g. within 100 for a cell of 200. Returns true only when that node is a real
    /// piece.
    /// </summary>
    private bool FindPlayerNode()
    {
        foreach (var obj in mRoad)
        {
            SpriteRenderer sr = obj.GetComponent<SpriteRenderer>();
            if (sr != null)
            {
                sr.color = Color.white;
            }
        }

        float closestDistance = 0;
        var curNode = mRoad.First;
        do
        {
            mPlayerNode = curNode;
            closestDistance = GetNodePosition(mPlayerNode);
            curNode = curNode.Next;
        } while (curNode != null && Mathf.Abs(closestDistance - mPlayer.transform.position.x) > mPlayer.JumpDistance * 0.5f);

        if (curNode != null)
        {
            return (mPlayerNode.Value != mEmpty) ? true : false;
        }
        else
        {
            Debug.LogError("This shouldn't happen! There is no road arround player!");
            return false;
        }
    }

    public void ReachNode()
    {
        // Debug builds darken each piece that is reached.
        if (Debug.isDebugBuild)
        {
            SpriteRenderer sr = mPlayerNode.Value.GetComponent<SpriteRenderer>();
            if (sr != null)
            {
                sr.color = Color.black;
            }
        }

        //spawn little animation
        var splash = mPool.Spawn();
        splash.transform.position = mPlayerNode.Value.transform.position;

        // A short downward punch on the piece marks the landing.
        mPlayerNode.Value.transform.DOPunchPosition(Vector3.up * (-10f), 0.25f, 10);

        TTH_PowerUp[] children = mPlayerNode.Value.GetComponentsInChildren<TTH_PowerUp>();
        foreach (var t in children)
        {
            // If OnGet returns true the power-up is destroyed; otherwise it is detached so its own
            // effect can finish.
            if (t.GetComponent<TTH_PowerUp>().OnGet())
            {
                Destroy(t.gameObject);
            }
            else
            {
                t.transform.parent = null;
            }
        }
    }

    /// <summary>
    /// Moves every real piece by count cells; holes have no transform to move.
    /// </summary>
    private void ShiftRoad(int count)
    {
        foreach (var obj in mRoad)
        {
            if (obj != mEmpty)
            {
                obj.transform.localPosition += Vector3.right * count * mPlayer.JumpDistance;
            }
        }
    }

    /// <summary>
    /// Recycles nodes from the left end until the first one is within a cell of the view's left
    /// edge. Each real piece is placed one cell after the last node, and a hole may be put in
    /// before it.
    /// </summary>
    private void GenerateRoadElements(bool powerups = true)
    {
        mScreenBoundsX.x = Camera.main.transform.position.x - Camera.main.orthographicSize * Camera.main.aspect;
        mScreenBoundsX.y = Camera.main.transform.position.x + Camera.main.orthographicSize * Camera.main.aspect;

        var obj = mRoad.First.Value;
        var tmpPos = GetNodePosition(mRoad.First);

        float lastPos = GetNodePosition(mRoad.Last);

        float curProbability = BaseHoleProbability;

        float killZone_X = mScreenBoundsX.x - mPlayer.JumpDistance;

        while (tmpPos < killZone_X)
        {
            var children = obj.GetComponentsInChildren<TTH_PowerUp>();
            // Completes running tweens, such as the landing punch, before the piece is moved.
            DOTween.Kill(obj.transform, true);
            foreach (var t in children)
            {
                Destroy(t.gameObject);
            }

            // A hole is only considered while the last node is a real piece, so a hole is never
            // appended right after another hole.
            bool objActive = mRoad.Last.Value != mEmpty;
            
            mRoad.RemoveFirst();
            lastPos += mPlayer.JumpDistance;

            if (objActive)
            {
                // Hole chance is the running probability plus an offset from
                // GetDifficultyLerp(-0.025, 0.025).
                if (Random.Range(0f, 1f) <= curProbability + IslandsManager.Instance.currentGameObject.GetDifficultyLerp(-0.025f, 0.025f))
                {
                    objActive = false;
                    // The hole takes up a cell, so the next piece is placed one cell further
                    // right.
                    lastPos += mPlayer.JumpDistance;

                    mRoad.AddLast(mEmpty);

                    curProbability = BaseHoleProbability;

                    mAllGeneratedRoadElements += 1;

                    // After a hole the chance resets to the base and drops by 40%, e.g. 0.2 to
                    // 0.12. Each piece without a hole raises it by 20%: 0.144, then 0.1728.
                    curProbability -= curProbability * 0.4f;
                }
                else
                {
                    curProbability += curProbability * 0.2f;
                }
            }

            // A recycled hole marker is dropped; only real pieces are moved and appended again.
            if (obj != mEmpty)
            {
                obj.transform.localPosition = new Vector3(lastPos, obj.transform.localPosition.y,
                    obj.transform.localPosition.z);

                mRoad.AddLast(obj);
                ++mAllGeneratedRoadElements;

                objActive = true;

                if (powerups)
                {
                    foreach (var curPowerUp in PowerUpList)
                    {
                        if (mAllGeneratedRoadElements >= curPowerUp.mNextPowerUpDistance && curPowerUp.PowerUpPrefab != null)
                        {
                            var powerUp = Instantiate(curPowerUp.PowerUpPrefab.gameObject, Vector3.zero, Quaternion.identity);
                            powerUp.GetComponent<TTH_PowerUp>().data = curPowerUp;
                            powerUp.transform.parent = obj.transform;
                            powerUp.transform.localPosition = Vector3.up * powerUp.GetComponent<SpriteRenderer>().bounds.size.y;

                            // Spacing shrinks as elements build up: BaseDistance 20 after 100
                            // elements gives floor(20 * 0.85) = 17. The next line keeps at least
                            // 17 plus one per 1000 score.
                            int powerUpOffset = Mathf.FloorToInt(curPowerUp.BaseDistance*(1f - 0.03f * mAllGeneratedRoadElements / curPowerUp.BaseDistance));
                            curPowerUp.mNextPowerUpDistance += Mathf.Max(17 + IslandsManager.Instance.currentGameObject.GetScore() / 1000, powerUpOffset);
                        }
                    }
                }
            }

            // The ends of the list changed, so the first and last positions are read again.
            obj = mRoad.First.Value;
            tmpPos = GetNodePosition(mRoad.First);
            lastPos = GetNodePosition(mRoad.Last);
        }
    }

    /// <summary>
    /// Adds the cells jumped, extends the road and finds the landing node. On a hole it takes one
    /// cell back off the distance, sets mPlayerNode to the node before, and returns false.
    /// </summary>
    public bool Step(int count)
    {
        mStepCounter += count;
        GenerateRoadElements();

        if (!FindPlayerNode())
        {
            mStepCounter--;
            mPlayerNode = mPlayerNode.Previous;
            return false;
        }

        return true;
    }

    public int GetDistance()
    {
        return mStepCounter;
    }

    // Update is called once per frame
    void Update () {
	    
	}
}
