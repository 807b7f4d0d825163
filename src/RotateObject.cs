/*
 * Spins the object endlessly around its z axis, one full turn per fullRotationTime, with play,
 * pause and stop controls; animate mirrors whether it should be spinning.
 */
using UnityEngine;

using DG.Tweening;

public class RotateObject : MonoBehaviour
{
    public float fullRotationTime;
    public bool animate = false;
    public bool inverseDirection = false;

    private Tween tween;

    public void Start()
    {
        if (animate)
        {
            PlayAnimation();
        }
    }

    /// <summary>
    /// Pause keeps the tween so PlayAnimation can resume it; Stop kills it so the next play builds
    /// a new one from the current settings.
    /// </summary>
    public void PauseAnimation()
    {
        if (tween != null)
        {
            tween.Pause();
        }
        animate = false;
    }

    public void StopAnimation()
    {
        if (tween != null)
        {
            tween.Kill();
            tween = null;
        }
        animate = false;
    }

    public void PlayAnimation()
    {
        if (tween == null)
        {
            // A relative From runs each loop from 360 degrees off back to the starting rotation.
            tween = transform.DORotate(Vector3.forward * (inverseDirection ? -360.0f : 360.0f), fullRotationTime, RotateMode.FastBeyond360).SetLoops(-1, LoopType.Restart).SetEase(Ease.Linear).From(true);
        }
        else if (!tween.IsPlaying())
        {
            tween.Play();
        }
        animate = true;
    }
}
