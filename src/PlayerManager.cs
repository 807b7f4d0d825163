/*
 * Keeps the player's lives, gold, audio and graphics settings, daily-award state and play
 * statistics, and saves and loads them through several serializer hooks. One hook pair covers
 * config, one the full local save (version-checked), one a smaller cloud subset, and one a few
 * description fields used to rank two saves. The shared instance is built lazily: loading runs
 * first, then OnLoadingFinished. Lives are never refilled by a timer; each query first calls
 * RegenerateLifes, which adds the whole regeneration periods elapsed since lifeRegenerationStarts.
 * A coroutine fetches an internet-time offset, which gates the daily award and shifts its
 * timestamps.
 */
using System;
using System.Threading;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using Managers;
using Managers.Serialization;

[CloudManagerAttribute(priority = 1)]
[ManagerDependency(typeof(ShopManager))]
[ManagerSaveVersion(2)]
public class PlayerManager : CloudManager {
	/// <summary>
	/// Initial gold for a fresh player; DeserializeData or DeserializeCloud overwrite it when a
	/// save has a gold field.
	/// </summary>
	const int startingGold = 50;

	/// <summary>
	/// Current life count, kept between 0 and MaxLifes by ChangeLifes and by the clamps after
	/// loading. It is written to the local save, while DeserializeCloud reads the cloud value and
	/// discards it.
	/// </summary>
	[CloudField(deprecated = true)]
	[ManagerLoadableField]
	int lifes = 0;

	/// <summary>
	/// Seconds needed to regenerate one life. It is read from config in Deserialize and used as the
	/// divisor in RegenerateLifes.
	/// </summary>
	[ManagerSerializableField]
	[TimeAttribute]
	public float lifeRegenerationTime;

	/// <summary>
	/// Life cap before purchases; SetMaxLifes adds bought "maxLifes" quantities on top of it.
	/// </summary>
	[ManagerSerializableField]
	public int baseMaxLifes = 5;

	/// <summary>
	/// Gold balance, changed only through compare-and-swap in AddGold and BuyForGold so concurrent
	/// changes are not lost.
	/// </summary>
	[CloudField]
	[ManagerLoadableField]
	int gold = startingGold;

	/// <summary>
	/// Start of the current regeneration period. RegenerateLifes moves it forward by whole periods,
	/// so any partial period is kept.
	/// </summary>
	[ManagerLoadableField]
	[CloudField(deprecated = true)]
	DateTime lifeRegenerationStarts = new DateTime();

	/// <summary>
	/// Time after which a still-locked life at load counts as fully regenerated; LockLife sets it
	/// to now plus the time to refill all lives.
	/// </summary>
	[ManagerLoadableField]
	[CloudField(deprecated = true)]
	DateTime lifeLockStarts = new DateTime();

	[ManagerLoadableField]
	[CloudField(deprecated = true)]
	bool lifeLocked = false;

	[ManagerLoadableField]
	[CloudField(deprecated = true)]
	bool lifeReturned = false;

	[ManagerLoadableField]
	[CloudField]
	public bool firstZeroLifesAwarded = false;

	/// <summary>
	/// Play time summed by UpdateGameTime from sessionStart; read through TotalGameTime so the
	/// current session is included.
	/// </summary>
	[ManagerLoadableField]
	[CloudDescFieldAtrtibute(priority = -1)]
	TimeSpan totalGameTime = new TimeSpan(0, 0, 0);

	[ManagerSerializableField]
	int dailyAwardsBaseGold;

	[ManagerSerializableField]
	int firstZeroLifesReward;

	/// <summary>
	/// Total gold charged by BuyForGold; an unsigned counter used as a description field to rank
	/// saves.
	/// </summary>
	[ManagerLoadableField]
	[CloudDescFieldAtrtibute(priority = 1)]
	ulong totalSpentGold;
	[ManagerLoadableField]
	[CloudDescFieldAtrtibute(priority = 2)]
	ulong totalPurchases; 
	
	/// <summary>
	/// Start of the interval not yet added to totalGameTime. It is reset on every UpdateGameTime
	/// and on pause or resume.
	/// </summary>
	DateTime sessionStart;

	[CloudField]
	[ManagerLoadableField]
	GameAudioSettings soundSettings = GameAudioSettings.SoundsAndMusic;

	[CloudField]
	[ManagerLoadableField]
	DateTime lastDailyAward = new DateTime();
	
	/// <summary>
	/// DateTime.MinValue here means no infinite-lives period is set; InfiniteLivesTimeLeft tests
	/// for that value.
	/// </summary>
	[ManagerLoadableField]
	DateTime infiniteLivesStart = DateTime.MinValue;
	
	[CloudField(deprecated = true)]
	[ManagerLoadableField]
	DateTime infiniteLivesEnd = DateTime.MinValue;

	[CloudField]
	[ManagerLoadableField]
	int totalLifesLost = 0;

	[ManagerLoadableField(deprecated = true)]
	[CloudField(deprecated = true)]
	DateTime lastLifeLost = DateTime.MinValue;

	/// <summary>
	/// Total game seconds at the last lost life; LoseLife uses it to measure the gap between
	/// losses.
	/// </summary>
	[CloudField]
	[ManagerLoadableField]
	float lastLifeLostGameTime = 0f;

	[ManagerLoadableField]
	public GameGraphicsQuality graphicsQuality = GameGraphicsQuality.SD;
	
	/// <summary>
	/// Internet time minus local UTC, set by GetInternetTime; added to DateTime.UtcNow to get
	/// server-based time.
	/// </summary>
	TimeSpan internetTimeDiff;

