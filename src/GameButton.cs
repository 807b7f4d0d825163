/*
 * Map button for one mini-game. On Start it looks up its game record using the names of its parent
 * island object and of its own object. It then pulses its "light" child, shows or hides the
 * game-of-the-day badge, and shows the star row if the game was already played. A click goes
 * through a lives check: it either opens the pre-game popup with the scene name and the record, or
 * first runs the no-lives popup and then retries. Score sync events and app resume re-run the star
 * and badge refresh, and the subscription made in Start is removed in OnDestroy.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;

[RequireComponent(typeof(Button))]
[DisallowMultipleComponent]
public class GameButton : MonoBehaviour, IPointerClickHandler
{
    public string sceneToLoad;
    IslandsManager.GameData data = null;
    GameObject badge;

    public IslandsManager.GameData GameData
    {
        get
        {
            return data;
        }
    }

    public void Start()
    {
        IslandPlaceholder island = GetComponentInParent<IslandPlaceholder>();
        data = IslandsManager.Instance.GetGameData(island.gameObject.name, gameObject.name);
        
        // setup light
        Transform lightChild = transform.Find("light");
        lightChild.GetComponent<Image>().color = new Color(0.8f, 0.5f, 0.5f);
        // Fades from the reddish start tint to white over 4 s and back, forever. The random start
        // delay of 0 to 5 s keeps buttons on the same map from pulsing in step.
        lightChild.GetComponent<Image>().DOColor(Color.white, 4f).SetLoops(-1, LoopType.Yoyo).SetDelay(Random.Range(0f, 5f));

        UpdateGameOfTheDay();
        RefreshState();

        SocialManager.Instance.OnPlayerScoresSynchronized += OnPlayerScoresSynchronized;
    }

    public void UpdateGameOfTheDay()
    {
        // Compares by reference with the manager's current game of the day. The badge is created
        // once and kept until another game is chosen, then destroyed.
        if (GameData == IslandsManager.Instance.GameOfTheDay)
        {
            if (badge == null)
            {
                MainUI mainUI = GameObject.FindGameObjectWithTag("MainUI").GetComponent<MainUI>();
                badge = Object.Instantiate(mainUI.gameOfTheDayBadge);
                badge.transform.SetParent(transform, false);

                Transform lightChild = transform.Find("light");
                if (lightChild)
                {
                    // Places the badge 30 world units below the light child, keeping its x and z.
                    badge.transform.position = badge.transform.position.SetY(lightChild.position.y - 30);
                }
            }
        }
        else if (badge != null)
        {
            Destroy(badge);
            badge = null;
        }
    }

    public void SetReconnected()
    {
        RefreshState();
    }

    void RefreshState()
    {
        Transform stars = null;
        // Picks the child named "stars", and the search stops at the first match.
        for (int i=0; i < transform.childCount; i++)
        {
            stars = transform.GetChild(i);
            if (stars.name == "stars")
            {
                break;
            }
        }
        float yoffset = 20;

        // The star row and the button's vertical shift are toggled together: showing the row moves
        // the button up 20 and hiding it moves it back down. The activeSelf checks keep the shift
        // from being applied twice.
        if (data.alreadyPlayed)
        {
            // show stars
            if (!stars.gameObject.activeSelf)
            {
                // we need to adjust position
                MoveSelf(yoffset);
                stars.gameObject.SetActive(true);
            }

            // Stars are filled from the last child backwards. With totalStars 2, children 2 and 1
            // are enabled here and child 0 is disabled by the next loop.
            for (int i = 0; i < data.totalStars; i++)
            {
                // Reverse index
                stars.GetChild(2 - i).GetComponent<Image>().enabled = true;
            }

            for (int i = data.totalStars; i < 3; i++)
            {
                // Reverse index
                stars.GetChild(2 - i).GetComponent<Image>().enabled = false;
            }
        }
        else if (stars.gameObject.activeSelf)
        {
            // we need to adjust position
            MoveSelf(-yoffset);
            stars.gameObject.SetActive(false);
        }
    }

    public void OnDestroy()
    {
        SocialManager.Instance.OnPlayerScoresSynchronized -= OnPlayerScoresSynchronized;
    }

    void OnPlayerScoresSynchronized(List<string> islands)
    {
        // Refreshes only when the sync includes this button's island. data stays null until Start
        // has run.
        if (gameObject.activeSelf && data != null && islands.Contains(data.island.name))
        {
            RefreshState();
        }
    }

    public bool IsLocked()
    {
        // A button with no Island above it counts as locked.
        Island parentIsland = GetComponentInParent<Island>();
        if (parentIsland == null)
        {
            return true;
        }
        return parentIsland.locked;
    }

    void MoveSelf(float yoffset)
    {
        // The button moves by yoffset and its light child moves the opposite way in the button's
        // local space, so the light keeps its place. For 20, the button goes up 20 and the light's
        // local y drops by 20.
        transform.localPosition = transform.localPosition.SetY(transform.localPosition.y + yoffset);
        Transform lightChild = transform.Find("light");
        lightChild.localPosition = lightChild.localPosition.SetY(lightChild.localPosition.y - yoffset);
    }

    // onclick
    public void OnPointerClick(PointerEventData eventData)
    {
        if (GetComponent<Button>().interactable == false)
        {
            // button is not active, nothing to do
            return;
        }

        UberManager.Instance.PlayUISound("clickDefault");

        // Without enough lives the no-lives popup runs first, and LaunchGame is reached only once
        // lives are available.
        if(PlayerManager.Instance.HasLifesToStartGame(GameData) == false)
        {
            StartCoroutine(WaitForLifes());
        }
        else
        {
            LaunchGame();
        }
    }

    IEnumerator WaitForLifes()
    {
        MainUI mainUI = GameObject.FindGameObjectWithTag("MainUI").GetComponent<MainUI>();
        IEnumerator result = mainUI.noLifesPopup.NoMoreLifes();
        // Steps the popup's enumerator once per frame instead of handing it to Unity, so this loop
        // ends when the popup's routine finishes.
        while (result.MoveNext())
        {
            yield return null;
        }
        // If the popup left the player with lives, the click is replayed. OnPointerClick does not
        // use its event argument, so null is passed.
        if(PlayerManager.Instance.HasLifesToStartGame(GameData))
        {
            // retry
            OnPointerClick(null);
        }
    }

    void LaunchGame()
    {
        MainUI mainUI = GameObject.FindGameObjectWithTag("MainUI").GetComponent<MainUI>();
        mainUI.preGamePopup.GetComponent<PreGamePopup>().ShowPopup(sceneToLoad, GameData);
    }

    public void OnApplicationPause(bool pause)
    {
        if (!pause)
        {
            // Only on resume is the badge re-checked against the current game of the day; pausing
            // changes nothing.
            UpdateGameOfTheDay();
        }
    }
}
