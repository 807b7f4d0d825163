/*
 * Keeps the game's current language and answers text lookups from a Translation asset loaded from
 * Resources. The language list comes from bundled configuration through Deserialize, while the
 * player's chosen language name is written by SerializeData and SerializeCloud. On first access
 * Instance loads both, OnAwake picks a language and loads its asset, and ChangeLanguage swaps it
 * later. After a swap, every active game object gets a TranslationChanged message and then
 * OnTranslationChanged fires. Lookups return an empty string or null instead of throwing when the
 * translation, group or entry is missing.
 */
using System;
using System.Collections.Generic;

using Managers;
using Managers.Serialization.Bin;

using UnityEngine;

/// <summary>
/// Singleton manager that keeps track of selected translation and allows any object 
/// to find a translation of his own field by given name.
/// </summary>
public class TranslationManager : CloudManager
{
    /// <summary>
    /// Names for frequently used groups; DefinedGroups maps each one to its group key inside a
    /// Translation.
    /// </summary>
    public enum DefinedTranslationGropus
    {
        Tutorial,
        GameNames,
        Notifications
    }

    #region Variables
    /// <summary>
    /// Thread safe singleton. 
    /// </summary>
    #region Singleton

    /// <summary>
    /// Class initialization lock. 
    /// </summary>
    private static object lockObject = new object();
    /// <summary>
    /// Singleton instance. 
    /// </summary>
    private static TranslationManager instance = null;
    #endregion

    /// <summary>
    /// Gets Singleton of TranslationManager. Supports lazy initialization and thread safety. 
    /// </summary>
    public static TranslationManager Instance
    {
        // Double-checked lock: the second null test stops a thread that waited on the lock from
        // creating another instance. Load reads the language list and LoadData the saved choice,
        // which OnAwake later combines.
        get
        {
            if (instance == null)
            {
                lock (lockObject)
                {
                    if (instance == null)
                    {
                        instance = new TranslationManager();
                        instance.Load();
                        instance.LoadData();

                        instance.InitializeWeakFields();
                    }
                }
            }
            return instance;
        }
    }

    /// <summary>
    /// Language names from bundled configuration. selectedLanguage indexes into this array, and
    /// each name is also the asset name under Resources/Translations.
    /// </summary>
    [HideInInspector, ManagerSerializableField("FilterLanguagesBeforeSave")]
    private string[] 	avaibleLanguages 	= new string[0];
    /// <summary>
    /// Index into avaibleLanguages, -1 until OnAwake or ChangeLanguage sets it. It is never
    /// restored from save or cloud data.
    /// </summary>
    [CloudField(deprecated = true), ManagerLoadableField(deprecated = true)]
    private int 		selectedLanguage 	= -1;
    /// <summary>
    /// Name the player picked through ChangeLanguage with userChoice. Empty means no choice was
    /// made, and OnAwake then tries the system language.
    /// </summary>
    [CloudField, ManagerLoadableField]
    private string      userSelectedLanguage = string.Empty;

    /// <summary>
    /// Asset in use; null until LoadTranslation finds one, and every lookup returns empty or null
    /// while it is null.
    /// </summary>
    private Translation currentTranslation = null;

    public delegate void OnTranslationChangedDelegate();
    public event OnTranslationChangedDelegate OnTranslationChanged;

    private static readonly Dictionary<DefinedTranslationGropus, string> DefinedGroups = new Dictionary<DefinedTranslationGropus, string>
    {
        { DefinedTranslationGropus.Tutorial, "mingametutorials" },
        { DefinedTranslationGropus.GameNames, "games_names" },
        { DefinedTranslationGropus.Notifications, "notifications"}
    };

    #endregion

    /// <summary>
    /// Reuses the array when the stored count matches. Slots whose element cannot be entered keep
    /// their previous value, which is null in a freshly allocated array. If the field is absent,
    /// the array stays as it was.
    /// </summary>
    public override void Deserialize(Managers.Serialization.Deserializer deserializer)
    {
        //load languages
        if (deserializer.EnterField("avaibleLanguages"))
        {
            int langCount = deserializer.EnterContainer();
            if (avaibleLanguages == null || avaibleLanguages.Length != langCount)
                avaibleLanguages = new string[langCount];
            for (int i = 0; i < langCount; ++i)
            {
                if (deserializer.EnterElement())
                {
                    deserializer.Read(out avaibleLanguages[i]);
                    deserializer.ExitElement();
                }
            }
            deserializer.ExitContainer();
            deserializer.ExitField();
        }
    }

    /// <summary>
    /// Only the chosen name is saved; OnAwake recomputes the index from it against the current
    /// list.
    /// </summary>
    public override void SerializeData(Managers.Serialization.Serializer serializer)
    {
        serializer.WriteStartField("userSelectedLanguage");
        serializer.Write(userSelectedLanguage);
        serializer.WriteEndField();
    }