	/// <summary>
	/// True only after a fetch returned a usable time; cleared again on pause, so the offset has to
	/// be fetched again after resume.
	/// </summary>
	bool hasInternetTime;
	/// <summary>
	/// Set while a fetch is running so a second GetInternetTime call waits instead of starting
	/// another download.
	/// </summary>
	bool gettingInternetTime;

	InternetTimeDownloader internetTimeDownloader = new InternetTimeDownloader();

	[ManagerLoadableField]
	public DailyAwardReward dailyAwardReward = new DailyAwardReward();
	public readonly float PopupShowDuration = 0.3f;

	/// <summary>
	/// Bucket bounds, in seconds, for the time between lost lives reported by LoseLife; each bucket
	/// runs from one entry up to the next.
	/// </summary>
	private readonly int[] timePeriods= { 0, 5, 10, 30, 60, 150, 300, 600, 1200, 3600 };

	/// <summary>
	/// Fills lives up to the base cap at construction. MaxLifes stays 0 until SetMaxLifes runs, so
	/// later clamps depend on it being called.
	/// </summary>
	public PlayerManager() {
		lifes = baseMaxLifes;
		sessionStart = DateTime.UtcNow;
	}

	/// <summary>
	/// Guards first creation of the shared instance in Instance.
	/// </summary>
	private static object lockObject = new object();
	private static PlayerManager instance = null;
	/// <summary>
	/// Reads the config values (base cap, regeneration time, award amounts); each one is optional
	/// and keeps its field default when absent. It then runs OnAfterDeserialize, which computes
	/// MaxLifes and clamps lifes to it.
	/// </summary>
	public override void Deserialize(Deserializer deserializer)
	{
		if(deserializer.EnterField("baseMaxLifes"))
		{
			deserializer.Read(out baseMaxLifes);
			deserializer.ExitField();
		}

		if(deserializer.EnterField("lifeRegenerationTime"))
		{
			deserializer.Read(out lifeRegenerationTime);
			deserializer.ExitField();
		}

		if(deserializer.EnterField("dailyAwardsBaseGold"))
		{
			deserializer.Read(out dailyAwardsBaseGold);
			deserializer.ExitField();
		}

		if(deserializer.EnterField("firstZeroLifesReward"))
		{
			deserializer.Read(out firstZeroLifesReward);
			deserializer.ExitField();
		}

		OnAfterDeserialize();
	}

	/// <summary>
	/// Writes the full local save. The field names must match those read in DeserializeData.
	/// </summary>
	public override void SerializeData(Serializer serializer)
	{
		// Adds the current session to totalGameTime and clears an expired infinite-lives period
		// before those values are written.
		OnBeforeSerializeData();
		
		// Version tag checked by DeserializeData; a save without exactly 2 is rejected.
		serializer.WriteStartField("_version");
		serializer.Write(2);
		serializer.WriteEndField();
		
		serializer.WriteStartField("lifes");
		serializer.Write(lifes);
		serializer.WriteEndField();

		serializer.WriteStartField("gold");
		serializer.Write(gold);
		serializer.WriteEndField();

		serializer.WriteStartField("lifeRegenerationStarts");
		serializer.Write(lifeRegenerationStarts);
		serializer.WriteEndField();

		serializer.WriteStartField("lifeLockStarts");
		serializer.Write(lifeLockStarts);
		serializer.WriteEndField();

		serializer.WriteStartField("lifeLocked");
		serializer.Write(lifeLocked);
		serializer.WriteEndField();

		serializer.WriteStartField("lifeReturned");
		serializer.Write(lifeReturned);
		serializer.WriteEndField();

		serializer.WriteStartField("firstZeroLifesAwarded");
		serializer.Write(firstZeroLifesAwarded);
		serializer.WriteEndField();

        serializer.WriteStartField("totalGameTime");
		serializer.Write(totalGameTime);
		serializer.WriteEndField();

		serializer.WriteStartField("totalSpentGold");
		serializer.Write(totalSpentGold);
		serializer.WriteEndField();

		serializer.WriteStartField("totalPurchases");
		serializer.Write(totalPurchases);
		serializer.WriteEndField();

		serializer.WriteStartField("soundSettings");
		serializer.Write((int)soundSettings);
		serializer.WriteEndField();

		serializer.WriteStartField("lastDailyAward");
		serializer.Write(lastDailyAward);
		serializer.WriteEndField();
		
		serializer.WriteStartField("infiniteLivesStart");
		serializer.Write(infiniteLivesStart);
		serializer.WriteEndField();

		serializer.WriteStartField("infiniteLivesEnd");
		serializer.Write(infiniteLivesEnd);
		serializer.WriteEndField();

		// The reward object is only written when it exists; DeserializeData creates one if the
		// field is present.
		if(dailyAwardReward!=null)
		{
			serializer.WriteStartField("dailyAwardReward");
			ManagersHelper.GeneratedSerializeData(dailyAwardReward, serializer);
			serializer.WriteEndField();
		}

		serializer.WriteStartField("totalLifesLost");
		serializer.Write(totalLifesLost);
		serializer.WriteEndField();
		
		serializer.WriteStartField("lastLifeLostGameTime");
		serializer.Write(lastLifeLostGameTime);
		serializer.WriteEndField();

		serializer.WriteStartField("graphicsQuality");
		serializer.Write((int)graphicsQuality);
		serializer.WriteEndField();
	}

