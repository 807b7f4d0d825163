/*
 * Lists the program's manager singletons in fixed groups, and converts several manager-owned data
 * types to and from a field-based stream through a Serializer and a Deserializer. Each writer
 * opens an object, writes named fields in a fixed order, wraps dictionaries, arrays and lists in
 * explicit start and end markers, and closes the object. The matching reader enters the same
 * markers by name and reads values back in the same order. Readers that extend an existing
 * instance merge into it: fields, dictionary entries and array slots missing from the stream keep
 * their current values. The Read(out ...) overloads start from a new instance instead. Island and
 * game types have three paired variants, plain, Data and Cloud, each covering its own set of
 * fields, and a container type calls the nested type's variant of the same kind.
 */
using System;

using Managers.Serialization;

namespace Managers
{

	/// <summary>
	/// A static extension class. Its readers and writers are called as methods on the data objects,
	/// the Serializer or the Deserializer. The manager lists are rebuilt from the Instance
	/// properties on every access, so none of them caches a reference.
	/// </summary>
	public static class ManagersHelper
	{


		/// <summary>
		/// Thirteen entries: the eleven from Managers in the same order, followed by the
		/// SimpleManager instances for DownloadManager and SceneManager. Because the array is typed
		/// ManagerBase[], the initializer compiles only if every listed instance converts to
		/// ManagerBase. Adding a manager here does not add it to the narrower lists below, and the
		/// reverse is also true.
		/// </summary>
		public static ManagerBase[] AllManagers
		{
			get
			{
				
				// Each read builds a new array. A caller may reorder or overwrite the result
				// without affecting later reads, but every access allocates again and reads each
				// Instance property again, so keep the result in a local when iterating more than
				// once.
				return new ManagerBase[]
				{
					AdManager.Instance,
					AssetBundlesManager.Instance,
					CloudSaveManager.Instance,
					IslandsManager.Instance,
					MessagesManager.Instance,
					ServerManager.Instance,
					ShopManager.Instance,
					PlayerManager.Instance, 
					SocialManager.Instance,
					TranslationManager.Instance,
					NotificationsManager.Instance,
					SimpleManager<DownloadManager>.Instance,
					SimpleManager<SceneManager>.Instance,
				};
			}
		}


		/// <summary>
		/// The same eleven singletons that open AllManagers, without the two SimpleManager entries.
		/// Nothing derives one list from the other, so a new manager must be added to both by hand
		/// to appear in both.
		/// </summary>
		public static Manager[] Managers
		{
			get
			{
				// Typed Manager[], so each of these eleven instances must convert to Manager. The
				// two SimpleManager instances are left out of this list.
				return new Manager[]
				{
					AdManager.Instance,
					AssetBundlesManager.Instance,
					CloudSaveManager.Instance,
					IslandsManager.Instance,
					MessagesManager.Instance,
					ServerManager.Instance,
					ShopManager.Instance,
					PlayerManager.Instance,
					SocialManager.Instance,
					TranslationManager.Instance,
					NotificationsManager.Instance,
				};
			}
		}

		/// <summary>
		/// Nine entries: the Managers list without AdManager and ServerManager, otherwise in the
		/// same relative order. A loop over this property reaches only these nine, and each must
		/// convert to SerializableManager for the initializer to compile.
		/// </summary>
		public static SerializableManager[] SerializableManagers
		{
			get
			{
				return new SerializableManager[]
				{
					AssetBundlesManager.Instance,
					CloudSaveManager.Instance,
					IslandsManager.Instance,
					MessagesManager.Instance,
					ShopManager.Instance,
					PlayerManager.Instance,
					SocialManager.Instance,
					TranslationManager.Instance,
					NotificationsManager.Instance
				};
			}
		}

		/// <summary>
		/// Seven entries, in an order that differs from the other lists: PlayerManager comes first
		/// and IslandsManager last. AssetBundlesManager and CloudSaveManager appear in
		/// SerializableManagers but not here, so code that loops over this property never reaches
		/// them. Callers that depend on processing order see exactly this sequence.
		/// </summary>
		public static CloudManager[] CloudManagers
		{
			get
			{
				return new CloudManager[]
				{
					PlayerManager.Instance,
					SocialManager.Instance,
					TranslationManager.Instance,
					NotificationsManager.Instance,
					MessagesManager.Instance,
					ShopManager.Instance,
					IslandsManager.Instance
				};
			}
		}



		/// <summary>
		/// Writes the plain island variant: starsToUnlock, name, then the games map, with each game
		/// written by the GameData plain writer. OnBeforeSerialize runs first, before any field
		/// value is read. OnSerialize then receives the serializer while the object is open, so
		/// anything it writes lands inside this object, ahead of the named fields.
		/// </summary>
		public static void GeneratedSerialize(this IslandsManagerTypes.IslandData value, Serializer serializer)
		{
			serializer.WriteStartObject();
			value.OnBeforeSerialize();
			value.OnSerialize(serializer);
			// Field names are the keys the reader looks up. Renaming one of these strings on only
			// one side means that field is skipped on load.
			serializer.WriteStartField("starsToUnlock");
			serializer.Write((value).starsToUnlock);
			serializer.WriteEndField();
			serializer.WriteStartField("name");
			serializer.Write((value).name);
			serializer.WriteEndField();
			// A null games map is left out entirely. An empty map is written with a count of zero.
			// When reading, neither case removes entries the target already holds: a missing field
			// leaves the map untouched, and a zero count loops zero times.
			if (((value).games) != (null))
			{
				serializer.WriteStartField("games");
				// The count goes ahead of the entries, and the reader uses it as its exact loop
				// bound. It must match the number of entries written below, or the reader's entry
				// and exit calls fall out of step.
				serializer.WriteStartDictionary(((value).games).Count);
				// Entries are written in the map's enumeration order. When the map is a
				// SortedDictionary, such as the one the reader creates, that is ascending key
				// order.
				foreach (System.Collections.Generic.KeyValuePair<string, IslandsManager.GameData> __pair in (value).games)
				{
					string key = (string)__pair.Key;
					IslandsManager.GameData item = (IslandsManager.GameData)__pair.Value;
					// Each entry is bracketed as entry, key and value markers in this nesting. The
					// reader enters them in exactly the same order.
					serializer.WriteStartDictionaryEntry();
					serializer.WriteStartDictionaryKey();
					serializer.Write(key);
					serializer.WriteEndDictionaryKey();
					serializer.WriteStartDictionaryValue();
					// Recurses into the GameData plain writer, which opens and closes its own
					// object inside the value markers.
					item.GeneratedSerialize(serializer);
					serializer.WriteEndDictionaryValue();
					serializer.WriteEndDictionaryEntry();
				}
				serializer.WriteEndDictionary();
				serializer.WriteEndField();
			}
			serializer.WriteEndObject();
		}

		/// <summary>
		/// Reads the plain island variant into an existing instance. If EnterObject fails, nothing
		/// is read and neither hook runs, so the island stays as it was. OnDeserialize receives the
		/// deserializer right after the object is entered and before the named fields, so any value
		/// it sets on starsToUnlock, name or games is overwritten when that field is present.
		/// OnAfterDeserialize runs last, still inside the object.
		/// </summary>
		public static void GeneratedDeserialize(this IslandsManagerTypes.IslandData value, Deserializer deserializer)
		{
			if (deserializer.EnterObject())
			{
				value.OnDeserialize(deserializer);
				// Each field is optional. When EnterField fails, the member keeps its current
				// value, so a stream that lacks a field loads without resetting it.
				if (deserializer.EnterField("starsToUnlock"))
				{
					deserializer.Read(out (value).starsToUnlock);
					deserializer.ExitField();
				}
				if (deserializer.EnterField("name"))
				{
					deserializer.Read(out (value).name);
					deserializer.ExitField();
				}
				if (deserializer.EnterField("games"))
				{
					// The count drives the loop below. The map is created as a SortedDictionary
					// only when absent; otherwise it is reused, so entries that exist but are
					// missing from the stream survive. Example: existing keys a and b, a stream
					// holding b and c, and the result holds a, b and c, with b updated in place.
					int count = deserializer.EnterDictionary();
					if (((value).games) == (null))
					{
						(value).games = new System.Collections.Generic.SortedDictionary<string, IslandsManager.GameData>();
					}
					// Loops exactly count times, whether or not each entry can be entered, so an
					// entry that fails still uses up one pass of the loop.
					for (int __i = 0; __i < count; __i++)
					{
						// When an entry cannot be entered it is skipped without any exit call, and
						// nothing is added for it.
						if (deserializer.EnterDictionaryEntry())
						{
							// If the key cannot be entered, the ExitDictionaryEntry call below
							// still runs, so each successful EnterDictionaryEntry is paired with
							// an exit.
							if (deserializer.EnterDictionaryKey())
							{
								string key;
								// The key is read and its marker closed before the value is
								// entered. The value lookup depends on this key.
								deserializer.Read(out key);
								deserializer.ExitDictionaryKey();
								// If the value cannot be entered, the key read above is discarded
								// and the map is left unchanged for that key.
								if (deserializer.EnterDictionaryValue())
								{
									// An existing GameData for this key is updated in place rather
									// than replaced, so game fields missing from the stream keep
									// their values. A new GameData is created only when the key is
									// unknown. When a key appears twice in the stream, the second
									// copy is read on top of the object built from the first.
									IslandsManager.GameData item;
									(value).games.TryGetValue(key, out item);
									if ((item) == (null))
									{
										item = new IslandsManager.GameData();
									}
									// Delegates to the GameData plain reader, which fills only the
									// fields it finds in the stream.
									item.GeneratedDeserialize(deserializer);
									// After the value marker closes, the item is stored under its
									// key. For an item that was already in the map this puts back
									// the same object; for a new one it adds the entry.
									deserializer.ExitDictionaryValue();
									(value).games[key] = item;
								}
							}
							deserializer.ExitDictionaryEntry();
						}
					}
					// The dictionary and field exits run only when the field was entered, matching
					// the enter calls above.
					deserializer.ExitDictionary();
					deserializer.ExitField();
				}
				// Runs even when some fields were missing from the stream, so it sees whatever mix
				// of previous and newly read values the merge produced.
				value.OnAfterDeserialize();
				deserializer.ExitObject();
			}
		}

		/// <summary>
		/// The Data variant writes only the games map, through each game's Data writer, and
		/// wasUnlocked. starsToUnlock and name belong to the plain variant, and no hook is called
		/// on this path.
		/// </summary>
		public static void GeneratedSerializeData(this IslandsManagerTypes.IslandData value, Serializer serializer)
		{
			serializer.WriteStartObject();
			if (((value).games) != (null))
			{
				serializer.WriteStartField("games");
				serializer.WriteStartDictionary(((value).games).Count);
				foreach (System.Collections.Generic.KeyValuePair<string, IslandsManager.GameData> __pair in (value).games)
				{
					string key = (string)__pair.Key;
					IslandsManager.GameData item = (IslandsManager.GameData)__pair.Value;
					serializer.WriteStartDictionaryEntry();
					serializer.WriteStartDictionaryKey();
					serializer.Write(key);
					serializer.WriteEndDictionaryKey();
					serializer.WriteStartDictionaryValue();
					// Recurses into the GameData Data writer, so the per-game fields here are the
					// Data set rather than the plain set.
					item.GeneratedSerializeData(serializer);
					serializer.WriteEndDictionaryValue();
					serializer.WriteEndDictionaryEntry();
				}
				serializer.WriteEndDictionary();
				serializer.WriteEndField();
			}
			// wasUnlocked is always written, after the optional games map. The reader takes the
			// fields in the same order.
			serializer.WriteStartField("wasUnlocked");
			serializer.Write((value).wasUnlocked);
			serializer.WriteEndField();
			serializer.WriteEndObject();
		}

