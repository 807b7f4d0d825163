using System;
using System.IO;
using System.Security.Cryptography;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;
using Managers;
using Managers.Serialization;
using Managers.Serialization.Bin;
using UnityEngine;

namespace Cloud
{
	/// <summary>
	/// Cloud save on Google Play Games saved games: one saved game holds the whole cloud save, in the
	/// save format with an IV passphrase. The saved game is kept open between requests (Google closes
	/// it on every commit, so it is opened again after each upload). Conflicts between two online
	/// copies go to the OnConflict callback. Requests are answered on the game's thread; answers to
	/// a session that Disconnect ended are dropped.
	/// </summary>
	public class GPGCloud : ICloudBase
	{
		const string SaveName = "save";
		const string SaveDescription = "Game progress";

		static readonly DateTime NeverSaved = new DateTime(1970, 1, 2, 0, 0, 0, DateTimeKind.Utc);

		readonly UnityKeyResolver keys = new UnityKeyResolver("CloudSaveManager", "cloud");

		OnFileChanged fileChanged;
		OnConflict conflict;

		bool connected;
		/// <summary>
		/// Counts the Initialize/Disconnect sessions, so late answers of an ended one are ignored.
		/// </summary>
		int session;
		int runningRequests;
		bool isError;
		Action retry;

		ISavedGameMetadata openedGame;
		bool isSaveInCloud;
		DateTime lastModified;
		/// <summary>
		/// The time of the copy this device holds or last wrote, so reopening after our own upload is
		/// not reported as a change.
		/// </summary>
		DateTime knownModified;

		byte[] cloudData;
		bool isDownloaded;
		bool downloadWanted;
		byte[] uploadWanted;
		MemoryStream saveStream;

		static ISavedGameClient SavedGames
		{
			get { return PlayGamesPlatform.Instance.SavedGame; }
		}

		public bool HaveLoginAction
		{
			get { return true; }
		}

		public bool IsAvaible
		{
			get { return connected && PlayGamesPlatform.Instance.IsAuthenticated(); }
		}

		public bool IsDownloaded
		{
			get { return isDownloaded; }
		}

		public bool IsError
		{
			get { return isError; }
		}

		public bool IsSaveInCloud
		{
			get { return isSaveInCloud; }
		}

		/// <summary>
		/// Google Play Games runs on Android only.
		/// </summary>
		public bool IsValidSystem
		{
			get { return Application.platform == RuntimePlatform.Android; }
		}

		public bool IsWorking
		{
			get { return runningRequests > 0; }
		}

		/// <summary>
		/// Connects when the player is signed in to Google Play Games (OnlineAchievements signs in and
		/// calls this again through CloudSaveManager.Reconnect); otherwise it stays unavailable.
		/// </summary>
		public void Initialize(OnFileChanged callback, OnConflict conflictCallback)
		{
			fileChanged = callback;
			conflict = conflictCallback;

			if (!PlayGamesPlatform.Instance.IsAuthenticated())
			{
				Debug.Log("GPGCloud: not signed in to Google Play Games");
				return;
			}

			if (!connected)
			{
				ResetSession();
				connected = true;
			}

			if (openedGame == null && runningRequests == 0)
				Open();
		}

		public void Disconnect()
		{
			connected = false;
			ResetSession();
		}

		/// <summary>
		/// Signs in the game's way (OnlineAchievements), which connects the cloud again through
		/// CloudSaveManager.Reconnect once signed in.
		/// </summary>
		public void Login()
		{
			OnlineAchievements.Instance.ReInit();
		}

		public void Retry()
		{
			Action action = retry;
			retry = null;
			isError = false;
			if (action != null && IsAvaible)
				action();
		}

		public DateTime LastModified()
		{
			return lastModified;
		}

		public void DownloadFile()
		{
			if (!IsAvaible)
				throw new InvalidOperationException("Cloud is not available");

			if (openedGame == null || !openedGame.IsOpen)
			{
				downloadWanted = true;
				if (runningRequests == 0)
					Open();
				return;
			}

			downloadWanted = false;
			int current = session;
			ISavedGameMetadata game = openedGame;
			runningRequests++;
			SavedGames.ReadBinaryData(game, (status, data) =>
			{
				if (current != session)
					return;
				runningRequests--;

				if (status == SavedGameRequestStatus.Success)
				{
					isError = false;
					cloudData = data ?? new byte[0];
					isDownloaded = true;
					isSaveInCloud = cloudData.Length > 0;
					knownModified = lastModified;
				}
				else
				{
					Fail("read", status, DownloadFile);
				}
			});
		}

		public Deserializer OpenRead()
		{
			if (!isDownloaded || cloudData == null || cloudData.Length == 0)
				throw new IOException("No downloaded cloud save");

			return OpenData(cloudData);
		}

		public Serializer OpenSave()
		{
			saveStream = new MemoryStream();
			return new BinSerializer(this, BinHeader.EncryptionType.IVPassphrase, saveStream);
		}

		/// <summary>
		/// Sends what was written to the last OpenSave serializer.
		/// </summary>
		public void UploadFile()
		{
			if (saveStream == null)
				throw new InvalidOperationException("Nothing to upload: OpenSave was not called");
			if (!IsAvaible)
				throw new InvalidOperationException("Cloud is not available");

			byte[] data = saveStream.ToArray();
			saveStream = null;
			Commit(data);
		}

		#region Key resolver
		public RSACryptoServiceProvider GetPublicKey(byte type)
		{
			return keys.GetPublicKey(type);
		}