	/// <summary>
	/// Reads the local save; any missing field keeps its current value.
	/// </summary>
	public override void DeserializeData(Deserializer deserializer)
	{		
		// Stays -1 when the save has no _version field, so such saves also fail the check below.
		int version = -1;
		//Read resources version.
		if(deserializer.EnterField("_version"))
		{
			deserializer.Read(out version);
			deserializer.ExitField();
		}
		
		// A missing or different version throws IOException before any field is changed.
		if(version != 2)
		{
			throw new System.IO.IOException();
		}
		
		if(deserializer.EnterField("lifes"))
		{
			deserializer.Read(out lifes);
			deserializer.ExitField();
		}

		if(deserializer.EnterField("gold"))
		{
			deserializer.Read(out gold);
			deserializer.ExitField();
		}

		if(deserializer.EnterField("lifeRegenerationStarts"))
		{
			deserializer.Read(out lifeRegenerationStarts);
			deserializer.ExitField();
		}

		if(deserializer.EnterField("lifeLockStarts"))
		{
			deserializer.Read(out lifeLockStarts);
			deserializer.ExitField();
		}

		if(deserializer.EnterField("lifeLocked"))
		{
			deserializer.Read(out lifeLocked);
			deserializer.ExitField();
		}

		if(deserializer.EnterField("lifeReturned"))
		{
			deserializer.Read(out lifeReturned);
			deserializer.ExitField();
		}

		if(deserializer.EnterField("firstZeroLifesAwarded"))
		{
			deserializer.Read(out firstZeroLifesAwarded);
			deserializer.ExitField();
		}
		
		if(deserializer.EnterField("totalGameTime"))
		{
			deserializer.Read(out totalGameTime);
			deserializer.ExitField();
		}
		
		if(deserializer.EnterField("totalSpentGold"))
		{
			deserializer.Read(out totalSpentGold);
			deserializer.ExitField();
		}
		
		if(deserializer.EnterField("totalPurchases"))
		{
			deserializer.Read(out totalPurchases);
			deserializer.ExitField();
		}

		// Enums are stored as their int value, so the enum's numeric members must stay stable for
		// old saves to load.
		if(deserializer.EnterField("soundSettings"))
		{
			int s;
			deserializer.Read(out s);
			soundSettings = (GameAudioSettings)s;
			deserializer.ExitField();
		}

		if (deserializer.EnterField("lastDailyAward"))
		{
			deserializer.Read(out lastDailyAward);
			deserializer.ExitField();
		}
		
		if(deserializer.EnterField("infiniteLivesStart")) 
		{
			deserializer.Read(out infiniteLivesStart);
			deserializer.ExitField();
		}

		if(deserializer.EnterField("infiniteLivesEnd")) 
		{
			deserializer.Read(out infiniteLivesEnd);
			deserializer.ExitField();
		}

		if(deserializer.EnterField("dailyAwardReward"))
		{
			if(dailyAwardReward == null) dailyAwardReward = new DailyAwardReward();
			ManagersHelper.GeneratedDeserializeData(dailyAwardReward, deserializer);
			deserializer.ExitField();
		}
		
		if (deserializer.EnterField("totalLifesLost"))
		{
			deserializer.Read(out totalLifesLost);
			deserializer.ExitField();
		}

		// This value is read and dropped; no field is updated from it.
		if (deserializer.EnterField("lastLifeLost"))
		{
			DateTime d;
			deserializer.Read(out d);
			deserializer.ExitField();
		}
		
		if (deserializer.EnterField("lastLifeLostGameTime"))
		{
			deserializer.Read(out lastLifeLostGameTime);
			deserializer.ExitField();
		}
		
		if(deserializer.EnterField("graphicsQuality"))
		{
			int q;
			deserializer.Read(out q);
			graphicsQuality = (GameGraphicsQuality)q;
			deserializer.ExitField();
		}
	}

	/// <summary>
	/// Writes only the cloud subset: gold, the first-zero-lives flag, audio settings, last daily
	/// award and life-loss statistics.
	/// </summary>
	public override void SerializeCloud(Serializer serializer)
	{		
		serializer.WriteStartField("gold");
		serializer.Write(gold);
		serializer.WriteEndField();

		serializer.WriteStartField("firstZeroLifesAwarded");
		serializer.Write(firstZeroLifesAwarded);
		serializer.WriteEndField();

		serializer.WriteStartField("soundSettings");
		serializer.Write((int)soundSettings);
		serializer.WriteEndField();

		serializer.WriteStartField("lastDailyAward");
		serializer.Write(lastDailyAward);
		serializer.WriteEndField();
		
		serializer.WriteStartField("totalLifesLost");
		serializer.Write(totalLifesLost);
		serializer.WriteEndField();
		
		serializer.WriteStartField("lastLifeLostGameTime");
		serializer.Write(lastLifeLostGameTime);
		serializer.WriteEndField();
	}

