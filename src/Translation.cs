/*
 * Asset that stores translations as a map from group name to a group, where each group holds
 * entry-to-text translations and a separate metadata string map.
 */
using UnityEngine;

public class Translation : ScriptableObject
{
    [System.Serializable]
    public class TranslationGroup
    {
        [System.Serializable]
        public class TranslationDictionary : SerializableDictionary<string, string> { };
        public TranslationDictionary translations = new TranslationDictionary();
        public TranslationDictionary metadata = new TranslationDictionary();
    }

    /// <summary>
    /// Closed subclasses let Unity serialize these generic dictionary types.
    /// </summary>
    [System.Serializable]
    public class TranslationGroupDictionary : SerializableDictionary<string, TranslationGroup> { };
    public TranslationGroupDictionary translationsGroups = new TranslationGroupDictionary();
}
