/*
 * Gives its Image a private copy of its material, set with the grid ID and size, and forwards
 * blend progress to that material's shader property. Progress set before Start is kept and applied
 * once the copy exists.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class GridBlendObject : MonoBehaviour {
	public int gridID;
	public int gridSize;
	float progress;
	Material material;

	public void Start() {
		var image = GetComponent<Image>();
		material = new Material(image.material);

		material.SetInt("_GridID", gridID);
		material.SetInt("_GridSize", gridSize);
		SetProgress(progress);
		image.material = material;
	}

	public void SetProgress(float progress) {
		this.progress = progress;
		
		if(material != null)
			material.SetFloat("_BlendProgress", progress);
	}

	public float GetProgress() {
		return progress; 
	}
}