		/// <summary>
		/// Mirrors GeneratedSerializeData. It merges games through each game's Data reader and
		/// reads wasUnlocked, with the same rule that missing fields keep their values. Neither
		/// OnDeserialize nor OnAfterDeserialize runs on this path.
		/// </summary>
		public static void GeneratedDeserializeData(this IslandsManagerTypes.IslandData value, Deserializer deserializer)
		{
			if (deserializer.EnterObject())
			{
				if (deserializer.EnterField("games"))
				{
					// Same merge as the plain reader: the map is created as a SortedDictionary
					// only when null, and entries not in the stream stay.
					int count = deserializer.EnterDictionary();
					if (((value).games) == (null))
					{
						(value).games = new System.Collections.Generic.SortedDictionary<string, IslandsManager.GameData>();
					}
					for (int __i = 0; __i < count; __i++)
					{
						if (deserializer.EnterDictionaryEntry())
						{
							if (deserializer.EnterDictionaryKey())
							{
								string key;
								deserializer.Read(out key);
								deserializer.ExitDictionaryKey();
								if (deserializer.EnterDictionaryValue())
								{
									// The existing game under this key, or a new one, is filled by
									// the Data reader. Only the Data fields are touched, so plain
									// fields already loaded on that game, such as name, are kept.
									IslandsManager.GameData item;
									(value).games.TryGetValue(key, out item);
									if ((item) == (null))
									{
										item = new IslandsManager.GameData();
									}
									item.GeneratedDeserializeData(deserializer);
									deserializer.ExitDictionaryValue();
									(value).games[key] = item;
								}
							}
							deserializer.ExitDictionaryEntry();
						}
					}
					deserializer.ExitDictionary();
					deserializer.ExitField();
				}
				// Read after the games map. When the field is absent, wasUnlocked keeps its value.
				if (deserializer.EnterField("wasUnlocked"))
				{
					deserializer.Read(out (value).wasUnlocked);
					deserializer.ExitField();
				}
				deserializer.ExitObject();
			}
		}

		/// <summary>
		/// Writes the same fields as the Data variant, games then wasUnlocked, but recurses into
		/// each game's Cloud writer. The two variants therefore differ only where the game type's
		/// Data and Cloud writers differ.
		/// </summary>
		public static void GeneratedSerializeCloud(this IslandsManagerTypes.IslandData value, Serializer serializer)
		{
			serializer.WriteStartObject();
			if (((value).games) != (null))
			{
				serializer.WriteStartField("games");
				serializer.WriteStartDictionary(((value).games).Count);
				foreach (System.Collections.Generic.KeyValuePair<string, IslandsManager.GameData> __pair in (value).games)
				{
					string key = (string)__pair.Key;
					IslandsManager.GameData item = (IslandsManager.GameData)__pair.Value;
					serializer.WriteStartDictionaryEntry();
					serializer.WriteStartDictionaryKey();
					serializer.Write(key);
					serializer.WriteEndDictionaryKey();
					serializer.WriteStartDictionaryValue();
					// Calls the GameData Cloud writer, whose field list matches the GameData Data
					// writer.
					item.GeneratedSerializeCloud(serializer);
					serializer.WriteEndDictionaryValue();
					serializer.WriteEndDictionaryEntry();
				}
				serializer.WriteEndDictionary();
				serializer.WriteEndField();
			}
			serializer.WriteStartField("wasUnlocked");
			serializer.Write((value).wasUnlocked);
			serializer.WriteEndField();
			serializer.WriteEndObject();
		}

		/// <summary>
		/// Cloud counterpart of GeneratedDeserializeData: it merges games through each game's Cloud
		/// reader, reads wasUnlocked, and calls no hooks.
		/// </summary>
		public static void GeneratedDeserializeCloud(this IslandsManagerTypes.IslandData value, Deserializer deserializer)
		{
			if (deserializer.EnterObject())
			{
				if (deserializer.EnterField("games"))
				{
					int count = deserializer.EnterDictionary();
					if (((value).games) == (null))
					{
						(value).games = new System.Collections.Generic.SortedDictionary<string, IslandsManager.GameData>();
					}
					for (int __i = 0; __i < count; __i++)
					{
						if (deserializer.EnterDictionaryEntry())
						{
							if (deserializer.EnterDictionaryKey())
							{
								string key;
								deserializer.Read(out key);
								deserializer.ExitDictionaryKey();
								if (deserializer.EnterDictionaryValue())
								{
									IslandsManager.GameData item;
									(value).games.TryGetValue(key, out item);
									if ((item) == (null))
									{
										item = new IslandsManager.GameData();
									}
									// Fills the existing or new game with the Cloud fields only,
									// leaving its plain fields as they were.
									item.GeneratedDeserializeCloud(deserializer);
									deserializer.ExitDictionaryValue();
									(value).games[key] = item;
								}
							}
							deserializer.ExitDictionaryEntry();
						}
					}
					deserializer.ExitDictionary();
					deserializer.ExitField();
				}
				if (deserializer.EnterField("wasUnlocked"))
				{
					deserializer.Read(out (value).wasUnlocked);
					deserializer.ExitField();
				}
				deserializer.ExitObject();
			}
		}


		/// <summary>
		/// Same layout as the IslandData plain writer, starsToUnlock, name and games, but the map
		/// holds AdditionalGameData, and neither OnBeforeSerialize nor OnSerialize is called before
		/// the fields.
		/// </summary>
		public static void GeneratedSerialize(this IslandsManagerTypes.AdditionalIslandData value, Serializer serializer)
		{
			serializer.WriteStartObject();
			serializer.WriteStartField("starsToUnlock");
			serializer.Write((value).starsToUnlock);
			serializer.WriteEndField();
			serializer.WriteStartField("name");
			serializer.Write((value).name);
			serializer.WriteEndField();
			if (((value).games) != (null))
			{
				serializer.WriteStartField("games");
				serializer.WriteStartDictionary(((value).games).Count);
				foreach (System.Collections.Generic.KeyValuePair<string, IslandsManagerTypes.AdditionalGameData> __pair in (value).games)
				{
					string key = (string)__pair.Key;
					IslandsManagerTypes.AdditionalGameData item = (IslandsManagerTypes.AdditionalGameData)__pair.Value;
					serializer.WriteStartDictionaryEntry();
					serializer.WriteStartDictionaryKey();
					serializer.Write(key);
					serializer.WriteEndDictionaryKey();
					serializer.WriteStartDictionaryValue();
					// Uses the AdditionalGameData plain writer, which writes four more fields than
					// the GameData one.
					item.GeneratedSerialize(serializer);
					serializer.WriteEndDictionaryValue();
					serializer.WriteEndDictionaryEntry();
				}
				serializer.WriteEndDictionary();
				serializer.WriteEndField();
			}
			serializer.WriteEndObject();
		}

		/// <summary>
		/// Unlike the IslandData plain reader, no OnDeserialize call comes before the fields.
		/// OnAfterDeserialize still runs once all fields are read, and it is skipped if EnterObject
		/// fails.
		/// </summary>
		public static void GeneratedDeserialize(this IslandsManagerTypes.AdditionalIslandData value, Deserializer deserializer)
		{
			if (deserializer.EnterObject())
			{
				if (deserializer.EnterField("starsToUnlock"))
				{
					deserializer.Read(out (value).starsToUnlock);
					deserializer.ExitField();
				}
				if (deserializer.EnterField("name"))
				{
					deserializer.Read(out (value).name);
					deserializer.ExitField();
				}
				if (deserializer.EnterField("games"))
				{
					// A missing map is created as a SortedDictionary of AdditionalGameData; an
					// existing one is merged into.
					int count = deserializer.EnterDictionary();
					if (((value).games) == (null))
					{
						(value).games = new System.Collections.Generic.SortedDictionary<string, IslandsManagerTypes.AdditionalGameData>();
					}
					for (int __i = 0; __i < count; __i++)
					{
						if (deserializer.EnterDictionaryEntry())
						{
							if (deserializer.EnterDictionaryKey())
							{
								string key;
								deserializer.Read(out key);
								deserializer.ExitDictionaryKey();
								if (deserializer.EnterDictionaryValue())
								{
									// Reuses the stored AdditionalGameData for the key when there
									// is one, so its fields not present in this plain stream
									// survive.
									IslandsManagerTypes.AdditionalGameData item;
									(value).games.TryGetValue(key, out item);
									if ((item) == (null))
									{
										item = new IslandsManagerTypes.AdditionalGameData();
									}
									item.GeneratedDeserialize(deserializer);
									deserializer.ExitDictionaryValue();
									(value).games[key] = item;
								}
							}
							deserializer.ExitDictionaryEntry();
						}
					}
					deserializer.ExitDictionary();
					deserializer.ExitField();
				}
				// Called after the games map is merged, so it sees the complete set of games,
				// including ones kept from before the read.
				value.OnAfterDeserialize();
				deserializer.ExitObject();
			}
		}

		/// <summary>
		/// Data variant: the games map through each AdditionalGameData Data writer, then
		/// wasUnlocked. This is the same shape as the IslandData Data writer.
		/// </summary>
		public static void GeneratedSerializeData(this IslandsManagerTypes.AdditionalIslandData value, Serializer serializer)
		{
			serializer.WriteStartObject();
			if (((value).games) != (null))
			{
				serializer.WriteStartField("games");
				serializer.WriteStartDictionary(((value).games).Count);
				foreach (System.Collections.Generic.KeyValuePair<string, IslandsManagerTypes.AdditionalGameData> __pair in (value).games)
				{
					string key = (string)__pair.Key;
					IslandsManagerTypes.AdditionalGameData item = (IslandsManagerTypes.AdditionalGameData)__pair.Value;
					serializer.WriteStartDictionaryEntry();
					serializer.WriteStartDictionaryKey();
					serializer.Write(key);
					serializer.WriteEndDictionaryKey();
					serializer.WriteStartDictionaryValue();
					// The AdditionalGameData Data writer calls OnSerializeData before its fields,
					// so each game here may carry extra content from that hook.
					item.GeneratedSerializeData(serializer);
					serializer.WriteEndDictionaryValue();
					serializer.WriteEndDictionaryEntry();
				}
				serializer.WriteEndDictionary();
				serializer.WriteEndField();
			}
			serializer.WriteStartField("wasUnlocked");
			serializer.Write((value).wasUnlocked);
			serializer.WriteEndField();
			serializer.WriteEndObject();
		}

		/// <summary>
		/// Reads games and wasUnlocked into the existing instance, merging map entries, with no
		/// island-level hook.
		/// </summary>
		public static void GeneratedDeserializeData(this IslandsManagerTypes.AdditionalIslandData value, Deserializer deserializer)
		{
			if (deserializer.EnterObject())
			{
				if (deserializer.EnterField("games"))
				{
					int count = deserializer.EnterDictionary();
					if (((value).games) == (null))
					{
						(value).games = new System.Collections.Generic.SortedDictionary<string, IslandsManagerTypes.AdditionalGameData>();
					}
					for (int __i = 0; __i < count; __i++)
					{
						if (deserializer.EnterDictionaryEntry())
						{
							if (deserializer.EnterDictionaryKey())
							{
								string key;
								deserializer.Read(out key);
								deserializer.ExitDictionaryKey();
								if (deserializer.EnterDictionaryValue())
								{
									IslandsManagerTypes.AdditionalGameData item;
									(value).games.TryGetValue(key, out item);
									if ((item) == (null))
									{
										item = new IslandsManagerTypes.AdditionalGameData();
									}
									// The AdditionalGameData Data reader runs OnDeserializeData
									// for each game before reading its named fields.
									item.GeneratedDeserializeData(deserializer);
									deserializer.ExitDictionaryValue();
									(value).games[key] = item;
								}
							}
							deserializer.ExitDictionaryEntry();
						}
					}
					deserializer.ExitDictionary();
					deserializer.ExitField();
				}
				if (deserializer.EnterField("wasUnlocked"))
				{
					deserializer.Read(out (value).wasUnlocked);
					deserializer.ExitField();
				}
				deserializer.ExitObject();
			}
		}

		/// <summary>
		/// Cloud variant: the same field order as the Data writer, but each game goes through its
		/// Cloud writer, which skips the OnSerializeData hook.
		/// </summary>
		public static void GeneratedSerializeCloud(this IslandsManagerTypes.AdditionalIslandData value, Serializer serializer)
		{
			serializer.WriteStartObject();
			if (((value).games) != (null))
			{
				serializer.WriteStartField("games");
				serializer.WriteStartDictionary(((value).games).Count);
				foreach (System.Collections.Generic.KeyValuePair<string, IslandsManagerTypes.AdditionalGameData> __pair in (value).games)
				{
					string key = (string)__pair.Key;
					IslandsManagerTypes.AdditionalGameData item = (IslandsManagerTypes.AdditionalGameData)__pair.Value;
					serializer.WriteStartDictionaryEntry();
					serializer.WriteStartDictionaryKey();
					serializer.Write(key);
					serializer.WriteEndDictionaryKey();
					serializer.WriteStartDictionaryValue();
					item.GeneratedSerializeCloud(serializer);
					serializer.WriteEndDictionaryValue();
					serializer.WriteEndDictionaryEntry();
				}
				serializer.WriteEndDictionary();
				serializer.WriteEndField();
			}
			serializer.WriteStartField("wasUnlocked");
			serializer.Write((value).wasUnlocked);
			serializer.WriteEndField();
			serializer.WriteEndObject();
		}

