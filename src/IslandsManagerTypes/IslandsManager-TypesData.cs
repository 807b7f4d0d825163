/*
 * Defines the island records that drive unlock progression. At runtime IslandData links to its
 * parent by reference but persists only the parent's name. OnBeforeSerialize copies the name out,
 * OnSerialize writes it, OnDeserialize reads it back, and SetupParent resolves it to a reference
 * and records this island as the parent's next island. An island with a parent unlocks only when
 * it has games, the parent is unlocked and the parent has earned at least starsToUnlock stars.
 * AdditionalIslandData never unlocks.
 */
using System;
using Managers;
using Managers.Serialization;
using UnityEngine;

namespace IslandsManagerTypes
{
    [Serializable]
    [GenManagerSerialization]
    [ManagerNormalHierarchy]
    public class AdditionalIslandData : GenericIslandData<AdditionalGameData, AdditionalIslandData>
    {
        public override bool IsUnlocked()
        {
            return false;
        }
    }

    [Serializable]
    public abstract class IslandDataBase
    {
        [ManagerSerializableField]
        public int starsToUnlock = 1;
        [ManagerSerializableField, ReadOnlyInInspector]
        public string name = string.Empty;

        public abstract int GetTotalStars();
        public abstract int GetTotalPossibleStars();
        public abstract float TotalPlayedTime();
        public abstract bool IsUnlocked();

        public abstract int GamesCount { get; }
    }

    [Serializable]
    [GenManagerSerialization]
    [ManagerNormalHierarchy]
    public class IslandData : GenericIslandData<IslandsManager.GameData, IslandData>
    {
        [UseInInspector]
        [IslandParentSelectionAttributte]
        protected IslandData parentIsland;
        private IslandData nextIsland;

        [ManagerSerializableField, HideInInspector]
        protected string parentIslandName = string.Empty;

        public void OnSerialize(Serializer serializer)
        {
            serializer.WriteStartField("parentIslandName");
            serializer.Write(parentIslandName);
            serializer.WriteEndField();
        }

        public void OnDeserialize(Deserializer deserializer)
        {
            if (deserializer.EnterField("parentIslandName"))
            {
                deserializer.Read(out parentIslandName);
                deserializer.ExitField();
            }
        }

        /// <summary>
        /// Must run before OnSerialize, which writes parentIslandName as it stands; otherwise a
        /// stale or empty name is persisted.
        /// </summary>
        public void OnBeforeSerialize()
        {
            if (parentIsland != null)
                parentIslandName = parentIsland.name;
            else
                parentIslandName = string.Empty;
        }

        public IslandData GetParentIsland()
        {
            return parentIsland;
        }

        public bool PreviousIslandCleared()
        {
            if (parentIsland == null)
                return true;

            // Same star test as IsUnlocked, but the parent itself need not be unlocked. With
            // starsToUnlock 5, a parent at 4 stars gives false and one at 5 gives true; an island
            // with no games also gives false.
            return games.Count > 0 && !(parentIsland.GetTotalStars() < starsToUnlock);
        }

        public override bool IsUnlocked()
        {
            if (string.IsNullOrEmpty(name))
                return false;

            if (parentIsland == null)
                return true;

            // Recurses up the parent chain, so an island stays locked while any ancestor is
            // locked. A root island unlocks even with no games.
            return games.Count > 0 && parentIsland.IsUnlocked() && !(parentIsland.GetTotalStars() < starsToUnlock);
        }

        /// <summary>
        /// Needs the named island already loaded in the manager. A parent with several children
        /// keeps only the last child set up here as its next island.
        /// </summary>
        internal void SetupParent(IslandsManager manager)
        {
            if (!string.IsNullOrEmpty(parentIslandName))
            {
                parentIsland = manager.GetIslandData(parentIslandName);
                parentIsland.nextIsland = this;
            }
            else
                parentIsland = null;
        }

        public IslandData GetNextIsland()
        {
            return nextIsland;
        }
    }
}
