using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using UnityEngine;

/// <summary>
/// A player as the social network knows them: the current user or a friend. ManagersHelper saves id,
/// name, island, avatarUrl and gender (as an Int32). The avatar picture is not saved with the user:
/// it is downloaded once from avatarUrl into the cache folder and kept in memory for every SocialUser
/// with the same address, since users are rebuilt each time the friends cache is read.
/// </summary>
public class SocialUser
{
	/// <summary>
	/// The same values as SocialManager.Gender, which the gender field holds; both index the default
	/// avatar arrays (Unknown is the fallback picture).
	/// </summary>
	public enum Gender
	{
		Male = (int)SocialManager.Gender.Male,
		Female = (int)SocialManager.Gender.Female,
		Unknown = (int)SocialManager.Gender.Unknown
	}

	public string id;
	public string name;
	/// <summary>
	/// The island the player is on, when the game's server told it.
	/// </summary>
	public string island;
	/// <summary>
	/// Address of the profile picture; empty when the user has none of their own.
	/// </summary>
	public string avatarUrl;
	public SocialManager.Gender gender = SocialManager.Gender.Unknown;

	static readonly Dictionary<string, Texture2D> loadedAvatars = new Dictionary<string, Texture2D>();
	static readonly Dictionary<string, Task<byte[]>> downloads = new Dictionary<string, Task<byte[]>>();
	static HttpClient httpClient;

	public bool HasAvatar
	{
		get { return !string.IsNullOrEmpty(avatarUrl); }
	}

	/// <summary>
	/// The picture if LoadAvatar has loaded it in this session, otherwise null.
	/// </summary>
	public Texture2D Avatar
	{
		get
		{
			Texture2D avatar;
			if (HasAvatar && loadedAvatars.TryGetValue(avatarUrl, out avatar))
				return avatar;
			return null;
		}
	}

	/// <summary>
	/// True when the picture is already here (in memory or in the cache folder), so loading it needs
	/// no download and no spinner.
	/// </summary>
	public bool IsAvatarDownloaded
	{
		get
		{
			if (!HasAvatar)
				return false;
			return loadedAvatars.ContainsKey(avatarUrl) || File.Exists(AvatarCacheFile(avatarUrl));
		}
	}

	/// <summary>
	/// Coroutine step by step: reads the cached file or downloads avatarUrl (one download per address
	/// however many users wait for it), then makes Avatar available. On a failed download Avatar stays
	/// null and a later call tries again.
	/// </summary>
	public IEnumerator LoadAvatar()
	{
		if (!HasAvatar || Avatar != null)
			yield break;

		string url = avatarUrl;
		string cacheFile = AvatarCacheFile(url);
		byte[] data = null;

		if (File.Exists(cacheFile))
		{
			try
			{
				data = File.ReadAllBytes(cacheFile);
			}
			catch (IOException)
			{
				data = null;
			}
		}

		if (data == null)
		{
			Task<byte[]> download;
			if (!downloads.TryGetValue(url, out download))
			{
				download = Download(url);
				downloads[url] = download;
			}

			while (!download.IsCompleted)
				yield return null;

			Task<byte[]> current;
			if (downloads.TryGetValue(url, out current) && current == download)
				downloads.Remove(url);

			if (download.Status != TaskStatus.RanToCompletion || download.Result == null)
			{
				Exception error = download.Exception != null ? download.Exception.GetBaseException() : null;
				Debug.LogWarningFormat("Avatar download failed for {0}: {1}", url, error != null ? error.Message : "no data");
				yield break;
			}

			data = download.Result;
			if (!File.Exists(cacheFile))
			{
				try
				{
					Directory.CreateDirectory(Path.GetDirectoryName(cacheFile));
					File.WriteAllBytes(cacheFile, data);
				}
				catch (IOException e)
				{
					Debug.LogWarningFormat("Avatar not cached: {0}", e.Message);
				}
			}
		}

		if (loadedAvatars.ContainsKey(url))
			yield break;

		Texture2D texture = new Texture2D(2, 2);
		if (texture.LoadImage(data))
		{
			loadedAvatars[url] = texture;
		}
		else
		{
			// Not a picture: the cached file is dropped so that the next load downloads it again.
			Debug.LogWarningFormat("Avatar at {0} is not an image", url);
			try
			{
				File.Delete(cacheFile);
			}
			catch (IOException)
			{
			}
		}
	}

	static Task<byte[]> Download(string url)
	{
		Uri uri;
		if (!Uri.TryCreate(url, UriKind.Absolute, out uri) || (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps))
			return Task.FromException<byte[]>(new ArgumentException("Not a web address: " + url));

		if (httpClient == null)
		{
			httpClient = new HttpClient();
			httpClient.Timeout = TimeSpan.FromSeconds(30);
		}
		return httpClient.GetByteArrayAsync(uri);
	}

	static string AvatarCacheFile(string url)
	{
		using (SHA1 sha = SHA1.Create())
		{
			byte[] hash = sha.ComputeHash(Encoding.UTF8.GetBytes(url));
			StringBuilder name = new StringBuilder(hash.Length * 2);
			foreach (byte b in hash)
				name.Append(b.ToString("x2"));
			return Path.Combine(Path.Combine(Application.temporaryCachePath, "avatars"), name.ToString());
		}
	}
}