		/// <summary>
		/// Cloud reader. It merges games through each game's Cloud reader and reads wasUnlocked. No
		/// hook runs at either level.
		/// </summary>
		public static void GeneratedDeserializeCloud(this IslandsManagerTypes.AdditionalIslandData value, Deserializer deserializer)
		{
			if (deserializer.EnterObject())
			{
				if (deserializer.EnterField("games"))
				{
					int count = deserializer.EnterDictionary();
					if (((value).games) == (null))
					{
						(value).games = new System.Collections.Generic.SortedDictionary<string, IslandsManagerTypes.AdditionalGameData>();
					}
					for (int __i = 0; __i < count; __i++)
					{
						if (deserializer.EnterDictionaryEntry())
						{
							if (deserializer.EnterDictionaryKey())
							{
								string key;
								deserializer.Read(out key);
								deserializer.ExitDictionaryKey();
								if (deserializer.EnterDictionaryValue())
								{
									IslandsManagerTypes.AdditionalGameData item;
									(value).games.TryGetValue(key, out item);
									if ((item) == (null))
									{
										item = new IslandsManagerTypes.AdditionalGameData();
									}
									// Uses the Cloud reader, which reads the same nine counters as
									// the Data reader but without OnDeserializeData.
									item.GeneratedDeserializeCloud(deserializer);
									deserializer.ExitDictionaryValue();
									(value).games[key] = item;
								}
							}
							deserializer.ExitDictionaryEntry();
						}
					}
					deserializer.ExitDictionary();
					deserializer.ExitField();
				}
				if (deserializer.EnterField("wasUnlocked"))
				{
					deserializer.Read(out (value).wasUnlocked);
					deserializer.ExitField();
				}
				deserializer.ExitObject();
			}
		}


		/// <summary>
		/// The plain variant has only maxPlayCount and daysToGenerate. The queue and play counters
		/// are handled only by the Data and Cloud variants.
		/// </summary>
		public static void GeneratedSerialize(this GameOfTheDayData value, Serializer serializer)
		{
			serializer.WriteStartObject();
			serializer.WriteStartField("maxPlayCount");
			serializer.Write((value).maxPlayCount);
			serializer.WriteEndField();
			serializer.WriteStartField("daysToGenerate");
			serializer.Write((value).daysToGenerate);
			serializer.WriteEndField();
			serializer.WriteEndObject();
		}

		/// <summary>
		/// Reads both settings, then calls OnAfterDeserialize inside the object. If EnterObject
		/// fails, the hook does not run and the values are unchanged.
		/// </summary>
		public static void GeneratedDeserialize(this GameOfTheDayData value, Deserializer deserializer)
		{
			if (deserializer.EnterObject())
			{
				if (deserializer.EnterField("maxPlayCount"))
				{
					deserializer.Read(out (value).maxPlayCount);
					deserializer.ExitField();
				}
				if (deserializer.EnterField("daysToGenerate"))
				{
					deserializer.Read(out (value).daysToGenerate);
					deserializer.ExitField();
				}
				value.OnAfterDeserialize();
				deserializer.ExitObject();
			}
		}

		/// <summary>
		/// Writes generationStarted, gamesQueue, lastPlay and totalPlays. The queue is an array of
		/// GamePair, written element by element, and is left out when null.
		/// </summary>
		public static void GeneratedSerializeData(this GameOfTheDayData value, Serializer serializer)
		{
			serializer.WriteStartObject();
			serializer.WriteStartField("generationStarted");
			serializer.Write((value).generationStarted);
			serializer.WriteEndField();
			if (((value).gamesQueue) != (null))
			{
				serializer.WriteStartField("gamesQueue");
				// The array length goes before the elements, and the reader sizes or reuses its
				// array from that number.
				serializer.WriteStartContainer(((value).gamesQueue).Length);
				foreach (GameOfTheDayData.GamePair __element in (value).gamesQueue)
				{
					serializer.WriteStartElement();
					// Each GamePair is written by the Write(GamePair) overload in this class, as a
					// nested object with island and game.
					serializer.Write(__element);
					serializer.WriteEndElement();
				}
				serializer.WriteEndContainer();
				serializer.WriteEndField();
			}
			serializer.WriteStartField("lastPlay");
			serializer.Write((value).lastPlay);
			serializer.WriteEndField();
			serializer.WriteStartField("totalPlays");
			serializer.Write((value).totalPlays);
			serializer.WriteEndField();
			serializer.WriteEndObject();
		}

		/// <summary>
		/// Reads the four Data fields, then calls OnAfterDeserializeData. The Cloud reader reads
		/// the same fields but never calls this hook.
		/// </summary>
		public static void GeneratedDeserializeData(this GameOfTheDayData value, Deserializer deserializer)
		{
			if (deserializer.EnterObject())
			{
				if (deserializer.EnterField("generationStarted"))
				{
					deserializer.Read(out (value).generationStarted);
					deserializer.ExitField();
				}
				if (deserializer.EnterField("gamesQueue"))
				{
					// An array is reused only when it already has the stream's length; otherwise
					// it is reallocated. Example: an existing queue of 7 with a stream of 7 is
					// overwritten in place, while a stream of 5 replaces it with a new array of 5
					// default GamePairs before reading.
					int __length = deserializer.EnterContainer();
					if ((((value).gamesQueue) == (null)) || (((value).gamesQueue).Length != (__length)))
					{
						(value).gamesQueue = new GameOfTheDayData.GamePair[__length];
					}
					for (int __i = 0; __i < __length; __i++)
					{
						// A slot whose element cannot be entered keeps its old value in a reused
						// array, or the type's default in a new one.
						if (deserializer.EnterElement())
						{
							// Assigns the slot directly. Read(out GamePair) builds a new GamePair
							// for each slot, so nothing from the old slot value is merged.
							deserializer.Read(out (value).gamesQueue[__i]);
							deserializer.ExitElement();
						}
					}
					deserializer.ExitContainer();
					deserializer.ExitField();
				}
				if (deserializer.EnterField("lastPlay"))
				{
					deserializer.Read(out (value).lastPlay);
					deserializer.ExitField();
				}
				if (deserializer.EnterField("totalPlays"))
				{
					deserializer.Read(out (value).totalPlays);
					deserializer.ExitField();
				}
				// Runs after every field has been read and before the object is exited, so it sees
				// the merged queue and counters.
				value.OnAfterDeserializeData();
				deserializer.ExitObject();
			}
		}

		/// <summary>
		/// Writes the same fields, in the same order, as GeneratedSerializeData for this type. A
		/// field added to one writer has to be added to the other for both streams to carry it.
		/// </summary>
		public static void GeneratedSerializeCloud(this GameOfTheDayData value, Serializer serializer)
		{
			serializer.WriteStartObject();
			serializer.WriteStartField("generationStarted");
			serializer.Write((value).generationStarted);
			serializer.WriteEndField();
			if (((value).gamesQueue) != (null))
			{
				serializer.WriteStartField("gamesQueue");
				serializer.WriteStartContainer(((value).gamesQueue).Length);
				foreach (GameOfTheDayData.GamePair __element in (value).gamesQueue)
				{
					serializer.WriteStartElement();
					serializer.Write(__element);
					serializer.WriteEndElement();
				}
				serializer.WriteEndContainer();
				serializer.WriteEndField();
			}
			serializer.WriteStartField("lastPlay");
			serializer.Write((value).lastPlay);
			serializer.WriteEndField();
			serializer.WriteStartField("totalPlays");
			serializer.Write((value).totalPlays);
			serializer.WriteEndField();
			serializer.WriteEndObject();
		}

		/// <summary>
		/// Reads the same four fields with the same array-reuse rule as the Data reader but calls
		/// no hook afterwards, so logic placed in OnAfterDeserializeData does not run after a Cloud
		/// load.
		/// </summary>
		public static void GeneratedDeserializeCloud(this GameOfTheDayData value, Deserializer deserializer)
		{
			if (deserializer.EnterObject())
			{
				if (deserializer.EnterField("generationStarted"))
				{
					deserializer.Read(out (value).generationStarted);
					deserializer.ExitField();
				}
				if (deserializer.EnterField("gamesQueue"))
				{
					int __length = deserializer.EnterContainer();
					if ((((value).gamesQueue) == (null)) || (((value).gamesQueue).Length != (__length)))
					{
						(value).gamesQueue = new GameOfTheDayData.GamePair[__length];
					}
					for (int __i = 0; __i < __length; __i++)
					{
						if (deserializer.EnterElement())
						{
							deserializer.Read(out (value).gamesQueue[__i]);
							deserializer.ExitElement();
						}
					}
					deserializer.ExitContainer();
					deserializer.ExitField();
				}
				if (deserializer.EnterField("lastPlay"))
				{
					deserializer.Read(out (value).lastPlay);
					deserializer.ExitField();
				}
				if (deserializer.EnterField("totalPlays"))
				{
					deserializer.Read(out (value).totalPlays);
					deserializer.ExitField();
				}
				deserializer.ExitObject();
			}
		}


		/// <summary>
		/// Writes an empty object: this type has no plain fields, so only the object markers are
		/// written.
		/// </summary>
		public static void GeneratedSerialize(this PlayerManager.DailyAwardReward value, Serializer serializer)
		{
			serializer.WriteStartObject();
			serializer.WriteEndObject();
		}

		/// <summary>
		/// Enters and exits the object without reading anything. The instance is never modified.
		/// </summary>
		public static void GeneratedDeserialize(this PlayerManager.DailyAwardReward value, Deserializer deserializer)
		{
			if (deserializer.EnterObject())
			{
				deserializer.ExitObject();
			}
		}

		/// <summary>
		/// The only variant with content for this type: drawTime, the drawReward int array (left
		/// out when null), and isFirstDraw.
		/// </summary>
		public static void GeneratedSerializeData(this PlayerManager.DailyAwardReward value, Serializer serializer)
		{
			serializer.WriteStartObject();
			serializer.WriteStartField("drawTime");
			serializer.Write((value).drawTime);
			serializer.WriteEndField();
			if (((value).drawReward) != (null))
			{
				serializer.WriteStartField("drawReward");
				// Writes the number of rewards before the integers, which the reader uses to size
				// drawReward.
				serializer.WriteStartContainer(((value).drawReward).Length);
				foreach (int __element in (value).drawReward)
				{
					serializer.WriteStartElement();
					serializer.Write(__element);
					serializer.WriteEndElement();
				}
				serializer.WriteEndContainer();
				serializer.WriteEndField();
			}
			serializer.WriteStartField("isFirstDraw");
			serializer.Write((value).isFirstDraw);
			serializer.WriteEndField();
			serializer.WriteEndObject();
		}

		/// <summary>
		/// Reads drawTime, drawReward and isFirstDraw into the existing instance. Missing fields
		/// keep their values.
		/// </summary>
		public static void GeneratedDeserializeData(this PlayerManager.DailyAwardReward value, Deserializer deserializer)
		{
			if (deserializer.EnterObject())
			{
				if (deserializer.EnterField("drawTime"))
				{
					deserializer.Read(out (value).drawTime);
					deserializer.ExitField();
				}
				if (deserializer.EnterField("drawReward"))
				{
					// drawReward is reused when its length already matches and reallocated
					// otherwise. Slots whose element cannot be entered keep their old integers or
					// start at 0 in a new array.
					int __length = deserializer.EnterContainer();
					if ((((value).drawReward) == (null)) || (((value).drawReward).Length != (__length)))
					{
						(value).drawReward = new int[__length];
					}
					for (int __i = 0; __i < __length; __i++)
					{
						if (deserializer.EnterElement())
						{
							deserializer.Read(out (value).drawReward[__i]);
							deserializer.ExitElement();
						}
					}
					deserializer.ExitContainer();
					deserializer.ExitField();
				}
				if (deserializer.EnterField("isFirstDraw"))
				{
					deserializer.Read(out (value).isFirstDraw);
					deserializer.ExitField();
				}
				deserializer.ExitObject();
			}
		}

		/// <summary>
		/// Writes an empty object, so drawTime, drawReward and isFirstDraw never reach a Cloud
		/// stream.
		/// </summary>
		public static void GeneratedSerializeCloud(this PlayerManager.DailyAwardReward value, Serializer serializer)
		{
			serializer.WriteStartObject();
			serializer.WriteEndObject();
		}

