/*
 * Map island that keeps its lock state in step with its record from IslandsManager, looked up by
 * the object's name. RefreshState compares the saved wasUnlocked flag with the record's current
 * IsUnlocked. On a change it saves, logs a timing hit, and, when the island is newly unlocked,
 * locks popups and runs the cloud animation, which ends by applying the lock state and releasing
 * popups. A lock change also toggles the lock object, the child Buttons and the child MapButtons.
 * A score sync can unlock the island directly without the animation, and the helpers report star
 * progress measured on the parent island.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System.Linq;

[DisallowMultipleComponent]
public class Island : MonoBehaviour
{
    public GameObject lockObject;
    public bool locked = true;
    /// <summary>
    /// Cached record from IslandsManager, filled lazily by GetData and shared by every helper
    /// below.
    /// </summary>
    IslandsManagerTypes.IslandData data;
    /// <summary>
    /// Handle of the running unlock animation, kept so that a new unlock stops the old one. It is
    /// cleared when the animation ends.
    /// </summary>
    Coroutine animCouroutine = null;

    public void SetLocked(bool isLocked)
    {
        locked = isLocked;
        SetLockObject();
    }

    public void UpdateLock()
    {
        // Applies the record's state without touching wasUnlocked, so unlike RefreshState it never
        // saves, logs or animates.
        SetLocked(data.IsUnlocked() == false);
    }

    void SetLockObject()
    {
        // With no lock object assigned, neither the lock visual nor the buttons are updated.
        if (lockObject != null)
        {
            lockObject.SetActive(locked);
            UpdateButtons();
        }
    }

    public void UpdateButtons()
    {
        foreach (Button b in GetComponentsInChildren<Button>())
        {
            b.interactable = !locked;
        }

        // The true argument includes inactive children, so MapButtons on hidden objects are
        // toggled too, while Buttons are gathered only from active ones.
        foreach (MapButton mb in GetComponentsInChildren<MapButton>(true))
        {
            mb.enabled = !locked;
        }
    }

	public void Start()
	{
        GetData();
        RefreshState();

        SocialManager.Instance.OnPlayerScoresSynchronized += OnPlayerScoresSynchronized;
	}

    internal void RefreshState()
    {
        // wasUnlocked is the persisted state from the last transition. Any difference from
        // IsUnlocked counts as a transition, in either direction.
        bool wasUnlocked = data.wasUnlocked;
        bool nowIsUnlocked = data.IsUnlocked();

        // When the island is newly unlocked, the lock object is hidden here, then reactivated by
        // UnlockIslandAnimation so its clouds can be moved away before UpdateLock hides it again.
        locked = !nowIsUnlocked;

        SetLockObject();

        if (wasUnlocked != nowIsUnlocked)
        {
            // island was unlocked

            // save new state
            data.wasUnlocked = nowIsUnlocked;
            IslandsManager.Instance.SaveData();

            // log progression
            if (GoogleAnalyticsV4.instance != null)
            {
                // The interval is the player's total time in mini-games, in milliseconds, at the
                // moment of the transition.
                GoogleAnalyticsV4.instance.LogTiming(new TimingHitBuilder()
                    .SetTimingCategory("Progress")
                    .SetTimingName("Unlock island")
                    .SetTimingLabel(data.name)
                    .SetTimingInterval((long)PlayerManager.Instance.TotalTimeInMinigames.TotalMilliseconds));
            }

            if (nowIsUnlocked)
            {
                // play the unlock animation
                GameObject mainUIObj = GameObject.FindGameObjectWithTag("MainUI");
                if (mainUIObj != null)
                {
                    // Blocks popups while the animation plays; the argument says whether any
                    // message dialogs are active. UnlockIslandAnimation releases popups in each of
                    // its branches.
                    mainUIObj.GetComponent<MainUI>().LockPopups(MessagesManager.Instance.GetAllActiveMessageDialogs().Count > 0);
                }
                if (animCouroutine != null)
                {
                    StopCoroutine(animCouroutine);
                }
                animCouroutine = StartCoroutine(UnlockIslandAnimation());
            }

        }
    }

    public void OnDestroy()
    {
        SocialManager.Instance.OnPlayerScoresSynchronized -= OnPlayerScoresSynchronized;
    }

    void OnPlayerScoresSynchronized(List<string> islands)
    {
        // Reacts only to an unlock not yet recorded. Because wasUnlocked is set here, a later
        // RefreshState sees no transition, so no save, log or animation follows from this path.
        if (gameObject.activeSelf && data != null && data.IsUnlocked() && !data.wasUnlocked)
        {
            data.wasUnlocked = true;
            SetLocked(false);

            MapPositionSaver mapPositionSaver = GetComponentInParent<MapPositionSaver>();
            if (mapPositionSaver != null)
            {
                mapPositionSaver.ProgressChanged();
            }
        }
    }

    #region Helper methods
    internal IslandsManagerTypes.IslandData GetData()
    {
        if (data == null)
        {
            data = IslandsManager.Instance.GetIslandData(gameObject.name);
        }
        return data;
    }



    internal int GetParentTotalStars()
    {
        GetData();
        return data.GetParentIsland().GetTotalStars();
    }

    internal int GetStarsToUnlock()
    {
        GetData();
        return data.starsToUnlock;
    }

    internal float GetUnlockProgress()
    {
        GetData();
        // Ratio of the parent island's stars to the stars needed, capped at 1. For example, 7 of
        // 10 gives 0.7 and 12 of 10 gives 1.
        return Mathf.Min((float)data.GetParentIsland().GetTotalStars() / (float)data.starsToUnlock, 1.0f);
    }

    internal string GetUnlockProgressString()
    {
        GetData();
        // The shown count is capped too: 7 of 10 reads "7 / 10" and 12 of 10 reads "10 / 10".
        return string.Format("{0} / {1}", Mathf.Min(data.starsToUnlock, data.GetParentIsland().GetTotalStars()), data.starsToUnlock);
    }

    internal bool IsPreviousIslandLocked()
    {
        return GetData().GetParentIsland().IsUnlocked() == false;
    }

    #endregion

    #region Unlock animation
    int GetIndex()
    {
        GetData();
        int index = 0;
        IslandsManagerTypes.IslandData i = IslandsManager.Instance.firstIsland;
        // Walks the island chain from the first island. The result is this island's position, or
        // the chain length if the island is not found.
        while (i != null && i != data)
        {
            i = i.GetNextIsland(); 
            ++index;
        }
        return index;
    }

    private void EnsureVisibilty()
    {
        float c = 0.53f;
        // The scroll position grows with the island index, offset by 0.53 and scaled by 1.2 over
        // the island count. Index 3 of 10 gives (3 − 0.53) / 10 × 1.2 ≈ 0.296, and index 0 gives
        // 0.
        float y = Mathf.Max(0, GetIndex() - c) / IslandsManager.Instance.islands.Count * 1.2f;
        GetComponentInParent<ScrollRect>().verticalNormalizedPosition = y;
    }
       
    public IEnumerator UnlockIslandAnimation(float time = 8.0f)
    {
        if (lockObject != null)
        {
            lockObject.SetActive(true);

            EnsureVisibilty();
            // wait for sync
            MapPositionSaver loader = FindObjectOfType<MapPositionSaver>();
            // The animation does not start until any map position load has finished; without a
            // saver it goes on at once.
            while (loader != null && loader.isLoading)
            {
                yield return null;
            }

            //Handle progress indicator
            IslandProgressIndicator pI = FindObjectOfType<MainMap>().progressIndicator;  
                 
            pI.gameObject.SetActive(true);
            if (pI.gameObject.activeSelf)
            {
                pI.ShowAnimation(this, time);
            }


            Vector3 rightcorner = Camera.main.ViewportToWorldPoint(Vector2.one);
            Vector3 leftcorner = Camera.main.ViewportToWorldPoint(Vector2.zero);
            // Sorted bottom to top, so the first and last clouds give the vertical span used for
            // staggering.
            IslandLockCloud[] clouds = GetComponentsInChildren<IslandLockCloud>().OrderBy(c => c.transform.position.y).ToArray();
            // Needs two clouds for a nonzero span, so a single cloud takes the else branch and is
            // not moved.
            if (clouds.Length > 1)
            {
                float miny = clouds[0].transform.position.y;
                float ydiff = clouds[clouds.Length - 1].transform.position.y - miny;
                Tween t = null;
                for (int i = 0; i < clouds.Length; ++i)
                {
                    var child = clouds[i].gameObject;

                    // disable cloud self-movement (we will do with dotween)
                    child.GetComponent<IslandLockCloud>().IsPaused = true;

                    Bounds spritebouds = child.GetComponent<SpriteRenderer>().sprite.bounds;
                    // Lower clouds leave first: the delay runs from 0 for the lowest cloud to 2 s
                    // for the highest. Each tween lasts time − delay, so all of them finish
                    // together at time (8 s by default).
                    float delay = (child.transform.position.y - miny) / ydiff * 2.0f;
                    float spritewidth = spritebouds.size.x * child.transform.localScale.x;

                    // choose to which corner to move
                    if (Mathf.Abs(child.transform.position.x - leftcorner.x) < Mathf.Abs(child.transform.position.x - rightcorner.x))
                    {
                        // go left
                        t = child.transform.DOMoveX(leftcorner.x - spritewidth, time - delay);
                    }
                    else
                    {
                        t = child.transform.DOMoveX(rightcorner.x + spritewidth, time - delay);
                    }

                    t.SetDelay(delay);
                }
                // wait until clouds are moved away
                yield return new WaitForSeconds(time * 0.85f);

                // After 85% of the time (6.8 s of 8), the island unlocks and popups are released
                // while the clouds are still finishing.
                UpdateLock();

                GameObject mainUIObj = GameObject.FindGameObjectWithTag("MainUI");
                mainUIObj.GetComponent<MainUI>().UnlockPopups(true);

                // t belongs to the last, highest cloud. Since all tweens end at the same moment,
                // waiting on it covers them all.
                yield return t.WaitForCompletion();
            }
            else
            {
                // No clouds to move away, so the island unlocks and popups are released at once.
                UpdateLock();

                GameObject mainUIObj = GameObject.FindGameObjectWithTag("MainUI");
                mainUIObj.GetComponent<MainUI>().UnlockPopups(true);
            }
        }
        else
        {
            GameObject mainUIObj = GameObject.FindGameObjectWithTag("MainUI");
            mainUIObj.GetComponent<MainUI>().UnlockPopups(true);
        }
        // Clearing the handle marks that no animation is running, so RefreshState has nothing to
        // stop.
        animCouroutine = null;
    }

    #endregion
}
