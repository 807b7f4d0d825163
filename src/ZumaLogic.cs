/*
 * Runs a chain-of-balls game along a curved path. ZumaSpawner appends new balls to currentBalls,
 * so index 0 is the ball furthest along the path and the last index is the newest. Each running
 * frame, Update drives the tail forward and AdjustBallsForward shoves the balls ahead of it so
 * neighbours stay two radii apart; during a rewind, or when a gap opens, it instead pulls the
 * front back with AdjustBallsBackward. AddBallAfter and AddBallBefore insert balls, respace the
 * chain and later run CheckForPopping to remove runs of three or more matching ballIds. Powerups
 * are children of balls and react to the OnBallPopped message sent before a ball is destroyed.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using DG.Tweening;

public class ZumaLogic : MonoBehaviour {

    //Current progress
    public static ZumaLogic Instance { get; private set; }
    /// <summary>
    /// Taken from the same GameObject in Awake; GameOverProcedure disables it and DoRestartGame
    /// enables it again.
    /// </summary>
    public ZumaSpawner spawner { get; private set; }
    /// <summary>
    /// Ordered front to back: index 0 is furthest along the path and new spawns are appended, and
    /// every index-based method here relies on this order.
    /// </summary>
    public List<ZumaBall> currentBalls = new List<ZumaBall>();
    public Image stopDisplay;

    //PROGRESS
    public int minimumBallCount = 6;
    public float ballSpeed = 100;
    public float difficultySpeedMulipier = 0.15f;
    /// <summary>
    /// The target spacing is twice this value. With 34.5, neighbours sit 69 apart, count as
    /// touching up to 2.05 radii (70.725) and count as a gap beyond 1.05 spacings (72.45).
    /// </summary>
    public float ballRadius = 34.5f;
    public int basePointValue = 50;
    public int pointsPerColorwipeBall = 15;
    /// <summary>
    /// Seconds of running game time that PopCheckDelay waits after an insertion before it looks for
    /// a match.
    /// </summary>
    public float popCheckDelay = 0.02f;
    public float stopDuration = 10;
    public float rewindBorderT = 0.1f;
    public float powerupSpawnInterval = 10;
    /// <summary>
    /// SpawnPowerup only picks among this many balls, counted from the front of the chain.
    /// </summary>
    public int powerupSpawnPositionLimit = 20;
    public bool reverseOnGap = true;
    /// <summary>
    /// Counts down only while no stop is active, and is reset to 0.8 to 1.2 times
    /// powerupSpawnInterval after each spawn.
    /// </summary>
    private float powerupSpawnCd = 10;
    /// <summary>
    /// While this is positive, Update moves no balls and spawns no powerups.
    /// </summary>
    private float stopLeft = 0;
    /// <summary>
    /// Set by OnRewindPicked; Update clears it once the newest ball reaches rewindBorderT.
    /// </summary>
    private bool rewind = false;
    public bool colorwipe { get; set; }
    /// <summary>
    /// Set by GameOverProcedure to halt Update and block a second game-over run; Start clears it.
    /// </summary>
    public bool finished = false;
    public GameObject[] powerups;
    //SOUND
    public AudioClip[] ballArrivalSounds;
    public AudioClip[] ballPopSounds;
    public AudioClip soundEnd;
    private AudioSource audioSource;

    public GameObject effectOfBallArrival;

    //Difficulty modifier between 1 and 2
    public float GetDifficulty() {
        float increasePerScore = 0.001f;   //*multiple games = hard
        // Grows linearly with score and is scaled by the game's modifier, so score 500 with
        // modifier 0 gives 1 + 0.001 * 500 = 1.5.
        float diff = 1+increasePerScore * IslandsManager.Instance.currentGameObject.GetScore()
            * (1 + IslandsManager.Instance.currentGame.difficultyModifier);
        return diff;
    }

    public float GetSpeedMultiplier() {
        // With the default 0.15 and a difficulty of 1.5, this gives 1 + 0.15 * 1.5 = 1.225.
        return 1 + difficultySpeedMulipier * GetDifficulty();
    }

    public float GetBallSpeed() {
        // A chain shorter than minimumBallCount moves at four times the base speed and ignores
        // difficulty; otherwise the example above gives 100 * 1.225 = 122.5.
        if(Instance.currentBalls.Count < minimumBallCount) {
            return 4 * ballSpeed;
        } else {
            return ballSpeed * GetSpeedMultiplier();
        }
    }

    private void Awake() {
        // Other components reading ZumaLogic.Instance depend on this Awake having run first.
        Instance = this;
        audioSource = GetComponent<AudioSource>();
        spawner = GetComponent<ZumaSpawner>();
    }
    private void Start() {
        finished = false;
        // This evaluates to 1, a full bar, before the display is hidden.
        stopDisplay.fillAmount = stopDuration / stopDuration;
        stopDisplay.transform.parent.gameObject.SetActive(false);
        colorwipe = false;
    }

    private void Update() {

        if(IslandsManager.Instance.currentGameObject.isRunning && !finished) {

            //Freeze all balls
            if(stopLeft > 0) {
                // The freeze drains faster at higher difficulty, so with a 1.225 multiplier a
                // 10-second stop lasts about 8.2 seconds.
                stopLeft -= Time.deltaTime * GetSpeedMultiplier();
                stopDisplay.fillAmount = stopLeft / stopDuration;
                stopDisplay.transform.parent.gameObject.SetActive(stopLeft > 0);
            }
            else {
                stopDisplay.transform.parent.gameObject.SetActive(false);
                //Spawn powerup
                powerupSpawnCd -= Time.deltaTime;
                if(powerupSpawnCd <= 0) {
                    SpawnPowerup();
                    // With the default interval of 10, the next powerup comes 8 to 12 seconds
                    // later.
                    powerupSpawnCd = powerupSpawnInterval * UnityEngine.Random.Range(0.8f, 1.2f);
                }
                bool doRewind = false;
                if(rewind && currentBalls.Count > 0) {
                    // Rewind continues only while the newest ball is past rewindBorderT, and once
                    // it reaches that point both flags drop together.
                    doRewind = rewind = currentBalls[currentBalls.Count - 1].pathLogic.currentT > rewindBorderT;
                }

                //Check for backward movement due to gaps created by certain events
                if(reverseOnGap) {
                    // Any neighbouring pair farther apart than 1.05 spacings counts as a gap and
                    // moves the whole chain backward this frame.
                    for(int i = 0; i < currentBalls.Count - 2; i++) {
                        ZumaBall ball1 = currentBalls[i];
                        ZumaBall ball2 = currentBalls[i + 1];
                        float dist = (ball2.transform.position - ball1.transform.position).magnitude;
                        float targetDist = ballRadius * 2;
                        if(dist > 1.05f * targetDist) {
                            doRewind = true;
                            break;
                        }
                    }
                }
                //Move all balls by adjusting t.
                if(!doRewind) {
                    int last = currentBalls.Count - 1;
                    if(last >= 0) {
                        // Only the tail is driven directly, and AdjustBallsForward passes the push
                        // along to every ball ahead that is closer than the spacing.
                        currentBalls[last].MoveByDist(GetBallSpeed() * Time.deltaTime);
                        AdjustBallsForward(last, true);
                    }
                }
                else {
                    int first = 0;
                    if(first < currentBalls.Count) {
                        // The rewind powerup pulls the front back at base speed, while a gap alone
                        // pulls it back at double speed; AdjustBallsBackward then drags the
                        // following balls along.
                        currentBalls[first].MoveByDist(-(rewind?1:2) * GetBallSpeed() * Time.deltaTime);
                        AdjustBallsBackward(first, true);
                    }
                }
            }
        }
    }

    public void SpawnPowerup() {
        int id = UnityEngine.Random.Range(0, powerups.Length);
        GameObject poweup = powerups[id];

        //Now we only spawn the powerups at the *end* of the line
        int pos = UnityEngine.Random.Range(0, Mathf.Min(currentBalls.Count, powerupSpawnPositionLimit));

        // The powerup can only go on balls from index 0 up to min(Count,
        // powerupSpawnPositionLimit) - 1, which is the front of the chain.
        ZumaBall ballAtPos = currentBalls[pos];
        poweup = Instantiate(poweup, ballAtPos.transform.position, ballAtPos.transform.rotation);
        // As a child, the powerup moves with the ball and receives the OnBallPopped broadcast when
        // that ball is popped or colour-wiped.
        poweup.transform.parent = ballAtPos.transform;
        //Powerup outline is in the ball's color
        poweup.GetComponent<SpriteRenderer>().color = ballAtPos.ballColor;
    }

    public void OnBallSpawned(ZumaBall b) {
        currentBalls.Add(b);
    }

    public void AddBallAfter(ZumaBall newBall, ZumaBall oldBall) {
        //Find old ball, take its spot
        int index = 0;
        // oldBall must be in currentBalls, because this search has no bound of its own.
        while(currentBalls[index] != oldBall) {
            index++;
        }
        ZumaBall oldBallBehind = (oldBall);
        newBall.pathLogic.currentT = oldBallBehind.pathLogic.currentT;
        // The new ball starts one spacing further back along the path and takes the next index,
        // behind the hit ball.
        newBall.pathLogic.MoveByDist(-2 * ballRadius);
        newBall.pathLogic.ForceUpdatePosition();
        index++;
        currentBalls.Insert(index, newBall);
        AdjustBalls(index);
        // The match check is deferred by popCheckDelay and is started by name with the insertion
        // index.
        StartCoroutine("PopCheckDelay", index);
    }

    public void AddBallBefore(ZumaBall newBall, ZumaBall oldBall) {
        //Find old ball, take its spot
        int index = 0;
        while(currentBalls[index] != oldBall) {
            index++;
        }
        ZumaBall oldBallInfront = (oldBall);
        newBall.pathLogic.currentT = oldBallInfront.pathLogic.currentT;
        // The new ball starts one spacing ahead and takes the hit ball's index, which pushes that
        // ball one place back.
        newBall.pathLogic.MoveByDist(2 * ballRadius);
        newBall.pathLogic.ForceUpdatePosition();
        currentBalls.Insert(index, newBall);
        AdjustBalls(index);
        StartCoroutine("PopCheckDelay", index);
    }

    private void AdjustBalls(int newOne) {
        // Pushes the balls ahead of the new one forward, pushes the balls behind it back, then
        // walks the whole chain from the tail forward so the spacing holds end to end.
        AdjustBallsForward(newOne, true);
        AdjustBallsBackward(newOne, true);
        AdjustBallsForward(currentBalls.Count - 1, true);
    }

    //Adjust all the balls to reach the requested one by moving them forward
    public void AdjustBallsForward(int firstOne, bool checkForPopping = false) {
        for(int current = firstOne - 1; current >= 0; current--) {
            //If too close:
            //Push forward
            Vector3 dist = currentBalls[current].transform.position - currentBalls[current+1].transform.position;
            // The mean T gives the path direction between the pair, and projecting onto it yields
            // their separation along the path rather than the straight-line distance.
            float avgT = (currentBalls[current].pathLogic.currentT + currentBalls[current + 1].pathLogic.currentT) / 2;
            //Component of distance moved forward as they move
            float velocityDot = Vector3.Dot(dist, currentBalls[current].pathLogic.path.GetDirection(avgT));
            // A pop is only considered when the ball ahead has the same ballId and is not yet
            // touching, so only a push that closes a gap can trigger a match.
            bool doPopCheck = checkForPopping && current>0 && currentBalls[current].ballId == currentBalls[current - 1].ballId;
            //Make sure the other ball is actually close too
            if(doPopCheck) {
                float pairdot = (currentBalls[current].transform.position - currentBalls[current - 1].transform.position).magnitude;
                doPopCheck = pairdot > 2.05f * ballRadius;
            }
            // This is the shortfall from the spacing: at radius 34.5 with a separation of 60, diff
            // is 69 - 60 = 9, and the ball moves 9 forward.
            float diff = (2 * ballRadius - velocityDot);
            if(diff > 0) {
                currentBalls[current].MoveByDist(diff);
                if(doPopCheck) {
                    float pairdot = (currentBalls[current].transform.position - currentBalls[current - 1].transform.position).magnitude;
                    if(pairdot <= 2.05f * ballRadius) {
                        bool popped = CheckForPopping(current);
                        // Stop after a pop, because the removal shifted the indices this loop
                        // uses.
                        if(popped) return;
                    }
                }
            }
            else {
                // The first pair already spaced apart ends the walk, so balls further ahead are
                // not pushed and gaps stay open.
                break;
            }
        }
    }

    //Adjust all the balls to reach the requested one by moving them backward
    public void AdjustBallsBackward(int firstOne, bool checkForPopping = false) {
        for(int current = firstOne + 1; current < currentBalls.Count; current++) {
            //If too close:
            //Push backward
            Vector3 dist = currentBalls[current].transform.position - currentBalls[current - 1].transform.position;
            float avgT = (currentBalls[current].pathLogic.currentT + currentBalls[current - 1].pathLogic.currentT) / 2;
            //Component of distance moved forward as they move
            float velocityDot = -Vector3.Dot(dist, currentBalls[current].pathLogic.path.GetDirection(avgT));
            bool doPopCheck = checkForPopping && current<currentBalls.Count-1 && currentBalls[current].ballId == currentBalls[current + 1].ballId;
            //Make sure the other ball is actually close too
            if(doPopCheck) {
                float pairdot = (currentBalls[current].transform.position - currentBalls[current + 1].transform.position).magnitude;
                doPopCheck = pairdot > 2.05f * ballRadius;
            }
            float diff = (2 * ballRadius - velocityDot);
            if(diff > 0) {
                // Moves back by the shortfall, so at radius 34.5 a ball 60 behind its predecessor
                // moves 9 further back.
                currentBalls[current].MoveByDist(-diff);
                if(doPopCheck) {
                    float pairdot = (currentBalls[current].transform.position - currentBalls[current + 1].transform.position).magnitude;
                    if(pairdot <= 2.05f * ballRadius) {
                        bool popped = CheckForPopping(current);
                        if(popped) return;
                    }
                }
            }
            else {
                break;
            }
        }
    }

    IEnumerator PopCheckDelay(int sourceIndex) {
        //Wait before you check for popping
        float t = 0;
        // Only running game time counts, because the inner loop waits out pauses.
        while(t < popCheckDelay) {
            t += Time.deltaTime;
            yield return null;
            while(!IslandsManager.Instance.currentGameObject.isRunning) {
                yield return null;
            }
        }
        CheckForPopping(sourceIndex);
    }

    //Return true if popped balls
    private bool CheckForPopping(int sourceIndex) {
        //Check if 3+ balls are close
        int ballId = currentBalls[sourceIndex].ballId;
        // The run grows from sourceIndex in both directions over neighbours with the same ballId
        // within 2.05 radii, and a gap ends it even when colours match.
        int first, last;
        first = last = sourceIndex;
        //Check for ballIds, not for isClose, that happens somewhere else
        while(first > 0 && currentBalls[first-1].ballId == ballId) {
            //Check distance
            if((currentBalls[first].transform.position - currentBalls[first-1].transform.position).magnitude > 2.05f * ballRadius) {
                break;
            }
            first--;
        }
        while(last < currentBalls.Count-1 && currentBalls[last+1].ballId == ballId) {
            //Check distance
            if((currentBalls[last].transform.position - currentBalls[last+1].transform.position).magnitude > 2.05f * ballRadius) {
                break;
            }
            last++;
        }
        int count = last - first + 1;
        // Runs of three or more pop, but points cover only the balls beyond two, so 4 matching
        // balls give 2 * 50 = 100 points.
        int popping = count - 2;
        if(popping > 0) {
            //Give points!
            Vector3 position = currentBalls[sourceIndex].transform.position - Camera.main.transform.position;
            int points = basePointValue * popping;
            GivePoints(points, position);
            //Destroy all
            for(int i = first; i <= last; i++) {
                // Each pass removes at index first because RemoveAt shifts the next ball down, and
                // OnBallPopped goes out before destruction so child powerups can react.
                currentBalls[first].BroadcastMessage("OnBallPopped", SendMessageOptions.DontRequireReceiver);
                Destroy(currentBalls[first].gameObject);
                currentBalls.RemoveAt(first);
            }
            PlayPopSound();
            return true;
        }
        else {
            return false;
        }
    }

    private void GivePoints(int points, Vector3 position) {
        BFComboLogic.Instance.AddPoints(points, position, true);
    }

    public void GameOver() {
        // StartCoroutine runs GameOverProcedure up to its first yield, which sets finished at
        // once, so repeated calls start it only once.
        if(!finished) {
            StartCoroutine("GameOverProcedure");
        }
        stopLeft = 0;
        stopDisplay.fillAmount = stopLeft / stopDuration;
        stopDisplay.transform.parent.gameObject.SetActive(stopLeft > 0);

        //Destroy all powerups
        ZumaBall[] balls = GameObject.FindObjectsOfType<ZumaBall>();
        foreach(ZumaBall b in balls) {
            // Only ZumaBall objects that are not on the path are destroyed here, and
            // GameOverProcedure removes the chain.
            if(!b.OnPath) {
                Destroy(b.gameObject);
            }
        }
    }

    IEnumerator GameOverProcedure() {
        // Disabling the spawner and setting finished stops new balls and Update movement, so this
        // coroutine alone moves balls.
        spawner.enabled = false;
        finished = true;
        audioSource.loop = true;
        audioSource.clip = soundEnd;
        audioSource.Play();
        //Touched end - remove this ball finally only
        var fallingBall = currentBalls[0];
        MoveAlongPath mapLogic = fallingBall.pathLogic;
        while(!mapLogic.IsFinished()) {
            // The last path segment starts at T = points.Length - 2; with 5 points, T = 3.5 gives
            // t = 0.5 and half scale, and Lerp clamps t so the ball keeps full size before that
            // segment.
            fallingBall.MoveByDist(GetBallSpeed() * Time.deltaTime);
            //t: where ball is on last section - 0 to 1
            float t = mapLogic.currentT - (mapLogic.path.points.Length - 2);
            //Scale: shrink to zero
            fallingBall.transform.localScale = Vector3.one * Mathf.Lerp(1f, 0f, t);
            yield return null;
            while(!IslandsManager.Instance.currentGameObject.isRunning) {
                yield return null;
            }
        }
        // The ball that reached the end is hidden, then each ball is destroyed one per wait,
        // pausing while the game is paused, before EndGame runs.
        currentBalls[0].transform.localScale = Vector3.zero;
        while(currentBalls.Count > 0) {
            Destroy(currentBalls[0].gameObject);
            currentBalls.RemoveAt(0);
            yield return new WaitForSeconds(0.001f); //So pacman doesn't GameOver again
            while(!IslandsManager.Instance.currentGameObject.isRunning) {
                yield return null;
            }
        }
        IslandsManager.Instance.currentGameObject.EndGame(true);
    }

    public void DoRestartGame() {
        // Destroys every ZumaBall in the scene, whether it is on the path or not.
        ZumaBall[] balls = GameObject.FindObjectsOfType<ZumaBall>();
        foreach(ZumaBall b in balls) {
            Destroy(b.gameObject);
        }
        currentBalls.Clear();
        // Start resets finished, colorwipe and the stop display, and the looping end sound is then
        // turned off.
        Start();
        spawner.enabled = true;
        audioSource.loop = false;
    }

    //Counts down 10 seconds
    public void OnStopPicked() {
        // Update drains this value scaled by the speed multiplier.
        stopLeft = stopDuration;
    }

    //Toggles to true
    public void OnRewindPicked() {
        rewind = true;
    }

    public void OnColorwipePicked() {
        colorwipe = true;
        ZumaLauncher.instance.AddPurgeDisplay();
    }

    public void PlayArrivalSound() {
        // Nothing plays when no clips are assigned; otherwise a random clip plays alongside any
        // current sound.
        if(ballArrivalSounds.Length > 0) {
            AudioClip clip = ballArrivalSounds[UnityEngine.Random.Range(0, ballArrivalSounds.Length)];
            audioSource.PlayOneShot(clip);
        }
    }

    public void PlayPopSound() {
        if(ballPopSounds.Length > 0) {
            AudioClip clip = ballPopSounds[UnityEngine.Random.Range(0, ballPopSounds.Length)];
            audioSource.PlayOneShot(clip);
        }
    }

    public void RemoveColor(int ballId, Vector3 hitpos) {
        //Collect all balls of the right color and remove them
        int count = 0;
        // The index only advances when a ball is kept, because RemoveAt moves the next ball into
        // position i.
        for(int i = 0; i < currentBalls.Count;) {
            if(currentBalls[i].ballId == ballId) {
                //Give points for particle effect
                currentBalls[i].BroadcastMessage("OnBallPopped", SendMessageOptions.DontRequireReceiver);
                //Remove
                Destroy(currentBalls[i].gameObject);
                currentBalls.RemoveAt(i);
                count++;
                //Don't increment
            }
            else {
                i++;
            }
        }
        // The sound plays and the flag clears even when no ball matched.
        PlayPopSound();
        colorwipe = false;
        // Each removed ball earns pointsPerColorwipeBall points, so 7 balls give 7 * 15 = 105.
        BFComboLogic.Instance.AddPoints(count * pointsPerColorwipeBall, hitpos - Camera.main.transform.position, true);
    }
}
