using UnityEngine;
using System.Linq;
using System.Collections.Generic;

/// <summary>
/// The part of ManagedAnimation that drives the object's Animator: the animations it can pick are
/// the states named after the clips of the Animator's controller, and an animation ends once its
/// state on the first layer has played through once.
/// </summary>
public partial class ManagedAnimation
{
    private Animator mAnimator;

    private Animator ManagedAnimator
    {
        get
        {
            if (mAnimator == null)
                mAnimator = GetComponent<Animator>();
            return mAnimator;
        }
    }

    /// <summary>
    /// Names of the clips in the Animator's controller, each once; none without an Animator or
    /// controller.
    /// </summary>
    protected IEnumerable<string> GetAvailableAnimation()
    {
        var animator = ManagedAnimator;
        if (animator == null || animator.runtimeAnimatorController == null)
            return Enumerable.Empty<string>();

        return animator.runtimeAnimatorController.animationClips
            .Where(clip => clip != null)
            .Select(clip => clip.name)
            .Distinct();
    }

    /// <summary>
    /// Plays the named state from its start on the first layer.
    /// </summary>
    public void PlayAnimation(string animationName)
    {
        var animator = ManagedAnimator;
        if (animator == null)
            return;

        animator.Play(animationName, 0, 0.0f);
        mPlayingAnimation = animationName;
        isPlaying = true;
    }

    /// <summary>
    /// Marks the object as not playing. The Animator stays on the last frame of the state it played.
    /// </summary>
    public void Stop()
    {
        isPlaying = false;
        mPlayingAnimation = null;
    }

    private string mPlayingAnimation;

    /// <summary>
    /// Ends the playing animation once its state has run through once (normalized time 1), then
    /// tells OnAnimationEnd. Nothing ends while paused.
    /// </summary>
    public void LateUpdate()
    {
        if (isPaused || !isPlaying || mPlayingAnimation == null)
            return;

        var animator = ManagedAnimator;
        if (animator == null || animator.IsInTransition(0))
            return;

        var state = animator.GetCurrentAnimatorStateInfo(0);
        if (state.IsName(mPlayingAnimation) && state.normalizedTime < 1.0f)
            return;

        Stop();
        if (OnAnimationEnd != null)
            OnAnimationEnd(this);
    }
}
