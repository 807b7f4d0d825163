/*
 * Keeps a rolling queue of daily featured games and a daily free-play counter. Slot 0 of
 * gamesQueue is today's game and slot i is the game i days ahead. UpdateQueue creates, resizes and
 * shifts the queue as calendar days pass, refills vacated slots with random games from unlocked
 * islands through FillQueue, and resets the play counter on a new day. UpdateQueue and
 * IncrementPlayCount save through IslandsManager after they change state. PostNotifications
 * announces whatever the queue holds, so it should run after UpdateQueue.
 */
using System;
using System.Linq;
using Managers;
using UnityEngine;

[GenManagerSerialization]
public class GameOfTheDayData
{
    [Serializable]
    public struct GamePair
    {
        public string island;
        public string game;

        /// <summary>
        /// Looked up through IslandsManager on every access; only the island and game names are
        /// stored.
        /// </summary>
        public IslandsManager.GameData GameData
        {
            get
            {
                return IslandsManager.Instance.GetGameData(island, game);
            }
        }
    }

    /// <summary>
    /// Zero or below means unlimited free plays, as CanFreePlay and RemainingFreePlay read it.
    /// </summary>
    [ManagerSerializableField]
    public int maxPlayCount = -1;
    /// <summary>
    /// Queue length in days, clamped to 1..10 by OnAfterDeserialize.
    /// </summary>
    [ManagerSerializableField]
    public int daysToGenerate = 3;

    [CloudField, ManagerLoadableField]
    public GamePair[] gamesQueue;
    [CloudField, ManagerLoadableField]
    public DateTime generationStarted;
    [CloudField, ManagerLoadableField]
    public DateTime lastPlay;
    [CloudField, ManagerLoadableField]
    public int totalPlays;

    public bool CanFreePlay
    {
        get
        {
            return maxPlayCount <= 0 || totalPlays < maxPlayCount;
        }
    }

    public IslandsManager.GameData CurrentGame
    {
        get
        {
            // A missing queue is built on first access, and building it also saves data.
            if (gamesQueue == null)
                UpdateQueue();

            return gamesQueue[0].GameData;
        }
    }

    /// <summary>
    /// Returns -1 for unlimited; otherwise the plays left today, e.g. max 3 with 1 play gives 2.
    /// </summary>
    public int RemainingFreePlay
    {
        get
        {
            if (maxPlayCount <= 0)
            {
                return -1;
            }
            else
            {
                return maxPlayCount - totalPlays;
            }
        }
    }

    public void UpdateQueue()
    {
        DateTime currentTime = DateTime.UtcNow;

        if (gamesQueue == null)
        {
            generationStarted = currentTime;
            gamesQueue = new GamePair[daysToGenerate];
            FillQueue();
        }
        else
        {
            // Resizing keeps the leading entries. Growing from 2 to 3 copies both and draws only
            // slot 2; shrinking from 3 to 2 drops the last slot without redrawing.
            if (gamesQueue.Length != daysToGenerate)
            {
                var newQueue = new GamePair[daysToGenerate];
                Array.Copy(gamesQueue, newQueue, Math.Min(gamesQueue.Length, (newQueue.Length)));
                int oldLength = gamesQueue.Length;
                gamesQueue = newQueue;
                if (newQueue.Length > oldLength)
                {
                    FillQueue(oldLength);
                }
            }

            if (Utils.HasDayChanged(currentTime, generationStarted))
            {
                // The day count is the number of calendar days between the dates, so 1.2 days
                // counts as 1 or 2. With a queue of 3 and 2 days passed, entry 2 moves to 0 and
                // slots 1 and 2 are refilled.
                int daysPassed = (int)Math.Round((currentTime.Date - generationStarted.Date).TotalDays);
                // A gap of the whole queue length or more leaves nothing to keep. A zero or
                // negative gap, where the stored start is on or after today's date, cannot be
                // shifted. Both cases redraw every slot.
                if (daysPassed >= gamesQueue.Length || daysPassed <= 0)
                {
                    FillQueue();
                }
                else
                {
                    for (int i = 0; i < gamesQueue.Length - daysPassed; ++i)
                    {
                        gamesQueue[i] = gamesQueue[i + daysPassed];
                    }
                    FillQueue(gamesQueue.Length - daysPassed);
                }
                // Moving the start to now makes the next day count relative to this shift.
                generationStarted = currentTime;
            }
        }

        // A new day since the last play starts the free-play count over.
        if (Utils.HasDayChanged(lastPlay, currentTime))
        {
            lastPlay = currentTime;
            totalPlays = 0;
        }

        IslandsManager.Instance.SaveData();
    }