    /// <summary>
    /// The legacy selectedLanguage field is read into a local and discarded, so a stored index
    /// never overrides runtime selection; only userSelectedLanguage is restored.
    /// </summary>
    public override void DeserializeData(Managers.Serialization.Deserializer deserializer)
    {
        if (deserializer.EnterField("selectedLanguage"))
        {
            int value;
            deserializer.Read(out value);
            deserializer.ExitField();
        }
        if (deserializer.EnterField("userSelectedLanguage"))
        {
            deserializer.Read(out userSelectedLanguage);
            deserializer.ExitField();
        }
    }

    /// <summary>
    /// Writes the same single field as SerializeData.
    /// </summary>
    public override void SerializeCloud(Managers.Serialization.Serializer serializer)
    {
        serializer.WriteStartField("userSelectedLanguage");
        serializer.Write(userSelectedLanguage);
        serializer.WriteEndField();
    }

    /// <summary>
    /// Mirrors DeserializeData: the legacy index is skipped and only the name is taken.
    /// </summary>
    public override void DeserializeCloud(Managers.Serialization.Deserializer deserializer)
    {
        if (deserializer.EnterField("selectedLanguage"))
        {
            int value;
            deserializer.Read(out value);
            deserializer.ExitField();
        }
        if (deserializer.EnterField("userSelectedLanguage"))
        {
            deserializer.Read(out userSelectedLanguage);
            deserializer.ExitField();
        }
    }

    public override void WriteDescriptionFields(Managers.Serialization.Serializer serializer)
    {
        //nothing needed
    }

    public override void ReadDescriptionFields(Managers.Serialization.Deserializer deserializer)
    {
        //nothing needed
    }

    /// <summary>
    /// Returns 0 whatever the input holds, since this manager writes no description fields.
    /// </summary>
    public override int CompareDescriptionFields(Managers.Serialization.Deserializer deserializer)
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
    /// Only calls ClearWeakFields, which is empty here, so this does nothing.
    /// </summary>
    public override void InitializeWeakFields()
    {
        ClearWeakFields();
    }

    public string this[string group, string entry]
    {
        get
        {
            return GetTranslation(group, entry);
        }
    }

    public string this[DefinedTranslationGropus group, string entry]
    {
        get
        {
            return GetTranslation(group, entry);
        }
    }

    public string[] GetAvaibleLanguages()
    {
        return avaibleLanguages;
    }

    /// <summary>
    /// Expects selectedLanguage to already be a valid index; with the initial -1 the array access
    /// throws IndexOutOfRangeException.
    /// </summary>
    public string GetCurrentLanguage()
    {
        return avaibleLanguages[selectedLanguage];
    }

    public int GetCurrentLanguageId()
    {
        return selectedLanguage;
    }

    public Translation GetCurrentTranslation()
    {
        return currentTranslation;
    }

    /// <summary>
    /// Returns true whenever name is in the list, even if nothing had to change, and returns false
    /// without changing anything for an unknown name. Example: with the list english, german and
    /// english loaded, ChangeLanguage("english") reloads nothing. ChangeLanguage("german", true)
    /// sets index 1, loads Translations/german, saves german as the user's choice and raises the
    /// event.
    /// </summary>
    public bool ChangeLanguage(string name, bool userChoice = false)
    {
        for (int i = 0; i < avaibleLanguages.Length; i++)
        {
            if (avaibleLanguages[i] == name)
            {
                // Also reloads the same index when no asset is loaded or the loaded asset's name
                // differs from the requested one.
                if (i != selectedLanguage || currentTranslation == null || currentTranslation.name != name)
                {
                    selectedLanguage = i;
                    LoadTranslation();
                    if (userChoice)
                    {
                        userSelectedLanguage = name;
                        SaveData();
                    }

                    // The event fires after LoadTranslation has already messaged scene objects.
                    if (OnTranslationChanged != null)
                        OnTranslationChanged();
                }

                return true;
            }
        }
        return false;
    }

    public Translation.TranslationGroup GetTranslationGroup(string group)
    {
        Translation.TranslationGroup grp;
        // Null when no translation is loaded or the group key is missing.
        if (currentTranslation != null && currentTranslation.translationsGroups.TryGetValue(group, out grp))
            return grp;
        return null;
    }

    public Translation.TranslationGroup GetTranslationGroup(DefinedTranslationGropus group)
    {
        // The dictionary indexer throws KeyNotFoundException for an enum value without an entry;
        // all three current values have one.
        return GetTranslationGroup(DefinedGroups[group]);
    }

    public string GetTranslation(TranslationRecord record)
    {
        return GetTranslation(record.group, record.entry);
    }