		/// <summary>
		/// Reads nothing, so a Cloud load never changes a DailyAwardReward.
		/// </summary>
		public static void GeneratedDeserializeCloud(this PlayerManager.DailyAwardReward value, Deserializer deserializer)
		{
			if (deserializer.EnterObject())
			{
				deserializer.ExitObject();
			}
		}


		/// <summary>
		/// Writes the plain GameData fields: name, timeLimit, timed, autostart, difficultyModifier,
		/// orientation, graphicsIntensive, canContinue and starsRequirements. Only
		/// starsRequirements is optional, and it is left out when null.
		/// </summary>
		public static void GeneratedSerialize(this IslandsManager.GameData value, Serializer serializer)
		{
			serializer.WriteStartObject();
			serializer.WriteStartField("name");
			serializer.Write((value).name);
			serializer.WriteEndField();
			serializer.WriteStartField("timeLimit");
			serializer.Write((value).timeLimit);
			serializer.WriteEndField();
			serializer.WriteStartField("timed");
			serializer.Write((value).timed);
			serializer.WriteEndField();
			serializer.WriteStartField("autostart");
			serializer.Write((value).autostart);
			serializer.WriteEndField();
			serializer.WriteStartField("difficultyModifier");
			serializer.Write((value).difficultyModifier);
			serializer.WriteEndField();
			serializer.WriteStartField("orientation");
			// Stored as the enum's Int32 number, not its name, so renumbering
			// Minigame.GameOrientation members changes the meaning of data already written.
			serializer.Write((System.Int32)((value).orientation));
			serializer.WriteEndField();
			serializer.WriteStartField("graphicsIntensive");
			serializer.Write((value).graphicsIntensive);
			serializer.WriteEndField();
			serializer.WriteStartField("canContinue");
			serializer.Write((value).canContinue);
			serializer.WriteEndField();
			if (((value).starsRequirements) != (null))
			{
				serializer.WriteStartField("starsRequirements");
				// The length goes before the elements so the reader can reuse an array of the same
				// size.
				serializer.WriteStartContainer(((value).starsRequirements).Length);
				foreach (int __element in (value).starsRequirements)
				{
					serializer.WriteStartElement();
					serializer.Write(__element);
					serializer.WriteEndElement();
				}
				serializer.WriteEndContainer();
				serializer.WriteEndField();
			}
			serializer.WriteEndObject();
		}

		/// <summary>
		/// Reads the plain fields into an existing GameData, skipping any that are absent. No hook
		/// runs in any of the three GameData readers.
		/// </summary>
		public static void GeneratedDeserialize(this IslandsManager.GameData value, Deserializer deserializer)
		{
			if (deserializer.EnterObject())
			{
				if (deserializer.EnterField("name"))
				{
					deserializer.Read(out (value).name);
					deserializer.ExitField();
				}
				if (deserializer.EnterField("timeLimit"))
				{
					deserializer.Read(out (value).timeLimit);
					deserializer.ExitField();
				}
				if (deserializer.EnterField("timed"))
				{
					deserializer.Read(out (value).timed);
					deserializer.ExitField();
				}
				if (deserializer.EnterField("autostart"))
				{
					deserializer.Read(out (value).autostart);
					deserializer.ExitField();
				}
				if (deserializer.EnterField("difficultyModifier"))
				{
					deserializer.Read(out (value).difficultyModifier);
					deserializer.ExitField();
				}
				if (deserializer.EnterField("orientation"))
				{
					// The number is cast back to Minigame.GameOrientation with no range check. A
					// number with no named member still becomes an enum value holding that number.
					System.Int32 __value;
					deserializer.Read(out __value);
					(value).orientation = (Minigame.GameOrientation)(__value);
					deserializer.ExitField();
				}
				if (deserializer.EnterField("graphicsIntensive"))
				{
					deserializer.Read(out (value).graphicsIntensive);
					deserializer.ExitField();
				}
				if (deserializer.EnterField("canContinue"))
				{
					deserializer.Read(out (value).canContinue);
					deserializer.ExitField();
				}
				if (deserializer.EnterField("starsRequirements"))
				{
					int __length = deserializer.EnterContainer();
					// Reused when non-null and the same length, otherwise replaced. For example,
					// an existing array of 3 and a stream of 3 keep the same array object, while a
					// stream of 4 allocates new int[4].
					if ((((value).starsRequirements) == (null)) || (((value).starsRequirements).Length != (__length)))
					{
						(value).starsRequirements = new int[__length];
					}
					for (int __i = 0; __i < __length; __i++)
					{
						if (deserializer.EnterElement())
						{
							deserializer.Read(out (value).starsRequirements[__i]);
							deserializer.ExitElement();
						}
					}
					deserializer.ExitContainer();
					deserializer.ExitField();
				}
				deserializer.ExitObject();
			}
		}

		/// <summary>
		/// Writes the eight Data fields, from timesPlayed to totalPlayedTime. The GameData Cloud
		/// writer writes the same eight fields in the same order, so a change to one list has to be
		/// made in the other for the streams to stay identical.
		/// </summary>
		public static void GeneratedSerializeData(this IslandsManager.GameData value, Serializer serializer)
		{
			serializer.WriteStartObject();
			serializer.WriteStartField("timesPlayed");
			serializer.Write((value).timesPlayed);
			serializer.WriteEndField();
			serializer.WriteStartField("gameExperience");
			serializer.Write((value).gameExperience);
			serializer.WriteEndField();
			serializer.WriteStartField("highScore");
			serializer.Write((value).highScore);
			serializer.WriteEndField();
			serializer.WriteStartField("sentHighScore");
			serializer.Write((value).sentHighScore);
			serializer.WriteEndField();
			serializer.WriteStartField("totalStars");
			serializer.Write((value).totalStars);
			serializer.WriteEndField();
			serializer.WriteStartField("playerDifficultyModifier");
			serializer.Write((value).playerDifficultyModifier);
			serializer.WriteEndField();
			serializer.WriteStartField("rated");
			serializer.Write((value).rated);
			serializer.WriteEndField();
			serializer.WriteStartField("totalPlayedTime");
			serializer.Write((value).totalPlayedTime);
			serializer.WriteEndField();
			serializer.WriteEndObject();
		}

		/// <summary>
		/// Reads the eight Data fields. Each absent field keeps its current value, and none of the
		/// plain fields are touched.
		/// </summary>
		public static void GeneratedDeserializeData(this IslandsManager.GameData value, Deserializer deserializer)
		{
			if (deserializer.EnterObject())
			{
				if (deserializer.EnterField("timesPlayed"))
				{
					deserializer.Read(out (value).timesPlayed);
					deserializer.ExitField();
				}
				if (deserializer.EnterField("gameExperience"))
				{
					deserializer.Read(out (value).gameExperience);
					deserializer.ExitField();
				}
				if (deserializer.EnterField("highScore"))
				{
					deserializer.Read(out (value).highScore);
					deserializer.ExitField();
				}
				if (deserializer.EnterField("sentHighScore"))
				{
					deserializer.Read(out (value).sentHighScore);
					deserializer.ExitField();
				}
				if (deserializer.EnterField("totalStars"))
				{
					deserializer.Read(out (value).totalStars);
					deserializer.ExitField();
				}
				if (deserializer.EnterField("playerDifficultyModifier"))
				{
					deserializer.Read(out (value).playerDifficultyModifier);
					deserializer.ExitField();
				}
				if (deserializer.EnterField("rated"))
				{
					deserializer.Read(out (value).rated);
					deserializer.ExitField();
				}
				if (deserializer.EnterField("totalPlayedTime"))
				{
					deserializer.Read(out (value).totalPlayedTime);
					deserializer.ExitField();
				}
				deserializer.ExitObject();
			}
		}

		/// <summary>
		/// Same eight fields and order as the Data writer for this type.
		/// </summary>
		public static void GeneratedSerializeCloud(this IslandsManager.GameData value, Serializer serializer)
		{
			serializer.WriteStartObject();
			serializer.WriteStartField("timesPlayed");
			serializer.Write((value).timesPlayed);
			serializer.WriteEndField();
			serializer.WriteStartField("gameExperience");
			serializer.Write((value).gameExperience);
			serializer.WriteEndField();
			serializer.WriteStartField("highScore");
			serializer.Write((value).highScore);
			serializer.WriteEndField();
			serializer.WriteStartField("sentHighScore");
			serializer.Write((value).sentHighScore);
			serializer.WriteEndField();
			serializer.WriteStartField("totalStars");
			serializer.Write((value).totalStars);
			serializer.WriteEndField();
			serializer.WriteStartField("playerDifficultyModifier");
			serializer.Write((value).playerDifficultyModifier);
			serializer.WriteEndField();
			serializer.WriteStartField("rated");
			serializer.Write((value).rated);
			serializer.WriteEndField();
			serializer.WriteStartField("totalPlayedTime");
			serializer.Write((value).totalPlayedTime);
			serializer.WriteEndField();
			serializer.WriteEndObject();
		}

		/// <summary>
		/// Reads the same eight fields as the Data reader, so Data and Cloud streams of a GameData
		/// can be read by either method.
		/// </summary>
		public static void GeneratedDeserializeCloud(this IslandsManager.GameData value, Deserializer deserializer)
		{
			if (deserializer.EnterObject())
			{
				if (deserializer.EnterField("timesPlayed"))
				{
					deserializer.Read(out (value).timesPlayed);
					deserializer.ExitField();
				}
				if (deserializer.EnterField("gameExperience"))
				{
					deserializer.Read(out (value).gameExperience);
					deserializer.ExitField();
				}
				if (deserializer.EnterField("highScore"))
				{
					deserializer.Read(out (value).highScore);
					deserializer.ExitField();
				}
				if (deserializer.EnterField("sentHighScore"))
				{
					deserializer.Read(out (value).sentHighScore);
					deserializer.ExitField();
				}
				if (deserializer.EnterField("totalStars"))
				{
					deserializer.Read(out (value).totalStars);
					deserializer.ExitField();
				}
				if (deserializer.EnterField("playerDifficultyModifier"))
				{
					deserializer.Read(out (value).playerDifficultyModifier);
					deserializer.ExitField();
				}
				if (deserializer.EnterField("rated"))
				{
					deserializer.Read(out (value).rated);
					deserializer.ExitField();
				}
				if (deserializer.EnterField("totalPlayedTime"))
				{
					deserializer.Read(out (value).totalPlayedTime);
					deserializer.ExitField();
				}
				deserializer.ExitObject();
			}
		}


		/// <summary>
		/// Writes the GameData plain fields in the same order, then specialDate, freeFrom,
		/// freeUntil and purchaseId, which the GameData plain writer does not write.
		/// </summary>
		public static void GeneratedSerialize(this IslandsManagerTypes.AdditionalGameData value, Serializer serializer)
		{
			serializer.WriteStartObject();
			serializer.WriteStartField("name");
			serializer.Write((value).name);
			serializer.WriteEndField();
			serializer.WriteStartField("timeLimit");
			serializer.Write((value).timeLimit);
			serializer.WriteEndField();
			serializer.WriteStartField("timed");
			serializer.Write((value).timed);
			serializer.WriteEndField();
			serializer.WriteStartField("autostart");
			serializer.Write((value).autostart);
			serializer.WriteEndField();
			serializer.WriteStartField("difficultyModifier");
			serializer.Write((value).difficultyModifier);
			serializer.WriteEndField();
			serializer.WriteStartField("orientation");
			// Enum number, as in the GameData writer. Reordering Minigame.GameOrientation affects
			// both types' stored data.
			serializer.Write((System.Int32)((value).orientation));
			serializer.WriteEndField();
			serializer.WriteStartField("graphicsIntensive");
			serializer.Write((value).graphicsIntensive);
			serializer.WriteEndField();
			serializer.WriteStartField("canContinue");
			serializer.Write((value).canContinue);
			serializer.WriteEndField();
			if (((value).starsRequirements) != (null))
			{
				serializer.WriteStartField("starsRequirements");
				serializer.WriteStartContainer(((value).starsRequirements).Length);
				foreach (int __element in (value).starsRequirements)
				{
					serializer.WriteStartElement();
					serializer.Write(__element);
					serializer.WriteEndElement();
				}
				serializer.WriteEndContainer();
				serializer.WriteEndField();
			}
			// The four trailing fields are always written, whatever their values.
			serializer.WriteStartField("specialDate");
			serializer.Write((value).specialDate);
			serializer.WriteEndField();
			serializer.WriteStartField("freeFrom");
			serializer.Write((value).freeFrom);
			serializer.WriteEndField();
			serializer.WriteStartField("freeUntil");
			serializer.Write((value).freeUntil);
			serializer.WriteEndField();
			serializer.WriteStartField("purchaseId");
			serializer.Write((value).purchaseId);
			serializer.WriteEndField();
			serializer.WriteEndObject();
		}

