using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// Map HUD showing how close the next locked island is to unlocking: the stars gathered on the
/// island before it against the stars it asks for, as text and as a bar. With every island
/// unlocked there is nothing to show and it turns itself off. While an island's unlock animation
/// runs it shows that island filling up, then moves on to the next locked one.
/// </summary>
[DisallowMultipleComponent]
public class IslandProgressIndicator : MonoBehaviour
{
    public Text progressText;
    public Image progressBar;

    /// <summary>
    /// Part of the unlock animation's time that the bar takes to fill.
    /// </summary>
    public float fillTimePart = 0.5f;

    private bool animating;

    public void Start()
    {
        // The first activation sets itself up here; later refreshes come through Init. An unlock
        // animation that began before this first frame keeps the display until it ends.
        if (!animating)
        {
            Init();
        }
    }

    /// <summary>
    /// Shows the next locked island's progress, or turns the indicator off when there is none.
    /// </summary>
    public void Init()
    {
        // A running unlock animation ends with Init itself, so a refresh meanwhile is left to it.
        if (animating)
        {
            return;
        }

        Island island = FindNextLockedIsland();
        if (island == null)
        {
            gameObject.SetActive(false);
            return;
        }

        if (progressBar != null)
        {
            progressBar.DOKill();
            progressBar.fillAmount = island.GetUnlockProgress();
        }
        if (progressText != null)
        {
            progressText.text = island.GetUnlockProgressString();
        }
    }

    /// <summary>
    /// Fills the bar for the island being unlocked over part of the animation's time, and after
    /// the whole time shows the next locked island.
    /// </summary>
    public void ShowAnimation(Island island, float time)
    {
        StopAllCoroutines();
        StartCoroutine(UnlockAnimation(island, time));
    }

    private IEnumerator UnlockAnimation(Island island, float time)
    {
        animating = true;

        // An island bought with gold asks for no stars, so its "stars / needed" text would read
        // "0 / 0"; the text then stays as it was and only the bar fills.
        if (progressText != null && island.GetStarsToUnlock() > 0)
        {
            progressText.text = island.GetUnlockProgressString();
        }

        float fillTime = time * Mathf.Clamp01(fillTimePart);
        if (progressBar != null)
        {
            progressBar.DOKill();
            progressBar.DOFillAmount(1f, fillTime).SetEase(Ease.OutSine);
        }

        yield return new WaitForSeconds(time);

        animating = false;
        Init();
    }

    /// <summary>
    /// Walks the island chain from the first island to the first one still locked, and finds its
    /// map object by name; null when all are unlocked or the map does not hold that island.
    /// </summary>
    private Island FindNextLockedIsland()
    {
        IslandsManagerTypes.IslandData data = IslandsManager.Instance.firstIsland;
        while (data != null && data.IsUnlocked())
        {
            data = data.GetNextIsland();
        }

        // The first island is always unlocked, so a locked one found here has a parent island to
        // count stars on.
        if (data == null || data.GetParentIsland() == null)
        {
            return null;
        }

        string islandName = data.name;
        return FindObjectsOfType<Island>().FirstOrDefault(island => island.name == islandName);
    }
}
