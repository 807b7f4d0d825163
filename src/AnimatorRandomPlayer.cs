/*
 * Plays a randomly chosen state from States on the attached Animator's layer, waits for it to
 * reach its end (normalized time 1), then waits a random MinDelay–MaxDelay seconds before the next
 * play. isOnPlay tells a running play apart from the countdown. With DisableOnIdle, the Animator
 * is switched off between plays.
 */
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class AnimatorRandomPlayer : MonoBehaviour
{
    public bool Prewarm;
    public string[] States;
    public int AnimationLayer;

    private Animator mAnimator;
    private float mNextPlayTime;
    private bool isOnPlay;

    [Range(0, 100)] public float MinDelay = 1;
    [Range(0, 100)] public float MaxDelay = 3;
    public bool DisableOnIdle = true;

    private void Start()
    {
        mAnimator = GetComponent<Animator>();
        // With Prewarm the timer starts at 0, so the first Update already plays a state.
        mNextPlayTime = Prewarm ? 0 : Random.Range(MinDelay, MaxDelay);
        mAnimator.enabled = !DisableOnIdle;
    }

    private void Update()
    {
        if (mNextPlayTime <= 0)
        {
            if (!isOnPlay)
            {
                mAnimator.enabled = true;
                // The integer Random.Range excludes its upper bound, so the index stays within 0
                // to States.Length - 1. A time of 0 starts the state from its beginning.
                mAnimator.Play(States[Random.Range(0, States.Length)], AnimationLayer, 0);
                isOnPlay = true;
            }
            else if (mAnimator.GetCurrentAnimatorStateInfo(AnimationLayer).normalizedTime >= 1)
            {
                isOnPlay = false;
                mNextPlayTime = Random.Range(MinDelay, MaxDelay);
                mAnimator.enabled = !DisableOnIdle;
            }
        }
        // The timer keeps falling below zero while a state plays and is only reset once playback
        // reaches its end.
        mNextPlayTime -= Time.deltaTime;
    }
}