		/// <summary>
		/// Reads the thirteen plain fields into an existing instance, in the same order the writer
		/// uses. Any field missing from the stream keeps its value.
		/// </summary>
		public static void GeneratedDeserialize(this IslandsManagerTypes.AdditionalGameData value, Deserializer deserializer)
		{
			if (deserializer.EnterObject())
			{
				if (deserializer.EnterField("name"))
				{
					deserializer.Read(out (value).name);
					deserializer.ExitField();
				}
				if (deserializer.EnterField("timeLimit"))
				{
					deserializer.Read(out (value).timeLimit);
					deserializer.ExitField();
				}
				if (deserializer.EnterField("timed"))
				{
					deserializer.Read(out (value).timed);
					deserializer.ExitField();
				}
				if (deserializer.EnterField("autostart"))
				{
					deserializer.Read(out (value).autostart);
					deserializer.ExitField();
				}
				if (deserializer.EnterField("difficultyModifier"))
				{
					deserializer.Read(out (value).difficultyModifier);
					deserializer.ExitField();
				}
				if (deserializer.EnterField("orientation"))
				{
					System.Int32 __value;
					deserializer.Read(out __value);
					(value).orientation = (Minigame.GameOrientation)(__value);
					deserializer.ExitField();
				}
				if (deserializer.EnterField("graphicsIntensive"))
				{
					deserializer.Read(out (value).graphicsIntensive);
					deserializer.ExitField();
				}
				if (deserializer.EnterField("canContinue"))
				{
					deserializer.Read(out (value).canContinue);
					deserializer.ExitField();
				}
				if (deserializer.EnterField("starsRequirements"))
				{
					int __length = deserializer.EnterContainer();
					// Same reuse rule as elsewhere: a new int array only when the current one is
					// null or its length differs from the stream's.
					if ((((value).starsRequirements) == (null)) || (((value).starsRequirements).Length != (__length)))
					{
						(value).starsRequirements = new int[__length];
					}
					for (int __i = 0; __i < __length; __i++)
					{
						if (deserializer.EnterElement())
						{
							deserializer.Read(out (value).starsRequirements[__i]);
							deserializer.ExitElement();
						}
					}
					deserializer.ExitContainer();
					deserializer.ExitField();
				}
				if (deserializer.EnterField("specialDate"))
				{
					deserializer.Read(out (value).specialDate);
					deserializer.ExitField();
				}
				if (deserializer.EnterField("freeFrom"))
				{
					deserializer.Read(out (value).freeFrom);
					deserializer.ExitField();
				}
				if (deserializer.EnterField("freeUntil"))
				{
					deserializer.Read(out (value).freeUntil);
					deserializer.ExitField();
				}
				if (deserializer.EnterField("purchaseId"))
				{
					deserializer.Read(out (value).purchaseId);
					deserializer.ExitField();
				}
				deserializer.ExitObject();
			}
		}

		/// <summary>
		/// OnSerializeData receives the serializer right after the object opens, ahead of the named
		/// fields. The field list is the GameData Data list plus timesFreePlayed.
		/// </summary>
		public static void GeneratedSerializeData(this IslandsManagerTypes.AdditionalGameData value, Serializer serializer)
		{
			serializer.WriteStartObject();
			value.OnSerializeData(serializer);
			serializer.WriteStartField("timesPlayed");
			serializer.Write((value).timesPlayed);
			serializer.WriteEndField();
			serializer.WriteStartField("gameExperience");
			serializer.Write((value).gameExperience);
			serializer.WriteEndField();
			serializer.WriteStartField("highScore");
			serializer.Write((value).highScore);
			serializer.WriteEndField();
			serializer.WriteStartField("sentHighScore");
			serializer.Write((value).sentHighScore);
			serializer.WriteEndField();
			serializer.WriteStartField("totalStars");
			serializer.Write((value).totalStars);
			serializer.WriteEndField();
			serializer.WriteStartField("playerDifficultyModifier");
			serializer.Write((value).playerDifficultyModifier);
			serializer.WriteEndField();
			serializer.WriteStartField("rated");
			serializer.Write((value).rated);
			serializer.WriteEndField();
			serializer.WriteStartField("totalPlayedTime");
			serializer.Write((value).totalPlayedTime);
			serializer.WriteEndField();
			// timesFreePlayed is the last field, and the GameData writers do not write it.
			serializer.WriteStartField("timesFreePlayed");
			serializer.Write((value).timesFreePlayed);
			serializer.WriteEndField();
			serializer.WriteEndObject();
		}

		/// <summary>
		/// OnDeserializeData runs before the named fields, so it cannot see values this call is
		/// about to read, and any named field present in the stream overwrites what it set.
		/// </summary>
		public static void GeneratedDeserializeData(this IslandsManagerTypes.AdditionalGameData value, Deserializer deserializer)
		{
			if (deserializer.EnterObject())
			{
				value.OnDeserializeData(deserializer);
				if (deserializer.EnterField("timesPlayed"))
				{
					deserializer.Read(out (value).timesPlayed);
					deserializer.ExitField();
				}
				if (deserializer.EnterField("gameExperience"))
				{
					deserializer.Read(out (value).gameExperience);
					deserializer.ExitField();
				}
				if (deserializer.EnterField("highScore"))
				{
					deserializer.Read(out (value).highScore);
					deserializer.ExitField();
				}
				if (deserializer.EnterField("sentHighScore"))
				{
					deserializer.Read(out (value).sentHighScore);
					deserializer.ExitField();
				}
				if (deserializer.EnterField("totalStars"))
				{
					deserializer.Read(out (value).totalStars);
					deserializer.ExitField();
				}
				if (deserializer.EnterField("playerDifficultyModifier"))
				{
					deserializer.Read(out (value).playerDifficultyModifier);
					deserializer.ExitField();
				}
				if (deserializer.EnterField("rated"))
				{
					deserializer.Read(out (value).rated);
					deserializer.ExitField();
				}
				if (deserializer.EnterField("totalPlayedTime"))
				{
					deserializer.Read(out (value).totalPlayedTime);
					deserializer.ExitField();
				}
				// Absent in streams written for GameData. Reading such a stream leaves
				// timesFreePlayed at its current value.
				if (deserializer.EnterField("timesFreePlayed"))
				{
					deserializer.Read(out (value).timesFreePlayed);
					deserializer.ExitField();
				}
				deserializer.ExitObject();
			}
		}

		/// <summary>
		/// Writes the same nine fields as the Data writer but without the OnSerializeData hook, so
		/// whatever that hook writes appears only in Data streams.
		/// </summary>
		public static void GeneratedSerializeCloud(this IslandsManagerTypes.AdditionalGameData value, Serializer serializer)
		{
			serializer.WriteStartObject();
			serializer.WriteStartField("timesPlayed");
			serializer.Write((value).timesPlayed);
			serializer.WriteEndField();
			serializer.WriteStartField("gameExperience");
			serializer.Write((value).gameExperience);
			serializer.WriteEndField();
			serializer.WriteStartField("highScore");
			serializer.Write((value).highScore);
			serializer.WriteEndField();
			serializer.WriteStartField("sentHighScore");
			serializer.Write((value).sentHighScore);
			serializer.WriteEndField();
			serializer.WriteStartField("totalStars");
			serializer.Write((value).totalStars);
			serializer.WriteEndField();
			serializer.WriteStartField("playerDifficultyModifier");
			serializer.Write((value).playerDifficultyModifier);
			serializer.WriteEndField();
			serializer.WriteStartField("rated");
			serializer.Write((value).rated);
			serializer.WriteEndField();
			serializer.WriteStartField("totalPlayedTime");
			serializer.Write((value).totalPlayedTime);
			serializer.WriteEndField();
			serializer.WriteStartField("timesFreePlayed");
			serializer.Write((value).timesFreePlayed);
			serializer.WriteEndField();
			serializer.WriteEndObject();
		}

		/// <summary>
		/// Reads the nine counters without calling OnDeserializeData. Any state that hook restores
		/// from a Data stream is not restored from a Cloud stream.
		/// </summary>
		public static void GeneratedDeserializeCloud(this IslandsManagerTypes.AdditionalGameData value, Deserializer deserializer)
		{
			if (deserializer.EnterObject())
			{
				if (deserializer.EnterField("timesPlayed"))
				{
					deserializer.Read(out (value).timesPlayed);
					deserializer.ExitField();
				}
				if (deserializer.EnterField("gameExperience"))
				{
					deserializer.Read(out (value).gameExperience);
					deserializer.ExitField();
				}
				if (deserializer.EnterField("highScore"))
				{
					deserializer.Read(out (value).highScore);
					deserializer.ExitField();
				}
				if (deserializer.EnterField("sentHighScore"))
				{
					deserializer.Read(out (value).sentHighScore);
					deserializer.ExitField();
				}
				if (deserializer.EnterField("totalStars"))
				{
					deserializer.Read(out (value).totalStars);
					deserializer.ExitField();
				}
				if (deserializer.EnterField("playerDifficultyModifier"))
				{
					deserializer.Read(out (value).playerDifficultyModifier);
					deserializer.ExitField();
				}
				if (deserializer.EnterField("rated"))
				{
					deserializer.Read(out (value).rated);
					deserializer.ExitField();
				}
				if (deserializer.EnterField("totalPlayedTime"))
				{
					deserializer.Read(out (value).totalPlayedTime);
					deserializer.ExitField();
				}
				if (deserializer.EnterField("timesFreePlayed"))
				{
					deserializer.Read(out (value).timesFreePlayed);
					deserializer.ExitField();
				}
				deserializer.ExitObject();
			}
		}


		/// <summary>
		/// Writes seven fields. assiociatedHash is left out when null, and the other six are always
		/// written.
		/// </summary>
		public static void Write(this Serializer serializer, AssetBundlesManager.CacheEntry value)
		{
			serializer.WriteStartObject();
			serializer.WriteStartField("fullPath");
			serializer.Write((value).fullPath);
			serializer.WriteEndField();
			serializer.WriteStartField("size");
			serializer.Write((value).size);
			serializer.WriteEndField();
			serializer.WriteStartField("version");
			serializer.Write((value).version);
			serializer.WriteEndField();
			if (((value).assiociatedHash) != (null))
			{
				serializer.WriteStartField("assiociatedHash");
				serializer.Write((value).assiociatedHash);
				serializer.WriteEndField();
			}
			serializer.WriteStartField("required");
			serializer.Write((value).required);
			serializer.WriteEndField();
			serializer.WriteStartField("lastAccess");
			serializer.Write((value).lastAccess);
			serializer.WriteEndField();
			serializer.WriteStartField("compressed");
			serializer.Write((value).compressed);
			serializer.WriteEndField();
			serializer.WriteEndObject();
		}

		/// <summary>
		/// Starts from a new CacheEntry, so fields absent from the stream take the type's initial
		/// values rather than anything from the caller's variable. If EnterObject fails, the caller
		/// still receives that new instance.
		/// </summary>
		public static void Read(this Deserializer deserializer, out AssetBundlesManager.CacheEntry value)
		{
			value = new AssetBundlesManager.CacheEntry();
			if (deserializer.EnterObject())
			{
				if (deserializer.EnterField("fullPath"))
				{
					deserializer.Read(out (value).fullPath);
					deserializer.ExitField();
				}
				if (deserializer.EnterField("size"))
				{
					deserializer.Read(out (value).size);
					deserializer.ExitField();
				}
				if (deserializer.EnterField("version"))
				{
					deserializer.Read(out (value).version);
					deserializer.ExitField();
				}
				// A missing assiociatedHash field leaves the value the new CacheEntry starts with,
				// which is how a null written by the writer comes back.
				if (deserializer.EnterField("assiociatedHash"))
				{
					deserializer.Read(out (value).assiociatedHash);
					deserializer.ExitField();
				}
				if (deserializer.EnterField("required"))
				{
					deserializer.Read(out (value).required);
					deserializer.ExitField();
				}
				if (deserializer.EnterField("lastAccess"))
				{
					deserializer.Read(out (value).lastAccess);
					deserializer.ExitField();
				}
				if (deserializer.EnterField("compressed"))
				{
					deserializer.Read(out (value).compressed);
					deserializer.ExitField();
				}
				deserializer.ExitObject();
			}
		}


