using System;
using System.Collections.Generic;
using Managers;
using UnityEngine;

namespace IslandsManagerTypes
{
    /// <summary>
    /// An island holding games of type TGame, keyed by game name (TIsland is the island type
    /// itself). The bundled data fills name, starsToUnlock and the games' settings; the save keeps
    /// the games' progress and wasUnlocked.
    /// </summary>
    [Serializable]
    public abstract class GenericIslandData<TGame, TIsland> : IslandDataBase
        where TGame : IslandsManager.GameData, new()
        where TIsland : GenericIslandData<TGame, TIsland>
    {
        [ManagerSerializableField]
        public SortedDictionary<string, TGame> games = new SortedDictionary<string, TGame>();

        /// <summary>
        /// Whether the island was unlocked when the player last saw it: the map compares it with
        /// IsUnlocked to play the unlock animation once.
        /// </summary>
        [ManagerLoadableField, CloudField, HideInInspector]
        public bool wasUnlocked = false;

        public override int GamesCount
        {
            get { return games.Count; }
        }

        /// <summary>
        /// Sum of the stars earned in the island's games.
        /// </summary>
        public override int GetTotalStars()
        {
            int result = 0;
            foreach (TGame game in games.Values)
            {
                result += game.totalStars;
            }
            return result;
        }

        /// <summary>
        /// Three stars a game.
        /// </summary>
        public override int GetTotalPossibleStars()
        {
            return games.Count * 3;
        }

        /// <summary>
        /// Seconds played in all the island's games.
        /// </summary>
        public override float TotalPlayedTime()
        {
            float result = 0;
            foreach (TGame game in games.Values)
            {
                result += game.totalPlayedTime;
            }
            return result;
        }

        /// <summary>
        /// The game of that name, or null (with an error logged) when the island has none.
        /// </summary>
        public TGame GetGameData(string gameName)
        {
            TGame result;
            if (!TryGetGameData(gameName, out result))
            {
                Debug.LogErrorFormat("Game {0} does not exist on island {1}!", gameName, name);
                return null;
            }
            return result;
        }

        public bool TryGetGameData(string gameName, out TGame data)
        {
            if (gameName == null)
            {
                data = null;
                return false;
            }
            return games.TryGetValue(gameName, out data);
        }

        /// <summary>
        /// Opens the island without the stars it asks for (the player paid for it): the star
        /// requirement drops to zero, so IsUnlocked then depends only on the parent being
        /// unlocked. The requirement comes from the bundled data and returns with the next Load;
        /// IslandsManager unlocks the island again when the save holds it as open (wasUnlocked).
        /// </summary>
        public void Unlock()
        {
            starsToUnlock = 0;
        }

        /// <summary>
        /// Run after the bundled data is read: links every game back to this island and gives a
        /// game without a name the key it is stored under.
        /// </summary>
        public void OnAfterDeserialize()
        {
            if (games == null)
            {
                games = new SortedDictionary<string, TGame>();
            }
            foreach (KeyValuePair<string, TGame> pair in games)
            {
                pair.Value.island = this;
                if (string.IsNullOrEmpty(pair.Value.name))
                {
                    pair.Value.name = pair.Key;
                }
            }
        }
    }
}
