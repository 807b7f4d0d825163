using UnityEngine;

/// <summary>
/// One block of the wall. Its start colour sets its lifes (red 3, orange 2, magneta 1) and the
/// points it gives; each hit takes a life and turns it to the next colour.
/// </summary>
public class ARK_Block : MonoBehaviour {

	public int lifes;
	public string startColor = "magneta";

	/// <summary>
	/// The event at the end of the destroy clips: the broken block goes.
	/// </summary>
	void DestroyEnd () {
		gameObject.SetActive (false);
	}
}