	/// <summary>
	/// Reads the cloud subset. Fields that are read into locals (lifes, regeneration and lock
	/// timestamps, lock flags, infinite-lives end, last life lost) are discarded, so those cloud
	/// values never overwrite local state.
	/// </summary>
	public override void DeserializeCloud(Deserializer deserializer)
	{		
		if(deserializer.EnterField("lifes"))
		{
			int lifes_R;
			deserializer.Read(out lifes_R);
			deserializer.ExitField();
		}

		if(deserializer.EnterField("gold"))
		{
			deserializer.Read(out gold);
			deserializer.ExitField();
		}

		if(deserializer.EnterField("lifeRegenerationStarts"))
		{
			DateTime t;
			deserializer.Read(out t);
			deserializer.ExitField();
		}

		if(deserializer.EnterField("lifeLockStarts"))
		{
			DateTime t;
			deserializer.Read(out t);
			deserializer.ExitField();
		}

		if(deserializer.EnterField("lifeLocked"))
		{
			bool b;
			deserializer.Read(out b);
			deserializer.ExitField();
		}

		if(deserializer.EnterField("lifeReturned"))
		{
			bool b;
			deserializer.Read(out b);
			deserializer.ExitField();
		}
		
		if(deserializer.EnterField("firstZeroLifesAwarded"))
		{
			deserializer.Read(out firstZeroLifesAwarded);
			deserializer.ExitField();
		}

		if(deserializer.EnterField("soundSettings"))
		{
			int s;
			deserializer.Read(out s);
			soundSettings = (GameAudioSettings)s;
			deserializer.ExitField();
		}

		if (deserializer.EnterField("lastDailyAward"))
		{
			deserializer.Read(out lastDailyAward);
			deserializer.ExitField();
		}
		
		if(deserializer.EnterField("infiniteLivesEnd"))
		{
			DateTime t;
			deserializer.Read(out t);
			deserializer.ExitField();
		}

		if (deserializer.EnterField("totalLifesLost"))
		{
			deserializer.Read(out totalLifesLost);
			deserializer.ExitField();
		}

		if (deserializer.EnterField("lastLifeLost"))
		{
			DateTime d;
			deserializer.Read(out d);
			deserializer.ExitField();
		}
		
		if (deserializer.EnterField("lastLifeLostGameTime"))
		{
			deserializer.Read(out lastLifeLostGameTime);
			deserializer.ExitField();
		}
	}
	
	/// <summary>
	/// Writes the values used to rank saves, in the order CompareDescriptionFields reads them back.
	/// </summary>
	public override void WriteDescriptionFields(Serializer serializer) {
		serializer.WriteStartField("totalPurchases");
		serializer.Write(totalPurchases);
		serializer.WriteEndField();
		
		serializer.WriteStartField("totalSpentGold");
		serializer.Write(totalSpentGold);
		serializer.WriteEndField();

		// TotalStars comes from IslandsManager rather than from this class.
		serializer.WriteStartField("TotalStars");
		serializer.Write(TotalStars);
		serializer.WriteEndField();
		
		serializer.WriteStartField("totalGameTime");
		serializer.Write(totalGameTime);
		serializer.WriteEndField();
    }
	
	/// <summary>
	/// Restores purchases, gold spent and game time from description fields; the stored star count
	/// is read and discarded because TotalStars is computed elsewhere.
	/// </summary>
	public override void ReadDescriptionFields(Deserializer deserializer) {
		if(deserializer.EnterField("totalPurchases")) {
			deserializer.Read(out totalPurchases);
			deserializer.ExitField();
		}
		
		if(deserializer.EnterField("totalSpentGold")) {
			deserializer.Read(out totalSpentGold);
			deserializer.ExitField();
		}

		if(deserializer.EnterField("TotalStars")) {
			int ignoredTotalStars;
			deserializer.Read(out ignoredTotalStars);
			deserializer.ExitField();
		}
		
		if(deserializer.EnterField("totalGameTime")) {
			deserializer.Read(out totalGameTime);
			deserializer.ExitField();
		}
    }
	
	/// <summary>
	/// Compares this player to stored description fields in a fixed order: purchases, gold spent,
	/// stars, then game time. The first difference decides the sign; for example 3 local purchases
	/// against 5 stored returns a negative value at once. A missing field returns 1, and 0 is
	/// returned only when all four are equal.
	/// </summary>
	public override int CompareDescriptionFields(Deserializer deserializer)
	{
		if(deserializer.EnterField("totalPurchases"))
		{
			ulong value;
			deserializer.Read(out value);
			int result = totalPurchases.CompareTo(value);
			if(result != 0)
			{
				return result;
			}
			deserializer.ExitField();
		}
		else return 1;
		
		if(deserializer.EnterField("totalSpentGold"))
		{
			ulong value;
			deserializer.Read(out value);
			int result = totalSpentGold.CompareTo(value);
			if(result != 0)
			{
				return result;
			}
			deserializer.ExitField();
		}
		else return 1;

		if(deserializer.EnterField("TotalStars"))
		{
			int value;
			deserializer.Read(out value);
			int result = TotalStars.CompareTo(value);
			if(result != 0)
			{
				return result;
			}
			deserializer.ExitField();
		}
		else return 1;
		
		if(deserializer.EnterField("totalGameTime"))
		{
			TimeSpan value;
			deserializer.Read(out value);
			int result = totalGameTime.CompareTo(value);
			if(result != 0)
			{
				return result;
			}
			deserializer.ExitField();
		}
		else return 1;
		
		return 0;
	}

	public ulong TotalPurchases {
		get {
			return totalPurchases;
        }
    }

	public ulong TotalSpentGold {
		get {
			return totalSpentGold;
        }
    }

	#region weak_fields
	
	/// <summary>
	/// Holds no weak fields, so clearing has nothing to do.
	/// </summary>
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
	#endregion

	/// <summary>
	/// Creates the instance on first access, using double-checked locking around lockObject. It
	/// then runs Load, LoadData, weak-field setup and finally OnLoadingFinished, which regenerates
	/// lives and settles any lock left from the last session.
	/// </summary>
	public static PlayerManager Instance {
		get {
			if(instance == null)
			{
				lock(lockObject)
				{
					if(instance == null)
					{
						instance = new PlayerManager();
						instance.Load();
						instance.LoadData();
						
						instance.InitializeWeakFields();
						
						instance.OnLoadingFinished();
					}
				}
			}
			return instance;
		}
    }

	/// <summary>
	/// Effective life cap, computed only by SetMaxLifes from baseMaxLifes plus purchased extras.
	/// </summary>
	public int MaxLifes {
		get;
		private set;
    }

	[CloudDescFieldAtrtibute(priority = 0)]
	public int TotalStars {
		get {
			return IslandsManager.Instance.TotalStars;
		}
    }

