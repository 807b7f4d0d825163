/*
 * Grows a vertical bridge of pooled segments while the pointer is held, then tips it over and
 * removes it once the player has passed. MouseIsDown lets Update stack segments 43 units apart,
 * each scaling up to 0.7 over growTime before the next is added. MouseIsUp calls EndBuilding,
 * which sets endBuidling. Update then calls RotateBridge every frame, which rotates bridgeObject
 * to -90 degrees and later calls DestroyBridge. DestroyBridge deactivates the segments and
 * restores the timers for the next bridge.
 */
using UnityEngine;
using System.Collections.Generic;
using Satsuma;
using DG.Tweening;

public class SH_BridgeController : MonoBehaviour {

    public ObjectsPool segments;

    public List<GameObject> bridge = new List<GameObject>();
    public SH_GameController game;

    public bool canBuild = true;
    public GameObject bridgeObject;
    public bool endBuidling;

    private bool rotate, mouseDown;

    /// <summary>
    /// Starts at 0.25, which is at least growTime in most tiers, so the first building frame adds
    /// the first segment instead of scaling a missing one.
    /// </summary>
    private float spawnTime = 0.25f;
    public float destroyTime = 0.5f;
    private float rotateTime, growTime = 0.14f;
    private float stars;

    /// <summary>
    /// Height budget in units. At 43 per segment and 645, segments are added while Count + 2 &lt;
    /// 15, so the bridge stops at 13 segments.
    /// </summary>
    public float limit;
    private float difficulty;

    void Start ()
    {
        difficulty = IslandsManager.Instance.currentGameObject.GetDifficultyInversedLerp(0.75f, 1.25f);
        limit = 645;
    }

    void Update ()
    {

        if (IslandsManager.Instance.currentGameObject.isRunning)
        {

            stars = IslandsManager.Instance.currentGameObject.GetStars();

            //build bridge over time
            if (mouseDown && canBuild && !game.platformsMoving)
            {

                // Higher star values shorten growTime, so segments grow faster. For example, stars
                // 1.5 gives 0.1 * difficulty / 1.5, and stars 3 or more fixes it at 0.02.
                if (stars < 0.3f)
                    growTime = 0.14f * difficulty;

                if (stars < 0.55f)
                    growTime = 0.13f * difficulty;
                else if (stars < 0.85f)
                    growTime = 0.12f * difficulty;
                else if (stars < 2)
                    growTime = 0.1f * difficulty / stars;
                else if (stars < 3)
                    growTime = 0.08f * difficulty / stars;
                else
                    growTime = 0.02f;
                
                //first increase current segment's scale.y to it's max height
                //once it's reached it's max height - add new segment
                if (spawnTime < growTime)
                {
                    spawnTime += Time.deltaTime;
                    // Height is linear in elapsed time: with growTime 0.14, after 0.07 seconds the
                    // scale is 0.07 * 5, or 0.35. The next line clamps the overshoot from the last
                    // frame.
                    bridge[bridge.Count - 1].transform.localScale = new Vector3(0.7f, spawnTime * (0.7f / growTime), 1);

                    if (bridge[bridge.Count - 1].transform.localScale.y > 0.7f)
                        bridge[bridge.Count - 1].transform.localScale = new Vector3(0.7f, 0.7f, 1);
                }
                else
                {
                    if (bridge.Count + 2 < limit/43)
                        AddSegment(bridge.Count);
                }

            }

            //mouse button released - stop building bridge - rotate bridge
            if (endBuidling)
                RotateBridge(-90);
            
            //rotate bridge 90 degrees up if rotate conditions are met
            if (rotate)
            {
                bridgeObject.transform.DORotate(new Vector3(0, 0, -90), 0.5f, RotateMode.Fast);
                rotate = false;
            }

        }

    }

    /// <summary>
    /// Places the segment 43 world units above the previous one, or at bridgeObject's position for
    /// the first. It resets the SH_Segment flags so none start set, and zeroes spawnTime so the new
    /// segment begins growing from scale 0.05.
    /// </summary>
    void AddSegment(int index)
    {

        GameObject temp = segments.Spawn();

        temp.transform.SetParent(bridgeObject.transform);

        if (index > 0)
            temp.transform.position = new Vector2(bridge[index - 1].transform.position.x, bridge[index - 1].transform.position.y + 43);
        else
            temp.transform.position = new Vector2(bridgeObject.transform.position.x, bridgeObject.transform.position.y);

        temp.transform.localScale = new Vector3(0.7f, 0.05f, 1);
        temp.GetComponent<SH_Segment>().grounded = false;
        temp.GetComponent<SH_Segment>().isLast = false;
        temp.GetComponent<SH_Segment>().good = false;
        temp.GetComponent<SH_Segment>().perfect = false;
        bridge.Add(temp);

        spawnTime = 0;

        game.segmentSound.Play();

    }

    /// <summary>
    /// While rotateTime is positive, this keeps requesting the rotation and holds destroyTime at
    /// 0.5. Afterwards it compares the game controller's x with the second-to-last segment, or the
    /// only one. After the player has been past it for destroyTime seconds, the bridge is
    /// destroyed.
    /// </summary>
    public void RotateBridge(float angle)
    {
        //rotate countdown timer
        if (rotateTime > 0)
        {
            destroyTime = 0.5f;
            rotate = true;
            rotateTime -= Time.deltaTime;
        }
        else
        {
            int index = 0;

            if (bridge.Count > 1)
                index = bridge.Count - 2;
            else
                index = bridge.Count - 1;

            //destroy the bridge if player has went past it 
            if (game.transform.position.x > bridge[index].transform.position.x)
            {
                if (destroyTime > 0)
                    destroyTime -= Time.deltaTime;
                else
                    DestroyBridge();
            }
        }

    }

    public void DestroyBridge()
    {

        foreach (GameObject obj in bridge)
        {
            obj.SetActive(false);
            obj.GetComponent<SH_Segment>().end = false;
            obj.GetComponent<SH_Segment>().isLast = false;
        }

        bridge.Clear();

        endBuidling = false;

        bridgeObject.transform.rotation = Quaternion.identity;

        // Restores the timers so the next bridge repeats the same rotate delay and first-segment
        // spawn.
        rotateTime = 0.5f;

        spawnTime = 0.25f;

    }

    public void MouseIsDown()
    {
        mouseDown = true;
    }

    public void MouseIsUp()
    {
        mouseDown = false;
        EndBuilding();
    }

    /// <summary>
    /// Ignored if a bridge is already ending, platforms are moving, or nothing was built. Only the
    /// topmost segment is marked isLast.
    /// </summary>
    void EndBuilding()
    {

        //finalise the bridge and stop building
        if (!endBuidling && !game.platformsMoving && bridge.Count > 0)
        {

            bridge[bridge.Count - 1].GetComponent<SH_Segment>().isLast = true;
            rotateTime = 0.5f;
            endBuidling = true;
            canBuild = false;

            //a single partly grown segment is grown to its full height
            if (bridge.Count == 1)
            {
                // With several segments, the top one keeps whatever partial height it had when the
                // button was released.
                if (bridge[0].transform.localScale.y < 0.7f)
                    bridge[0].transform.DOScaleY(0.7f, 0.25f);
            }

        }

    }

}
