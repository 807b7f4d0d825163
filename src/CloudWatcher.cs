/*
 * Polls the cloud save manager each frame, and for the conflict, broken or newer-version states it
 * starts a coroutine that shows a message box and acts on the answer. Each coroutine sets
 * informingUser at its start and clears it at its end, so Update starts no other coroutine while
 * one is running. Nothing happens while the cloud is disabled.
 */
using UnityEngine;
using System.Collections;
using Managers;


public class CloudWatcher : MonoBehaviour {

	public MessageBox msgBox;

	bool informingUser;

	public void Update () {
		if (informingUser) {
			return;
		}
		CloudSaveManager mgr = CloudSaveManager.Instance;
		if (mgr.IsCloudDisabled) {
			return;
		}
		if (mgr.State == CloudSaveManager.CloudState.DownloadingFile) {       
			// force state update
			mgr.UpdateState();
		}
		switch (mgr.State) {
			case CloudSaveManager.CloudState.Conflict:
				StartCoroutine(ResolveConfilct());
				break;
			case CloudSaveManager.CloudState.Broken:
				StartCoroutine(InformBrokenCloud());
				break;
			case CloudSaveManager.CloudState.NewerVersion:
				StartCoroutine(InformNewerVersion());
				break;
		}
	}

	IEnumerator InformNewerVersion() {
		informingUser = true;
		CloudSaveManager.Instance.DisableCloud();
		IEnumerator msgResult = msgBox.ShowMessageBox("cloud", "newer_version", MessageBox.Buttons.OK);
		while (msgResult.MoveNext()) {
			yield return null;
		}
		informingUser = false;
	}

	IEnumerator InformBrokenCloud() {
		informingUser = true;
		MessageBox.Buttons result = MessageBox.Buttons.None;
		IEnumerator msgResult = msgBox.ShowMessageBox("cloud", "broken", MessageBox.Buttons.Yes | MessageBox.Buttons.No);
		while (msgResult.MoveNext()) {
			// The message box yields the chosen button as a value, and every other yield is passed
			// on as a frame wait. If no button is yielded, result stays None and is handled like
			// No.
			if (msgResult.Current is MessageBox.Buttons) {
				result = (MessageBox.Buttons)msgResult.Current;
			} else {
				yield return null;
			}
		}
		if (result == MessageBox.Buttons.Yes) {
			CloudSaveManager.Instance.SaveCloud();
		} else {
			CloudSaveManager.Instance.DisableCloud();
		}

		informingUser = false;
	}


	public IEnumerator ResolveConfilct() {
		informingUser = true;
		MessageBox.Buttons result = MessageBox.Buttons.None;
		IEnumerator msgResult = msgBox.ShowMessageBox("cloud", "conflict", MessageBox.Buttons.Yes | MessageBox.Buttons.No);
		while (msgResult.MoveNext()) {
			if (msgResult.Current is MessageBox.Buttons) {
				result = (MessageBox.Buttons)msgResult.Current;
			} else {
				yield return null;
			}
		}
		// Yes loads the cloud copy and returns to the map, and any other answer saves the local
		// data to the cloud.
		if (result == MessageBox.Buttons.Yes) {
			CloudSaveManager.Instance.LoadCloud();
			SimpleManager<SceneManager>.Instance.ReturnToMap();
		} else {
			CloudSaveManager.Instance.SaveCloud();
		}

		informingUser = false;
	}
}
