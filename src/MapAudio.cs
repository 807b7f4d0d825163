using UnityEngine;
using System;

[Serializable]
public struct AudioButtonElement
{
	public GameAudioSettings audioSettings;
	public Sprite audioIcon;
}

[Flags]
public enum GameAudioSettings
{
	NoAudio = 0,
	Sounds = 1,
	Music = 2,
	/// <summary>
	/// Equals Sounds | Music, 1 | 2 = 3, so both flags test as set.
	/// </summary>
	SoundsAndMusic = 3
}

public enum GameGraphicsQuality
{
	NotSet,
	HD,
	SD
}

public enum GameMusicLocation
{
	Minigame,
	Map,
	/// <summary>
	/// Music a GameMusic component plays from its own clips or the defaults in Resources.
	/// </summary>
	FromResources
}
