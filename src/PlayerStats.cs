/*
 * Holds player achievement statistics marked for cloud and manager loading, plus game totals
 * computed from the islands manager. Two fields name OnMissingPlayerBeforeStats in their
 * attributes, and that method assigns fallback values for PlayerBeforeStats and FirstRun by field
 * name.
 */
using System;
using UnityEngine;
using System.Linq;



/* The class represents the player stats that we wish to be loaded from cloud. 
 */
[Managers.GenManagerSerialization]
public class PlayerStats
{
    //--------ACHIEVEMENT FIELDS----------//
    [Managers.CloudField]
    [Managers.ManagerLoadableField]
    public float MostExpensiveRealPurchase;
    [Managers.ManagerLoadableField]
    [Managers.CloudField]
    public int MostExpensiveGoldPurchase;
    [Managers.CloudField]
    [Managers.ManagerLoadableField]
    public float TotalMoneySpent;
    [Managers.CloudField]
    [Managers.ManagerLoadableField]
    public int GiftsSentToFriends;
    [Managers.ManagerLoadableField]
    [Managers.CloudField]
    public int GiftsClaimedFromFriends;
    [Managers.ManagerLoadableField]
    [Managers.CloudField]
    public DateTime LastTimeGiftSent;
    [Managers.ManagerLoadableField]
    [Managers.CloudField]
    public DateTime LastTimeGiftClaimed;
    /// <summary>
    /// Shares the missing-value handler with FirstRun through the same attribute arguments.
    /// </summary>
    [Managers.CloudField(null, false, "OnMissingPlayerBeforeStats")]
    [Managers.ManagerLoadableField(null, false, "OnMissingPlayerBeforeStats")]
    public bool PlayerBeforeStats;
    /// <summary>
    /// Starts as the current UTC time when the object is built, and OnMissingPlayerBeforeStats
    /// replaces it with DateTime.MinValue.
    /// </summary>
    [Managers.ManagerLoadableField(null, false, "OnMissingPlayerBeforeStats")]
    [Managers.CloudField(null, false, "OnMissingPlayerBeforeStats")]
    public DateTime FirstRun = DateTime.UtcNow;

    //--------PLAYER FIELDS----------//
    public ulong TotalGamesLost
    {
        // Recomputed on every read by summing totalLosts across every game of every island, and
        // nothing is cached.
        get
        {
            ulong losts = 0;

            foreach (IslandsManagerTypes.IslandData island in IslandsManager.Instance.islands.Values)
            {
                foreach (IslandsManager.GameData minigame in island.games.Values)
                    losts += minigame.totalLosts;
            }
            return losts;
        }
    }
    public ulong TotalGamesPlayed
    {
        get
        {
            ulong playedCount = 0;

            foreach (IslandsManagerTypes.IslandData island in IslandsManager.Instance.islands.Values)
            {
                foreach (IslandsManager.GameData minigame in island.games.Values)
                    playedCount += minigame.timesPlayed;
            }
            return playedCount;
        }
    }
    public double GamesLoseRatio
    {
        get
        {
            // The ulong totals are divided as doubles, so with zero games played the result is NaN
            // or infinity instead of an exception.
            return (double)TotalGamesLost / TotalGamesPlayed;
        }
    }

    public void OnMissingPlayerBeforeStats(string fieldName)
    {
        // Any other field name falls through unchanged, and only these two fields get fallback
        // values.
        switch (fieldName) {
            case "PlayerBeforeStats":
                PlayerBeforeStats = true;
                break;
            case "FirstRun":
                FirstRun = DateTime.MinValue;
                break;
        }
    }

}
