using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public static class AnimationHelper
{
	/// <summary>
	/// Fades the background to half opacity and grows each content object from zero to full scale,
	/// all over the shared popup duration.
	/// </summary>
	public static void ShowPopupWithAnim(Image background, params GameObject[] content)
	{
		float duration = PlayerManager.Instance.PopupShowDuration;

        background.DOFade(0.5f, duration);

		foreach (var element in content)
		{
			// Reset to zero first so the popup always grows from nothing, even if it was left
			// scaled by an earlier hide.
			element.transform.localScale = Vector3.zero;
			element.transform.DOScale(Vector3.one, duration).SetEase(Ease.OutCirc);
		}
	}

	/// <summary>
	/// All tweens are joined, so they run in parallel. The sequence is returned so the caller can
	/// act when it completes, for example to deactivate the popup.
	/// </summary>
	public static Sequence HidePopupWithAnim(Image background, params GameObject[] content)
	{
        float duration = PlayerManager.Instance.PopupShowDuration;

		Sequence sequence = DOTween.Sequence();

		//anim
		sequence.Join(background.DOFade(0, duration));
		foreach (var element in content)
		{
			sequence.Join(element.transform.DOScale(Vector3.zero, duration));
		}

		return sequence;
	}


	/// <summary>
	/// Waits the delay, then punches the target's scale by punch (for example 0.265 times one
	/// grows it by about a quarter and springs back), and repeats this until the tween is killed.
	/// The scale returns to where it was at the end of each punch.
	/// </summary>
	public static Tween CreateLoopedPunchAnimWithDelay(Transform target, Vector3 punch, float duration = 0.5f, float delay = 2.0f)
	{
		Sequence sequence = DOTween.Sequence();
		sequence.Insert(delay, target.DOPunchScale(punch, duration));
		sequence.SetLoops(-1, LoopType.Restart);
		return sequence;
	}
}
