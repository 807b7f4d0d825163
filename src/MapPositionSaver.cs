using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Position saver for the map.
/// </summary>
[DisallowMultipleComponent]
[RequireComponent(typeof(ScrollRect))]
public class MapPositionSaver : MonoBehaviour {

	/// <summary>
	/// GameObject with loading animation.
	/// </summary>
	public GameObject loadingAnimation;

	private ScrollRect scroll; // Scroll rect
	private MapPlaceholder[] placeholders; // Placeholders of all available maps
	/// <summary>
	/// Height of one map part as a fraction of the scrollable height.
	/// </summary>
	private float partSize; // Place place in part in scroll [0;1]
	private float initialPartSize; // Size of initial part in scroll [0;1]

	private int minLoadedPlaceholder = -1; // Minimal loaded placeholder
	private int maxLoadedPlaceholder = -1; // Maximal loaded placeholder

	private int maxPlaceholderToLoad = -1; // Last placeholder
	private bool loadingParts;

	// The minimal and maximal limit for the amount of map parts loaded.
	// The final value of MaxPartsToLoad is between these two, based on memory available on the device.
	// 2 and 5 are values we found to be good from testing.
	public int partsMinLimit = 2;
	public int partsMaxLimit = 5;

	// In here are the limits of memory.
	// There are the same relative to the limits of the amount of parts.
	// 768 and 2800 are values we found to be good from testing.
	public int memoryMinLimit = 768;
	public int memoryMaxLimit = 2800;

	/// <summary>
	/// Return whether parts of map import is ongoing.
	/// </summary>
	public bool isLoading
	{
		get { return loadingParts; }
	}

	public float margin = 0.2f;
	/// <summary>
	/// Number of parts kept loaded; MaxPartsToLoad0 is one less, the spread between the lowest and
	/// highest loaded index.
	/// </summary>
	private int MaxPartsToLoad = 3;
	private int MaxPartsToLoad0;
	public int SkipPartsLoading = 1;
	public float initialPartRectSize, partRectSize;

	public void Awake()
	{
		scroll = GetComponent<ScrollRect>();
		placeholders = GetComponentsInChildren<MapPlaceholder>();
	}

	public void Start()
	{
		CalculateMaxPartsToLoad();

		// Never more parts than there are loadable placeholders.
		MaxPartsToLoad = Mathf.Min(MaxPartsToLoad, placeholders.Length - SkipPartsLoading);
		MaxPartsToLoad0 = MaxPartsToLoad - 1;

		float height = GetHeight();
		float normPos = IslandsManager.Instance.mapPosition / height;

		initialPartSize = initialPartRectSize / height;
		partSize = partRectSize / height;
		// The position is set twice: first a small nonzero value, then the saved one.
		if (normPos < 0.001f) scroll.verticalNormalizedPosition = 0.01f; // Solution for freezing bottom values at start
		scroll.verticalNormalizedPosition = normPos; // Go to position of last visit
		ProgressChanged();
		// Index of the part under the saved position, found by taking off the initial part and
		// dividing by the part size.
		int currentPlaceholderId = Mathf.Clamp(Mathf.RoundToInt((normPos - initialPartSize) / partSize), 0, maxPlaceholderToLoad);

		// try to aim the middle of the loaded placeholders on the current position

		int max = MaxPartsToLoad - 1;
		// For an even count the extra part goes below: with 4 parts, max is 3, half is 1, and the
		// range is id-2 to id+1.
		int halfCeil = max / 2;
		int newMinLoaded = currentPlaceholderId - (max - halfCeil);
		int newMaxLoaded = currentPlaceholderId + halfCeil;

		// If we would exceed the boundaries, clamp it as close as possible while try to keep the amount of placeholders.
		if (newMinLoaded < 0)
		{
			newMinLoaded = 0;
			newMaxLoaded = Mathf.Min(newMinLoaded + max, maxPlaceholderToLoad);
		}
		else if (newMaxLoaded > maxPlaceholderToLoad)
		{
			newMaxLoaded = maxPlaceholderToLoad;
			newMinLoaded = Mathf.Max(0, newMaxLoaded - max);
		}


		StartCoroutine(UpdateMapParts(newMinLoaded, newMaxLoaded));
	}