		/// <summary>
		/// Writes parameters first when non-null, then messageId, title, description, icon and
		/// action. validFrom, validUntil and dialog are written only when they hold a value.
		/// </summary>
		public static void Write(this Serializer serializer, MessagesManager.Message value)
		{
			serializer.WriteStartObject();
			if (((value).parameters) != (null))
			{
				serializer.WriteStartField("parameters");
				serializer.WriteStartContainer(((value).parameters).Length);
				foreach (string __element in (value).parameters)
				{
					serializer.WriteStartElement();
					serializer.Write(__element);
					serializer.WriteEndElement();
				}
				serializer.WriteEndContainer();
				serializer.WriteEndField();
			}
			serializer.WriteStartField("messageId");
			serializer.Write((value).messageId);
			serializer.WriteEndField();
			serializer.WriteStartField("title");
			serializer.Write((value).title);
			serializer.WriteEndField();
			serializer.WriteStartField("description");
			serializer.Write((value).description);
			serializer.WriteEndField();
			serializer.WriteStartField("icon");
			serializer.Write((value).icon);
			serializer.WriteEndField();
			serializer.WriteStartField("action");
			// action is stored as its Int32 number, and the reader casts it back to
			// ServerSDK.Messages.MessageAction.
			serializer.Write((System.Int32)((value).action));
			serializer.WriteEndField();
			// A nullable DateTime is written as its underlying DateTime only when it has a value.
			// No field is written for null.
			if (((value).validFrom) != (null))
			{
				serializer.WriteStartField("validFrom");
				serializer.Write((value).validFrom.Value);
				serializer.WriteEndField();
			}
			if (((value).validUntil) != (null))
			{
				serializer.WriteStartField("validUntil");
				serializer.Write((value).validUntil.Value);
				serializer.WriteEndField();
			}
			// dialog is left out when null, so an absent field on reading means the new Message
			// keeps its initial dialog.
			if (((value).dialog) != (null))
			{
				serializer.WriteStartField("dialog");
				serializer.Write((value).dialog);
				serializer.WriteEndField();
			}
			serializer.WriteEndObject();
		}

		/// <summary>
		/// Builds a new Message and fills the fields present in the stream. The two nullable dates
		/// are reset explicitly, so a value left out on writing comes back as null.
		/// </summary>
		public static void Read(this Deserializer deserializer, out MessagesManager.Message value)
		{
			value = new MessagesManager.Message();
			if (deserializer.EnterObject())
			{
				if (deserializer.EnterField("parameters"))
				{
					int __length = deserializer.EnterContainer();
					// The new Message's parameters are reused only when they already match the
					// stream's length; otherwise a new string array of that length is created.
					if ((((value).parameters) == (null)) || (((value).parameters).Length != (__length)))
					{
						(value).parameters = new string[__length];
					}
					for (int __i = 0; __i < __length; __i++)
					{
						if (deserializer.EnterElement())
						{
							deserializer.Read(out (value).parameters[__i]);
							deserializer.ExitElement();
						}
					}
					deserializer.ExitContainer();
					deserializer.ExitField();
				}
				if (deserializer.EnterField("messageId"))
				{
					deserializer.Read(out (value).messageId);
					deserializer.ExitField();
				}
				if (deserializer.EnterField("title"))
				{
					deserializer.Read(out (value).title);
					deserializer.ExitField();
				}
				if (deserializer.EnterField("description"))
				{
					deserializer.Read(out (value).description);
					deserializer.ExitField();
				}
				if (deserializer.EnterField("icon"))
				{
					deserializer.Read(out (value).icon);
					deserializer.ExitField();
				}
				if (deserializer.EnterField("action"))
				{
					System.Int32 __value;
					deserializer.Read(out __value);
					(value).action = (ServerSDK.Messages.MessageAction)(__value);
					deserializer.ExitField();
				}
				// When the field is absent, the else branch sets validFrom to null, so a date left
				// out by the writer comes back as null instead of any value set by the Message
				// constructor.
				if (deserializer.EnterField("validFrom"))
				{
					System.DateTime __value;
					deserializer.Read(out __value);
					(value).validFrom = (System.DateTime?)(__value);
					deserializer.ExitField();
				} else
				{
					(value).validFrom = null;
				}
				// Same handling for validUntil: present means the read DateTime, and absent means
				// null.
				if (deserializer.EnterField("validUntil"))
				{
					System.DateTime __value;
					deserializer.Read(out __value);
					(value).validUntil = (System.DateTime?)(__value);
					deserializer.ExitField();
				} else
				{
					(value).validUntil = null;
				}
				if (deserializer.EnterField("dialog"))
				{
					deserializer.Read(out (value).dialog);
					deserializer.ExitField();
				}
				deserializer.ExitObject();
			}
		}


		/// <summary>
		/// Writes messageId, then parameters when non-null, then title, description, image, action
		/// and autoShow. Note that messageId comes before parameters here, while the Message writer
		/// puts parameters first.
		/// </summary>
		public static void Write(this Serializer serializer, MessagesManager.MessageDialog value)
		{
			serializer.WriteStartObject();
			serializer.WriteStartField("messageId");
			serializer.Write((value).messageId);
			serializer.WriteEndField();
			if (((value).parameters) != (null))
			{
				serializer.WriteStartField("parameters");
				serializer.WriteStartContainer(((value).parameters).Length);
				foreach (string __element in (value).parameters)
				{
					serializer.WriteStartElement();
					serializer.Write(__element);
					serializer.WriteEndElement();
				}
				serializer.WriteEndContainer();
				serializer.WriteEndField();
			}
			serializer.WriteStartField("title");
			serializer.Write((value).title);
			serializer.WriteEndField();
			serializer.WriteStartField("description");
			serializer.Write((value).description);
			serializer.WriteEndField();
			serializer.WriteStartField("image");
			serializer.Write((value).image);
			serializer.WriteEndField();
			serializer.WriteStartField("action");
			// Stored as an Int32 and read back as ServerSDK.Messages.MessageDialog.DialogAction
			// without any range check.
			serializer.Write((System.Int32)((value).action));
			serializer.WriteEndField();
			serializer.WriteStartField("autoShow");
			serializer.Write((value).autoShow);
			serializer.WriteEndField();
			serializer.WriteEndObject();
		}

		/// <summary>
		/// Reads a new MessageDialog field by field. Any field missing from the stream stays as the
		/// constructor left it.
		/// </summary>
		public static void Read(this Deserializer deserializer, out MessagesManager.MessageDialog value)
		{
			value = new MessagesManager.MessageDialog();
			if (deserializer.EnterObject())
			{
				if (deserializer.EnterField("messageId"))
				{
					deserializer.Read(out (value).messageId);
					deserializer.ExitField();
				}
				if (deserializer.EnterField("parameters"))
				{
					int __length = deserializer.EnterContainer();
					if ((((value).parameters) == (null)) || (((value).parameters).Length != (__length)))
					{
						(value).parameters = new string[__length];
					}
					for (int __i = 0; __i < __length; __i++)
					{
						if (deserializer.EnterElement())
						{
							deserializer.Read(out (value).parameters[__i]);
							deserializer.ExitElement();
						}
					}
					deserializer.ExitContainer();
					deserializer.ExitField();
				}
				if (deserializer.EnterField("title"))
				{
					deserializer.Read(out (value).title);
					deserializer.ExitField();
				}
				if (deserializer.EnterField("description"))
				{
					deserializer.Read(out (value).description);
					deserializer.ExitField();
				}
				if (deserializer.EnterField("image"))
				{
					deserializer.Read(out (value).image);
					deserializer.ExitField();
				}
				if (deserializer.EnterField("action"))
				{
					System.Int32 __value;
					deserializer.Read(out __value);
					(value).action = (ServerSDK.Messages.MessageDialog.DialogAction)(__value);
					deserializer.ExitField();
				}
				if (deserializer.EnterField("autoShow"))
				{
					deserializer.Read(out (value).autoShow);
					deserializer.ExitField();
				}
				deserializer.ExitObject();
			}
		}


		/// <summary>
		/// Writes lastEntry and lastSynchronization, then the configurations map from string keys
		/// to byte arrays, which is left out when null.
		/// </summary>
		public static void Write(this Serializer serializer, ServerManager.RemoteConfigurations value)
		{
			serializer.WriteStartObject();
			serializer.WriteStartField("lastEntry");
			serializer.Write((value).lastEntry);
			serializer.WriteEndField();
			serializer.WriteStartField("lastSynchronization");
			serializer.Write((value).lastSynchronization);
			serializer.WriteEndField();
			if (((value).configurations) != (null))
			{
				serializer.WriteStartField("configurations");
				serializer.WriteStartDictionary(((value).configurations).Count);
				foreach (System.Collections.Generic.KeyValuePair<string, byte[]> __pair in (value).configurations)
				{
					string key = (string)__pair.Key;
					byte[] item = (byte[])__pair.Value;
					serializer.WriteStartDictionaryEntry();
					serializer.WriteStartDictionaryKey();
					serializer.Write(key);
					serializer.WriteEndDictionaryKey();
					serializer.WriteStartDictionaryValue();
					// Each byte array is passed to serializer.Write as a whole value inside the
					// value markers, not as a container of elements.
					serializer.Write(item);
					serializer.WriteEndDictionaryValue();
					serializer.WriteEndDictionaryEntry();
				}
				serializer.WriteEndDictionary();
				serializer.WriteEndField();
			}
			serializer.WriteEndObject();
		}

		/// <summary>
		/// Builds a new RemoteConfigurations. A plain Dictionary for configurations is created only
		/// when the new instance does not already hold one.
		/// </summary>
		public static void Read(this Deserializer deserializer, out ServerManager.RemoteConfigurations value)
		{
			value = new ServerManager.RemoteConfigurations();
			if (deserializer.EnterObject())
			{
				if (deserializer.EnterField("lastEntry"))
				{
					deserializer.Read(out (value).lastEntry);
					deserializer.ExitField();
				}
				if (deserializer.EnterField("lastSynchronization"))
				{
					deserializer.Read(out (value).lastSynchronization);
					deserializer.ExitField();
				}
				if (deserializer.EnterField("configurations"))
				{
					int count = deserializer.EnterDictionary();
					if (((value).configurations) == (null))
					{
						(value).configurations = new System.Collections.Generic.Dictionary<string, byte[]>();
					}
					for (int __i = 0; __i < count; __i++)
					{
						if (deserializer.EnterDictionaryEntry())
						{
							if (deserializer.EnterDictionaryKey())
							{
								string key;
								deserializer.Read(out key);
								deserializer.ExitDictionaryKey();
								if (deserializer.EnterDictionaryValue())
								{
									// The value read on the next line is what gets stored. When a
									// key appears twice in the stream, the later bytes replace the
									// earlier ones.
									byte[] item;
									(value).configurations.TryGetValue(key, out item);
									deserializer.Read(out item);
									deserializer.ExitDictionaryValue();
									(value).configurations[key] = item;
								}
							}
							deserializer.ExitDictionaryEntry();
						}
					}
					deserializer.ExitDictionary();
					deserializer.ExitField();
				}
				deserializer.ExitObject();
			}
		}


		/// <summary>
		/// Writes the data map of SystemProduct values, when non-null, and then lastModification.
		/// Each product goes through the Write(SystemProduct) overload in this class.
		/// </summary>
		public static void Write(this Serializer serializer, CacheDictionary<string, ShopManager.SystemProduct> value)
		{
			serializer.WriteStartObject();
			if (((value).data) != (null))
			{
				serializer.WriteStartField("data");
				serializer.WriteStartDictionary(((value).data).Count);
				foreach (System.Collections.Generic.KeyValuePair<string, ShopManager.SystemProduct> __pair in (value).data)
				{
					string key = (string)__pair.Key;
					ShopManager.SystemProduct item = (ShopManager.SystemProduct)__pair.Value;
					serializer.WriteStartDictionaryEntry();
					serializer.WriteStartDictionaryKey();
					serializer.Write(key);
					serializer.WriteEndDictionaryKey();
					serializer.WriteStartDictionaryValue();
					serializer.Write(item);
					serializer.WriteEndDictionaryValue();
					serializer.WriteEndDictionaryEntry();
				}
				serializer.WriteEndDictionary();
				serializer.WriteEndField();
			}
			serializer.WriteStartField("lastModification");
			serializer.Write((value).lastModification);
			serializer.WriteEndField();
			serializer.WriteEndObject();
		}