		public byte[] GenerateIVPassphrase(int size)
		{
			return keys.GenerateIVPassphrase(size);
		}

		public RSACryptoServiceProvider GetPrivateKey(out byte type)
		{
			return keys.GetPrivateKey(out type);
		}

		public byte[] GetPublicKeyBytes(byte type)
		{
			return keys.GetPublicKeyBytes(type);
		}
		#endregion

		void ResetSession()
		{
			session++;
			runningRequests = 0;
			isError = false;
			retry = null;
			openedGame = null;
			isSaveInCloud = false;
			cloudData = null;
			isDownloaded = false;
			downloadWanted = false;
			uploadWanted = null;
			saveStream = null;
		}

		void Fail(string what, SavedGameRequestStatus status, Action again)
		{
			Debug.LogErrorFormat("GPGCloud: {0} failed: {1}", what, status);
			isError = true;
			retry = again;
		}

		Deserializer OpenData(byte[] data)
		{
			return new BinDeserializer(this, BinHeader.EncryptionType.IVPassphrase, new MemoryStream(data, false));
		}

		void Open()
		{
			int current = session;
			runningRequests++;
			SavedGames.OpenWithManualConflictResolution(SaveName, DataSource.ReadCacheOrNetwork, true,
				(resolver, original, originalData, unmerged, unmergedData) =>
				{
					if (current == session)
						ResolveConflict(resolver, original, originalData, unmerged, unmergedData);
					else
						resolver.ChooseMetadata(original);
				},
				(status, metadata) =>
				{
					if (current != session)
						return;
					runningRequests--;

					if (status != SavedGameRequestStatus.Success || metadata == null)
					{
						Fail("open", status, Open);
						return;
					}

					isError = false;
					openedGame = metadata;
					DateTime modified = metadata.LastModifiedTimestamp.ToUniversalTime();
					lastModified = modified;
					if (!isDownloaded || modified != knownModified)
					{
						// Not the copy this device holds: its data has to be read again.
						isDownloaded = false;
						cloudData = null;
						isSaveInCloud = modified > NeverSaved || metadata.TotalTimePlayed > TimeSpan.Zero;
					}

					if (uploadWanted != null)
					{
						byte[] data = uploadWanted;
						uploadWanted = null;
						Commit(data);
					}
					else if (downloadWanted)
					{
						DownloadFile();
					}
					else if (isSaveInCloud && !isDownloaded && fileChanged != null)
					{
						fileChanged(lastModified, false);
					}
				});
		}

		/// <summary>
		/// Asks OnConflict which copy to keep and tells Google. The kept copy's data is here already,
		/// so the change is reported as downloaded.
		/// </summary>
		void ResolveConflict(IConflictResolver resolver, ISavedGameMetadata original, byte[] originalData, ISavedGameMetadata unmerged, byte[] unmergedData)
		{
			ISavedGameMetadata chosen = original;
			byte[] chosenData = originalData;

			if (conflict != null)
			{
				Deserializer originalCopy = TryOpenData(originalData);
				Deserializer unmergedCopy = TryOpenData(unmergedData);
				try
				{
					Deserializer kept = conflict(originalCopy, unmergedCopy);
					if (kept != null && kept == unmergedCopy)
					{
						chosen = unmerged;
						chosenData = unmergedData;
					}
				}
				finally
				{
					if (originalCopy != null)
						originalCopy.Dispose();
					if (unmergedCopy != null)
						unmergedCopy.Dispose();
				}
			}

			resolver.ChooseMetadata(chosen);

			if (chosenData != null && chosenData.Length > 0)
			{
				cloudData = chosenData;
				isDownloaded = true;
				isSaveInCloud = true;
				lastModified = chosen.LastModifiedTimestamp.ToUniversalTime();
				knownModified = lastModified;
				if (fileChanged != null)
					fileChanged(lastModified, true);
			}
		}

		/// <summary>
		/// A copy that cannot even be opened is passed on as null, which the conflict callback counts
		/// as broken.
		/// </summary>
		Deserializer TryOpenData(byte[] data)
		{
			if (data == null || data.Length == 0)
				return null;
			try
			{
				return OpenData(data);
			}
			catch (Exception e)
			{
				Debug.LogWarningFormat("GPGCloud: unreadable copy: {0}", e.Message);
				return null;
			}
		}

		void Commit(byte[] data)
		{
			if (openedGame == null || !openedGame.IsOpen)
			{
				uploadWanted = data;
				if (runningRequests == 0)
					Open();
				return;
			}

			int current = session;
			ISavedGameMetadata game = openedGame;
			openedGame = null;
			SavedGameMetadataUpdate update = new SavedGameMetadataUpdate.Builder()
				.WithUpdatedDescription(SaveDescription)
				.Build();

			runningRequests++;
			SavedGames.CommitUpdate(game, update, data, (status, metadata) =>
			{
				if (current != session)
					return;
				runningRequests--;

				if (status == SavedGameRequestStatus.Success)
				{
					isError = false;
					cloudData = data;
					isDownloaded = true;
					isSaveInCloud = true;
					if (metadata != null)
						lastModified = metadata.LastModifiedTimestamp.ToUniversalTime();
					knownModified = lastModified;
					// The commit closed the saved game; it is opened again for the next request.
					Open();
				}
				else
				{
					openedGame = game;
					Fail("commit", status, () => Commit(data));
				}
			});
		}
	}
}
