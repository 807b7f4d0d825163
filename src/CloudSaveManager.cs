/*
 * Keeps the game's save in sync with a cloud backend through a singleton that is created and
 * loaded on first access. A cloud callback (OnFileChanged) and the polled UpdateState move a
 * CloudState machine between Waiting, DownloadingFile, Conflict, Broken and NewerVersion. SyncSave
 * is a coroutine that waits for the backend, compares the local and cloud saves, and then either
 * uploads (SaveCloud) or loads (LoadCloud). The cloud file holds a Version field, a Description
 * field filled by each cloud manager in turn, and a Data field with one named Manager element per
 * manager, so loading relies on the managers keeping the order used when saving. lastSyncTime is
 * stored locally so that cloud changes older than the last sync are ignored.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Managers;
using Managers.Serialization;
using UnityEngine;
using UnityEngine.SceneManagement;
using Debug = UnityEngine.Debug;

public class CloudSaveManager : SerializableManager
{
	public enum CloudState
	{
		Conflict,
		DownloadingFile,
		Waiting,
		Broken,
		NewerVersion
	}

	public enum SaveStatus
	{
		OK,
		Broken,
		NewerVersion
	}

	/// <summary>
	/// Set to UtcNow after an upload, or to the cloud file's modification time after a load. It
	/// starts at DateTime.MinValue, so on first run any existing cloud file counts as newer.
	/// </summary>
	[ManagerLoadableField] private DateTime lastSyncTime = default(DateTime);

	private Cloud.ICloudBase cloud;

	/// <summary>
	/// A cloud file whose Version is above this value counts as NewerVersion and is never loaded or
	/// compared. AllowSync then blocks SyncSave.
	/// </summary>
	[ManagerSerializableField] private int cloudSaveVersion = 0; //Do not increment, only if you are ready to break compability

	/// <summary>
	/// Cached copy of cloud.IsAvaible, refreshed only by Reconnect, Disconnect and SaveCloudIfSafe.
	/// Login and Retry test this cached value.
	/// </summary>
	private bool cloudAvaible = false;

	private static object lockObject = new object();
	private static CloudSaveManager instance = null;

	/// <summary>
	/// Creates the backend but does not connect it; connecting happens in OnStart through
	/// Reconnect.
	/// </summary>
	public CloudSaveManager()
	{
		State = CloudState.Waiting;
		MaybeNoInternet = false;
		cloud = new Cloud.GPGCloud();
	}

	/// <summary>
	/// Reads only the version setting; if the field is absent, cloudSaveVersion keeps its value of
	/// 0.
	/// </summary>
	public override void Deserialize(Deserializer deserializer)
	{
		if (deserializer.EnterField("cloudSaveVersion"))
		{
			deserializer.Read(out cloudSaveVersion);
			deserializer.ExitField();
		}
	}

	public override void SerializeData(Serializer serializer)
	{
		serializer.WriteStartField("lastSyncTime");
		serializer.Write(lastSyncTime);
		serializer.WriteEndField();
	}

	public override void DeserializeData(Deserializer deserializer)
	{
		if (deserializer.EnterField("lastSyncTime"))
		{
			deserializer.Read(out lastSyncTime);
			deserializer.ExitField();
		}
	}

	public override void ClearWeakFields()
	{
	}

	public override void ClearWeakFieldsCache()
	{
	}

	public override void InitializeWeakFields()
	{
		ClearWeakFields();
	}

	/// <summary>
	/// The first access constructs the manager and then runs Load (settings), LoadData
	/// (lastSyncTime) and InitializeWeakFields in that order. Later accesses return the same
	/// object.
	/// </summary>
	public static CloudSaveManager Instance
	{
		get
		{
			if (instance == null)
			{
				lock (lockObject)
				{
					if (instance == null)
					{
						instance = new CloudSaveManager();
						instance.Load();
						instance.LoadData();
						instance.InitializeWeakFields();
					}
				}
			}

			return instance;
		}
	}

	public CloudState State { get; private set; }

	/// <summary>
	/// SaveCloudIfSafe uses this so that a routine upload cannot overwrite the cloud while a
	/// download, conflict, broken file or newer version is pending.
	/// </summary>
	public bool IsSafe
	{
		get { return State == CloudState.Waiting; }
	}

	/// <summary>
	/// Only NewerVersion blocks syncing; a Broken state still lets SyncSave run.
	/// </summary>
	public bool AllowSync
	{
		get { return State != CloudState.NewerVersion; }
	}

	public bool IsCloudDisabled { get; private set; }

	public bool IsCloudAvaible
	{
		get { return cloudAvaible; }
	}

	public bool IsCloudErrror
	{
		get { return cloud.IsError; }
	}

	public bool IsWorking
	{
		get { return cloud.IsWorking; }
	}

	public bool HasValidCloudSystem
	{
		get { return cloud.IsValidSystem; }
	}

	public bool MaybeNoInternet { get; set; }

	public bool HaveLoginAction
	{
		get { return cloud.HaveLoginAction; }
	}

	public override void OnStart()
	{
		Reconnect();
	}

	public void Reconnect()
	{
		// Registers the change and conflict callbacks before availability is read, so cloudAvaible
		// reflects the state after initialization.
		cloud.Initialize(OnFileChanged, ResolveConflict);

		Debug.LogFormat("Initializing cloud: {0}", cloud.IsAvaible);
		cloudAvaible = cloud.IsAvaible;
	}

	public void Disconnect()
	{
		cloud.Disconnect();
		cloudAvaible = cloud.IsAvaible;
	}

	public void DisableCloud()
	{
		IsCloudDisabled = true;
	}

	/// <summary>
	/// Picks one of two competing cloud files. A newer version on either side sets NewerVersion and
	/// returns null. If both files are broken, State becomes Broken and original is returned. If
	/// only one is broken, the other is returned. Otherwise the descriptions are compared and
	/// original wins ties, e.g. a comparison of 0 returns original.
	/// </summary>
	private Deserializer ResolveConflict(Deserializer original, Deserializer unmerged)
	{
		CloudHelper.CloudDescription originalDescription;
		CloudHelper.CloudDescription unmergedDescription;

		SaveStatus originalStatus = ReadSaveDescription(original, out originalDescription);
		SaveStatus unmergedStatus = ReadSaveDescription(unmerged, out unmergedDescription);

		if (originalStatus == SaveStatus.NewerVersion || unmergedStatus == SaveStatus.NewerVersion)
		{
			State = CloudState.NewerVersion;
			return null;
		}

		if (originalStatus == SaveStatus.Broken || unmergedStatus == SaveStatus.Broken)
		{
			if (originalStatus == SaveStatus.Broken && unmergedStatus == SaveStatus.Broken)
			{
				State = CloudState.Broken;
				return original;
			}

			if (originalStatus == SaveStatus.Broken)
			{
				return unmerged;
			}
			else
			{
				return original;
			}
		}

		int comparision = originalDescription.CompareTo(unmergedDescription);

		if (comparision < 0)
		{
			return unmerged;
		}
		else
		{
			return original;
		}
	}

	/// <summary>
	/// Returns NewerVersion before leaving the Version field. Any exception yields Broken with a
	/// null description. Missing Version or Description fields still give OK; a missing Description
	/// leaves the description null.
	/// </summary>
	private SaveStatus ReadSaveDescription(Deserializer deserializer, out CloudHelper.CloudDescription originalDescription)
	{
		originalDescription = null;

		try
		{
			if (deserializer.EnterField("Version"))
			{
				int version;
				deserializer.Read(out version);

				if (cloudSaveVersion < version)
				{
					return SaveStatus.NewerVersion;
				}

				deserializer.ExitField();
			}

			if (deserializer.EnterField("Description"))
			{
				originalDescription = new CloudHelper.CloudDescription();
				originalDescription.Deserialize(deserializer);

				deserializer.ExitField();
			}
		}
		catch (Exception)
		{
			originalDescription = null;
			return SaveStatus.Broken;
		}

		return SaveStatus.OK;
	}

	public void Login()
	{
		// Only starts a login when not connected and the backend offers a login action.
		if (!cloudAvaible && HaveLoginAction)
		{
			cloud.Login();
		}
	}

	public void Retry()
	{
		Debug.Log("Cloud Retry");

		if (cloudAvaible && IsCloudErrror)
		{
			cloud.Retry();
		}
		else
		{
			Debug.LogErrorFormat("Thou shall not retry: {0} {1}", cloudAvaible, IsCloudErrror);
		}
	}

	/// <summary>
	/// Ignores changes not newer than lastSyncTime. If the file is not yet downloaded, a download
	/// starts and DownloadingFile is left for UpdateState or SyncSave to resolve. If it is
	/// downloaded, a negative comparison marks a Conflict; anything else, including a tie, uploads
	/// the local save immediately.
	/// </summary>
	private void OnFileChanged(DateTime lastModified, bool downloaded)
	{
		Debug.Log("Cloud save changed");

		if (lastModified > lastSyncTime)
		{
			if (!downloaded)
			{
				Debug.Log("Download cloud save");
				cloud.DownloadFile();
				State = CloudState.DownloadingFile;
			}
			else if (CompareCloudSave() < 0)
			{
				Debug.Log("Cloud save is better");
				State = CloudState.Conflict;
			}
			else
			{
				Debug.Log("Local save is better");
				State = CloudState.Waiting;
				SaveCloud();
			}
		}
	}

	/// <summary>
	/// Meant to be polled. It leaves DownloadingFile once the file arrives, or returns to Waiting
	/// when the cloud turns out to have no save.
	/// </summary>
	public void UpdateState()
	{
		if (State == CloudState.DownloadingFile)
		{
			if (cloud.IsDownloaded)
			{
				if (CompareCloudSave() < 0)
				{
					State = CloudState.Conflict;
				}
				else
				{
					State = CloudState.Waiting;
				}
			}
			else if (!cloud.IsSaveInCloud)
			{
				State = CloudState.Waiting;
			}
		}
	}

	/// <summary>
	/// Yields null while waiting, yields false after an upload and true after loading cloud data.
	/// It ends without a bool when nothing changed. forced only affects the final branch, where it
	/// uploads even if State is Broken.
	/// </summary>
	public IEnumerator SyncSave(bool forced = false)
	{
		if (!AllowSync || !cloud.IsAvaible || !cloud.IsValidSystem)
		{
			yield break;
		}

		Debug.LogFormat("State: {0}, isDownloaded: {1}, Save in cloud: {2}", State, cloud.IsDownloaded, cloud.IsSaveInCloud);

		while (cloud.IsWorking) //wait till GPGCloud has performed all actions
		{
			yield return null;
		}

		// With no save in the cloud, the local save is uploaded as the first copy.
		if (!cloud.IsSaveInCloud)
		{
			SaveCloud();
			yield return false;
			yield break;
		}

		// The cloud changed since the last sync while idle, so the coroutine downloads the file
		// itself, polling until it arrives or the file disappears.
		if (State == CloudState.Waiting && lastSyncTime < cloud.LastModified())
		{
			if (!cloud.IsDownloaded)
			{
				cloud.DownloadFile();

				while (!cloud.IsDownloaded && cloud.IsSaveInCloud)
				{
					yield return null;
				}
			}

			State = CloudState.Waiting;

			if (!cloud.IsSaveInCloud)
			{
				SaveCloud();
				yield return false;
				yield break;
			}

			// Positive means the local save is better, so it is uploaded; for example -1 loads the
			// cloud save, and 0 does nothing.
			int cloudComparision = CompareCloudSave();

			if (cloudComparision > 0)
			{
				SaveCloud();
				yield return false;
			}
			else if (cloudComparision < 0)
			{
				LoadCloud();
				yield return true;
			}

			yield break;
		}

		// A download started by OnFileChanged; UpdateState runs each frame until the state leaves
		// DownloadingFile.
		if (State == CloudState.DownloadingFile)
		{
			do
			{
				yield return null;
				UpdateState();
			} while (State == CloudState.DownloadingFile);
		}

		if (State == CloudState.Conflict)
		{
			LoadCloud();
			State = CloudState.Waiting;
			yield return true;
		}
		else if (State == CloudState.Waiting || forced)
		{
			SaveCloud();
			yield return false;
		}
	}

	/// <summary>
	/// Each manager compares its own description fields in list order, and the first non-zero
	/// result decides, so earlier managers take precedence. A negative result means the cloud save
	/// is better. A newer version sets NewerVersion and an IOException sets Broken; both return 0.
	/// Other exceptions propagate.
	/// </summary>
	public int CompareCloudSave()
	{
		int comparision = 0;

		try
		{
			using (Deserializer deserializer = cloud.OpenRead())
			{
				if (deserializer.EnterField("Version"))
				{
					int version;
					deserializer.Read(out version);

					if (cloudSaveVersion < version)
					{
						State = CloudState.NewerVersion;
						return 0;
					}

					deserializer.ExitField();
				}

				if (deserializer.EnterField("Description"))
				{
					foreach (CloudManager manager in ManagersHelper.CloudManagers)
					{
						comparision = manager.CompareDescriptionFields(deserializer);

						if (comparision != 0)
						{
							break;
						}
					}

					deserializer.ExitField();
				}
			}
		}
		catch (System.IO.IOException)
		{
			State = CloudState.Broken;
			return 0;
		}

		return comparision;
	}

	/// <summary>
	/// Reads every manager's description fields before any data. The Manager elements must follow
	/// the manager order, and a name mismatch throws IOException.
	/// </summary>
	public void LoadCloud()
	{
		Debug.Log("Load save from cloud");

		var managers = ManagersHelper.CloudManagers;
		var loadedManagers = new List<CloudManager>();

		try
		{
			using (Deserializer deserializer = cloud.OpenRead())
			{
				if (deserializer.EnterField("Version"))
				{
					int version;
					deserializer.Read(out version);

					if (cloudSaveVersion < version)
					{
						State = CloudState.NewerVersion;
						return;
					}

					deserializer.ExitField();
				}

				if (deserializer.EnterField("Description"))
				{
					foreach (CloudManager manager in managers)
					{
						manager.ReadDescriptionFields(deserializer);
					}

					deserializer.ExitField();

					if (deserializer.EnterField("Data"))
					{
						foreach (CloudManager manager in managers)
						{
							// Added before its data is read, so the rollback also covers the
							// manager that failed midway.
							loadedManagers.Add(manager);
							
							if (deserializer.EnterField("Manager"))
							{
								string managerName = deserializer.GetElementParam("name");

								if (managerName != manager.GetType().Name)
								{
									throw new System.IO.IOException();
								}

								manager.DeserializeCloud(deserializer);

								deserializer.ExitField();
							}
						}

						deserializer.ExitField();
					}
				}

				deserializer.Finish();
			}
		}
		catch (Exception)
		{
				// Restores each touched manager from its local data. If that also fails, the
				// corrupted scene is loaded.
				try
				{
					foreach (var loadedManager in loadedManagers)
					{
						loadedManager.LoadData();
					}
				}
				catch
				{
					UnityEngine.SceneManagement.SceneManager.LoadScene("corrupted");
				}
			

			State = CloudState.Broken;
			return;
		}

		// Uses the cloud's own timestamp so that the same file is not seen as newer on the next
		// change check.
		lastSyncTime = cloud.LastModified();

		SaveData();

		foreach (CloudManager manager in managers)
		{
			manager.SaveData();
		}

		AssetBundlesPreloader.DownloadBundlesInBackground();

		State = CloudState.Waiting;
	}

	/// <summary>
	/// Writes the layout in the same order LoadCloud reads it. Any exception is logged and returns
	/// early, leaving lastSyncTime and State unchanged. MaybeNoInternet is updated before the
	/// attempt.
	/// </summary>
	public void SaveCloud()
	{
		Debug.LogFormat("Save to cloud {0}:{1} save in cloud {2}", cloud.GetType().Name, cloud.IsAvaible, cloud.IsSaveInCloud);

		MaybeNoInternet = Application.internetReachability == NetworkReachability.NotReachable;

		try
		{
			var managers = ManagersHelper.CloudManagers;

			using (Serializer serializer = cloud.OpenSave())
			{
				serializer.WriteStartField("Version");

				serializer.Write(cloudSaveVersion);

				serializer.WriteEndField();

				serializer.WriteStartField("Description");

				foreach (CloudManager manager in managers)
				{
					manager.WriteDescriptionFields(serializer);
				}

				serializer.WriteEndField();
				serializer.WriteStartField("Data");

				foreach (CloudManager manager in managers)
				{
					serializer.WriteStartFieldWithParams("Manager");
					serializer.WriteFieldParam("name", manager.GetType().Name);
					serializer.WriteEndFieldParams();

					manager.SerializeCloud(serializer);

					serializer.WriteEndField();
				}

				serializer.WriteEndField();

				serializer.Finish();
			}

			cloud.UploadFile();
		}
		catch (Exception e)
		{
			Debug.LogException(e);
			return;
		}

		lastSyncTime = DateTime.UtcNow;
		SaveData();

		State = CloudState.Waiting;
	}

	/// <summary>
	/// Refreshes availability first, then uploads only while State is Waiting.
	/// </summary>
	public void SaveCloudIfSafe()
	{
		cloudAvaible = cloud.IsAvaible;

		if (IsSafe && cloudAvaible)
		{
			SaveCloud();
		}
	}
}
