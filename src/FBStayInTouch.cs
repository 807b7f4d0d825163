/*
 * Forces its button back to interactable every frame, and opens a given URL when called.
 */
using UnityEngine;
using UnityEngine.UI;

public class FBStayInTouch : MonoBehaviour {
	
	private Button mButton;

	void Start() {
		mButton = GetComponent<Button>();
	}
	
	void Update() {
		
		if (!mButton.interactable) {
			mButton.interactable = true;
		}
	}

	public void OpenURL(string url) {
		Application.OpenURL(url);
	}
}
