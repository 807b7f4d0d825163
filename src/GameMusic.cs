/*
 * Picks a random clip from the component's list at start and has UberManager play it. If the list
 * is empty or the pick is null, it uses a random entry from a shared default table instead. That
 * clip is loaded from Resources under Audio/ on first use and then cached.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class GameMusic : MonoBehaviour {
	public static Dictionary<string, AudioClip> DefaultGameMusic = new Dictionary<string, AudioClip>() { { "placeholder", null } };

	public bool RestorePosition = false;
	public GameMusicLocation Location = GameMusicLocation.FromResources;
	public AudioClip[] Music = new AudioClip[1];
	// Use this for initialization
	void Start () {
		AudioClip clip = null;

		if (Music.Length > 0) {
			// The integer form of Random.Range excludes its upper bound, so indices run from 0 to
			// Length-1.
			clip = Music[UnityEngine.Random.Range(0, Music.Length)];
		}

		if (clip == null) {
			Debug.LogWarningFormat("Null AudioClip in {0}!", gameObject.name);
			string key = DefaultGameMusic.Keys.ToArray()[UnityEngine.Random.Range(0, DefaultGameMusic.Count)];
			if (DefaultGameMusic[key] == null)
				// load lazily
				DefaultGameMusic[key] = (AudioClip)Resources.Load("Audio/" + key, typeof(AudioClip));
			clip = DefaultGameMusic[key];
		}
		if (clip != null) {
			UberManager.Instance.PlayMusic(clip, Location, RestorePosition);
		}
	}
}