	/// <summary>
	/// Reads and toggles the Sounds flag inside soundSettings without touching the Music flag.
	/// </summary>
	public bool ShouldPlaySounds {
		get {
			return (soundSettings & GameAudioSettings.Sounds) != 0;
		}
		set {
			// Skips the notify and save when the value does not change.
			if(value == ShouldPlaySounds)
			{
				return;
            }
			if(value)
			{
				soundSettings |= GameAudioSettings.Sounds;
			}
			else
			{
				soundSettings &= ~GameAudioSettings.Sounds;
			}
			NotifyObjects();
			SaveData();
        }
	}

	public bool ShouldPlayMusic {
		get {
			return (soundSettings & GameAudioSettings.Music) != 0;
		}
		set {
			if(value == ShouldPlayMusic)
			{
				return;
            }
			if(value)
			{
				soundSettings |= GameAudioSettings.Music;
			}
			else
			{
				soundSettings &= ~GameAudioSettings.Music;
			}
			NotifyObjects();
			SaveData();
        }
    }

	/// <summary>
	/// False until internet time is known. It then compares server-adjusted now with the last award
	/// date by year, month and day.
	/// </summary>
	public bool IsDailyRewardAvailable {
		get {
			if(HasInternetTime == false) return false;
			DateTime now = DateTime.UtcNow + internetTimeDiff;
			return (now.Year > lastDailyAward.Year ||
				    now.Month > lastDailyAward.Month ||
				    now.Day > lastDailyAward.Day);
		}
	}

	/// <summary>
	/// Same date test as IsDailyRewardAvailable, but it uses the local clock and does not need
	/// internet time.
	/// </summary>
	public bool IsDailyRewardPossible {
		get {
			DateTime now = DateTime.UtcNow;
			return (now.Year > lastDailyAward.Year ||
				    now.Month > lastDailyAward.Month ||
				    now.Day > lastDailyAward.Day);
		}
	}

	public int FirstTimeZeroLifesReward {
		get {
			return firstZeroLifesReward;
		}
	}

	/// <summary>
	/// Returns zero when no period is set (start is MinValue) or when the start lies in the future.
	/// Otherwise it returns end minus now, which is negative after expiry, so IsInfiniteLives tests
	/// for greater than zero.
	/// </summary>
	public TimeSpan InfiniteLivesTimeLeft {
		get {
			DateTime now = DateTime.UtcNow;
			return ((now > infiniteLivesStart) && infiniteLivesStart > DateTime.MinValue) ? infiniteLivesEnd-now : TimeSpan.Zero;
		}
	}

	public bool IsInfiniteLives {
		get {
			return InfiniteLivesTimeLeft > TimeSpan.Zero;
		}
	}

	public TimeSpan TotalTimeInMinigames {
		get {
			return IslandsManager.Instance.TotalTimeInMinigames;
		}
	}

	[CloudSkipPropertyGeneration]
	public TimeSpan TotalGameTime {
		get {
			UpdateGameTime();
			return totalGameTime;
		}
	}
	public TimeSpan InternetTimeDiff {
		get {
			return internetTimeDiff;
		}
	}

	public bool HasInternetTime {
		get {
			return hasInternetTime;
		}
	}

	public bool CanAcceptLife {
		get {
			return lifes < MaxLifes;
		}
	}

	public int DailyAwardBaseGold {
		get {
			return dailyAwardsBaseGold;
		}
	}

	/// <summary>
	/// Server-adjusted UTC when the offset is known, otherwise plain local UTC.
	/// </summary>
	public DateTime UtcNow {
		get {
			DateTime now = DateTime.UtcNow;
			if(HasInternetTime)
				now += InternetTimeDiff;
			return now;
		}
	}

	/// <summary>
	/// Coroutine that waits for any running fetch and returns at once if the offset is already
	/// known. Otherwise it downloads internet time and stores its difference from local UTC. A
	/// result of DateTime.MinValue from the downloader counts as failure and leaves hasInternetTime
	/// false.
	/// </summary>
	public IEnumerator GetInternetTime() {
		while(gettingInternetTime)
			yield return null;
		if(hasInternetTime)
			yield break;
	
		gettingInternetTime = true;
		internetTimeDownloader.Start();
		
		IEnumerator progress = internetTimeDownloader.WaitFor();
		while (progress.MoveNext())
		{
			yield return null;
		}

		if(internetTimeDownloader.InternetTime != DateTime.MinValue) {
			// For example, an internet time 90 seconds ahead of the local clock gives an offset of
			// +90 s, which UtcNow then adds.
			internetTimeDiff = internetTimeDownloader.InternetTime - DateTime.UtcNow;
			hasInternetTime = true;
		} else {
			hasInternetTime = false;
		}
		
		gettingInternetTime = false;
		
		yield break;
	}

	/// <summary>
	/// Reserves a life for an attempt and saves at once, so a session that ends without UnlockLife
	/// is settled in OnLoadingFinished.
	/// </summary>
	public void LockLife() {
		lifeLocked = true;
		// A life locked during infinite lives counts as returned, so unlocking it costs nothing.
		lifeReturned = IsInfiniteLives;
		lifeLockStarts = DateTime.UtcNow + TimeToRegenerateAllLives();
		SaveData();
	}

	/// <summary>
	/// Ends the reservation. If the life was not returned it is charged through LoseLife and true
	/// is returned; otherwise it saves and returns false. The error log does not stop the unlock.
	/// </summary>
	public bool UnlockLife() {
		if(!lifeLocked)
		{
			Debug.LogError("Life was not locked!");
		}
		lifeLocked = false;

		if(!lifeReturned) {
			LoseLife();
			return true;
		}

		SaveData();
		return false;
	}

