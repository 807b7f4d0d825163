/*
 * Static helpers that read Unity touches by enumerating them, copying them into a caller's array,
 * or finding one by finger id, plus a comparer that treats touches as equal when their finger ids
 * match.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TouchCreator 
{
	/// <summary>
	/// Shared comparer instance that matches touches by fingerId alone, ignoring position and
	/// phase.
	/// </summary>
	public static IEqualityComparer<Touch> TouchComparer = new TouchIdComparer();
	
	public class TouchIdComparer : IEqualityComparer<Touch>
	{
		public bool Equals(Touch x, Touch y)
		{
			return x.fingerId == y.fingerId;
		}

		public int GetHashCode(Touch obj)
		{
			return obj.fingerId.GetHashCode();
		}
	}

	public static IEnumerable<Touch> GetMultiplatformTouches()
	{
		if(Input.touchCount > 0)
		{
			for(int i = 0; i < Input.touchCount; i++)
			{
				yield return Input.GetTouch(i);
			}
		}
	}

	/// <summary>
	/// Returns the count written, which equals Input.touchCount; touchArray must have room from
	/// startIndex onward, or indexing throws.
	/// </summary>
	public static int FillWithMultiplatformTouches(Touch[] touchArray, int startIndex, Vector3 lastMousePosition)
	{
		int index = startIndex;
		if(Input.touchCount > 0)
		{
			for(int i = 0; i < Input.touchCount; i++)
			{
				touchArray[index++] = Input.GetTouch(i);
			}
		}
		return index - startIndex;
	}

	/// <summary>
	/// With the default fingerID of -1 it returns the first touch; otherwise it scans for a
	/// matching id. With no touches or no match it outputs a default Touch and returns false.
	/// </summary>
	public static bool GetMultiplatformTouch(out Touch touch, int fingerID = -1)
	{
		if(Input.touchCount > 0)
		{
			if(fingerID == -1)
			{
				touch = Input.GetTouch(0);
				return true;
			}

			for(int i = 0; i < Input.touchCount; i++)
			{
				touch = Input.GetTouch(i);
				if(touch.fingerId == fingerID)
				{
					return true;
				}
			}
		}
		touch = new Touch();
		return false;
	}
}
