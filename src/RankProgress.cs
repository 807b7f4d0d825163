using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// Shows a game's rank: the icon of the rank reached and a bar filled with the experience gathered
/// towards the next one. Setup blends from an older rank progress to the game's current one, so the
/// summary shows what the last play added; with equal values the final state is shown at once.
/// </summary>
[DisallowMultipleComponent]
public class RankProgress : MonoBehaviour
{
    /// <summary>
    /// One sprite a rank, from rank 0 (nothing reached yet) to the top rank.
    /// </summary>
    public Sprite[] ranks;
    public Image rankIcon;
    public Image progressBar;

    /// <summary>
    /// Seconds before the blend starts, and the blend's length for one whole rank.
    /// </summary>
    public float animationDelay = 0.5f;
    public float animationTimePerRank = 1.5f;

    private Coroutine blendCoroutine;
    private int shownRank = -1;

    public void Setup(IslandsManager.GameData game, float oldRankProgress)
    {
        float newRankProgress = game.RankProgess;

        if (blendCoroutine != null)
        {
            StopCoroutine(blendCoroutine);
            blendCoroutine = null;
        }

        shownRank = -1;
        // Without an active object no coroutine can run, so the final state is shown directly.
        if (Mathf.Abs(newRankProgress - oldRankProgress) < 0.0001f || !gameObject.activeInHierarchy)
        {
            Show(newRankProgress);
            return;
        }

        Show(oldRankProgress);
        blendCoroutine = StartCoroutine(Blend(oldRankProgress, newRankProgress));
    }

    private IEnumerator Blend(float from, float to)
    {
        yield return new WaitForSeconds(animationDelay);

        // The blend lasts in proportion to the distance, e.g. half a rank takes half the time.
        float duration = Mathf.Abs(to - from) * animationTimePerRank;
        float t = 0f;
        while (t < duration)
        {
            t += Time.deltaTime;
            Show(Mathf.Lerp(from, to, t / duration));
            yield return null;
        }

        Show(to);
        blendCoroutine = null;
    }

    /// <summary>
    /// Rank progress 2.25 shows the sprite of rank 2 with a quarter-filled bar. From the last
    /// sprite on, nothing is left to gather, so the bar is full.
    /// </summary>
    private void Show(float rankProgress)
    {
        int rank = Mathf.FloorToInt(Mathf.Max(0f, rankProgress));
        float fill = Mathf.Max(0f, rankProgress) - rank;

        int lastRank = ranks != null ? ranks.Length - 1 : 0;
        if (rank >= lastRank)
        {
            rank = lastRank;
            fill = 1f;
        }

        if (progressBar != null)
        {
            progressBar.fillAmount = fill;
        }

        if (rankIcon != null && ranks != null && ranks.Length > 0)
        {
            rankIcon.sprite = ranks[rank];
            // A rank reached during the blend gets a short punch of its icon.
            if (shownRank >= 0 && rank > shownRank)
            {
                rankIcon.transform.DOKill(true);
                rankIcon.transform.DOPunchScale(0.3f * Vector3.one, 0.5f);
            }
        }
        shownRank = rank;
    }
}
