/*
 * Persistent singleton that forwards Unity lifecycle events to the registered managers and plays
 * background music and UI sounds. Awake calls OnAwake on the managers, and Start initializes the
 * server, downloads messages and calls OnStart. Only after Start do pause and low-memory events
 * reach the managers. Music switches fade the current clip out and the new one in, remembering
 * where each clip stopped.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using DG.Tweening;
using Managers;

public class UberManager : MonoBehaviour
{
	#region Singleton
	/// <summary>
	/// Holds the single surviving instance, exposed as Instance.
	/// </summary>
	private static UberManager lockObject;
	#endregion

	public static readonly float MusicFadeTime = 0.4f;

	#region Fields
	public AudioSource musicAudioSource;
	public AudioSource uiAudioSource;

 	public List<GameUISoundTuple> uiSoundsMap = new List<GameUISoundTuple>();

 	GameMusicLocation currentType;
 	Dictionary<AudioClip, int> uiSoundsPosition = new Dictionary<AudioClip, int>();
 	int currentClip = -1;
 	int nextClip = -1;

 	Tween musicFader;

 	BackButtonManager mBackManager;

	Managers.ManagerBase[] managers = new Managers.ManagerBase[0];

	bool managersReady;
 	#endregion

	public static UberManager Instance { get { return lockObject; } }

	public bool Corrupted { get; set; }

	public BackButtonManager BackManager { get{ return mBackManager; } }

 	public UberManager()
 	{
 		Corrupted = false;
 	}

	#region Initialization
	/// <summary>
	/// Создает синглтон и инициализирует основные менеджеры
	/// </summary>
	public void Awake()
	{
		if(lockObject != null && lockObject!=this) 
		{
			// Any second instance removes its whole object, so only the first one survives.
			Destroy (this.gameObject);
		} 
		else 
		{
			musicAudioSource = GetComponent<AudioSource>();
		    mBackManager = GetComponent<BackButtonManager>();
			
		    lockObject = this;
			DontDestroyOnLoad (lockObject.gameObject);

		    try
		    {
		        managers = ManagersHelper.AllManagers;
		        foreach (var manager in managers)
		        {
		            manager.OnAwake();
		        }
		    }
		    catch (IOException)
		    {
		        // An IOException from a manager's OnAwake stops initialization and loads the
		        // "corrupted" scene.
		        UnityEngine.SceneManagement.SceneManager.LoadScene("corrupted");
		    }
		}
	}

	public void Start()
	{
		ServerManager.Instance.InitializeServer();
		MessagesManager.Instance.DownloadMessages();
		foreach (var manager in managers)
		{
			manager.OnStart();
		}
		// Gates OnApplicationPause and OnLowMemory until every manager has had OnStart.
		managersReady = true;
    }

	public void OnApplicationPause(bool pause)
	{
		if (Corrupted || !managersReady) return;
		foreach (var manager in managers)
		{
			manager.OnApplicationPause(pause);
		}
	}
	#endregion

	public void OnDestroy()
	{
		if(musicAudioSource != null)
			musicAudioSource.Stop();
	}

	public void OnLowMemory(string param)
	{
        if (Corrupted || !managersReady) return;
		Debug.Log("Low memory. Clearing managers");
		foreach (var manager in managers)
		{
			manager.OnLowMemory();
		}
		// Collecting after the managers release their data lets UnloadUnusedAssets free assets
		// that are no longer referenced.
		GC.Collect();
		Resources.UnloadUnusedAssets();
	}

#region Application

	public void QuitApplication()
	{
		Application.Quit();
	}

#endregion

#region UI Sound

	public void PlayMusic(AudioClip clip, GameMusicLocation location, bool restoreposition) {

        int clipId = clip.GetInstanceID();

		// Ignores the request when the clip is already current, is already queued behind a running
		// fade, or music is playing for the same location.
		if(currentClip == clipId || musicFader!=null && nextClip == clipId ||  musicAudioSource.isPlaying && currentType == location)
			return;

		if (musicFader!=null) musicFader.Kill();

		// Once a clip has played, it is faded out first and SetMusic runs on completion; on the
		// first call, music starts at once from the beginning.
		if(currentClip!=-1) {
			nextClip = clipId;
			// The outgoing clip's sample position is saved so a later call with restoreposition
			// can resume it.
			uiSoundsPosition[musicAudioSource.clip] = musicAudioSource.timeSamples;
			musicFader = musicAudioSource.DOFade(0, MusicFadeTime).OnComplete(()=>SetMusic(clip, location, restoreposition));
		}
		else 
			SetMusic(clip, location);
	}

	void SetMusic(AudioClip clip, GameMusicLocation type, bool restoreposition = false)
	{
		nextClip = -1;
		currentType = type;
        currentClip = clip.GetInstanceID();

		musicAudioSource.Stop();

	    musicAudioSource.clip = clip;
        musicAudioSource.mute = !PlayerManager.Instance.ShouldPlayMusic;
		musicAudioSource.volume = 0;
        // OnKill clears musicFader, so the queued-clip check in PlayMusic only applies while a
        // fade is alive.
        musicFader = musicAudioSource.DOFade(1, MusicFadeTime).OnKill(()=>musicFader=null);

        if(restoreposition && uiSoundsPosition.ContainsKey(clip)) {
			musicAudioSource.timeSamples = uiSoundsPosition[clip];
        }
        else
        {
            musicAudioSource.timeSamples = 0;
        }

        musicAudioSource.Play();
    }

	public void AudioSettingsChanged() {

		musicAudioSource.mute = !PlayerManager.Instance.ShouldPlayMusic;
	}

    public void PlayUISound(string soudnType) {

		if(!PlayerManager.Instance.ShouldPlaySounds) return;
			
			var sound = uiSoundsMap.Find(kv => kv.Type == soudnType);
			if(sound!=null)
			{
				// A sound that is still playing is never interrupted; the new request is dropped.
				if(!uiAudioSource.isPlaying)
				{
					uiAudioSource.clip = sound.Clip;
					uiAudioSource.Play ();
				}
			}
			else
			{
				Debug.LogError("Can't find sound for type: " + soudnType.ToString());
			}
			
			
    }

    public void StopUISound()
    {
        uiAudioSource.Stop();
    }

    /// <summary>
    /// Each manager reloads on its own; an exception from one is discarded so the rest still
    /// reload.
    /// </summary>
    public void ReloadManagers()
    {
        var managers = ManagersHelper.Managers;
        foreach (var manager in managers)
        {
            try
            {
                manager.Reload();

            }
            catch (Exception)
            {
            }
        }
    }

    #endregion
}

[Serializable]
public class GameUISoundTuple
{
	public string Type;
	public AudioClip Clip;
}
