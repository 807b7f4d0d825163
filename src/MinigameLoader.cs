/*
 * Assembles a minigame at Awake from a prefab and then destroys the loader. It writes the island,
 * game and time format onto the prefab's Minigame, instantiates it, and injects inactive shop and
 * message box instances. It moves the loader's own children into the new object. When
 * IslandsManager has data for the game, it attaches a leaderboard and a cloud-sync indicator to
 * the summary. The static Inject helpers work on any given Summary.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

public class MinigameLoader : MonoBehaviour
{
    [Header("Global configuration")]
    public GameObject minigamePrefab;
    public GameObject cloudSyncPrefab;
    public GameObject shopPrefab;
    public GameObject messageBoxPrefab;
    public GameObject scoresPrefab;

    [Header("Minigame configuration")]
    [IslandSelection]
    public string island;
    
    [GameSelection("island")]
    public string game;

    public bool longTimeFormat = true;
	
	public void Awake()
	{
	    // These values are set on the prefab's component before Instantiate, so the clone already
	    // holds them when its own Awake runs.
	    Minigame prefabMinigameComp = minigamePrefab.GetComponent<Minigame>();
        prefabMinigameComp.island = island;
        prefabMinigameComp.game = game;
	    prefabMinigameComp.longTimeFormat = longTimeFormat;

        var go = Instantiate(minigamePrefab);
	    go.name = "minigame";
		
		Minigame minigameComp = go.GetComponent<Minigame>();
		// Both are created inactive, and the shop is handed the message box.
		minigameComp.shop = InjectPrefab<Shop2>(shopPrefab, go.transform);
		minigameComp.messagebox = InjectPrefab<MessageBox>(messageBoxPrefab, go.transform);
		minigameComp.shop.messageBox = minigameComp.messagebox;
	    
		// Counts relocated children so they keep their original order at the front of the new
		// object's child list.
		int moved = 0;
		for (int i = 0; i < transform.childCount; i++)
		{
			var child = transform.GetChild(i);

		    // Only the contents of game_elementparent move, into the instance's child of the same
		    // name, which must then exist. The empty container is destroyed along with the loader.
		    if (child.name == "game_elementparent")
		    {
		        var target = UnityQuery.GameObjects.GetChildren(go).FirstOrDefault(c => c.name == "game_elementparent");
		        // Always takes index 0, because each reparent shrinks the child list.
		        while (child.childCount > 0)
		        {
		            var t = child.GetChild(0);
		            t.SetParent(target.transform, false);
		        }
		    }
		    else
		    {
		        child.SetParent(go.transform, false);
                child.SetSiblingIndex(moved++);
		        // Reparenting removes the child from this transform, so the next child shifts into
		        // index i and must be re-read.
		        i--;
		    }
		}
		
		SetupSummary(minigameComp);

        Destroy(gameObject);
	}

    /// <summary>
    /// Adds a layout group matching the orientation. Vertical stacks the scores after the existing
    /// content. Horizontal puts them first, on the left. The scores start inactive;
    /// Summary.OnEnable shows them.
    /// </summary>
    public static void InjectLeaderboards(Summary summary, GameObject scores, Minigame.GameOrientation orientation)
    {
        if (orientation == Minigame.GameOrientation.Vertical)
        {
            var vlayout = summary.gameObject.AddComponent<VerticalLayoutGroup>();
            vlayout.padding = new RectOffset(0, 0, 80, 0);
            vlayout.spacing = 150;
            vlayout.childAlignment = TextAnchor.MiddleCenter;
            vlayout.childForceExpandHeight = false;
            vlayout.childForceExpandWidth = false;

            scores.transform.SetParent(summary.transform, false);
        }
        else
        {
            var hlayout = summary.gameObject.AddComponent<HorizontalLayoutGroup>();
            hlayout.spacing = 200;
            hlayout.padding = new RectOffset(25, 0, 0, 0);
            hlayout.childAlignment = TextAnchor.MiddleLeft;
            hlayout.childForceExpandHeight = false;
            hlayout.childForceExpandWidth = false;

            scores.transform.SetParent(summary.transform, false);
            scores.transform.SetAsFirstSibling();
        }

        summary.scores = scores.GetComponent<FriendsScores>();
        scores.SetActive(false);
    }
	
	void SetupSummary(Minigame minigameObject)
    {
        var gameData = IslandsManager.Instance.GetGameData(island, game);
        if (gameData != null)
        {
            var summary = minigameObject.summaryObject;

            var scores = Instantiate(scoresPrefab);
            InjectLeaderboards(summary, scores, gameData.orientation);
            
            var cloudIndicator = Instantiate(cloudSyncPrefab);
            InjectCloudIndicator(summary, cloudIndicator);
        }
    }

    /// <summary>
    /// Instantiates the prefab under the parent, inactive by default, and returns the T found on
    /// its root.
    /// </summary>
    private static T InjectPrefab<T>(GameObject prefab, Transform parent, bool active = false) where T: MonoBehaviour
    {
        var go = Instantiate(prefab);
        go.transform.SetParent(parent, false);
        go.SetActive(active);
        return go.GetComponent<T>();
    }

    /// <summary>
    /// Pivot at the bottom right, placed 30 units left and 30 up from its anchor. ignoreLayout
    /// keeps the summary's layout group from moving it.
    /// </summary>
    public static void InjectCloudIndicator(Summary summary, GameObject cloudIndicator)
    {
        cloudIndicator.transform.SetParent(summary.transform, false);

        var cloudTransform = cloudIndicator.transform as RectTransform;
        cloudTransform.pivot = new Vector2(1f, 0f);
        cloudTransform.anchoredPosition = new Vector2(-30f, 30f);

        var layoutElement = cloudIndicator.AddComponent<LayoutElement>();
        layoutElement.ignoreLayout = true;
    }
}