	public bool IsLifeLocked() {
		return lifeLocked;
	}

	/// <summary>
	/// Marks the reserved life as not to be charged; it takes effect at the next UnlockLife.
	/// </summary>
	public void ReturnLife() {
		if(!lifeLocked)
		{
			Debug.LogError("Life was not locked!");
		}
		lifeReturned = true;
	}

	/// <summary>
	/// Does nothing while infinite lives are active. Otherwise it updates loss statistics, reports
	/// the gap since the last loss to analytics when that instance exists, and takes one life.
	/// </summary>
	public void LoseLife() {
		if (!IsInfiniteLives)
		{
			var now = DateTime.UtcNow;

			// Losing from a full stock starts the regeneration clock now; below full the running
			// period continues.
			if (lifes == MaxLifes) 
				lifeRegenerationStarts = now;
			
			totalLifesLost++;

			float totalSeconds = (float) TotalGameTime.TotalSeconds;

			if (GoogleAnalyticsV4.instance != null)
			{
				// For the first loss the gap is the whole game time; after that it is game seconds
				// since lastLifeLostGameTime.
				float diff = totalLifesLost == 1 ? totalSeconds : totalSeconds - lastLifeLostGameTime;

				// Picks the last bound not above the gap. For a gap of 45 s, 5, 10 and 30 pass and
				// 60 stops the loop, so period is 3 and the label is "30 - 60". A 3 s gap stays at
				// period 0, giving "0 - 5".
				int period = 0;
				for (int i = 1; i < timePeriods.Length; i++)
				{
					if (diff < timePeriods[i]) break;

					period = i;
				}
				
				string  periodString= string.Empty;
				int nextPeriod = period + 1;

				// Gaps of 3600 s or more land in the last bucket, which has no upper bound and
				// gets the label "3600+".
				if (nextPeriod >= timePeriods.Length)
				{
					periodString = string.Format("{0}+", timePeriods[period]);
				}

				else
				{
					periodString = string.Format("{0} - {1}", timePeriods[period], timePeriods[nextPeriod]);
				}

				// The interval is reported in milliseconds and the loss count goes into custom
				// dimension 1.
				var builder = new TimingHitBuilder()
					.SetTimingCategory("Player Behaviour")
					.SetTimingName("Life lost")
					.SetTimingLabel(periodString)
					.SetTimingInterval((long)(diff * 1000))
					.SetCustomDimension(1, totalLifesLost.ToString());
				
				GoogleAnalyticsV4.instance.LogTiming(builder);
				
				Debug.LogFormat("Report lose life: {0} Time: {1}", periodString, diff);
			}

			lastLifeLostGameTime = totalSeconds;
	
			ChangeLifes(-1);
		}
	}

	static void RemoveLifeRegenNotification() {
		NotificationsManager.Instance.RemoveScheduledNotifications(NotificationsManager.NotificationDataType.LifesRegenerated);
	}
	
	/// <summary>
	/// Replaces any pending lives-full notification with one at local time plus the time to refill
	/// all lives.
	/// </summary>
	void ScheduleLifesRegenNotification() {
		NotificationsManager nm = NotificationsManager.Instance;
		nm.RemoveScheduledNotifications(NotificationsManager.NotificationDataType.LifesRegenerated);
		nm.ScheduleNotification(DateTime.Now + TimeToRegenerateAllLives(),
		                        NotificationsManager.NotificationDataType.LifesRegenerated,
		                        "notifications",
		                        "life_full_title",
		                        "life_full_body");
	}
	
	/// <summary>
	/// Schedules award reminders one and two days ahead plus a weekly repeat starting on day three,
	/// tagged "1", "2" and "3". With allowOverwrite false an existing schedule is kept as is.
	/// </summary>
	public void ScheduleDailyAwardsNotifications(bool allowOverwrite = true) {
		NotificationsManager nm = NotificationsManager.Instance;
		if(!allowOverwrite && nm.IsScheduledNotification(NotificationsManager.NotificationDataType.DailyAwards)) {
			return;// do not rewrite it
		}

		TranslationManager tm = TranslationManager.Instance;
		string title = tm.GetTranslation("notifications", "daily_award_title");
		string body = tm.GetTranslation("notifications", "daily_award_body");

		DateTime now = DateTime.Now;
		nm.RemoveScheduledNotifications(NotificationsManager.NotificationDataType.DailyAwards);
		nm.ScheduleNotification(now + TimeSpan.FromDays(1),
		                        NotificationsManager.NotificationDataType.DailyAwards,
		                        title,
		                        body,
		                        new Dictionary<string, string>() { {"value", "1"} });
		nm.ScheduleNotification(now + TimeSpan.FromDays(2),
		                        NotificationsManager.NotificationDataType.DailyAwards,
		                        title,
		                        body,
		                        new Dictionary<string, string>() { {"value", "2"} });
		nm.ScheduleRepeatNotification(now + TimeSpan.FromDays(3),
		                              NotificationsManager.NotificationDataType.DailyAwards,
		                              NotificationsManager.NotificationRepeatInterval.Week,
		                              title,
		                              body,
		                              new Dictionary<string, string>() { {"value", "3"} });
	}
	
	public void RemoveDailyAwardsNotifications() {
		NotificationsManager.Instance.RemoveScheduledNotifications(NotificationsManager.NotificationDataType.DailyAwards);
	}

	/// <summary>
	/// Regenerates first so the result reflects elapsed time. For example, with 600 s per life and
	/// 300 s since lifeRegenerationStarts, it returns 300 s; with full lives it returns zero.
	/// </summary>
	public TimeSpan TimeToRegenerateNextLife()
	{
		RegenerateLifes();

		if(lifes >= MaxLifes)
		{
			return TimeSpan.FromSeconds(0);
		}
		return TimeSpan.FromSeconds(Math.Max(0, lifeRegenerationTime - (DateTime.UtcNow - lifeRegenerationStarts).TotalSeconds));
	}