    /// <summary>
    /// Turns each literal backslash followed by n in the stored text into a real newline, so text
    /// stored as Line1\nLine2 becomes two lines. A missing translation, group or entry gives an
    /// empty string, which callers can display directly.
    /// </summary>
    public string GetTranslation(string group, string entry)
    {
        Translation.TranslationGroup grp;
        string value;
        if (currentTranslation != null &&
            currentTranslation.translationsGroups.TryGetValue(group, out grp) &&
            grp.translations.TryGetValue(entry, out value))
            return value.Replace("\\n", "\n");
        return string.Empty;
    }

    /// <summary>
    /// Same lookup as GetTranslation but in the group's metadata, and a miss returns null rather
    /// than an empty string.
    /// </summary>
    public string GetMetadata(string group, string entry)
    {
        Translation.TranslationGroup grp;
        string value;

        if (currentTranslation != null &&
            currentTranslation.translationsGroups.TryGetValue(group, out grp) &&
            grp.metadata.TryGetValue(entry, out value))
            return value.Replace("\\n", "\n");
        return null;
    }

    /// <summary>
    /// Same as the string overload, after mapping the enum value to its group key.
    /// </summary>
    public string GetTranslation(DefinedTranslationGropus group, string entry)
    {
        Translation.TranslationGroup grp;
        string value;

        string name = DefinedGroups[group];

        if (currentTranslation != null &&
            currentTranslation.translationsGroups.TryGetValue(name, out grp) &&
            grp.translations.TryGetValue(entry, out value))
            return value.Replace("\\n", "\n");
        return string.Empty;
    }

    public string GetMetadata(DefinedTranslationGropus group, string entry)
    {
        string name = GetGroupName(group);
        Translation.TranslationGroup grp;
        string value;

        if (currentTranslation != null &&
            currentTranslation.translationsGroups.TryGetValue(name, out grp) &&
            grp.metadata.TryGetValue(entry, out value))
            return value.Replace("\\n", "\n");
        return null;
    }

    public static string GetGroupName(DefinedTranslationGropus group)
    {
        return DefinedGroups[group];
    }

    public string GetTranslationFormat(DefinedTranslationGropus group, string entry, params object[] formatParams)
    {
        return GetTranslationFormat(DefinedGroups[group], entry, formatParams);
    }

    /// <summary>
    /// A missing entry formats the empty string and gives an empty result. Text with placeholders
    /// that need more arguments than are passed makes string.Format throw FormatException.
    /// </summary>
    public string GetTranslationFormat(string group, string entry, params object[] formatParams)
    {
        return string.Format(GetTranslation(group, entry), formatParams);
    }

    /// <summary>
    /// Unloads the previous asset before loading the new one from Translations/&lt;language&gt;,
    /// and a missing resource leaves currentTranslation null. NotifyObjects runs in every case.
    /// </summary>
    public void LoadTranslation()
    {
        if (currentTranslation != null)
            Resources.UnloadAsset(currentTranslation);
        if (selectedLanguage < avaibleLanguages.Length)
            currentTranslation = Resources.Load<Translation>(string.Format("Translations/{0}", avaibleLanguages[selectedLanguage]));

        NotifyObjects();
    }

    /// <summary>
    /// Picks the language in priority order: the saved user choice, then the system language as a
    /// lowercased enum name (SystemLanguage.German gives german), then english, then a random
    /// index. A saved name not in the list makes IndexOf return -1, which falls through to the next
    /// step.
    /// </summary>
    public override void OnAwake()
    {
        if (!string.IsNullOrEmpty(userSelectedLanguage))
        {
            Debug.LogFormat("Trying user selected language: {0}", userSelectedLanguage);
            selectedLanguage = Array.IndexOf(avaibleLanguages, userSelectedLanguage);
        }

        if (selectedLanguage < 0)
        {
            string currentLanguage = Application.systemLanguage.ToString().ToLower();
            selectedLanguage = Array.IndexOf(avaibleLanguages, currentLanguage);
            if (selectedLanguage < 0)
            {
                selectedLanguage = Array.IndexOf(avaibleLanguages, "english");
                if (selectedLanguage < 0)
                    selectedLanguage = UnityEngine.Random.Range(0, avaibleLanguages.Length);
            }
        }

        // Loads only when nothing is loaded yet and at least one language exists, so an asset
        // already loaded by ChangeLanguage is kept.
        if (currentTranslation == null && avaibleLanguages.Length > 0)
        {
            LoadTranslation();
        }
    }

    /// <summary>
    /// Every GameObject has a Transform, so this reaches each object the search returns.
    /// DontRequireReceiver keeps objects without a TranslationChanged method from raising errors,
    /// and each call scans the whole scene.
    /// </summary>
    private void NotifyObjects()
    {
        var transforms = UnityEngine.Object.FindObjectsOfType<Transform>();
        foreach (var transform in transforms)
        {
            transform.gameObject.SendMessage("TranslationChanged", SendMessageOptions.DontRequireReceiver);
        }
    }
}
