/*
 * Ties a button's interactability to whether cloud syncing is allowed, and on press steps the
 * cloud save sync routine once per frame.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Managers;

/// <summary>
/// Synchronizes the cloud save on button press.
/// </summary>
public class CloudButton : MonoBehaviour {

	Button button;
	public bool reloadOnChange = true;

	public void Start() {
		button = GetComponent<Button>();
	}
	
	public void Update() {
		if (button != null)
			button.interactable = CloudSaveManager.Instance.AllowSync;
	}
	
	public void Synchronize()
	{
		StartCoroutine(this.SynchronizeCoroutine());
	}
	
	IEnumerator SynchronizeCoroutine() {
		IEnumerator action = CloudSaveManager.Instance.SyncSave(true);
		while(action.MoveNext()) {
			// A step that yields true returns to the map when reloadOnChange is set, and any other
			// yielded value is ignored.
			if ((action.Current is bool) && (bool)action.Current && reloadOnChange) {
				SimpleManager<SceneManager>.Instance.ReturnToMap();
			}
			yield return null;
		}
	}
}
