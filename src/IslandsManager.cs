/*
 * Singleton manager that owns the island chain, its games and the game-of-the-day state, and saves
 * them through three channels. Deserialize loads design values and island layout, then
 * OnAfterDeserialize picks firstIsland and drops parentless islands. SerializeData and
 * DeserializeData handle the version-3 player save, and the Cloud pair handles only islands,
 * additionalIsland and gameOfTheDay. Queries such as UnlockedIslands and GetCurrentIsland walk the
 * chain from firstIsland through GetNextIsland, so firstIsland must be set before they run. The
 * nested GameData turns a game's score into stars, experience and rank progress, using the
 * manager's experiencePerStar, ranksExperienceValues and maxFreeGamePlays through Instance.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;
using Managers;

/// <summary>
/// The version 3 here matches the literal that SerializeData writes into _version and that
/// DeserializeData requires. If the written value and the checked value differ, every player save
/// is rejected.
/// </summary>
[ManagerSaveVersion(3)]
[NotifyBranchChanged]
[CloudManager]
public class IslandsManager : CloudManager
{
	#region fields
    /// <summary>
    /// Entries are looked up by island name. OnAfterDeserialize removes entries by data.name, so
    /// each key is expected to equal its island's name. All three deserialize paths merge into this
    /// map: an entry already present for a key is filled in place, and keys missing from the stream
    /// keep their entries.
    /// </summary>
    [ManagerSerializableField("FilterIslandsBeforeSave"), CloudField, ManagerLoadableField("FilterIslandsBeforeSave")]
    public SortedDictionary<string,IslandsManagerTypes.IslandData> islands = new SortedDictionary<string,IslandsManagerTypes.IslandData>();

    /// <summary>
    /// May be null, and every use below checks for that. It is not part of the islands map or the
    /// GetNextIsland chain. Callers reach it with the island name "additional" in GetGameData and
    /// SetCurrentGameObject, or through the fallback in TryGetGameData.
    /// </summary>
    [ManagerSerializableField("FilterAdditionalIslandBeforeSave"), CloudField]
    [ManagerLoadableField("FilterAdditionalIslandBeforeSave")]
    public IslandsManagerTypes.AdditionalIslandData additionalIsland;

    /// <summary>
    /// Game when built in scenes
    /// </summary>
    public GameData currentGame = null;
    /// <summary>
    /// Instance of game object
    /// </summary>
    public Minigame currentGameObject = null;
    [ManagerSerializableField]
    public float baseGameDifficulty = 1.0f; //difficulty modifier
    /// <summary>
    /// Must name a key of islands by the time Deserialize finishes. OnAfterDeserialize indexes the
    /// dictionary with it, and a missing key throws KeyNotFoundException.
    /// </summary>
    [ManagerSerializableField]
    public string firstIslandName = "island1";
    [ManagerSerializableField]
    public float defaultAddedTime = 5f;
    [ManagerSerializableField]
    public int maxContinueLimit = 3;
    [ManagerSerializableField]
    public int timeToContinue = 10;
    /// <summary>
    /// Experience granted per earned star, indexed by star count minus one. UpdateExperience reads
    /// indices up to 2, so it needs at least three entries. Deserialize resizes it to whatever
    /// length the stored data has.
    /// </summary>
    [ManagerSerializableField]
    protected uint[] experiencePerStar = new uint[3];
    /// <summary>
    /// Experience thresholds read as ascending, where index i is the threshold for rank i + 1. Its
    /// length is the top rank: UpdateRankProgress clamps progress to it and RankRequiredToContinue
    /// caps its answer at it.
    /// </summary>
    [ManagerSerializableField]
    protected uint[] ranksExperienceValues;
    /// <summary>
    /// Read by GameData.RemainingFreePlay through Instance. A nested class may read a private field
    /// of its outer class.
    /// </summary>
    [ManagerSerializableField]
    private int maxFreeGamePlays = 3;
    /// <summary>
    /// Carries no save attribute. It is assigned only in OnAfterDeserialize and is the root for
    /// every walk along the island chain.
    /// </summary>
    public IslandsManagerTypes.IslandData firstIsland = null;
    /// <summary>
    /// Carries all three save attributes, so it travels in the design load, the player save and the
    /// cloud save. The field starts non-null, and each deserializer recreates it when null, so the
    /// forwarding properties below can read it directly.
    /// </summary>
    [ManagerSerializableField]
    [ManagerLoadableField]
    [CloudField]
    private GameOfTheDayData gameOfTheDay = new GameOfTheDayData();

    /// <summary>
    /// Written and read only by SerializeData and DeserializeData, not by the cloud pair.
    /// </summary>
    [ManagerLoadableField]
    public float mapPosition = 0;                                   // vertical position of the camera in island selection
    /// <summary>
    /// Saved as its int value. Changing it through LastMap also saves the player data.
    /// </summary>
    [ManagerLoadableField]
    private SceneManager.MapSceneType lastMap;                      // last visited map

    #endregion
	
	#region Singleton
	/// <summary>
	/// Guards only the first construction of the singleton.
	/// </summary>
	private static object lockObject = new object() ;
    private static IslandsManager instance = null ;
	/// <summary>
	/// The outer null check skips locking once the manager exists. The inner check stops two
	/// threads that both saw null from each building a manager. Because instance is assigned before
	/// Load runs, code run during loading on the same thread that reads Instance gets this same
	/// object instead of recursing: a C# lock can be re-entered by the thread that holds it.
	/// </summary>
	public static IslandsManager Instance {
		get {
			if( instance == null ) {
				lock( lockObject ) {
					if (instance == null) {
                        instance = new IslandsManager() ;
                        instance.Load();
                        instance.LoadData();
                        instance.InitializeWeakFields();
					}
				}
			}
			return instance ;
        }
    }
    #endregion

    #region [generated]
    /// <summary>
    /// Reads the design and layout values, each of them optional: when EnterField returns false the
    /// field keeps its current value. Unlike DeserializeData it checks no version. It ends with
    /// OnAfterDeserialize, so firstIslandName has its loaded value by the time that hook runs.
    /// </summary>
    public override void Deserialize(global::Managers.Serialization.Deserializer deserializer)
    {
        if (deserializer.EnterField("islands"))
        {
            // The loop runs exactly count times. An entry whose Enter calls fail is skipped but
            // still uses up one iteration.
            int __count__ = deserializer.EnterDictionary();
            if (this.islands == null)
            {
                this.islands = new global::System.Collections.Generic.SortedDictionary<string, IslandsManagerTypes.IslandData>();
            }
            for (int __i__ = 0; __i__ < __count__; __i__++)
            {
                if (deserializer.EnterDictionaryEntry())
                {
                    if (deserializer.EnterDictionaryKey())
                    {
                        string __k__;
                        deserializer.Read(out __k__);
                        deserializer.ExitDictionaryKey();
                        if (deserializer.EnterDictionaryValue())
                        {
                            global::IslandsManagerTypes.IslandData __v__;
                            // Reusing the existing object updates the island in place instead of
                            // replacing it. The assignment after the read is still needed so that
                            // new keys get added.
                            this.islands.TryGetValue(__k__, out __v__);
                            if (__v__ == null)
                            {
                                __v__ = new global::IslandsManagerTypes.IslandData();
                            }
                            global::Managers.ManagersHelper.GeneratedDeserialize(__v__, deserializer);
                            deserializer.ExitDictionaryValue();
                            this.islands[__k__] = __v__;
                        }
                    }
                    deserializer.ExitDictionaryEntry();
                }
            }
            deserializer.ExitDictionary();
            deserializer.ExitField();
        }
        if (deserializer.EnterField("additionalIsland"))
        {
            if (this.additionalIsland == null)
            {
                this.additionalIsland = new global::IslandsManagerTypes.AdditionalIslandData();
            }
            global::Managers.ManagersHelper.GeneratedDeserialize(this.additionalIsland, deserializer);
            deserializer.ExitField();
        }
        if (deserializer.EnterField("baseGameDifficulty"))
        {
            deserializer.Read(out this.baseGameDifficulty);
            deserializer.ExitField();
        }
        if (deserializer.EnterField("defaultAddedTime"))
        {
            deserializer.Read(out this.defaultAddedTime);
            deserializer.ExitField();
        }
        if (deserializer.EnterField("maxContinueLimit"))
        {
            deserializer.Read(out this.maxContinueLimit);
            deserializer.ExitField();
        }
        if (deserializer.EnterField("firstIslandName"))
        {
            deserializer.Read(out this.firstIslandName);
            deserializer.ExitField();
        }
        if (deserializer.EnterField("timeToContinue"))
        {
            deserializer.Read(out this.timeToContinue);
            deserializer.ExitField();
        }
        if (deserializer.EnterField("ranksExperienceValues"))
        {
        int __len__ = deserializer.EnterContainer();
        // The array is reallocated only when the stored length differs, otherwise it is
        // overwritten in place. An element whose EnterElement fails keeps its old value, or 0 in a
        // fresh array.
        if (this.ranksExperienceValues == null || this.ranksExperienceValues.Length != __len__)
        {
            this.ranksExperienceValues = new uint[__len__];
        }
        for (int __i__ = 0; __i__ < __len__; ++__i__)
        {
            if (deserializer.EnterElement())
            {
                deserializer.Read(out this.ranksExperienceValues[__i__]);
                deserializer.ExitElement();
            }
        }
            deserializer.ExitContainer();
            deserializer.ExitField();
        }
        if (deserializer.EnterField("experiencePerStar"))
        {
        // Same merge rule as ranksExperienceValues above. A stored length below 3 leaves an array
        // that UpdateExperience will index past.
        int __len__ = deserializer.EnterContainer();
        if (this.experiencePerStar == null || this.experiencePerStar.Length != __len__)
        {
            this.experiencePerStar = new uint[__len__];
        }
        for (int __i__ = 0; __i__ < __len__; ++__i__)
        {
            if (deserializer.EnterElement())
            {
                deserializer.Read(out this.experiencePerStar[__i__]);
                deserializer.ExitElement();
            }
        }
            deserializer.ExitContainer();
            deserializer.ExitField();
        }
        if (deserializer.EnterField("maxFreeGamePlays"))
        {
            deserializer.Read(out this.maxFreeGamePlays);
            deserializer.ExitField();
        }
        if (deserializer.EnterField("gameOfTheDay"))
        {
            if (this.gameOfTheDay == null)
            {
                this.gameOfTheDay = new global::GameOfTheDayData();
            }
            global::Managers.ManagersHelper.GeneratedDeserialize(this.gameOfTheDay, deserializer);
            deserializer.ExitField();
        }
        // Runs even when no fields were present, so firstIslandName must still name an existing
        // island.
        OnAfterDeserialize();
    }

    /// <summary>
    /// Writes only player progress: the version, islands, additionalIsland, mapPosition, lastMap
    /// and gameOfTheDay. Design values such as experiencePerStar are not written. Null reference
    /// fields are skipped rather than written as empty.
    /// </summary>
    public override void SerializeData(global::Managers.Serialization.Serializer serializer)
    {
        serializer.WriteStartField("_version");
        serializer.Write(3);
        serializer.WriteEndField();
        global::System.Collections.Generic.SortedDictionary<string, IslandsManagerTypes.IslandData> __map__ = this.islands;
        if (__map__ != null)
        {
            serializer.WriteStartField("islands");
            serializer.WriteStartDictionary(__map__.Count);
            foreach (KeyValuePair<string, IslandsManagerTypes.IslandData> __pair__ in __map__)
            {
                string __k__ = __pair__.Key;
                global::IslandsManagerTypes.IslandData __v__ = __pair__.Value;
                serializer.WriteStartDictionaryEntry();
                serializer.WriteStartDictionaryKey();
                serializer.Write(__k__);
                serializer.WriteEndDictionaryKey();
                serializer.WriteStartDictionaryValue();
                // The Data variant of the generated helper is used here, matching the call in
                // DeserializeData.
                global::Managers.ManagersHelper.GeneratedSerializeData(__v__, serializer);
                serializer.WriteEndDictionaryValue();
                serializer.WriteEndDictionaryEntry();
            }
            serializer.WriteEndDictionary();
            serializer.WriteEndField();
        }
        global::IslandsManagerTypes.AdditionalIslandData __ref__ = this.additionalIsland;
        if (null != __ref__)
        {
            serializer.WriteStartField("additionalIsland");
            global::Managers.ManagersHelper.GeneratedSerializeData(__ref__, serializer);
            serializer.WriteEndField();
        }
        serializer.WriteStartField("mapPosition");
        serializer.Write(this.mapPosition);
        serializer.WriteEndField();
        serializer.WriteStartField("lastMap");
        // The enum is stored as its number. Renumbering MapSceneType members changes which map an
        // old save restores.
        serializer.Write((int)this.lastMap);
        serializer.WriteEndField();
        if (gameOfTheDay != null)
        {
            serializer.WriteStartField("gameOfTheDay");
            global::Managers.ManagersHelper.GeneratedSerializeData(this.gameOfTheDay, serializer);
            serializer.WriteEndField();
        }
    }

    public override void DeserializeData(global::Managers.Serialization.Deserializer deserializer)
    {
        // Starting at -1 means a stream with no _version field also fails the check below.
        int deserializingVersion = -1;
        if (deserializer.EnterField("_version"))
        {
            deserializer.Read(out deserializingVersion);
            deserializer.ExitField();
        }
        if (deserializingVersion != 3)
        {
            // Thrown before any field is read, so a rejected save leaves the manager's current
            // values untouched.
            throw new global::System.IO.IOException();
        }
        if (deserializer.EnterField("islands"))
        {
            int __count__ = deserializer.EnterDictionary();
            if (this.islands == null)
            {
                this.islands = new global::System.Collections.Generic.SortedDictionary<string, IslandsManagerTypes.IslandData>();
            }
            for (int __i__ = 0; __i__ < __count__; __i__++)
            {
                if (deserializer.EnterDictionaryEntry())
                {
                    if (deserializer.EnterDictionaryKey())
                    {
                        string __k__;
                        deserializer.Read(out __k__);
                        deserializer.ExitDictionaryKey();
                        if (deserializer.EnterDictionaryValue())
                        {
                            global::IslandsManagerTypes.IslandData __v__;
                            this.islands.TryGetValue(__k__, out __v__);
                            if (__v__ == null)
                            {
                                __v__ = new global::IslandsManagerTypes.IslandData();
                            }
                            global::Managers.ManagersHelper.GeneratedDeserializeData(__v__, deserializer);
                            deserializer.ExitDictionaryValue();
                            this.islands[__k__] = __v__;
                        }
                    }
                    deserializer.ExitDictionaryEntry();
                }
            }
            deserializer.ExitDictionary();
            deserializer.ExitField();
        }
        if (deserializer.EnterField("additionalIsland"))
        {
            if (this.additionalIsland == null)
            {
                this.additionalIsland = new global::IslandsManagerTypes.AdditionalIslandData();
            }
            global::Managers.ManagersHelper.GeneratedDeserializeData(this.additionalIsland, deserializer);
            deserializer.ExitField();
        }
        if (deserializer.EnterField("mapPosition"))
        {
            deserializer.Read(out this.mapPosition);
            deserializer.ExitField();
        }
        if (deserializer.EnterField("lastMap"))
        {
            int __tmp__;
            deserializer.Read(out __tmp__);
            // The cast has no range check, so a number that matches no MapSceneType member is
            // stored as it is.
            this.lastMap = (SceneManager.MapSceneType)__tmp__;
            deserializer.ExitField();
        }
        if (deserializer.EnterField("gameOfTheDay"))
        {
            if (this.gameOfTheDay == null)
            {
                this.gameOfTheDay = new global::GameOfTheDayData();
            }
            global::Managers.ManagersHelper.GeneratedDeserializeData(this.gameOfTheDay, deserializer);
            deserializer.ExitField();
        }
        // Runs after every field is read, so lastMap is final when it is handed to SceneManager.
        OnAfterDeserializeData();
    }

    /// <summary>
    /// The cloud copy holds no version field and leaves out mapPosition and lastMap, so map
    /// position stays local to the device.
    /// </summary>
    public override void SerializeCloud(global::Managers.Serialization.Serializer serializer)
    {
        global::System.Collections.Generic.SortedDictionary<string, IslandsManagerTypes.IslandData> __map__ = this.islands;
        if (__map__ != null)
        {
            serializer.WriteStartField("islands");
            serializer.WriteStartDictionary(__map__.Count);
            foreach (KeyValuePair<string, IslandsManagerTypes.IslandData> __pair__ in islands)
            {
                string __k__ = __pair__.Key;
                global::IslandsManagerTypes.IslandData __v__ = __pair__.Value;
                serializer.WriteStartDictionaryEntry();
                serializer.WriteStartDictionaryKey();
                serializer.Write(__k__);
                serializer.WriteEndDictionaryKey();
                serializer.WriteStartDictionaryValue();
                Managers.ManagersHelper.GeneratedSerializeCloud(__v__, serializer);
                serializer.WriteEndDictionaryValue();
                serializer.WriteEndDictionaryEntry();
            }
            serializer.WriteEndDictionary();
            serializer.WriteEndField();
        }
        global::IslandsManagerTypes.AdditionalIslandData __ref__ = this.additionalIsland;
        if (__ref__ != null)
        {
            serializer.WriteStartField("additionalIsland");
            Managers.ManagersHelper.GeneratedSerializeCloud(__ref__, serializer);
            serializer.WriteEndField();
        }
        if (gameOfTheDay != null)
        {
            serializer.WriteStartField("gameOfTheDay");
            global::Managers.ManagersHelper.GeneratedSerializeCloud(this.gameOfTheDay, serializer);
            serializer.WriteEndField();
        }
    }

    /// <summary>
    /// Merges the three cloud fields into the current state with the same reuse-in-place rule as
    /// the other loaders. Neither after-hook runs here, so the chain is not re-checked and lastMap
    /// is not pushed to SceneManager.
    /// </summary>
    public override void DeserializeCloud(global::Managers.Serialization.Deserializer deserializer)
    {
        if (deserializer.EnterField("islands"))
        {
            int __count__ = deserializer.EnterDictionary();
            if (this.islands == null)
            {
                this.islands = new global::System.Collections.Generic.SortedDictionary<string, IslandsManagerTypes.IslandData>();
            }
            for (int __i__ = 0; __i__ < __count__; __i__++)
            {
                if (deserializer.EnterDictionaryEntry())
                {
                    if (deserializer.EnterDictionaryKey())
                    {
                        string __k__;
                        deserializer.Read(out __k__);
                        deserializer.ExitDictionaryKey();
                        if (deserializer.EnterDictionaryValue())
                        {
                            IslandsManagerTypes.IslandData __v__;
                            this.islands.TryGetValue(__k__, out __v__);
                            if (__v__ == null)
                            {
                                __v__ = new global::IslandsManagerTypes.IslandData();
                            }
                            Managers.ManagersHelper.GeneratedDeserializeCloud(__v__, deserializer);
                            deserializer.ExitDictionaryValue();
                            this.islands[__k__] = __v__;
                        }
                    }
                    deserializer.ExitDictionaryEntry();
                }
            }
            deserializer.ExitDictionary();
            deserializer.ExitField();
        }
        if (deserializer.EnterField("additionalIsland"))
        {
            if (this.additionalIsland == null)
            {
                this.additionalIsland = new global::IslandsManagerTypes.AdditionalIslandData();
            }
            global::Managers.ManagersHelper.GeneratedDeserializeCloud(this.additionalIsland, deserializer);
            deserializer.ExitField();
        }
        if (deserializer.EnterField("gameOfTheDay"))
        {
            if (this.gameOfTheDay == null)
            {
                this.gameOfTheDay = new global::GameOfTheDayData();
            }
            Managers.ManagersHelper.GeneratedDeserializeCloud(this.gameOfTheDay, deserializer);
            deserializer.ExitField();
        }
    }

    /// <summary>
    /// This class has no description fields. The write and read do nothing, and the compare always
    /// reports 0, meaning equal.
    /// </summary>
    public override void WriteDescriptionFields(global::Managers.Serialization.Serializer serializer)
    {
    }

    public override void ReadDescriptionFields(global::Managers.Serialization.Deserializer deserializer)
    {
    }

    public override int CompareDescriptionFields(global::Managers.Serialization.Deserializer deserializer)
    {
        return 0;
    }

    public override void ClearWeakFields()
    {
    }

    public override void ClearWeakFieldsCache()
    {
    }

    /// <summary>
    /// Weak fields are empty for this class, so this only calls the empty ClearWeakFields. The
    /// singleton still calls it as the last loading step.
    /// </summary>
    public override void InitializeWeakFields()
    {
        this.ClearWeakFields();
    }

    #endregion
    #region Important methods
	/// <summary>
	/// Last visited map
	/// </summary>
	public SceneManager.MapSceneType LastMap
	{
		get
		{
			return lastMap;
		}
		set
		{
			// Saving only on an actual change avoids a SaveData call when the same map is assigned
			// again.
			if( lastMap != value )
			{
				lastMap = value;
				SaveData();
			}
		}
	}
    /// <summary>
    /// Total stars from all games. Used to unlock islands and stars counter on world map.
    /// </summary>
    public int TotalStars {
        // Sums the stars of every island in the map, plus the additional island when present. Each
        // call recomputes the total and caches nothing.
        get {
            int result = 0;

            foreach (IslandsManagerTypes.IslandData island in islands.Values)
            {
                result += island.GetTotalStars();
            }
            if (additionalIsland != null)
            {
                result += additionalIsland.GetTotalStars() ;
            }
            return result;
        }
    }

    /// <summary>
    /// TotalPlayedTime is read as seconds. For example, islands reporting 90 and 30 seconds give a
    /// TimeSpan of 2 minutes. The additional island is included when present.
    /// </summary>
    public TimeSpan TotalTimeInMinigames {
        get
        {
            TimeSpan result = TimeSpan.FromTicks(0);
            foreach (IslandsManagerTypes.IslandData island in islands.Values)
            {
                result += TimeSpan.FromSeconds(island.TotalPlayedTime());
            }
            if (additionalIsland != null)
            {
                result += TimeSpan.FromSeconds(additionalIsland.TotalPlayedTime());
            }
            return result;
        }
    }

    /// <summary>
    /// These three properties forward to gameOfTheDay without storing anything of their own.
    /// </summary>
    public GameData GameOfTheDay
    {
        get { return gameOfTheDay.CurrentGame; }
    }

    public bool IsFreePlay
    {
        get { return gameOfTheDay.CanFreePlay; }
    }

    public int RemainingFreePlay
    {
        get { return gameOfTheDay.RemainingFreePlay;}
    }

    /// <summary>
    /// Number of islands that player can visit
    /// </summary>
    public int UnlockedIslands
    {
        // Counting starts at the island after the first and stops at the first island whose
        // PreviousIslandCleared is false, so the first island itself is never counted. For chain
        // A→B→C→D, where B and C pass and D fails, the result is 2. Throws NullReferenceException
        // if firstIsland is unset.
        get
        {
            int result = 0;
            var island = firstIsland.GetNextIsland();
            while(island != null && island.PreviousIslandCleared())
            {
                island = island.GetNextIsland();
                result++;
            }
            return result;
        }
    }

    /// <summary>
    /// Saves right after counting, so the play is recorded even if the app is closed mid-game.
    /// </summary>
    public void GameOfTheDayStarted()
    {
        gameOfTheDay.IncrementPlayCount();
        SaveData();
    }

    /// <summary>
    /// Return game object reference from passed name
    /// </summary>
    public IslandsManagerTypes.IslandData GetIslandData(string islandName)
    {
        // Logs an error and returns null for an unknown name. Use TryGetIslandData when a missing
        // island is expected, to avoid the log.
        IslandsManagerTypes.IslandData result;
        if(!TryGetIslandData(islandName,out result))
        {
            Debug.LogErrorFormat("Island {0} does not exists!", islandName);
            return null;
        }
        return result;
    }

    public bool TryGetIslandData(string islandName, out IslandsManagerTypes.IslandData data)
    {
        // SortedDictionary throws ArgumentNullException for a null key, so a null islandName fails
        // here rather than returning false.
        return islands.TryGetValue(islandName, out data);
    }

    /// <summary>
    /// Returns game data
    /// </summary>
    public GameData GetGameData(string islandName, string gameName)
    {
        // "additional" routes to the additional island only when one exists. Otherwise the name is
        // looked up in islands like any other, which logs an error if it is absent.
        if (islandName == "additional" && additionalIsland != null)
        {
            return additionalIsland.GetGameData(gameName);
        }

        var island = GetIslandData(islandName);
        if(island == null)
        {
            return null;
        }
        return island.GetGameData(gameName);
    }

    public IslandsManagerTypes.AdditionalGameData GetAdditonalGameData(string gameName)
    {
        if(additionalIsland == null)
        {
            return null;
        }
        return additionalIsland.GetGameData(gameName);
    }

    /// <summary>
    /// Sets reference of game asset
    /// </summary>
    public bool SetCurrentGameObject(string islandName,Minigame gameObject)
    {
        // gameObject.game is used as the game's name. Both current references change together and
        // only when a GameData is found; on failure the previous pair is kept and false is
        // returned.
        GameData data = null;
        if(islandName== "additional" && additionalIsland != null)
        {
            data = additionalIsland.GetGameData(gameObject.game);
        }
        else
        {
            data = GetGameData(islandName, gameObject.game);
        }
        
        if (data != null)
        {
            currentGameObject = gameObject;
            currentGame = data;
            return true;
        }
        return false;
        
    }

    /// <summary>
    /// Clear references to game
    /// </summary>
    public void ResetCurrentGameObject()
    {
        // Clears the pair set by SetCurrentGameObject together, so they never point to different
        // games.
        currentGameObject = null;
        currentGame = null;
    }

    /// <summary>
    /// Returns data object of last cleared island
    /// </summary>
    public IslandsManagerTypes.IslandData GetCurrentIsland()
    {
        // Same walk as UnlockedIslands, but it returns the last island whose predecessor is
        // cleared. For chain A→B→C→D, where B and C pass and D fails, it returns C. When only the
        // first island qualifies it returns firstIsland.
        if (firstIsland == null)
        {
            throw new ArgumentNullException("firstIsland", "There is no first island!");
        }
        var result = firstIsland;
        var nextIsland = result.GetNextIsland();
        while (nextIsland != null && nextIsland.PreviousIslandCleared())
        {
            result = nextIsland;
            nextIsland = result.GetNextIsland();
        }
        return result;
    }
    #endregion

    /// <summary>
    /// Runs after the design load. It resolves firstIsland, links every island to this manager, and
    /// removes islands that report no parent, except the first. SetupParent is called on each
    /// island before GetParentIsland is asked, and removals wait until after the loop because
    /// removing from a SortedDictionary while enumerating it throws InvalidOperationException.
    /// </summary>
    public void OnAfterDeserialize()
    {
        HashSet<string> unsetIslands = new HashSet<string>(); ;
        firstIsland = islands[firstIslandName];
        foreach (IslandsManagerTypes.IslandData data in islands.Values)
        {
            data.SetupParent(this);
            if (data.GetParentIsland() == null && data.name != firstIslandName)
            {
                //wyszukiwanie wysp bez rodzica
                unsetIslands.Add(data.name);
            }
        }
        foreach(var name in unsetIslands)
        {
            islands.Remove(name);
        }
    }

    public void OnAfterDeserializeData()
    {
        // The loop below starts at firstIsland, which only OnAfterDeserialize sets. If it is still
        // null the loop does nothing.
        SceneManager.Instance.ReturnMapType = lastMap;
        // Stars are never taken away, so an island that the save holds as open and that its stars
        // no longer open was bought: it is unlocked again, parents before children.
        for (var island = firstIsland; island != null; island = island.GetNextIsland())
            if (island.wasUnlocked && !island.IsUnlocked()) island.Unlock();
    }

    /// <summary>
    /// When the island name is in islands, that island's answer is returned even if it lacks the
    /// game; the additional island is not tried. Any other name, not only "additional", falls
    /// through to the additional island. For example, ("xyz", "g") with no island "xyz" returns the
    /// additional island's game g when it exists.
    /// </summary>
    public bool TryGetGameData(string island, string game, out GameData data)
    {
        data = null;
        IslandsManagerTypes.IslandData islandData;
        if (islands.TryGetValue(island, out islandData))
        {
            return islandData.TryGetGameData(game, out data);
        }

        IslandsManagerTypes.AdditionalGameData additionalGameData;
        if (additionalIsland != null && additionalIsland.TryGetGameData(game, out additionalGameData))
        {
            data = additionalGameData;
            return true;
        }
        return false;
    }

    /// <summary>
    /// On pause, game-of-the-day notifications are posted and the save is written. On resume, the
    /// queue is refreshed and those scheduled notifications are removed.
    /// </summary>
    public override void OnApplicationPause(bool pause)
    {
        if (pause)
        {
            gameOfTheDay.PostNotifications();
            SaveData();
        }else{
            gameOfTheDay.UpdateQueue();
            NotificationsManager.Instance.RemoveScheduledNotifications(NotificationsManager.NotificationDataType.GameOfTheDay);
        }
    }

    /// <summary>
    /// Refreshes the game-of-the-day queue at start, as resuming from pause does.
    /// </summary>
    public override void OnStart()
    {
        gameOfTheDay.UpdateQueue();
    }

    /// <summary>
    /// Only games in the islands map are reset, not the additional island's. The save is written
    /// once after all of them.
    /// </summary>
    public void ClearSentScores()
    {
        foreach(var island in islands.Values)
        {
            foreach (var game in island.games.Values)
            {
                game.sentHighScore = 0;
            }
        }
        SaveData();
    }

    /// <summary>
    /// Redraw only games of the day. If user opens application at another day that was different from last played the game of the day queue would be set incorrectly. This method redraw and adjust queue of game of the day.
    /// </summary>
    public void RedrawGamesOfTheDay()
    {
        // Nothing is saved here, so a caller that needs the redraw kept must save afterwards.
        gameOfTheDay.RedrawNextGames();
    }

    /// <summary>
    /// Checks every achievement condition on each call. Island completion counts only islands with
    /// more than 3 possible stars, and the three-star count covers only games in the islands map.
    /// The thresholds are nested: 7 three-star games unlock FIRST and 5 but not 20. Play time comes
    /// from PlayerManager.TotalGameTime, not TotalTimeInMinigames.
    /// </summary>
    public void EvaluateAchievements()
    {
        int stars3Count = 0;
        foreach (var island in islands.Values)
        {
            int islandStars = island.GetTotalPossibleStars();
            if (islandStars > 3)
            {
                if (island.GetTotalStars() == islandStars)
                {
                    OnlineAchievements.Instance.UnlockAchievement(OnlineAchievements.Achievements.ISLAND_COMPLETE_STARS);
                }
            }
            foreach (var game in island.games.Values)
            {
                if (game.totalStars == 3)
                {
                    ++stars3Count;
                }
            }
        }

        // This local shadows the field and holds the second island in the chain. The check below
        // compares the first island's stars with the second island's requirement.
        var firstIsland = this.firstIsland.GetNextIsland();

        // The null check covers a chain with only one island.
        if (firstIsland != null && this.firstIsland.GetTotalStars() >= firstIsland.starsToUnlock)
        {
            OnlineAchievements.Instance.UnlockAchievement(OnlineAchievements.Achievements.ISLAND_OPEN_SECOND);
        }

        if (stars3Count > 0)
        {
            OnlineAchievements.Instance.UnlockAchievement(OnlineAchievements.Achievements.GAME_3_STARS_FIRST);

            if (stars3Count >= 5)
            {
                OnlineAchievements.Instance.UnlockAchievement(OnlineAchievements.Achievements.GAME_3_STARS_5);
                if (stars3Count >= 20)
                {
                    OnlineAchievements.Instance.UnlockAchievement(OnlineAchievements.Achievements.GAME_3_STARS_20);
                }
            }
        }

        TimeSpan time = PlayerManager.Instance.TotalGameTime;
        double totalMinutes = time.TotalMinutes;

        if (totalMinutes >= 15)
        {
            OnlineAchievements.Instance.UnlockAchievement(OnlineAchievements.Achievements.PLAY_TIME_15_MIN);
            if (totalMinutes >= 30)
            {
                OnlineAchievements.Instance.UnlockAchievement(OnlineAchievements.Achievements.PLAY_TIME_30_MIN);
                if (totalMinutes >= 90)
                {
                    OnlineAchievements.Instance.UnlockAchievement(OnlineAchievements.Achievements.PLAY_TIME_90_MIN);
                }
            }
        }
    }

    /// <summary>
    /// Holds one game's settings (the ManagerSerializableField members), its saved progress (the
    /// ManagerLoadableField and CloudField members) and per-run values. The per-run values, score
    /// through island, carry no save attribute.
    /// </summary>
    [Serializable, GenManagerSerialization]
    public class GameData
    {
        [ReadOnlyInInspector]
        [ManagerSerializableField]
        public string name = string.Empty;
        [ManagerSerializableField]
        [Time]
        public float timeLimit; //time limit
        [ManagerSerializableField]
        public bool timed;
        [ManagerSerializableField]
        public float difficultyModifier;
        [ManagerSerializableField]
        public Minigame.GameOrientation orientation;
        [ManagerSerializableField]
        public bool graphicsIntensive;
        [ManagerSerializableField]
        public bool autostart = true;
        [ManagerSerializableField]
        public bool canContinue;
        /// <summary>
        /// Informs if player played this game. If not TutorialContainer will be executed
        /// </summary>
        public bool alreadyPlayed
        {
            // Derived from timesPlayed, so it becomes true as soon as the first play is counted.
            get { return timesPlayed != 0; }
        }


        [ManagerLoadableField]
        [CloudField, HideInInspector]
        public uint timesPlayed = 0; //ile razy wszedł do gry i kliknął PLAY
        [HideInInspector]
        [ManagerLoadableField]
        [CloudField]
        public uint gameExperience;

        [CloudField, HideInInspector]
        [ManagerLoadableField]
        public int highScore; //max score
        [CloudField, HideInInspector]
        [ManagerLoadableField]
        public int sentHighScore;
        /// <summary>
        /// Thresholds for 1, 2 and 3 stars, read as ascending. GetStars and the methods built on it
        /// index up to 2, so the array needs at least three entries.
        /// </summary>
        [ManagerSerializableField]
        public int[] starsRequirements = new int[] { 100, 200, 300 };

        [CloudField, HideInInspector]
        [ManagerLoadableField]
        public int totalStars;   //1, 2 or 3 stars for enough high scores
        [CloudField, HideInInspector]
        [ManagerLoadableField]
        public float playerDifficultyModifier;
        [ManagerLoadableField]
        [CloudField, HideInInspector]
        public bool rated = false;

        [CloudField, HideInInspector]
        [ManagerLoadableField]
        public float totalPlayedTime;

        [HideInInspector]
        public int score;                    //actual game object score
        [HideInInspector]
        public int stars;                    //(actual game object stars)*100 = percent but greater than 0
        [HideInInspector]
        public float remainingTime;
        [HideInInspector]
        public bool isRunning;
        [HideInInspector]
        public int timesContinued;

        /// <summary>
        /// GetParentIsland casts this value, so asking for the wrong island type throws
        /// InvalidCastException.
        /// </summary>
        [HideInInspector]
        public IslandsManagerTypes.IslandDataBase island;

        [UseInInspector]
        public string TutorialMessage
        {
            get { return TranslationManager.Instance.GetTranslation(TranslationManager.DefinedTranslationGropus.Tutorial, name); }
        }

        [UseInInspector]
        public string TranslatedName
        {
            get { return TranslationManager.Instance.GetTranslation(TranslationManager.DefinedTranslationGropus.GameNames, name); }
        }

        /// <summary>
        /// Clamped at zero. With maxFreeGamePlays 3, one play leaves 2 and five plays leave 0.
        /// </summary>
        public int RemainingFreePlay
        {
            get
            {
                return Math.Max(0, IslandsManager.Instance.maxFreeGamePlays - (int)timesPlayed);
            }
        }

        /// <summary>
        /// Scans from the highest threshold down and stops at the first one met. With
        /// {100,200,300}, a score of 250 fails 300, meets 200 and gives 2; a score of 50 gives 0.
        /// </summary>
        public int GetStars(int score)
        {
            int starts = 0;
            for (int i = 2; i >= 0; --i)
            {
                int req = starsRequirements[i];
                if (score >= req)
                {
                    starts = i + 1;
                    break;
                }
            }
            return starts;
        }

        /// <summary>
        /// Adds the fraction of the way toward the next star. With {100,200,300}, 250 gives 2 +
        /// InverseLerp(200,300,250) = 2.5 and 50 gives 0.5. InverseLerp clamps to 0..1, so a
        /// negative score stays at 0, and any score of 300 or more returns 3.
        /// </summary>
        public float GetStarsWithProgress(int score)
        {
            float stars = GetStars(score);
            if (stars < 3)
            {
                int minReq = 0;
                if (stars > 0)
                {
                    minReq = starsRequirements[(int)stars - 1];
                }
                int maxReq = starsRequirements[(int)stars];
                stars += Mathf.InverseLerp(minReq,maxReq,score);
            }
            return Mathf.Clamp(stars, 0, 3);
        }

        /// <summary>
        /// Below three stars the answer is one more than the stars earned. At three stars, each
        /// half of the span from the first to the third threshold above the third threshold lowers
        /// the rank by one. With {100,200,300}, score 300 gives 4, score 350 gives floor(3.5) = 3
        /// and score 450 gives 2. The result is capped at the number of ranks.
        /// </summary>
        public int RankRequiredToContinue()
        {
            int stars = GetStars(score);
            if (stars < 3)
            {
                return stars + 1;
            }

            float starsDiff = (starsRequirements[2] - starsRequirements[0]) / 2f;
            int remainingStars = starsRequirements[2] - score;
            float result = 4 + (remainingStars / starsDiff);
            return Mathf.Min(IslandsManager.Instance.ranksExperienceValues.Length, Mathf.FloorToInt(result));
        }

        /// <summary>
        /// Adds the full experience for each earned star, then a prorated share for the score past
        /// the last earned threshold. Past three stars it keeps paying at the third star's rate.
        /// With {100,200,300} and experiencePerStar {10,20,40}, a score of 250 adds 10 + 20 +
        /// floor(0.4 × 50) = 50, and a score of 400 adds 70 + 40 = 110. Each call adds to
        /// gameExperience, so calling it twice for one result counts the result twice.
        /// </summary>
        public void UpdateExperience()
        {
            int currentScore = score;
            IslandsManager manager = IslandsManager.Instance;

            uint addedExp = 0;
            int stars = GetStars(currentScore);
            for(int i = 0; i < stars; ++i)
            {
                addedExp += manager.experiencePerStar[i];
            }
            if(stars > 0)
            {
                currentScore -= starsRequirements[stars - 1];
            }
            if (currentScore > 0)
            {
                int starIdx = Math.Min(2, stars); //If is less than three stars then index = star, else index = 2
                int minReq = starIdx > 0 ? starsRequirements[starIdx - 1] : 0;
                int maxReq = starsRequirements[starIdx];
                int diff = maxReq - minReq;
                float expValue = (float)manager.experiencePerStar[starIdx] / diff;
                if (expValue > 0)
                {
                    try
                    {
                        // Checked arithmetic turns an overflow into uint.MaxValue instead of
                        // wrapping around to a small number.
                        addedExp = checked(addedExp + (uint)Mathf.FloorToInt(expValue * currentScore));
                    }catch(OverflowException)
                    {
                        addedExp = uint.MaxValue;
                    }
                }
            }

            try
            {
                gameExperience = checked(gameExperience + addedExp);
            }catch(OverflowException)
            {
                gameExperience = uint.MaxValue;
            }
            
            // Keeps the cached rankProgress in step with the new experience.
            UpdateRankProgress();
        }       

        /// <summary>
        /// -1 marks the value as not yet computed. It carries no save attribute, so each loaded
        /// game starts without a computed value and RankProgess computes it on first read.
        /// </summary>
        [HideInInspector]
        protected float rankProgress = -1;

        /// <summary>
        /// Finds the highest threshold reached, then adds the fraction toward the next one. With
        /// thresholds {100,300,600} and experience 400, the rank is 2 and the progress is 2 +
        /// InverseLerp(300,600,400) ≈ 2.33. Experience 50 gives 0.5, and 600 or more gives 3. The
        /// result is clamped to the rank count.
        /// </summary>
        private void UpdateRankProgress()
        {
            var manager = IslandsManager.Instance;

            int achievedRank = 0;
            int ranksCount = manager.ranksExperienceValues.Length;
            for (int i = ranksCount - 1; i >= 0; --i)
            {
                if (gameExperience >= manager.ranksExperienceValues[i])
                {
                    achievedRank = i + 1;
                    break;
                }
            }
            float progress = achievedRank;
            if (achievedRank < ranksCount)
            {
                uint prvReq = 0;
                if (achievedRank > 0)
                {
                    prvReq = manager.ranksExperienceValues[achievedRank - 1];
                }
                uint required = manager.ranksExperienceValues[achievedRank];
                progress += Mathf.InverseLerp(prvReq, required, gameExperience);
            }

            rankProgress = Mathf.Clamp(progress, 0, ranksCount);
        }

        /// <summary>
        /// Computed only on the first read and cached. After that the value changes only when
        /// UpdateExperience runs.
        /// </summary>
        public float RankProgess
        {
            get
            {
                if (rankProgress < 0)
                {
                    UpdateRankProgress();
                }
                return rankProgress;
            }
        }

        /// <summary>
        /// The base GameData never requires an ad and reports GameType.Normal. Derived types can
        /// override both.
        /// </summary>
        public virtual bool HaveToWatchAd { get { return false; } }

        public virtual GameType Type { get { return GameType.Normal; } }

        public IslandDataType GetParentIsland<IslandDataType>() where IslandDataType : IslandsManagerTypes.IslandDataBase
        {
            return (IslandDataType)island;
        }
    }

    public enum GameType
    {
        Normal,
        Additional
    }

}