    /// <summary>
    /// Draws from all games of unlocked islands. It re-rolls while the pick has the same game name
    /// as the previous slot, unless only one game exists, so consecutive days differ when possible.
    /// Slot from is checked against the kept slot just before it.
    /// </summary>
    private void FillQueue(int from = 0)
    {
        var games = IslandsManager.Instance.islands.Values.Where(island => island.IsUnlocked()).SelectMany(island => island.games.Values).ToArray();
        for (int i = from; i < gamesQueue.Length; ++i)
        {
            var game = games.RandomElement();
            while (i > 0 && games.Length > 1 && game.name == gamesQueue[i-1].game)
                game = games.RandomElement();

            gamesQueue[i] = new GamePair()
            {
                island = game.island.name,
                game = game.name
            };
        }
    }

    public void PostNotifications()
    {
        var nm = NotificationsManager.Instance;
        var tm = TranslationManager.Instance;
        var dateTime = DateTime.Now;

        // Earlier game-of-the-day reminders are removed first so repeated calls do not stack
        // duplicates.
        nm.RemoveScheduledNotifications(NotificationsManager.NotificationDataType.GameOfTheDay);

        // Slot 0 is today's game, so reminders start at slot 1, each i days after local now. The
        // payload carries island.game and the day offset.
        for (int i = 1; i < gamesQueue.Length; ++i)
        {
            GamePair gamePair = gamesQueue[i];
            nm.ScheduleNotification(dateTime + TimeSpan.FromDays(i),
                NotificationsManager.NotificationDataType.GameOfTheDay,
                tm.GetTranslation(TranslationManager.DefinedTranslationGropus.Notifications, "gameoftheday_title"),
                tm.GetTranslationFormat(TranslationManager.DefinedTranslationGropus.Notifications, "gameoftheday_body", tm.GetTranslation(TranslationManager.DefinedTranslationGropus.GameNames, gamePair.game)),
                new System.Collections.Generic.Dictionary<string, string>() {
                    { "d.1", string.Format("{0}.{1}", gamePair.island, gamePair.game) },
                    { "value", i.ToString() }
                }
            );
        }
    }

    public void IncrementPlayCount()
    {
        DateTime currentTime = DateTime.UtcNow;

        // The first play on a new day sets the count to 1 instead of adding to yesterday's total.
        if (Utils.HasDayChanged(currentTime, lastPlay))
            totalPlays = 1;
        else
            ++totalPlays;

        lastPlay = currentTime;

        IslandsManager.Instance.SaveData();
    }

    public void OnAfterDeserialize()
    {
        // Clamps to 1..10: 0 becomes 1, and 12 becomes 10.
        if (daysToGenerate <= 0)
            daysToGenerate = 1;
        else if (daysToGenerate >= 10)
            daysToGenerate = 10;
    }

    public void OnAfterDeserializeData()
    {
        // An empty loaded queue becomes null so CurrentGame or UpdateQueue rebuilds it from
        // scratch.
        if (gamesQueue.Length == 0)
            gamesQueue = null;
    }

    public void RedrawNextGames()
    {
        // Keeps today's slot 0 and redraws the rest; unlike UpdateQueue, it does not save.
        FillQueue(1);
    }
}