		/// <summary>
		/// Builds a new cache, fills data entry by entry and reads lastModification. The map is
		/// created as a plain Dictionary when the new cache lacks one.
		/// </summary>
		public static void Read(this Deserializer deserializer, out CacheDictionary<string, ShopManager.SystemProduct> value)
		{
			value = new CacheDictionary<string, ShopManager.SystemProduct>();
			if (deserializer.EnterObject())
			{
				if (deserializer.EnterField("data"))
				{
					int count = deserializer.EnterDictionary();
					if (((value).data) == (null))
					{
						(value).data = new System.Collections.Generic.Dictionary<string, ShopManager.SystemProduct>();
					}
					for (int __i = 0; __i < count; __i++)
					{
						if (deserializer.EnterDictionaryEntry())
						{
							if (deserializer.EnterDictionaryKey())
							{
								string key;
								deserializer.Read(out key);
								deserializer.ExitDictionaryKey();
								if (deserializer.EnterDictionaryValue())
								{
									// Each value is read as a new SystemProduct and stored under
									// its key. A repeated key keeps the last one read.
									ShopManager.SystemProduct item;
									(value).data.TryGetValue(key, out item);
									deserializer.Read(out item);
									deserializer.ExitDictionaryValue();
									(value).data[key] = item;
								}
							}
							deserializer.ExitDictionaryEntry();
						}
					}
					deserializer.ExitDictionary();
					deserializer.ExitField();
				}
				if (deserializer.EnterField("lastModification"))
				{
					deserializer.Read(out (value).lastModification);
					deserializer.ExitField();
				}
				deserializer.ExitObject();
			}
		}


		/// <summary>
		/// Same layout as the SystemProduct cache writer, but values are GameProducts written
		/// through Write(GameProduct).
		/// </summary>
		public static void Write(this Serializer serializer, CacheDictionary<string, ShopManager.GameProduct> value)
		{
			serializer.WriteStartObject();
			if (((value).data) != (null))
			{
				serializer.WriteStartField("data");
				serializer.WriteStartDictionary(((value).data).Count);
				foreach (System.Collections.Generic.KeyValuePair<string, ShopManager.GameProduct> __pair in (value).data)
				{
					string key = (string)__pair.Key;
					ShopManager.GameProduct item = (ShopManager.GameProduct)__pair.Value;
					serializer.WriteStartDictionaryEntry();
					serializer.WriteStartDictionaryKey();
					serializer.Write(key);
					serializer.WriteEndDictionaryKey();
					serializer.WriteStartDictionaryValue();
					serializer.Write(item);
					serializer.WriteEndDictionaryValue();
					serializer.WriteEndDictionaryEntry();
				}
				serializer.WriteEndDictionary();
				serializer.WriteEndField();
			}
			serializer.WriteStartField("lastModification");
			serializer.Write((value).lastModification);
			serializer.WriteEndField();
			serializer.WriteEndObject();
		}

		/// <summary>
		/// Reads a new GameProduct cache with the same entry handling as the SystemProduct version.
		/// </summary>
		public static void Read(this Deserializer deserializer, out CacheDictionary<string, ShopManager.GameProduct> value)
		{
			value = new CacheDictionary<string, ShopManager.GameProduct>();
			if (deserializer.EnterObject())
			{
				if (deserializer.EnterField("data"))
				{
					int count = deserializer.EnterDictionary();
					if (((value).data) == (null))
					{
						(value).data = new System.Collections.Generic.Dictionary<string, ShopManager.GameProduct>();
					}
					for (int __i = 0; __i < count; __i++)
					{
						if (deserializer.EnterDictionaryEntry())
						{
							if (deserializer.EnterDictionaryKey())
							{
								string key;
								deserializer.Read(out key);
								deserializer.ExitDictionaryKey();
								if (deserializer.EnterDictionaryValue())
								{
									// Each GameProduct is read into a new object and stored under
									// its key. A repeated key keeps the last one read.
									ShopManager.GameProduct item;
									(value).data.TryGetValue(key, out item);
									deserializer.Read(out item);
									deserializer.ExitDictionaryValue();
									(value).data[key] = item;
								}
							}
							deserializer.ExitDictionaryEntry();
						}
					}
					deserializer.ExitDictionary();
					deserializer.ExitField();
				}
				if (deserializer.EnterField("lastModification"))
				{
					deserializer.Read(out (value).lastModification);
					deserializer.ExitField();
				}
				deserializer.ExitObject();
			}
		}


		/// <summary>
		/// Writes kingSince, lastKingValidation, lastRewardCollected and isKing, with no optional
		/// fields.
		/// </summary>
		public static void Write(this Serializer serializer, SocialManager.KingStats value)
		{
			serializer.WriteStartObject();
			serializer.WriteStartField("kingSince");
			serializer.Write((value).kingSince);
			serializer.WriteEndField();
			serializer.WriteStartField("lastKingValidation");
			serializer.Write((value).lastKingValidation);
			serializer.WriteEndField();
			serializer.WriteStartField("lastRewardCollected");
			serializer.Write((value).lastRewardCollected);
			serializer.WriteEndField();
			serializer.WriteStartField("isKing");
			serializer.Write((value).isKing);
			serializer.WriteEndField();
			serializer.WriteEndObject();
		}

		/// <summary>
		/// Reads into a new KingStats. Any field absent from the stream keeps the value the
		/// constructor set.
		/// </summary>
		public static void Read(this Deserializer deserializer, out SocialManager.KingStats value)
		{
			value = new SocialManager.KingStats();
			if (deserializer.EnterObject())
			{
				if (deserializer.EnterField("kingSince"))
				{
					deserializer.Read(out (value).kingSince);
					deserializer.ExitField();
				}
				if (deserializer.EnterField("lastKingValidation"))
				{
					deserializer.Read(out (value).lastKingValidation);
					deserializer.ExitField();
				}
				if (deserializer.EnterField("lastRewardCollected"))
				{
					deserializer.Read(out (value).lastRewardCollected);
					deserializer.ExitField();
				}
				if (deserializer.EnterField("isKing"))
				{
					deserializer.Read(out (value).isKing);
					deserializer.ExitField();
				}
				deserializer.ExitObject();
			}
		}


		/// <summary>
		/// Writes id, name, island, avatarUrl and gender. gender is stored as its Int32 number.
		/// </summary>
		public static void Write(this Serializer serializer, SocialUser value)
		{
			serializer.WriteStartObject();
			serializer.WriteStartField("id");
			serializer.Write((value).id);
			serializer.WriteEndField();
			serializer.WriteStartField("name");
			serializer.Write((value).name);
			serializer.WriteEndField();
			serializer.WriteStartField("island");
			serializer.Write((value).island);
			serializer.WriteEndField();
			serializer.WriteStartField("avatarUrl");
			serializer.Write((value).avatarUrl);
			serializer.WriteEndField();
			serializer.WriteStartField("gender");
			serializer.Write((System.Int32)((value).gender));
			serializer.WriteEndField();
			serializer.WriteEndObject();
		}

		/// <summary>
		/// Reads a new SocialUser. gender is cast from Int32 back to SocialManager.Gender without
		/// any range check.
		/// </summary>
		public static void Read(this Deserializer deserializer, out SocialUser value)
		{
			value = new SocialUser();
			if (deserializer.EnterObject())
			{
				if (deserializer.EnterField("id"))
				{
					deserializer.Read(out (value).id);
					deserializer.ExitField();
				}
				if (deserializer.EnterField("name"))
				{
					deserializer.Read(out (value).name);
					deserializer.ExitField();
				}
				if (deserializer.EnterField("island"))
				{
					deserializer.Read(out (value).island);
					deserializer.ExitField();
				}
				if (deserializer.EnterField("avatarUrl"))
				{
					deserializer.Read(out (value).avatarUrl);
					deserializer.ExitField();
				}
				if (deserializer.EnterField("gender"))
				{
					System.Int32 __value;
					deserializer.Read(out __value);
					(value).gender = (SocialManager.Gender)(__value);
					deserializer.ExitField();
				}
				deserializer.ExitObject();
			}
		}


		/// <summary>
		/// Writes the scores list, when non-null, with its Count as the container length, then
		/// lastSynchronization. Each Score goes through the Write(Score) overload in this class.
		/// </summary>
		public static void Write(this Serializer serializer, SocialManager.GameScores value)
		{
			serializer.WriteStartObject();
			if (((value).scores) != (null))
			{
				serializer.WriteStartField("scores");
				serializer.WriteStartContainer(((value).scores).Count);
				foreach (SocialManager.Score __element in (value).scores)
				{
					serializer.WriteStartElement();
					serializer.Write(__element);
					serializer.WriteEndElement();
				}
				serializer.WriteEndContainer();
				serializer.WriteEndField();
			}
			serializer.WriteStartField("lastSynchronization");
			serializer.Write((value).lastSynchronization);
			serializer.WriteEndField();
			serializer.WriteEndObject();
		}

		/// <summary>
		/// Reads into a new GameScores. Unlike the arrays and maps above, the scores list is
		/// cleared and refilled rather than merged, so no entry from before the read survives.
		/// </summary>
		public static void Read(this Deserializer deserializer, out SocialManager.GameScores value)
		{
			value = new SocialManager.GameScores();
			if (deserializer.EnterObject())
			{
				if (deserializer.EnterField("scores"))
				{
					int __length = deserializer.EnterContainer();
					// A new list gets its capacity from the stream's length. The Clear branch
					// matters only when a new GameScores already holds a list.
					if (((value).scores) == (null))
					{
						(value).scores = new System.Collections.Generic.List<SocialManager.Score>(__length);
					} else
					{
						(value).scores.Clear();
					}
					// Elements that fail EnterElement are skipped instead of leaving a gap, so the
					// list can end up shorter than the length. For example, a length of 5 with two
					// failures gives 3 scores.
					for (int __i = 0; __i < __length; __i++)
					{
						if (deserializer.EnterElement())
						{
							// The temporary starts at the type's default and is then replaced by
							// the Score reader, which builds a new Score before appending it.
							SocialManager.Score tmp = default(SocialManager.Score);
							deserializer.Read(out tmp);
							(value).scores.Add(tmp);
							deserializer.ExitElement();
						}
					}
					deserializer.ExitContainer();
					deserializer.ExitField();
				}
				if (deserializer.EnterField("lastSynchronization"))
				{
					deserializer.Read(out (value).lastSynchronization);
					deserializer.ExitField();
				}
				deserializer.ExitObject();
			}
		}


		/// <summary>
		/// Writes id, from, fromId, toId, item and type, with type stored as its Int32 number.
		/// </summary>
		public static void Write(this Serializer serializer, SocialNotification value)
		{
			serializer.WriteStartObject();
			serializer.WriteStartField("id");
			serializer.Write((value).id);
			serializer.WriteEndField();
			serializer.WriteStartField("from");
			serializer.Write((value).from);
			serializer.WriteEndField();
			serializer.WriteStartField("fromId");
			serializer.Write((value).fromId);
			serializer.WriteEndField();
			serializer.WriteStartField("toId");
			serializer.Write((value).toId);
			serializer.WriteEndField();
			serializer.WriteStartField("item");
			serializer.Write((value).item);
			serializer.WriteEndField();
			serializer.WriteStartField("type");
			serializer.Write((System.Int32)((value).type));
			serializer.WriteEndField();
			serializer.WriteEndObject();
		}

		/// <summary>
		/// Reads a new SocialNotification. type is cast back to SocialNotification.Type from the
		/// stored number.
		/// </summary>
		public static void Read(this Deserializer deserializer, out SocialNotification value)
		{
			value = new SocialNotification();
			if (deserializer.EnterObject())
			{
				if (deserializer.EnterField("id"))
				{
					deserializer.Read(out (value).id);
					deserializer.ExitField();
				}
				if (deserializer.EnterField("from"))
				{
					deserializer.Read(out (value).from);
					deserializer.ExitField();
				}
				if (deserializer.EnterField("fromId"))
				{
					deserializer.Read(out (value).fromId);
					deserializer.ExitField();
				}
				if (deserializer.EnterField("toId"))
				{
					deserializer.Read(out (value).toId);
					deserializer.ExitField();
				}
				if (deserializer.EnterField("item"))
				{
					deserializer.Read(out (value).item);
					deserializer.ExitField();
				}
				if (deserializer.EnterField("type"))
				{
					System.Int32 __value;
					deserializer.Read(out __value);
					(value).type = (SocialNotification.Type)(__value);
					deserializer.ExitField();
				}
				deserializer.ExitObject();
			}
		}


