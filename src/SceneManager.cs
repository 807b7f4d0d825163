/*
 * Coordinates scene changes: each load records the target scene, orientation, resolution and
 * required asset bundles in public properties and then switches to the "loading" scene instead of
 * the target. It maps map scene names to MapSceneType and back, and applies portrait-based
 * resolutions, choosing the lower one when graphics quality is SD.
 */
using Managers;
using UnityEngine;

using UnityEngine.SceneManagement;

public class SceneManager : SimpleManager<SceneManager>
{
	public enum MapSceneType
	{
		Main = 0,
		Additional = 1
	}

	/// <summary>
	/// Indexed by MapSceneType, so the order must match the enum values.
	/// </summary>
	readonly string[] mapSceneNames = new string[2] { "main", "additional" };

	Resolution defaultResolution;
	Resolution lowerResolution;

	MapSceneType returnMapType = MapSceneType.Main;

	public string NextScene { get; private set; }
	public ScreenOrientation NextSceneOrientation { get; private set; }
	public bool MinigameTutorial { get; internal set; }
	public Resolution NextSceneResolution { get; private set; }
	public string[] NextSceneBundles { get; set; }

	public Resolution DefaultResolution { get { return defaultResolution;} }

	public MapSceneType ReturnMapType
	{
		get 
		{
			return returnMapType;
		}
		set
		{
			returnMapType = value;
		}
	}

	[HideInInspector]
	public Texture2D transitionTexture;

	/// <summary>
	/// Stores the screen size in portrait form, with width not exceeding height, so 1920x1080
	/// becomes 1080x1920 and the lower resolution is 810x1440.
	/// </summary>
	public SceneManager()
	{
		defaultResolution = new Resolution();
		defaultResolution.width = UnityEngine.Screen.width;
		defaultResolution.height = UnityEngine.Screen.height;
		if(defaultResolution.width > defaultResolution.height)
		{
			int temp = defaultResolution.width;
			defaultResolution.width = defaultResolution.height;
			defaultResolution.height = temp;
		}

		lowerResolution = new Resolution();
		lowerResolution.width = (int)(defaultResolution.width * 0.75f);
		lowerResolution.height = (int)(defaultResolution.height * 0.75f);
		lowerResolution.refreshRate = defaultResolution.refreshRate;
	}

	public void LoadNextScene(string scene, ScreenOrientation orientation, bool lowRes)
	{
		NextScene = scene;
		NextSceneOrientation = orientation;
		NextSceneResolution = lowRes ? lowerResolution : defaultResolution;
		// The target scene itself is not loaded here; it stays in NextScene.
		UnityEngine.SceneManagement.SceneManager.LoadScene("loading");
	}

	public string SceneNameFromMapType(MapSceneType targetMapType)
	{
		var mapIndex = (int)targetMapType;
		// Out-of-range integers cast to the enum fall back to the main map, so (MapSceneType)5
		// gives "main".
		if(mapIndex < 0 || mapIndex >= mapSceneNames.Length)
		{
			mapIndex = (int)MapSceneType.Main;
		}

		return mapSceneNames[mapIndex];
	}

	public void LoadMinigame(IslandsManager.GameData game, string sceneName, ScreenOrientation orientation, bool showTutorial = false)
	{
		MinigameTutorial = showTutorial;
		NextSceneBundles = AssetBundlesManager.Instance.GetRequiredBundlesForGame(game.island.name, game.name);
		LoadNextScene(sceneName, orientation, PlayerManager.Instance.graphicsQuality == GameGraphicsQuality.SD);
	}

	public void ReturnToMap()
	{
		GoToMap(returnMapType);
	}

	public void GoToMap(MapSceneType targetMapType)
	{
		NextSceneBundles = AssetBundlesManager.Instance.GetRequiredBundlesForMain("mainmap");

		LoadNextScene(SceneNameFromMapType(targetMapType), ScreenOrientation.Portrait, false);
	}

	/// <summary>
	/// Returns null for any scene that is not a map scene.
	/// </summary>
	public MapSceneType? MapTypeFromSceneName(string sceneName)
	{
		for(int i=0;i<mapSceneNames.Length;i++)
			if(mapSceneNames[i] == sceneName)
				return (MapSceneType)i;

		return null;
	}

	public MapSceneType? CurrentSceneToMapType()
	{
		var activeScene = UnityEngine.SceneManagement.SceneManager.GetActiveScene();

		return MapTypeFromSceneName(activeScene.name);
	}

	public void ReturnToSplashScreen()
	{
		NextSceneBundles = AssetBundlesManager.Instance.GetRequiredBundlesForMain("splash");
		LoadNextScene("splash_screen", ScreenOrientation.Portrait, false);
	}

	/// <summary>
	/// The stored resolutions are portrait, so any orientation other than Portrait swaps them,
	/// turning 1080x1920 into 1920x1080. The resolution is always set fullscreen.
	/// </summary>
	public void ChangeResolution(Resolution resolution, ScreenOrientation orientation)
	{
		UnityEngine.Screen.orientation = orientation;

		int width = resolution.width;
		int height = resolution.height;
		if(orientation != ScreenOrientation.Portrait)
		{
			int temp = width;
			width = height;
			height = temp;
		}
		UnityEngine.Screen.SetResolution(width, height, true);
	}

	public void RefreshResolution(Minigame.GameOrientation orientation)
	{
		ChangeResolution(PlayerManager.Instance.graphicsQuality == GameGraphicsQuality.SD ? lowerResolution : defaultResolution, Minigame.GameToScreenOrientation(orientation));
	}
}
