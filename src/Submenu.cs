/*
 * Opens and closes a submenu with one reusable DOTween sequence, in which the background stretches
 * horizontally from zero while the buttons grow from zero one after another. Show plays it forward
 * and Hide plays it backwards, and the rewind and play hooks switch the objects' active state.
 */
using UnityEngine;
using DG.Tweening;

[DisallowMultipleComponent]
public class Submenu : MonoBehaviour
{
	SubmenuState mState;

	public GameObject[] Buttons;
	public GameObject Background;

 	Sequence mBackgroundAnimation;
	Sequence mButtonAnimation;

	public float ShowHideTime = 0.5f;

	public void Start()
	{
		mBackgroundAnimation = DOTween.Sequence();
		mButtonAnimation = DOTween.Sequence();

		// Each tween targets the scale the object has now, so that scale must be captured before
		// the next line zeroes it.
		mBackgroundAnimation.Append(Background.transform.DOScale(Background.transform.localScale, ShowHideTime).OnStart(() => Background.SetActive(true)));
		Background.transform.localScale = Background.transform.localScale.SetX(0);

		// With 0.5 seconds and four buttons, each button takes 0.125 seconds, so the chained
		// button tweens end with the background.
		var itemAnimTime = ShowHideTime / Buttons.Length;

		for(int i=0; i < Buttons.Length; i++)
		{
			mButtonAnimation.Append(Buttons[i].transform.DOScale(Buttons[i].transform.localScale, itemAnimTime).SetEase(Ease.OutQuad));
			Buttons[i].transform.localScale = Vector3.zero;
		}

		mBackgroundAnimation.Join(mButtonAnimation);

		// Kept alive so the same sequence can be reversed and restarted repeatedly.
		mBackgroundAnimation.SetAutoKill(false);
		
		// After reversing to the start, the objects are hidden unless Show was called meanwhile.
		mBackgroundAnimation.OnRewind(() => SetActive(mState == SubmenuState.Shown));
		mBackgroundAnimation.OnPlay(() => SetActive(true));
		
		mBackgroundAnimation.Pause();
	}	

	public void ActivatorClicked()
	{
	}

	void SetActive(bool active)
	{
		Background.SetActive(active);
		foreach(var button in Buttons)
			button.SetActive(active);
	}

	public void SwitchState(bool withanim)
	{
		if(mState == SubmenuState.Shown)
			Hide(withanim);
		else 
			Show(withanim);
	}

	public void Hide(bool withanim)
	{
		mState = SubmenuState.Hidden;
		if(!withanim)
			SetActive(false);
		else
			mBackgroundAnimation.PlayBackwards();
	}

	public void Show(bool withanim)
	{
		mState = SubmenuState.Shown;
		if(!withanim)
		{
			mBackgroundAnimation.Goto(mBackgroundAnimation.Duration());
			SetActive(true);
		}
		else
		{
			mBackgroundAnimation.Restart(true);
			mBackgroundAnimation.Play();
		}
				
	}

	
}
