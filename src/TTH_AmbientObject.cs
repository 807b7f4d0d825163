/*
 * Shows a decorative animation at random intervals. While the game runs, a delay of 70 to 100% of
 * TimeBeteewnSpawns counts down, and then the animator and renderer are switched on and the first
 * clip plays from its start. Each call to OnAnimationEnd counts one loop. After AnimationLoops
 * loops, EndAnimation hides the object and picks a new delay.
 */
using UnityEngine;

public class TTH_AmbientObject : MonoBehaviour 
{
    public int AnimationLoops = 1;

    public float TimeBeteewnSpawns = 5;

    private Animator mAnimator;
    private SpriteRenderer mSpriteRenderer;

    private int mLoops;
    private float mNextSpawn = float.MaxValue;
    
	void Start () 
    {
        mNextSpawn = Random.Range(0.7f * TimeBeteewnSpawns, TimeBeteewnSpawns);
        mAnimator = GetComponent<Animator>();
        mAnimator.enabled = false;
        mSpriteRenderer = GetComponent<SpriteRenderer>();
        mSpriteRenderer.enabled = false;
	}

    void Update() 
    {
        if (IslandsManager.Instance.currentGameObject.isRunning)
        {
            mNextSpawn -= Time.deltaTime;

            // The timer keeps falling during playback; the enabled check stops the clip from
            // restarting.
            if (mNextSpawn <= 0 && !mAnimator.enabled)
            {
                mAnimator.enabled = true;
                mSpriteRenderer.enabled = true;
                mAnimator.Play(mAnimator.runtimeAnimatorController.animationClips[0].name, 0, 0);
                mLoops = 0;
            }
        }
    }

    public void OnAnimationEnd()
    {
        if ((++mLoops) >= AnimationLoops)
        {
            EndAnimation();
        }
    }

    public void EndAnimation()
    {
        mNextSpawn = Random.Range(0.7f*TimeBeteewnSpawns, TimeBeteewnSpawns);
        mAnimator.enabled = false;
        mSpriteRenderer.enabled = false;
    }
}