	void CalculateMaxPartsToLoad()
	{

		// Memory is mapped linearly from [memoryMinLimit, memoryMaxLimit] onto [partsMinLimit,
		// partsMaxLimit] and floored; e.g. 1784 MB gives lerp(2,5,0.5)=3.5, so 3.
		MaxPartsToLoad = Mathf.Clamp(Mathf.FloorToInt(
			Mathf.Lerp(partsMinLimit, partsMaxLimit, Mathf.InverseLerp(memoryMinLimit, memoryMaxLimit, SystemInfo.systemMemorySize))
		), partsMinLimit, partsMaxLimit);

		Debug.LogFormat("Device memory: {0}, Max parts to load: {1}", SystemInfo.systemMemorySize, MaxPartsToLoad);
	}

	public void OnEnable()
	{
		SocialManager.Instance.OnPlayerScoresSynchronized += OnPlayerScoresSynchronized;
	}

	public void OnDisable()
	{
		SocialManager.Instance.OnPlayerScoresSynchronized -= OnPlayerScoresSynchronized;
	}

	private void OnPlayerScoresSynchronized(System.Collections.Generic.List<string> islands)
	{
		ProgressChanged();
	}

	public void ProgressChanged()
	{
		// The last SkipPartsLoading placeholders are never loaded.
		maxPlaceholderToLoad = placeholders.Length - 1 - SkipPartsLoading;
	}

	public void LateUpdate()
	{
		// Do not check for part change whemn they are changed
		if (loadingParts)
			return;

		float normPos = scroll.verticalNormalizedPosition - initialPartSize;
		int currentPlaceholderId = Mathf.Clamp(Mathf.RoundToInt(normPos / partSize), 0, maxPlaceholderToLoad);
		int newMinLoaded = minLoadedPlaceholder;
		int newMaxLoaded = maxLoadedPlaceholder;

		// If we are nearer to the end by X parts and placeholder can be loaded, we goes to bigger id
		if (currentPlaceholderId >= maxLoadedPlaceholder
				&& currentPlaceholderId < maxPlaceholderToLoad)
		{
			// The window moves only once the next part is visible by at least margin of its
			// height.
			if (ShouldLoadIslands(currentPlaceholderId + 1))
			{
				newMaxLoaded = Mathf.Min(maxPlaceholderToLoad, currentPlaceholderId + MaxPartsToLoad0);
				newMinLoaded = currentPlaceholderId;
			}
		}

		// If we are nearer to the start by X parts and placeholder can be loaded, we goes to lower id
		else if (currentPlaceholderId <= minLoadedPlaceholder
				&& currentPlaceholderId > 0
				&& ShouldLoadIslands(currentPlaceholderId - 1))
		{
			newMinLoaded = Mathf.Max(0, currentPlaceholderId - MaxPartsToLoad0);
			newMaxLoaded = currentPlaceholderId;
		}

		// Supplement missing maps - if Ceil to next higher block (id >= placeholders.Length then state is error).
		int numLoaded = newMaxLoaded - newMinLoaded;
		// Grows the range back to its full width, first below, then above, within the placeholder
		// bounds.
		if (numLoaded < MaxPartsToLoad0 && maxPlaceholderToLoad > numLoaded)
		{
			int partsToLoad = MaxPartsToLoad0 - numLoaded;

			// Try to load the maximal priority partsToLoad
			// First try to load more to left
			int minus = Mathf.Min(newMinLoaded, partsToLoad);
			newMinLoaded -= minus;
			partsToLoad -= minus;

			int plus = Mathf.Min(maxPlaceholderToLoad - newMaxLoaded, partsToLoad);
			newMaxLoaded += plus;
			partsToLoad -= plus;
		}

		// Update map only when some change
		if (newMinLoaded != minLoadedPlaceholder
			|| newMaxLoaded != maxLoadedPlaceholder)
		{
			StartCoroutine(UpdateMapParts(newMinLoaded, newMaxLoaded));
		}
	}

