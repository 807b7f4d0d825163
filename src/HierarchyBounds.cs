using UnityEngine;

/// <summary>
/// This component gives bounding box with graphical elements inside children.
/// You can use it with GUIUtils to detect whether objects are in sight: <see cref="GUIUtils.IsInCameraView(Camera, Transform, float, float)"/> 
/// </summary>

[DisallowMultipleComponent]
public class HierarchyBounds : MonoBehaviour {
	
	private Bounds totalBounds = new Bounds();

	public Bounds GetTotalBounds()
	{
		return totalBounds;
	}
	
	// Use this for initialization
	public void Awake () {

	    if (GetComponent<Renderer>())
	    {
	        totalBounds = GetComponent<Renderer>().bounds;
	    }
	    else
	    {
	        // Falls back to the first renderer in the children when this object has none.
	        totalBounds = GetComponentInChildren<Renderer>().bounds;
	    }

	    AddChildrenToBounds(transform);

	}
	
	private void AddChildrenToBounds(Transform child)
	{	
		// Walks all descendants recursively and grows the bounds by each renderer's min and max
		// corners.
		foreach (Transform loopChild in child)
		{
			if (loopChild.GetComponent<Renderer>()) {
				totalBounds.Encapsulate(loopChild.GetComponent<Renderer>().bounds.min);
				totalBounds.Encapsulate(loopChild.GetComponent<Renderer>().bounds.max);
			}
			AddChildrenToBounds(loopChild);
		}
	}

	/// <summary>
	/// Show bounds in editor
	/// </summary>
	private void OnDrawGizmosSelected() {

		Bounds bounds = GetTotalBounds();
		
		Gizmos.color = Color.red;
		Gizmos.DrawWireCube(bounds.center, bounds.size);
	}
}