	/// <summary>
	/// Seconds to fill every missing life, minus progress on the current one. With 2 of 5 lives,
	/// 600 s per life and 300 s elapsed, it returns 3 * 600 - 300 = 1500 s.
	/// </summary>
	public TimeSpan TimeToRegenerateAllLives()
	{
		RegenerateLifes();

		if(lifes == MaxLifes)
		{
			return TimeSpan.FromSeconds(0);
		}
		return TimeSpan.FromSeconds(Math.Max(0, (MaxLifes - lifes) * lifeRegenerationTime - (DateTime.UtcNow - lifeRegenerationStarts).TotalSeconds));
	}

	/// <summary>
	/// Converts elapsed time into whole lives. With 600 s per life and 1500 s elapsed the ratio is
	/// 2.5, so two lives are added and the start moves forward 1200 s. The remaining 300 s carry
	/// over into the next period.
	/// </summary>
	void RegenerateLifes() {
		float regenTime = lifeRegenerationTime;

		if(lifes < MaxLifes)
		{
			// The ratio is capped at MaxLifes so a long absence cannot add more lives than the
			// cap; ChangeLifes clamps the total as well.
			double secondsDiff = Math.Min(MaxLifes, (DateTime.UtcNow - lifeRegenerationStarts).TotalSeconds / regenTime);
			if(secondsDiff >= 1)
			{
				lifeRegenerationStarts = lifeRegenerationStarts.AddSeconds((int)secondsDiff*regenTime);
				ChangeLifes((int)secondsDiff);
			}
		}

	}

	/// <summary>
	/// Retries the compare-and-swap until no other thread has changed gold between the read and the
	/// write, then saves. A negative dGold subtracts without a balance check.
	/// </summary>
	public void AddGold(int dGold) {
		int initialGold, finalGold;
		do {
			initialGold = gold;
			finalGold = initialGold + dGold;
		}
		while(Interlocked.CompareExchange(ref gold, finalGold, initialGold) != initialGold);
		SaveData();
    }

	/// <summary>
	/// Charges price only if the balance covers it. For example, 50 gold and a price of 30 leaves
	/// 20 and adds 30 to totalSpentGold, while 20 gold returns false. The loop repeats when another
	/// thread changed gold mid-check.
	/// </summary>
	public bool BuyForGold(int price) {
		while(true) {
			int initialGold = gold;
			if(initialGold < price) {
				return false;
			}
			if( Interlocked.CompareExchange(ref gold, initialGold - price, initialGold) == initialGold) {
				totalSpentGold += (ulong)price;
				break;
			}
		}

		return true;
    }

	/// <summary>
	/// Reports int.MaxValue during infinite lives so callers' "has lives" checks pass.
	/// </summary>
	public int GetLifes() {
		return IsInfiniteLives ? int.MaxValue : lifes;
	}

	/// <summary>
	/// A game can start with no lives when it is the game of the day and free play is on.
	/// </summary>
	public bool HasLifesToStartGame(IslandsManager.GameData gdata) {
		return GetLifes() > 0 ||
			(IslandsManager.Instance.GameOfTheDay == gdata && IslandsManager.Instance.IsFreePlay);
	}

	public int GetGold() {
		return gold;
    }

