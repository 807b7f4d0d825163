/*
 * Drives the player of a hopping game. Jump starts a jump animation, an animation event sets
 * mEndAnim, and the next running Update asks RoadGenerator whether the landing cell holds a road
 * piece. A landing on a road piece awards score scaled by a decaying boost timer. A landing in a
 * hole plays the splash animation. RestartGame, PauseGame, ResumeGame and ContinueGame switch the
 * animator and reset per-run state.
 */
using UnityEngine;

public class Jumper : MonoBehaviour
{
    /// <summary>
    /// Width of one road cell in world units; local x offsets are divided by it to count the cells
    /// jumped.
    /// </summary>
    public readonly int JumpDistance = 200;

    public Sprite IdleFrame;

    public float BoostTime = 10f;
    public int BoostSteps = 5;

    public AudioSource ShortJumpSound;
    public AudioSource LongJumpSound;
    public AudioSource SplashSound;

    /// <summary>
    /// Seconds of boost left. It drains by frame time, grows on each landing up to BoostTime, and
    /// raises the per-cell score.
    /// </summary>
    private float mRemainingBoost;
    /// <summary>
    /// Blocks new jumps while an animation plays; it is cleared on a road landing or by
    /// OnSplashEnd.
    /// </summary>
    private bool mIsOnAnim = false;
    private bool mEndAnim = false;

    private Animator mAnimator;
    private RoadGenerator mRoadGenerator;
    private int mPrevDistance = 0;

    /// <summary>
    /// Jump asked for late in the current jump; it is tried right after landing.
    /// </summary>
    private string nextAnimName;

	void Start ()
	{
	    mAnimator = GetComponent<Animator>();
	    mRoadGenerator = GameObject.Find("roadgenerator").GetComponent<RoadGenerator>();

        mRoadGenerator.Init(this);
	}

    private void RestartGame()
    {
        transform.localPosition = Vector3.zero;
        GetComponent<SpriteRenderer>().sprite = IdleFrame;
        mAnimator.enabled = true;
        mAnimator.StopPlayback();
        mAnimator.Play("GetReady");
        mEndAnim = false;
        mIsOnAnim = false;
        mRoadGenerator.ReInit();
        mPrevDistance = 0;
        mRemainingBoost = 0;
    }

    private void PauseGame()
    {
        mAnimator.enabled = false;
    }

    private void ResumeGame()
    {
        mAnimator.enabled = true;
    }

    private void ContinueGame(Minigame.ContinueGameParam param)
    {
        mAnimator.enabled = true;
        // Writes the time bonus into the parameter object passed in.
        param.TimeBonus = 10;
    }

	void Update ()
	{
	    if (IslandsManager.Instance.currentGame.isRunning)
	    {
	        mRemainingBoost = Mathf.Max(mRemainingBoost - Time.deltaTime, 0);

	        if (mEndAnim)
	        {
                // Rounding the sprite's animated local x over JumpDistance gives the cells jumped,
                // e.g. 400 / 200 = 2; false from Step means the landing cell is a hole.
                if (!mRoadGenerator.Step(Mathf.RoundToInt(transform.localPosition.x / JumpDistance)))
                {
                    // Moves the parent back one cell, so together with the translate below it ends
                    // one cell short, on the node Step stepped back to.
                    transform.parent.Translate(Vector3.left * JumpDistance);
                    mAnimator.Play("Splash");
                    SplashSound.Play();
                }
                else
                { 
                    mRoadGenerator.ReachNode();
                
                    mIsOnAnim = false;

                    // Adds BoostTime / BoostSteps times a difficulty factor from
                    // GetDifficultyInversedLerp(0.8, 1.2); with the defaults that is 2 seconds
                    // times the factor, capped at 10.
                    mRemainingBoost = Mathf.Min(mRemainingBoost + BoostTime/BoostSteps*IslandsManager.Instance.currentGameObject.GetDifficultyInversedLerp(0.8f, 1.2f), BoostTime);
                    // Cells gained times floor(9 * (1 + 0.5 * boost fraction)): 9 per cell with no
                    // boost, up to 13 at full boost.
                    IslandsManager.Instance.currentGameObject.ChangeScore((mRoadGenerator.GetDistance() - mPrevDistance) * Mathf.FloorToInt(9 * (1f + 0.5f*mRemainingBoost/BoostTime)));
                    mPrevDistance = mRoadGenerator.GetDistance();
                }
                transform.parent.Translate(transform.localPosition);
                mEndAnim = false;
                // After a splash mIsOnAnim is still set, so this does not start the queued jump,
                // and the next line clears it.
                if(nextAnimName != null)Jump(nextAnimName);
                nextAnimName = null;
            }

            if (Debug.isDebugBuild)
            {
                // Debug builds tint the sprite from white toward red as the boost fills.
                GetComponent<SpriteRenderer>().color = Color.Lerp(Color.white, Color.red, mRemainingBoost/BoostTime);
            }
        }
	}

    public void Jump(string animname)
    {
        if (!mIsOnAnim)
        {
            IslandsManager.Instance.currentGameObject.StartGame();
            mIsOnAnim = true;
            mAnimator.Play(animname);
            if (animname == "JumpOne")
            {
                ShortJumpSound.Play();
            }
            else
            {
                LongJumpSound.Play();
            }
        }
        else if (mAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime > 0.6)
        {
            // A press after 60% of the current state's normalized time is queued; earlier presses
            // are dropped.
            nextAnimName = animname;
        }
        
    }

    public void OnAnimEnd()
    {
        mEndAnim = true;
    }

    public void OnSplashEnd()
    {
        // Runs the landing effects on the node before the hole and allows jumping again.
        mRoadGenerator.ReachNode();
        mIsOnAnim = false;
    }

}
