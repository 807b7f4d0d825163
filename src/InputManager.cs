/*
 * Keeps two frames of touches in the two halves of one 20-slot array and switches between the
 * halves on each Update. New touches are filled in from the platform, then sorted so that fingers
 * seen last frame keep their previous order and new fingers come after them. The lookup methods
 * search the current half by finger ID or index, and the previous-frame methods read the other
 * half.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

/// <summary>
/// This script is responsible for keeping track
/// of which touches belong to which fingers.
/// </summary>
public class InputManager : MonoBehaviour
{
	public class FingerComparer : IComparer<Touch>
	{

		public Touch[] ReferenceArray;
		public int StartIndex;
		public int Lenght;

		public int Compare(Touch x, Touch y)
		{
			// Lower previous indices sort first, keeping each finger's position stable.
			return FindIndex(x.fingerId).CompareTo(FindIndex(y.fingerId));
		}

		private int FindIndex(int fingerId)
		{
			for(int i = StartIndex; i < StartIndex + Lenght; ++i)
			{
				if(ReferenceArray[i].fingerId == fingerId)
				{
					return i;
				}
			}
			
			// Fingers absent last frame get an index beyond the array, so they sort after known
			// fingers.
			return ReferenceArray.Length + 1;
		}
	}
	
	int mCurrentTouchCount;
	int mLastTouchCount;
	
	int mCurrentBufforIndex;
	int mLastBufforIndex;
	
	Vector3 mLastMousePosition;
	
	Touch[] mTouches = new Touch[20];
	FingerComparer mComparer = new FingerComparer();
	
	public int touchCount
	{
		get
		{
			return mCurrentTouchCount;
		}
	}

	/// <summary>Returns current touches which are contained in an IEnumerable constructed on iteration[]</summary>
	public IEnumerable<Touch> touches
	{
		get
		{
			for (int i = mCurrentBufforIndex; i < mCurrentBufforIndex + mCurrentTouchCount; ++i)
			{
				yield return mTouches[i];
			}
		}
	}

	void Start()
	{
		mComparer.ReferenceArray = mTouches;
		mLastMousePosition = Input.mousePosition;
	}

	void Update ()
	{
		// The half just used is recorded as last frame before switching, because the comparer
		// needs that range to order the new touches.
		mComparer.StartIndex = mLastBufforIndex = mCurrentBufforIndex;
		mComparer.Lenght = mLastTouchCount = mCurrentTouchCount;
		
		// Half the array is 10 slots, so the start index flips between 0 and 10 each frame.
		mCurrentBufforIndex = (mCurrentBufforIndex + mTouches.Length/2)%mTouches.Length;

		mCurrentTouchCount = TouchCreator.FillWithMultiplatformTouches(mTouches, mCurrentBufforIndex, mLastMousePosition);

		
		// Sorting uses previous positions: if last frame held fingers 3 and 5 at slots 0 and 1,
		// and 5, 7, 3 arrive now, they map to 1, 21 and 0 and sort to 3, 5, 7.
		Array.Sort(mTouches, mCurrentBufforIndex, mCurrentTouchCount, mComparer);

		mLastMousePosition = Input.mousePosition;
	}

	public bool HasFingerTouch(int fingerId)
	{
		for (int i = mCurrentBufforIndex; i < mCurrentBufforIndex + mCurrentTouchCount; ++i)
		{
			if (mTouches[i].fingerId == fingerId)
			{
				return true;
			}
		}
		
		return false;
	}
	
	public bool IsFingerTouchEnded(int fingerId)
	{
		for (int i = mCurrentBufforIndex; i < mCurrentBufforIndex + mCurrentTouchCount; ++i)
		{
			if (mTouches[i].fingerId == fingerId)
			{
				return mTouches[i].phase == TouchPhase.Ended || mTouches[i].phase == TouchPhase.Canceled;
			}
		}
		
		// A finger that is not present this frame counts as ended.
		return true;
	}
	
	public Touch GetFingerTouch(int fingerId)
	{
		for (int i = mCurrentBufforIndex; i < mCurrentBufforIndex + mCurrentTouchCount; ++i)
		{
			if (mTouches[i].fingerId == fingerId)
			{
				return mTouches[i];
			}
		}
		
		// A finger that is not present returns a default Touch, so HasFingerTouch can tell the two
		// cases apart.
		return new Touch();
	}
	
	public Touch GetPreviousFingerTouch(int fingerId)
	{
		for (int i = mLastBufforIndex; i < mLastBufforIndex + mLastTouchCount; ++i)
		{
			if (mTouches[i].fingerId == fingerId)
			{
				return mTouches[i];
			}
		}
		
		return new Touch();
	}
	
	public Touch GetTouch(int index)
	{
		// The index is relative to the current half, so 0 is this frame's first sorted touch.
		return mTouches[mCurrentBufforIndex + index];
	}
	
	public Touch GetPreviousTouch(int index)
	{
		return mTouches[mLastBufforIndex + index];
	}
	
	public Touch GetLastTouch()
	{
		// Yields a default Touch when touchCount is 0.
		if (mCurrentTouchCount == 0)
		{
			return new Touch();
		}
		return mTouches[mCurrentBufforIndex+ mCurrentTouchCount - 1];
	}
}
