/*
 * Swaps a placeholder image for island content loaded additively from the scene named after this
 * GameObject. Loading waits for the scene, moves its same-named IslandPlaceholder under this
 * object, signals it, refreshes Island buttons, unloads the scene and hides the image. Unloading
 * shows the image and destroys the child island. A four-value state ignores overlapping calls.
 */
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

[RequireComponent(typeof(Image), typeof(Island))]
[DisallowMultipleComponent]
public class MapPlaceholder : MonoBehaviour {
	public enum LoadingState {
		Loaded,
		Unloaded,
		Loading,
		Unloading
	}
	
	/// <summary>
	/// Loading holds for the whole async wait, so toggling during it starts a coroutine that exits
	/// at once.
	/// </summary>
	public LoadingState CurrentState { get; private set; }
	
	public bool IsMapLoaded {
		get { return CurrentState == LoadingState.Loaded; }
	}
	
	public bool IsMapUnloaded {
		get { return CurrentState == LoadingState.Unloaded; }
	}
	
	public bool IsWorking {
		get { return (CurrentState == LoadingState.Loading || CurrentState == LoadingState.Unloading); }
	}
	
	private Image image;
	
	public MapPlaceholder() {
		CurrentState = LoadingState.Unloaded;
	}
	
	public void Awake() {
		image = GetComponent<Image>();
	}
	
	public void ToggleMapPart() {
		if(IsMapLoaded) {
			UnloadMapPart();
			return;
		}	
		
		StartCoroutine(LoadMapPart());
	}
	
	public IEnumerator LoadMapPart() {
		if(CurrentState != LoadingState.Unloaded)
			yield break;

		CurrentState = LoadingState.Loading;
		AsyncOperation loadingProgress = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(this.gameObject.name, LoadSceneMode.Additive);
		while(!loadingProgress.isDone)
			yield return null;
		
		IslandPlaceholder[] allIslands = FindObjectsOfType<IslandPlaceholder>();
		// If no island matches this object's name, the scene is still unloaded and the map still
		// marked Loaded.
		IslandPlaceholder selectedIsland = allIslands.FirstOrDefault(island => (island.gameObject.name == this.gameObject.name));
		if(selectedIsland != null) {
			selectedIsland.transform.SetParent(transform, false);
			selectedIsland.BroadcastMessage("SetReconnected", SendMessageOptions.DontRequireReceiver);
			GetComponent<Island>().UpdateButtons();
		}
		
		// The island was reparented first, moving it into this object's scene so the unload does
		// not destroy it.
		UnityEngine.SceneManagement.SceneManager.UnloadScene(this.gameObject.name);
		image.enabled = false;
		CurrentState = LoadingState.Loaded;
	}
	
	public void UnloadMapPart() {
		if(CurrentState != LoadingState.Loaded)
			return;
		
		CurrentState = LoadingState.Unloading;
		image.enabled = true;
		
		IslandPlaceholder island = GetComponentInChildren<IslandPlaceholder>();
		if(island != null)
			Destroy(island.gameObject);
		
		CurrentState = LoadingState.Unloaded;
	}
}
