/*
 * Keeps per-type opt-out flags for local notifications, schedules translated notifications through
 * Obvodor.NotificationServices, and turns delivered notifications into analytics events and launch
 * flags. A lazily created singleton loads the saved opt-out mask, and the same mask is written to
 * both local data and cloud storage. When the manager wakes and on every resume, delivered
 * notifications are read, logged to Google Analytics, mapped to SkipSplashScreen and
 * ShowDailyAward, and then cleared. Scheduling stamps each notification's userInfo with its type
 * name, and lookup, cancellation and click handling all match on that name.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Managers;

[ManagerDependency(typeof(TranslationManager))]
public class NotificationsManager : CloudManager
{
	#region Serialized data
	/// <summary>
	/// Bit n set means the NotificationDataType with ordinal n is disabled, so 0 means every type
	/// is enabled.
	/// </summary>
	[CloudField]
	[ManagerLoadableField]
	private int disabledNotifications = 0;
	#endregion

	#region Singleton
	private static object lockObject = new object();

	private static NotificationsManager instance = null;

	public override void Deserialize(Managers.Serialization.Deserializer deserializer)
	{}

	public override void SerializeData(Managers.Serialization.Serializer serializer)
	{
		serializer.WriteStartField("disabledNotifications");
		serializer.Write(disabledNotifications);
		serializer.WriteEndField();
	}

	public override void DeserializeData(Managers.Serialization.Deserializer deserializer)
	{
		// If the field is absent, the current value is kept.
		if(deserializer.EnterField("disabledNotifications"))
		{
			deserializer.Read(out disabledNotifications);
			deserializer.ExitField();
		}
	}

	public override void SerializeCloud(Managers.Serialization.Serializer serializer)
	{
		serializer.WriteStartField("disabledNotifications");
		serializer.Write(disabledNotifications);
		serializer.WriteEndField();
	}
	
	public override void DeserializeCloud(Managers.Serialization.Deserializer deserializer)
	{
		if(deserializer.EnterField("disabledNotifications"))
		{
			deserializer.Read(out disabledNotifications);
			deserializer.ExitField();
		}
	}

	public override void WriteDescriptionFields(Managers.Serialization.Serializer serializer)
	{}

	public override void ReadDescriptionFields(Managers.Serialization.Deserializer deserializer)
	{}

	public override int CompareDescriptionFields(Managers.Serialization.Deserializer deserializer)
	{
		return 0;
	}

	public override void ClearWeakFields()
	{}
	
	public override void ClearWeakFieldsCache()
	{}

	public override void InitializeWeakFields()
	{
		ClearWeakFields();
	}

	public static NotificationsManager Instance
	{
		get
		{
			if (instance == null)
			{
				lock (lockObject)
				{
					if (instance == null)
					{
						// The new instance runs Load, then LoadData (which restores the mask),
						// then InitializeWeakFields, before it is returned.
						instance = new NotificationsManager();

						instance.Load();
						instance.LoadData();
						instance.InitializeWeakFields();
					}
				}
			}
			return instance;
		}
	}
	#endregion

	#region Properties
	public bool SkipSplashScreen
	{
		get;
		set;
	}

	public bool ShowDailyAward
	{
		get;
		set;
	}

	public SceneManager.MapSceneType TargetMapScene
	{
		get;
		set;
	}

	/// <summary>
	/// When the next island comes out (UTC), if it is known; null while no date has been given.
	/// </summary>
	public DateTime? NextIslandUpdate
	{
		get;
		set;
	}
	#endregion
	
	#region Manager lifecycle
	/// <summary>
	/// The launch flags start off. Only ProcessNotifications sets them true, and nothing in this
	/// class sets them back.
	/// </summary>
	public NotificationsManager()
	{
		SkipSplashScreen = false;
		ShowDailyAward = false;
		TargetMapScene = SceneManager.MapSceneType.Main;
	}
	
	public override void OnAwake()
	{
		TranslationManager.Instance.OnTranslationChanged += TranslationChanged;
		Obvodor.NotificationServices.RegisterForNotifications (Obvodor.NotificationType.Alert | Obvodor.NotificationType.Sound | Obvodor.NotificationType.Badge, false);
		ProcessNotifications ();
	}
	
	private void TranslationChanged()
	{
		//Remove all scheduled notifications, their text is translated
		RemoveAllScheduledNotifications ();
	}
	
	private void ProcessNotifications()
	{
		foreach(Obvodor.LocalNotification notification in Obvodor.NotificationServices.localNotifications)
		{
			Debug.LogFormat("Processing notification: {0}", notification.alertBody);
			// Notifications without userInfo produce no analytics event, but they are still
			// cleared after the loop.
			if(notification.userInfo != null)
			{
				try
				{
					// If reading "type" throws KeyNotFoundException, control jumps to the
					// "Unknown" event below, and nothing after this line runs for that
					// notification.
					string type = (string)notification.userInfo["type"];
					
					var eventBuilder = new EventHitBuilder()
						.SetEventCategory("Notifications")
						.SetEventAction("Clicked")
						.SetEventLabel(type);
					
					try
					{
						// The optional "value" becomes the event value when it parses as Int64. A
						// missing or non-numeric value is ignored, and the event is still sent.
						var value = (string)notification.userInfo["value"];
						var eventValue = Int64.Parse(value);
						eventBuilder.SetEventValue(eventValue);
					}
					catch(Exception)
					{
					}
					
					foreach(System.Collections.DictionaryEntry entry in notification.userInfo)
					{
						var key = (string)entry.Key;
						
						// Keys of the form "d.N" set custom dimension N to the entry's value. For
						// example, "d.3" splits into "d" and "3" and sets dimension 3, while "d.x"
						// or "d." fail TryParse and are skipped.
						if(key.StartsWith("d."))
						{
							var values = key.Split('.');
							
							int index;
							
							if(Int32.TryParse(values[1], out index))
							{
								eventBuilder.SetCustomDimension(index, (string)entry.Value);
							}
						}
					}
					
					if(GoogleAnalyticsV4.instance != null)
					{
						GoogleAnalyticsV4.instance.LogEvent(eventBuilder);
					}					
					
					// Parsing is case-insensitive and happens after the event is logged. An
					// unrecognised type name is therefore still reported under its own label, then
					// swallowed by the generic catch without setting any flag.
					var typeValue = (NotificationDataType)Enum.Parse(typeof(NotificationDataType), type, true);
					
					if(typeValue == NotificationDataType.DailyAwards)
					{
						SkipSplashScreen = true;
						ShowDailyAward = true;
					}
					else if(typeValue == NotificationDataType.LifesRegenerated || typeValue == NotificationDataType.GameOfTheDay)
					{
						SkipSplashScreen = true;
					}
					
					Debug.LogFormat("Notification received: {0}", typeValue);
				}
				catch(KeyNotFoundException)
				{
					if(GoogleAnalyticsV4.instance != null)
					{
						GoogleAnalyticsV4.instance.LogEvent(new EventHitBuilder()
							.SetEventCategory("Notifications")
							.SetEventAction("Clicked")
							.SetEventLabel("Unknown"));
					}
				}
				catch(Exception)
				{
				}
			}
			
		}
		
		// Clearing after the loop stops a later resume from processing the same notifications
		// again.
		Obvodor.NotificationServices.ClearLocalNotifications ();
	}
	
	public override void OnApplicationPause(bool pause)
	{
		// pause is false on resume, so notifications tapped while the app was in the background
		// are handled then.
		if(!pause)
		{
			ProcessNotifications();			
		}
	}
	#endregion
	
	#region Notification handling

	public void SetNotificationEnabled(NotificationDataType type, bool enabled)
	{
		// For example, DailyAwards has ordinal 1, so mask is 2. Disabling it sets bit 1, and
		// enabling clears only that bit. An int shift uses the count mod 32, so an ordinal of 32
		// would share bit 0.
		var mask = 1 << (int)type;
		
		if(enabled)
		{
			disabledNotifications &= ~mask;
		}
		else
		{
			disabledNotifications |= mask;
		}
	}
	
	public bool IsNotificationEnabled(NotificationDataType type)
	{
		var mask = 1 << (int)type;
		
		return (disabledNotifications & mask) == 0;
	}
	
	public void ScheduleNotification(DateTime time, NotificationDataType type, string translationGroup, string titleKey, string bodyKey, Dictionary<string, string> userData = null)
	{
		var translationManager = TranslationManager.Instance;
		
		// The text is translated once, in the current language. That is why TranslationChanged
		// cancels everything already scheduled.
		ScheduleNotification(time, type, translationManager.GetTranslation(translationGroup, titleKey), translationManager.GetTranslation(translationGroup, bodyKey), userData);
	}
	
	public void ScheduleNotification(DateTime time, NotificationDataType type, string title, string body, Dictionary<string, string> userData = null)
	{
		// Disabled types are dropped silently, and the caller gets no indication.
		if(!IsNotificationEnabled(type))
		{
			return;
		}

		Obvodor.NotificationServices.ScheduleLocalNotification(GetNotification(time, type, title, body, userData));

	}

	public void ScheduleRepeatNotification(DateTime firstFire, NotificationDataType type, NotificationRepeatInterval interval, string translationGroup, string titleKey, string bodyKey, Dictionary<string, string> userData = null)
	{
		var translationManager = TranslationManager.Instance;
		
		ScheduleRepeatNotification(firstFire, type, interval, translationManager.GetTranslation(translationGroup, titleKey), translationManager.GetTranslation(translationGroup, bodyKey), userData);
	}
	
	public void ScheduleRepeatNotification(DateTime firstFire, NotificationDataType type, NotificationRepeatInterval repeatInterval, string title, string body, Dictionary<string, string> userData = null)
	{
		if(!IsNotificationEnabled(type))
		{
			return;
		}
		
		var note = GetNotification(firstFire, type, title, body, userData);
		// An interval with no matching case becomes Era after an error is logged.
		note.repeatInterval = ToCalendatUnit(repeatInterval);

		Obvodor.NotificationServices.ScheduleLocalNotification(note);
	}
	
	public bool IsScheduledNotification(NotificationDataType type)
	{
		var str = type.ToString();
		
		foreach (var note in Obvodor.NotificationServices.scheduledLocalNotifications)
		{
			try
			{
				// Matching uses the exact, case-sensitive enum name stored by GetNotification.
				// Notifications whose type lookup or cast throws are passed over.
				if((string)note.userInfo ["type"] == str)
				{
					return true;
				}
			}
			catch(Exception)
			{}
		}
		
		return false;
	}

	public void RemoveScheduledNotifications(NotificationDataType type)
	{
		var str = type.ToString();
		
		var list = new List<Obvodor.LocalNotification>();
		
		foreach (var note in Obvodor.NotificationServices.scheduledLocalNotifications)
		{
			try
			{
				// Throwing on a match routes the notification into the catch, which cancels it. A
				// notification whose "type" lookup or cast throws is cancelled too, while one with
				// a different type is kept.
				if((string)note.userInfo ["type"] == str)
				{
					throw new InvalidCastException();
				}
			}
			catch(Exception)
			{
				Obvodor.NotificationServices.CancelLocalNotification(note);
			}
		}
	}

	private void RemoveAllScheduledNotifications()
	{
		foreach (var note in Obvodor.NotificationServices.scheduledLocalNotifications)
		{
			Obvodor.NotificationServices.CancelLocalNotification(note);
		}
	}
	
	public void RemoveDisabledNotifications()
	{
		// Each disabled type triggers its own pass over the scheduled list.
		foreach(NotificationDataType notification in Enum.GetValues(typeof(NotificationDataType)))
		{
			if(!IsNotificationEnabled(notification))
			{
				RemoveScheduledNotifications(notification);
			}
		}
	}
	
	private Obvodor.LocalNotification GetNotification(DateTime time, NotificationDataType type, string title, string body, Dictionary<string, string> userData = null)
	{
		Obvodor.LocalNotification notification = new Obvodor.LocalNotification();
		notification.alertBody = body;
		notification.fireDate = time;
		notification.SetAlertTitle(title);
		
		// When a dictionary is passed, the caller's own dictionary gains the "type" entry,
		// replacing any "type" it already had.
		if(userData == null)
		{
			userData = new Dictionary<string, string>();
		}

		userData["type"] = type.ToString();
		notification.userInfo = userData;
		
		return notification;
	}

	/// <summary>
	/// Every defined NotificationRepeatInterval has a case. The default only receives integers cast
	/// outside the enum.
	/// </summary>
	private static Obvodor.CalendarUnit ToCalendatUnit(NotificationRepeatInterval interval)
	{
		switch(interval)
		{
			case NotificationRepeatInterval.Year:
				return Obvodor.CalendarUnit.Year;
			case NotificationRepeatInterval.Month:
				return Obvodor.CalendarUnit.Month;
			case NotificationRepeatInterval.Day:
				return Obvodor.CalendarUnit.Day;
			case NotificationRepeatInterval.Hour:
				return Obvodor.CalendarUnit.Hour;
			case NotificationRepeatInterval.Minute:
				return Obvodor.CalendarUnit.Minute;
			case NotificationRepeatInterval.Second:
				return Obvodor.CalendarUnit.Second;
			case NotificationRepeatInterval.Week:
				return Obvodor.CalendarUnit.Week;
			case NotificationRepeatInterval.Quarter:
				return Obvodor.CalendarUnit.Quarter;
			default:
				Debug.LogErrorFormat("Unknown repeat interval value: {0}", interval);
				return Obvodor.CalendarUnit.Era;			
		}
	}

	/// <summary>
	/// Ordinals are bit positions in disabledNotifications, and names are the "type" strings stored
	/// in userInfo. Renaming or reordering members therefore changes the meaning of saved masks and
	/// of notifications already scheduled.
	/// </summary>
	public enum NotificationDataType
	{
		LifesRegenerated,
		DailyAwards,
		GameOfTheDay,
	}
	
	public enum NotificationRepeatInterval
	{
		Year,
		Month,
		Day,
		Hour,
		Minute,
		Second,
		Week,
		Quarter,
	}
	
	#endregion
}
