/*
 * Sets the corrupted flag on the UberManager instance as soon as this object awakes.
 */
using UnityEngine;

public class CurruptedScreen : MonoBehaviour {

	public void Awake()
	{
		UberManager.Instance.Corrupted = true;
	}
}
