/*
 * Drives a badge that shows how many free plays a game has left, hides itself when none remain and
 * no ad path exists, or swaps the counter for an ad or no-ads icon and sets `CanPlayGame` and
 * `HasToWatchAd` for callers to read. `ShowBadge` runs `Setup` with specific game data, and
 * `Start` runs it with none only if `ShowBadge` has not already done so. Negative counts are shown
 * as an enlarged infinity sign.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameOfTheDay : MonoBehaviour
{

    public Text counter;
    public Image counterBg;
    public Image adsImage;
    public Image noAdsImage;

    public bool CanPlayGame
    {
        get;
        private set;
    }

    public bool HasToWatchAd
    {
        get;
        private set;
    }

    public int fontSize = 30;

    /// <summary>
    /// True once `Setup` has finished a visible layout; the early-hide path leaves it false.
    /// </summary>
    bool setuped;

    public void ShowBadge( IslandsManager.GameData gameData )
    {
        Setup(gameData);
    }

    void Setup( IslandsManager.GameData gameData = null )
    {
        IslandsManager islandManager = IslandsManager.Instance;
        // Without game data the count starts at 0, so only the manager's count below is used.
        int val = gameData != null ? gameData.RemainingFreePlay : 0;
        // The casts to object force a reference comparison, so this branch runs only for the exact
        // game-of-the-day instance and not for equal-looking data.
        if (gameData == null || (object)gameData == (object)islandManager.GameOfTheDay)
        {
            int remaining = islandManager.RemainingFreePlay;
            // A negative manager count overrides the sum: game 2 and manager 3 give 5, but game 2
            // and manager -1 give -1 (infinite).
            if (remaining < 0)
                val = remaining;
            else
                val += remaining;
        }

        if (adsImage != null)
            adsImage.enabled = false;
        if (noAdsImage != null)
            noAdsImage.enabled = false;
        counter.enabled = true;
        CanPlayGame = true;
        HasToWatchAd = false;
        // Zero plays left is only playable through the additional-data ad path; otherwise the
        // badge is hidden.
        if (val == 0)
        {
            var additionalData = gameData as IslandsManagerTypes.AdditionalGameData;
            if (additionalData != null && additionalData.HaveToWatchAd)
            {
                // Pokazujemy odpowiednia informacje
                counter.enabled = false;

                PlayerManager playerManager = PlayerManager.Instance;
                // An ad is required when there is no internet time or when the game is not free at
                // the current time.
                HasToWatchAd = !playerManager.HasInternetTime || !additionalData.IsFree(PlayerManager.Instance.UtcNow);
                if (HasToWatchAd)
                {
                    // Trzeba obejrzec film reklamowy
                    if (!AdManager.Instance.CanShowRewardVideo())
                    {
                        // Nie mozna obejrzec wiec nie wejdziemy do gry
                        CanPlayGame = false;
                        noAdsImage.enabled = true;
                    }
                    else
                    {
                        adsImage.enabled = true;
                    }
                }
            }
            else
            {
                // Returning here leaves `setuped` false, so a later `Start` still runs `Setup`
                // with no game data.
                gameObject.SetActive(false);
                return;
            }
        }
        else if (val < 0)
        {
            counter.text = "∞";
            // With the default 30 the infinity sign is drawn at 48.
            counter.fontSize = Mathf.FloorToInt(fontSize * 1.6f);
        }
        else
        {
            counter.text = val.ToString();
            counter.fontSize = fontSize;
        }
        setuped = true;
        gameObject.SetActive(true);
    }

    public void Start()
    {
        // Ostatecznie gdzie to ukryjemy ustaiamy w Start, aby oszczedzic sobie jakos czasu za kazdym razem, gdy stamtad korzystamy
        if (!setuped)
            Setup();
    }
}