		/// <summary>
		/// Writes totalPlayers first, then the scores list when non-null, then lastSynchronization.
		/// This is the GameScores layout with one extra leading field.
		/// </summary>
		public static void Write(this Serializer serializer, SocialManager.KingScores value)
		{
			serializer.WriteStartObject();
			serializer.WriteStartField("totalPlayers");
			serializer.Write((value).totalPlayers);
			serializer.WriteEndField();
			if (((value).scores) != (null))
			{
				serializer.WriteStartField("scores");
				serializer.WriteStartContainer(((value).scores).Count);
				foreach (SocialManager.Score __element in (value).scores)
				{
					serializer.WriteStartElement();
					serializer.Write(__element);
					serializer.WriteEndElement();
				}
				serializer.WriteEndContainer();
				serializer.WriteEndField();
			}
			serializer.WriteStartField("lastSynchronization");
			serializer.Write((value).lastSynchronization);
			serializer.WriteEndField();
			serializer.WriteEndObject();
		}

		/// <summary>
		/// Reads totalPlayers and then rebuilds scores the same way GameScores does, by clearing
		/// and appending, so skipped elements shorten the list.
		/// </summary>
		public static void Read(this Deserializer deserializer, out SocialManager.KingScores value)
		{
			value = new SocialManager.KingScores();
			if (deserializer.EnterObject())
			{
				if (deserializer.EnterField("totalPlayers"))
				{
					deserializer.Read(out (value).totalPlayers);
					deserializer.ExitField();
				}
				if (deserializer.EnterField("scores"))
				{
					int __length = deserializer.EnterContainer();
					// As in the GameScores reader, a list that already exists is cleared;
					// otherwise a list is created with the stream's length as its capacity.
					if (((value).scores) == (null))
					{
						(value).scores = new System.Collections.Generic.List<SocialManager.Score>(__length);
					} else
					{
						(value).scores.Clear();
					}
					for (int __i = 0; __i < __length; __i++)
					{
						if (deserializer.EnterElement())
						{
							SocialManager.Score tmp = default(SocialManager.Score);
							deserializer.Read(out tmp);
							(value).scores.Add(tmp);
							deserializer.ExitElement();
						}
					}
					deserializer.ExitContainer();
					deserializer.ExitField();
				}
				if (deserializer.EnterField("lastSynchronization"))
				{
					deserializer.Read(out (value).lastSynchronization);
					deserializer.ExitField();
				}
				deserializer.ExitObject();
			}
		}


		/// <summary>
		/// Writes a queue entry as a small object with island and game, both always present.
		/// </summary>
		public static void Write(this Serializer serializer, GameOfTheDayData.GamePair value)
		{
			serializer.WriteStartObject();
			serializer.WriteStartField("island");
			serializer.Write((value).island);
			serializer.WriteEndField();
			serializer.WriteStartField("game");
			serializer.Write((value).game);
			serializer.WriteEndField();
			serializer.WriteEndObject();
		}

		/// <summary>
		/// Always returns a new GamePair. Array slots filled through this reader are replaced
		/// wholesale.
		/// </summary>
		public static void Read(this Deserializer deserializer, out GameOfTheDayData.GamePair value)
		{
			value = new GameOfTheDayData.GamePair();
			if (deserializer.EnterObject())
			{
				if (deserializer.EnterField("island"))
				{
					deserializer.Read(out (value).island);
					deserializer.ExitField();
				}
				if (deserializer.EnterField("game"))
				{
					deserializer.Read(out (value).game);
					deserializer.ExitField();
				}
				deserializer.ExitObject();
			}
		}


		/// <summary>
		/// Writes four store fields, storePrice, currencyCode, storePriceValue and sku, then the
		/// same fields as the GameProduct writer in the same order, ending with shadows. The two
		/// dates are written only when set.
		/// </summary>
		public static void Write(this Serializer serializer, ShopManager.SystemProduct value)
		{
			serializer.WriteStartObject();
			serializer.WriteStartField("storePrice");
			serializer.Write((value).storePrice);
			serializer.WriteEndField();
			serializer.WriteStartField("currencyCode");
			serializer.Write((value).currencyCode);
			serializer.WriteEndField();
			serializer.WriteStartField("storePriceValue");
			serializer.Write((value).storePriceValue);
			serializer.WriteEndField();
			serializer.WriteStartField("sku");
			serializer.Write((value).sku);
			serializer.WriteEndField();
			serializer.WriteStartField("price");
			serializer.Write((value).price);
			serializer.WriteEndField();
			serializer.WriteStartField("id");
			serializer.Write((value).id);
			serializer.WriteEndField();
			serializer.WriteStartField("quantity");
			serializer.Write((value).quantity);
			serializer.WriteEndField();
			serializer.WriteStartField("item");
			serializer.Write((value).item);
			serializer.WriteEndField();
			serializer.WriteStartField("icon");
			serializer.Write((value).icon);
			serializer.WriteEndField();
			serializer.WriteStartField("consumable");
			serializer.Write((value).consumable);
			serializer.WriteEndField();
			// Written only when the date has a value. The reader turns an absent field back into
			// null.
			if (((value).validFrom) != (null))
			{
				serializer.WriteStartField("validFrom");
				serializer.Write((value).validFrom.Value);
				serializer.WriteEndField();
			}
			if (((value).validUntil) != (null))
			{
				serializer.WriteStartField("validUntil");
				serializer.Write((value).validUntil.Value);
				serializer.WriteEndField();
			}
			serializer.WriteStartField("shadows");
			serializer.Write((value).shadows);
			serializer.WriteEndField();
			serializer.WriteEndObject();
		}

		/// <summary>
		/// Reads a new SystemProduct. validFrom and validUntil are set to null when absent, and
		/// every other missing field keeps its constructor value.
		/// </summary>
		public static void Read(this Deserializer deserializer, out ShopManager.SystemProduct value)
		{
			value = new ShopManager.SystemProduct();
			if (deserializer.EnterObject())
			{
				if (deserializer.EnterField("storePrice"))
				{
					deserializer.Read(out (value).storePrice);
					deserializer.ExitField();
				}
				if (deserializer.EnterField("currencyCode"))
				{
					deserializer.Read(out (value).currencyCode);
					deserializer.ExitField();
				}
				if (deserializer.EnterField("storePriceValue"))
				{
					deserializer.Read(out (value).storePriceValue);
					deserializer.ExitField();
				}
				if (deserializer.EnterField("sku"))
				{
					deserializer.Read(out (value).sku);
					deserializer.ExitField();
				}
				if (deserializer.EnterField("price"))
				{
					deserializer.Read(out (value).price);
					deserializer.ExitField();
				}
				if (deserializer.EnterField("id"))
				{
					deserializer.Read(out (value).id);
					deserializer.ExitField();
				}
				if (deserializer.EnterField("quantity"))
				{
					deserializer.Read(out (value).quantity);
					deserializer.ExitField();
				}
				if (deserializer.EnterField("item"))
				{
					deserializer.Read(out (value).item);
					deserializer.ExitField();
				}
				if (deserializer.EnterField("icon"))
				{
					deserializer.Read(out (value).icon);
					deserializer.ExitField();
				}
				if (deserializer.EnterField("consumable"))
				{
					deserializer.Read(out (value).consumable);
					deserializer.ExitField();
				}
				// The else branch makes a missing validFrom come back as null rather than as the
				// constructor's value.
				if (deserializer.EnterField("validFrom"))
				{
					System.DateTime __value;
					deserializer.Read(out __value);
					(value).validFrom = (System.DateTime?)(__value);
					deserializer.ExitField();
				} else
				{
					(value).validFrom = null;
				}
				if (deserializer.EnterField("validUntil"))
				{
					System.DateTime __value;
					deserializer.Read(out __value);
					(value).validUntil = (System.DateTime?)(__value);
					deserializer.ExitField();
				} else
				{
					(value).validUntil = null;
				}
				if (deserializer.EnterField("shadows"))
				{
					deserializer.Read(out (value).shadows);
					deserializer.ExitField();
				}
				deserializer.ExitObject();
			}
		}


		/// <summary>
		/// Writes price, id, quantity, item, icon and consumable, then the optional dates, then
		/// shadows. This matches the tail of the SystemProduct writer.
		/// </summary>
		public static void Write(this Serializer serializer, ShopManager.GameProduct value)
		{
			serializer.WriteStartObject();
			serializer.WriteStartField("price");
			serializer.Write((value).price);
			serializer.WriteEndField();
			serializer.WriteStartField("id");
			serializer.Write((value).id);
			serializer.WriteEndField();
			serializer.WriteStartField("quantity");
			serializer.Write((value).quantity);
			serializer.WriteEndField();
			serializer.WriteStartField("item");
			serializer.Write((value).item);
			serializer.WriteEndField();
			serializer.WriteStartField("icon");
			serializer.Write((value).icon);
			serializer.WriteEndField();
			serializer.WriteStartField("consumable");
			serializer.Write((value).consumable);
			serializer.WriteEndField();
			if (((value).validFrom) != (null))
			{
				serializer.WriteStartField("validFrom");
				serializer.Write((value).validFrom.Value);
				serializer.WriteEndField();
			}
			if (((value).validUntil) != (null))
			{
				serializer.WriteStartField("validUntil");
				serializer.Write((value).validUntil.Value);
				serializer.WriteEndField();
			}
			serializer.WriteStartField("shadows");
			serializer.Write((value).shadows);
			serializer.WriteEndField();
			serializer.WriteEndObject();
		}

		/// <summary>
		/// Reads a new GameProduct with the same null-on-absent handling for the two dates as the
		/// SystemProduct reader.
		/// </summary>
		public static void Read(this Deserializer deserializer, out ShopManager.GameProduct value)
		{
			value = new ShopManager.GameProduct();
			if (deserializer.EnterObject())
			{
				if (deserializer.EnterField("price"))
				{
					deserializer.Read(out (value).price);
					deserializer.ExitField();
				}
				if (deserializer.EnterField("id"))
				{
					deserializer.Read(out (value).id);
					deserializer.ExitField();
				}
				if (deserializer.EnterField("quantity"))
				{
					deserializer.Read(out (value).quantity);
					deserializer.ExitField();
				}
				if (deserializer.EnterField("item"))
				{
					deserializer.Read(out (value).item);
					deserializer.ExitField();
				}
				if (deserializer.EnterField("icon"))
				{
					deserializer.Read(out (value).icon);
					deserializer.ExitField();
				}
				if (deserializer.EnterField("consumable"))
				{
					deserializer.Read(out (value).consumable);
					deserializer.ExitField();
				}
				// A present validFrom is read as a DateTime and wrapped in a nullable; an absent
				// one sets the field to null.
				if (deserializer.EnterField("validFrom"))
				{
					System.DateTime __value;
					deserializer.Read(out __value);
					(value).validFrom = (System.DateTime?)(__value);
					deserializer.ExitField();
				} else
				{
					(value).validFrom = null;
				}
				if (deserializer.EnterField("validUntil"))
				{
					System.DateTime __value;
					deserializer.Read(out __value);
					(value).validUntil = (System.DateTime?)(__value);
					deserializer.ExitField();
				} else
				{
					(value).validUntil = null;
				}
				if (deserializer.EnterField("shadows"))
				{
					deserializer.Read(out (value).shadows);
					deserializer.ExitField();
				}
				deserializer.ExitObject();
			}
		}


		/// <summary>
		/// Writes userId, score and rank. It is used for each element of the GameScores and
		/// KingScores lists.
		/// </summary>
		public static void Write(this Serializer serializer, SocialManager.Score value)
		{
			serializer.WriteStartObject();
			serializer.WriteStartField("userId");
			serializer.Write((value).userId);
			serializer.WriteEndField();
			serializer.WriteStartField("score");
			serializer.Write((value).score);
			serializer.WriteEndField();
			serializer.WriteStartField("rank");
			serializer.Write((value).rank);
			serializer.WriteEndField();
			serializer.WriteEndObject();
		}

		/// <summary>
		/// Reads a new Score. Fields missing from the stream keep the values the new Score starts
		/// with.
		/// </summary>
		public static void Read(this Deserializer deserializer, out SocialManager.Score value)
		{
			value = new SocialManager.Score();
			if (deserializer.EnterObject())
			{
				if (deserializer.EnterField("userId"))
				{
					deserializer.Read(out (value).userId);
					deserializer.ExitField();
				}
				if (deserializer.EnterField("score"))
				{
					deserializer.Read(out (value).score);
					deserializer.ExitField();
				}
				if (deserializer.EnterField("rank"))
				{
					deserializer.Read(out (value).rank);
					deserializer.ExitField();
				}
				deserializer.ExitObject();
			}
		}

	}

}
