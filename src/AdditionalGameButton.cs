/*
 * Drives one additional-game button on an island. In Awake it loads its game data using the
 * object's name, then RefreshState shows either the playable icon or the locked overlay with an
 * unlock countdown, plus a free badge and up to three stars. Clicks go to the parent
 * AdditionalIsland, which calls Select or Deselect. When internet time is missing, a coroutine
 * keeps fetching it and refreshes the button once it arrives.
 */
using System.Collections;
using System.Linq;
using Satsuma;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

[DisallowMultipleComponent]
public class AdditionalGameButton : MonoBehaviour, IPointerClickHandler
{
    [Header ("Technical")]
    public string sceneToLoad;

    [Header("Inner objects")]
    public Image selectionImage;
    public GameObject freeStatus;
    public GameObject newStatus;
    public GameObject iconObject;
    public GameObject lockedObject;

    [Header("Configuration")]
    public Sprite selectedSprite;
    public Sprite selectedWithStarsSprite;

    private IslandsManagerTypes.AdditionalGameData data;

    public IslandsManagerTypes.AdditionalGameData GameData
    {
        get { return data; }
    }

    public bool IsGameActive
    {
        get
        {
            return iconObject.activeSelf;
        }
    }

    public bool IsSelected
    {
        get
        {
            return selectionImage.gameObject.activeSelf;
        }
    }

    public void Awake()
    {
        // The object's name is the lookup argument, so renaming the object in the scene changes
        // which game data it gets.
        data = IslandsManager.Instance.GetAdditonalGameData(gameObject.name);

        RefreshState();
    }

    public void Select()
    {
        selectionImage.gameObject.SetActive(true);
        // Games already played use the sprite variant with stars.
        selectionImage.sprite = GameData.alreadyPlayed ? selectedWithStarsSprite : selectedSprite;
    }

    public void Deselect()
    {
        selectionImage.gameObject.SetActive(false);
    }

    public void RefreshState()
    {
        PlayerManager player = PlayerManager.Instance;
        System.DateTime time = player.UtcNow;

        // The stored last state is advanced only when the time comes from the internet; otherwise
        // the previous state is kept.
        if (player.HasInternetTime)
        {
            GameData.UpdateLastState(time);
        }

        // A game counts as active only when it is within its active period and its stored last
        // state is not Locked.
        bool active = GameData.IsActive(time) && GameData.LastState != IslandsManagerTypes.AdditionalGameData.State.Locked;
        bool free = GameData.IsFree(time);

        lockedObject.SetActive(!active);
        iconObject.SetActive(active);

        if (!active)
        {
            TextTimer daysToUnlock = lockedObject.GetComponentInChildren<TextTimer>();

            if (daysToUnlock != null)
            {
                System.TimeSpan remainingTime = GameData.freeFrom - time;
                // The countdown starts only while freeFrom is still ahead: freeFrom two days later
                // gives a 48-hour timer, while a past date leaves the timer untouched.
                if (remainingTime.TotalSeconds > 0)
                {
                    daysToUnlock.StartTimer(remainingTime);
                }
            }
        }

        if (!player.HasInternetTime)
        {
            // Free and locked buttons depend on the time, so they are refreshed again once
            // internet time arrives.
            if (free || !active)
            {
                StartCoroutine(WaitForInternetTime());
            }
        }

        freeStatus.SetActive(free);
        newStatus.SetActive(false);

        // First throws if no child is named "stars", so every button needs one.
        GameObject starsObject = UnityQuery.GameObjects.GetChildren(gameObject).First(child => child.name == "stars");
        if (data.alreadyPlayed)
        {
            Transform stars = starsObject.transform;
            starsObject.SetActive(true);
            // Stars fill from the last child backwards: totalStars 2 enables children 2 and 1 and
            // disables child 0.
            for (int i = 0; i < data.totalStars; i++)
            {
                stars.GetChild(2 - i).GetComponent<Image>().enabled = true; 
            }

            for (int i = data.totalStars; i < 3; i++)
            {
                stars.GetChild(2 - i).GetComponent<Image>().enabled = false; 
            }
        }
        else
        {
            starsObject.SetActive(false);
        }
    }

    private IEnumerator WaitForInternetTime()
    {
        PlayerManager player = PlayerManager.Instance;
        if (!player.HasInternetTime)
        {
            // The fetch is advanced one MoveNext per frame until it finishes.
            IEnumerator action = player.GetInternetTime();
            while (action.MoveNext()) yield return null;
        }

        if (player.HasInternetTime)
        {
            RefreshState();

            if (IsSelected)
            {
                // Re-runs selection through the island, so a selected button reflects its
                // refreshed state.
                OnPointerClick(null);
            }
        }
        else
        {
            // With still no internet time, a new coroutine retries the fetch, and this repeats
            // until it succeeds.
            StartCoroutine(WaitForInternetTime());
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        AdditionalIsland island = gameObject.GetComponentInParent<AdditionalIsland>();

        if (island != null)
        {
            // Selection is handled by the parent island; a button outside an island ignores
            // clicks.
            island.SelectGame(this);
        }
    }

    private void LaunchGame()
    {
        var mainUI = GameObject.FindGameObjectWithTag("MainUI").GetComponent<MainUI>();
        // Opens the pre-game popup on the MainUI-tagged object, passing this button's scene and
        // data.
        mainUI.preGamePopup.GetComponent<PreGamePopup>().ShowPopup(sceneToLoad, data);
    }
}