	public bool AcceptLife() {
		if(lifes < MaxLifes) {
			ChangeLifes(1);
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Adds i with clamping to 0..MaxLifes in a compare-and-swap loop, then saves. Passing MaxLifes
	/// therefore fills lives completely.
	/// </summary>
	void ChangeLifes(int i) {
		int initialLifes, finalLifes;
		do {
			initialLifes = lifes;
			finalLifes = Mathf.Clamp(initialLifes + i, 0, MaxLifes);
		}
		while(Interlocked.CompareExchange(ref lifes, finalLifes, initialLifes) != initialLifes);
		SaveData();
    }

	/// <summary>
	/// Settles state after loading: it clamps and regenerates lives, then closes a lock left from
	/// the last session by charging the life unless it was returned.
	/// </summary>
	public void OnLoadingFinished() {
		lifes = Mathf.Clamp(lifes, 0, MaxLifes);
		RegenerateLifes();
		// Captured before UnlockLife, since charging the leftover lock can drop lifes below the
		// cap.
		bool allLifesRegenerated = (lifes==MaxLifes);
		if(lifeLocked)
		{
			UnlockLife();
			if(allLifesRegenerated)
			{
				if(lifes < MaxLifes) //а могло не успеть полностью "перегенериться"
				{
					// If lives were full and a full regeneration period has passed since
					// lifeLockStarts, the charged life is treated as already regenerated and lives
					// are filled again.
					bool timeElapsed = (DateTime.UtcNow - lifeLockStarts).TotalSeconds >= lifeRegenerationTime;
					if(timeElapsed)
					{
						ChangeLifes(MaxLifes);
					}
				}
			}
		}
	}

	/// <summary>
	/// Recomputes MaxLifes from purchases and clamps lifes to it, so lowering the cap trims stored
	/// lives.
	/// </summary>
	public void OnAfterDeserialize() {
		SetMaxLifes();
		lifes = Mathf.Clamp(lifes, 0, MaxLifes);

		if(DateTime.UtcNow<infiniteLivesStart) { // время на часах могло бы сдвинуть
			infiniteLivesStart = DateTime.MinValue;
			infiniteLivesEnd = DateTime.MinValue;
		}
	}

	/// <summary>
	/// Called before writing the local save. An infinite-lives period whose end has passed is reset
	/// to MinValue so it is not kept.
	/// </summary>
	public void OnBeforeSerializeData() {
		UpdateGameTime();
		
		var now = DateTime.UtcNow;
		
		if(infiniteLivesStart > DateTime.MinValue && now > infiniteLivesEnd) {
			infiniteLivesStart = DateTime.MinValue;
			infiniteLivesEnd = DateTime.MinValue;
		}
    }
	
	/// <summary>
	/// Adds time since sessionStart and restarts the interval. A clock that moved backwards adds
	/// nothing, but sessionStart still moves to now.
	/// </summary>
	void UpdateGameTime()
	{
		var now = DateTime.UtcNow;

		if (now > sessionStart) totalGameTime += ( now - sessionStart );

		sessionStart = now;
	}

	public void RegenerateAllLifes() {
		ChangeLifes(MaxLifes);
	}

	/// <summary>
	/// Recomputes the cap, for example after buying extra lives, and then fills lives up to it.
	/// </summary>
	public void ExpandMaxLifes() {
		SetMaxLifes();
		RegenerateAllLifes();
	}

	public void PurchasedItem() {
		++totalPurchases;
	}

	/// <summary>
	/// Sums bought products whose item is "maxLifes". For example, base 5 plus purchases of 1 and 2
	/// gives 8.
	/// </summary>
	void SetMaxLifes() {
		MaxLifes = baseMaxLifes;
		foreach(ShopManager.GameProduct gp in ShopManager.Instance.GetBoughtProducts())
		{
			if(gp.item == "maxLifes")
			{
				MaxLifes += gp.quantity;
			}
		}
	}

	/// <summary>
	/// Replaces both flags at once, then notifies objects and saves, even if nothing changed.
	/// </summary>
	public void SetAudioSettings(GameAudioSettings settings) {
		soundSettings = settings;

		NotifyObjects();
		
		SaveData();
	}

	public void SetDailyRewardUsed() {
		// Stores the server-adjusted time so the award date matches the clock used by
		// IsDailyRewardAvailable.
		lastDailyAward = DateTime.UtcNow + InternetTimeDiff;
		SaveData();
		OnlineAchievements.Instance.UnlockAchievement((int)OnlineAchievements.Achievement.DailyAward);
		ScheduleDailyAwardsNotifications();
	}

	/// <summary>
	/// Starts the period from local UTC now; a call during an active period replaces it.
	/// </summary>
	public void SetInfiniteLives(TimeSpan duration) {
		infiniteLivesStart = DateTime.UtcNow;
		infiniteLivesEnd = infiniteLivesStart + duration;
		SaveData();
	}

	/// <summary>
	/// Broadcasts "AudioSettingsChanged" to the game object of each Transform found.
	/// DontRequireReceiver lets objects without a handler ignore it.
	/// </summary>
	void NotifyObjects()
	{	//все, что включено
		Transform[] objects = GameObject.FindObjectsOfType<Transform>();
		foreach(var obj in objects) {
			obj.gameObject.SendMessage("AudioSettingsChanged", SendMessageOptions.DontRequireReceiver);
		}
	}

	public GameAudioSettings GetAudioSettings() {
		return soundSettings;
	}

	/// <summary>
	/// Starts the internet-time fetch as soon as the manager wakes.
	/// </summary>
	public override void OnAwake () {
		StartCoroutine(GetInternetTime());
	}
	
	/// <summary>
	/// On pause it drops the offset, aborts the download, schedules a lives-full notification only
	/// when no lives are left, and saves. On resume it removes that notification and fetches the
	/// time again.
	/// </summary>
	public override void OnApplicationPause (bool pause) {
		if(pause)
		{
			internetTimeDownloader.Abort();
			hasInternetTime = false;
			
			if(lifes == 0)
			{
				ScheduleLifesRegenNotification();
			}
			else
			{
				RemoveLifeRegenNotification();
			}
			
			SaveData();
		}
		else
		{
			RemoveLifeRegenNotification();
			StartCoroutine(GetInternetTime());
		}

		// Resetting the session start on resume keeps the paused interval out of the next
		// UpdateGameTime.
		sessionStart = DateTime.UtcNow;
    }

	/// <summary>
	/// Reward chosen by the daily-award draw and when it was drawn, saved inside the local player
	/// data.
	/// </summary>
	[GenManagerSerialization()]
	public class DailyAwardReward
	{
		[ManagerLoadableField]
		public int[] drawReward;
		[ManagerLoadableField]
		public DateTime drawTime = DateTime.MinValue;
		[ManagerLoadableField]
		public bool isFirstDraw = true;

		public bool IsRewardSelected
		{
			get { 
				var now = DateTime.UtcNow + PlayerManager.Instance.InternetTimeDiff;
				// Set when drawReward is present and Utils.HasDayChanged returns false for now
				// against drawTime, using the same internet offset that was used when the reward
				// was set.
				return drawReward != null && !Utils.HasDayChanged(now, drawTime); 
			}
		}
		public int[] Reward
		{
			get { return drawReward; }
		}

		/// <summary>
		/// Stamps the draw with server-adjusted time and keeps its own copy of the array, so later
		/// changes by the caller do not alter the stored reward.
		/// </summary>
		public void SetReward(int[] reward)
		{
			drawTime = DateTime.UtcNow + PlayerManager.Instance.InternetTimeDiff;
			drawReward = new int[reward.Length];
			Array.Copy(reward, drawReward, reward.Length);
		}

		/// <summary>
		/// Clearing drawReward makes IsRewardSelected false regardless of drawTime.
		/// </summary>
		public void Reset()
		{
			drawReward = null;
		}
	}

}