	/// <summary>
	/// Sees whether test island and it's parts are sufficiently visible in the scroll view. Treshold is based on <see cref="margin"/> length.
	/// </summary>
	private bool ShouldLoadIslands(int testIsland)
	{
		float scrollHeight = GetHeight();

		float scrollViewHeight = ((RectTransform)scroll.transform).rect.height;
		float scrollPositionVertical = scrollHeight * scroll.verticalNormalizedPosition;

		float scrollerMin = scrollPositionVertical;
		float scrollerMax = scrollPositionVertical + scrollViewHeight;

		// inverted scroll view
		float itemMaxVertical = testIsland * partRectSize + initialPartRectSize;
		// Indices grow upward in content space, so a part's lower edge is offset by its index plus
		// one part size.
		float itemMinVertical = itemMaxVertical + partRectSize;

		// overlapping length, 0 when no overlaps
		float overlap = Mathf.Max(
			0, Mathf.Min(itemMinVertical, scrollerMax) - Mathf.Max(itemMaxVertical, scrollerMin));

		// Fraction of the part's height that lies in the viewport, compared with margin.
		float percentage = overlap / partRectSize;

		return percentage >= margin;
	}

	/// <summary>
	/// Destroy map parts that are out of limit and generate new.
	/// </summary>
	/// <param name="newMinLoaded">New minimum loaded.</param>
	/// <param name="newMaxLoaded">New maximum loaded.</param>
	/// <returns>Coroutine</returns>
	private IEnumerator UpdateMapParts(int newMinLoaded, int newMaxLoaded)
	{
		loadingParts = true;
		loadingAnimation.SetActive(true);

		scroll.StopMovement();
		// Scrolling is frozen while parts change, so the position cannot drift during loading.
		scroll.enabled = false;

		// Decide intervals that should be unloaded and loaded
		int unloadFrom, unloadTo;
		int loadFrom, loadTo;

		// -1 means nothing is loaded yet, so the whole new range is loaded.
		if (minLoadedPlaceholder == -1) {
			unloadFrom = -1;
			unloadTo = -1;
			loadFrom = newMinLoaded;
			loadTo = newMaxLoaded;
		} else if (newMinLoaded < minLoadedPlaceholder) {
			unloadFrom = newMaxLoaded + 1;
			unloadTo = maxLoadedPlaceholder;
			loadFrom = newMinLoaded;
			loadTo = minLoadedPlaceholder - 1;
		} else {
			unloadFrom = minLoadedPlaceholder;
			unloadTo = newMinLoaded - 1;
			loadFrom = maxLoadedPlaceholder + 1;
			loadTo = newMaxLoaded;
		}

		// Unload placeholders that are not required now
		if (unloadFrom != -1)
		{
			for (int i = unloadFrom; i <= unloadTo; i++)
			{
				placeholders[i].UnloadMapPart();
			}

			// Unloading runs after the frame ends so freed parts are released before new ones
			// load.
			yield return new WaitForEndOfFrame();
			Resources.UnloadUnusedAssets();
		}

		// Load placeholders that are required now
		for (int i = loadFrom; i <= loadTo; i++)
		{
			MapPlaceholder placeholder = placeholders[i];

			if (placeholder.IsMapUnloaded)
			{
				StartCoroutine(placeholder.LoadMapPart());
			}
		}

		// wait for all loaded placeholders
		for (int i = loadFrom; i <= loadTo; i++)
		{
			MapPlaceholder placeholder = placeholders[i];
			while (placeholder.IsWorking)
			{
				yield return null;
			}
		}

		minLoadedPlaceholder = newMinLoaded;
		maxLoadedPlaceholder = newMaxLoaded;
		scroll.enabled = true;
		loadingAnimation.SetActive(false);
		loadingParts = false;
	}

	/// <summary>
	/// Save position of the map.
	/// </summary>
	public void SavePosition(Vector2 newPosition)
	{
		float height = GetHeight();

		// Stored in content units, so it stays valid if the normalized mapping changes; Start
		// divides it by the height again.
		IslandsManager.Instance.mapPosition = height * Mathf.Clamp(newPosition.y, 0f, 1f);
	}

	/// <summary>
	/// Gets the height of the map scroll, Top coordinate is 0.
	/// </summary>
	/// <returns>The height.</returns>
	private float GetHeight()
	{
		// Scrollable distance: content height less viewport height.
		return scroll.content.rect.height - ((RectTransform)scroll.transform).rect.height;
	}
}
