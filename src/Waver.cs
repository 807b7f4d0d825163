/*
 * Rocks the object about its local Z axis after a random delay. The angle swings sinusoidally
 * around the middle of a randomized start-to-end range and the swing shrinks as mSpeed decays. At
 * zero, ReInit draws new limits and a new delay.
 */
using System;
using UnityEngine;

public class Waver : MonoBehaviour
{
	public float InTime = 2;
	public float MaxRotation;
	public float MinRotation;
	public float MaxDelay = 1;
	public float MinDelay = 2;

	public float RotationVariation;
	private float mSpeed = 1;
	public float SlowdownSpeed;
	private float mTime;

	private float mEndValue;
	private float mStartValue;
	private float mDelay;
    private float mHalf;

	// Use this for initialization
	void Start()
	{
		ReInit(true);
	}

	private void ReInit(bool onStart)
	{
		mSpeed = 1;
		mTime = 0;
		mStartValue = MinRotation + UnityEngine.Random.Range(0, MinRotation * RotationVariation);
		mEndValue = MaxRotation + UnityEngine.Random.Range(0, MaxRotation * RotationVariation);
		mDelay = UnityEngine.Random.Range(onStart ? 0 : MinDelay, MaxDelay);
		mTime = 0;

        mHalf = (mEndValue - mStartValue) / 2;
	}

	void Update()
	{
		mDelay -= Time.deltaTime;
		if (mDelay < 0)
		{
			// mSpeed falls by SlowdownSpeed each second, so with 0.5 the swing dies after 2
			// seconds. With 0 it never ends.
			mSpeed = Mathf.Max(0, mSpeed - SlowdownSpeed * Time.deltaTime);
			mTime += Time.deltaTime;
			float t = mTime % InTime;
			float swing = t / InTime * Mathf.PI * 2;
			swing = Mathf.Sin(swing);
            transform.localRotation = Quaternion.AngleAxis(mStartValue + mHalf + (mHalf * mSpeed * swing), Vector3.forward);
			if (mSpeed == 0)
			{
				ReInit(false);
			}
        }
	}
}
