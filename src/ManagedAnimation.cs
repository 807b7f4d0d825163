using UnityEngine;
using System.Linq;
using System.Collections.Generic;

/**
 * This class serves as a base to manage the animations of every secondary objects
 * in every minigame of the Platform. The strenght of this class is to mutualize
 * all the code establish to call and manage every animation.
 * 
 * To work correctly, the deriving classes have to be associate to a class
 * extending the ManagedAnimator class. In that way, each time the animation end, 
 * the OnAnimationEnd delegate is called
 */


public partial class ManagedAnimation : MonoBehaviour
{
    public uint AnimationType;
    public bool UseManager;

    public bool Prewarm;

    public bool PlayAllAnimationBeforeRepeating;

    private float mTime;

    protected OnManagedAnimationEnd OnAnimationEnd;

    protected List<string> mAnimationQueue; //are used for smarter automatic animations (started when MinDelay+MaxDelay elapses)
    protected int mCurrentlyPlaying = -1;

    protected bool isPlaying = true;

    protected bool isPaused = false;

    public float MinDelay = 2.0f;
    public float MaxDelay = 5.0f;

    public void Start()
    {
        InternalStart();

        Stop();

        // Prewarm gives a zero first delay, so an animation can start on the first unpaused
        // Update. Otherwise the first wait is MinDelay to MaxDelay seconds.
        mTime = Prewarm ? 0.0f : Random.Range(MinDelay, MaxDelay);

        mAnimationQueue = new List<string>(GetAvailableAnimation());

        // The shuffled queue is walked in order, so every animation plays before any repeats.
        if (PlayAllAnimationBeforeRepeating)
            ReinitAnimationQueue();

        // With UseManager, Update skips the timer, so animations start only through calls made
        // from elsewhere.
        if (!UseManager)
            OnAnimationEnd = new OnManagedAnimationEnd(this.OnAnimationEndInternal);
    }

    private void ReinitAnimationQueue()
    {
        if (mAnimationQueue == null)
            mAnimationQueue = new List<string>(GetAvailableAnimation());

        // Index and order are reset each time the whole queue has been played.
        mCurrentlyPlaying = 0;
        mAnimationQueue.Shuffle();
    }

    private void OnAnimationEndInternal(ManagedAnimation animation)
    {
        Stop();
        // Each end starts a fresh random wait, so idle gaps last MinDelay to MaxDelay seconds.
        mTime = Random.Range(MinDelay, MaxDelay);
    }

    public void Update()
    {
        if (!isPaused)
        {
            if (isPlaying)
                InternalUpdate();

            if (!UseManager)
            {
                mTime -= Time.deltaTime;
                // The timer keeps going below zero during playback, so the next animation starts
                // as soon as IsPlaying turns false.
                if (mTime <= 0.0f && !IsPlaying())
                {
                    PlayRandomAnimation();
                }
            }
        }
    }

    public void PlayRandomAnimation()
    {
        if (PlayAllAnimationBeforeRepeating)
        {
            mCurrentlyPlaying++;
            if (mCurrentlyPlaying >= mAnimationQueue.Count)
                ReinitAnimationQueue();
        }
        else
            mCurrentlyPlaying = Random.Range(0, mAnimationQueue.Count);

        PlayAnimation(mAnimationQueue[mCurrentlyPlaying]);
    }

    public virtual bool IsPlaying()
    {
        return isPlaying;
    }

    public bool IsPaused()
    {
        return isPaused;
    }

    /*
     * A few methods use to change the state of the object:
     * pause, resume and rewind.
     */
    public void Pause()
    {
        isPaused = true;
    }

    public void Resume()
    {
        isPaused = false;
    }

    /// <summary>
    /// Rewind leaves the object paused, so the timer stays frozen until Resume.
    /// </summary>
    public void Rewind()
    {
        Stop();
        Pause();
    }

    protected virtual void InternalStart()
    {
    }

    protected virtual void InternalUpdate()
    {
    }
}
