/*
 * Hides the object at Start if the screen's shape does not match the chosen orientation; a square
 * screen counts as vertical.
 */
using UnityEngine;

public class VisibleInOrientation : MonoBehaviour 
{
	public enum Orientation
	{
		Horizontal,
		Vertical
	}

	public Orientation orientation;

	public void Start () 
	{
		Orientation curOrientation;

		if ( Screen.width > Screen.height )
			curOrientation = Orientation.Horizontal;
		else
			curOrientation = Orientation.Vertical;

		if ( curOrientation != orientation )
			gameObject.SetActive( false );
	}
}
