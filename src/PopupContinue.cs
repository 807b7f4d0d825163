/*
 * Timed continue offer. ShowPopup shows the price, animates the continue button in, and counts
 * down from showTime toward IslandsManager's timeToContinue. Its last yielded value is Yes from
 * Continue, No from Cancel or timeout, and None after a dismissal.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using DG.Tweening;
using System;

public class PopupContinue : MonoBehaviour
{
    public Text countdownDisplay;
    public Text priceDisplay;
    public Button continueButton;
    public DateTime showTime
    {
        get;
        set;
    }

    private Coroutine showContinueCoroutine = null;

    MessageBox.Buttons clickedButton;
    bool dissmissed;

    public IEnumerator ShowContinueButton()
    {
        // The button stays shrunk and disabled for 0.5 s, then grows to full size over 0.25 s.
        continueButton.transform.localScale = Vector3.one * 0.9f;
        continueButton.interactable = false;
        yield return new WaitForSeconds(0.5f);
        continueButton.interactable = true;
        continueButton.transform.DOScale(1, 0.25f).SetEase(Ease.OutExpo);

        showContinueCoroutine = null;
    }

    public IEnumerator ShowPopup(int price)
    {
        // Stops a button animation still running from an earlier show.
        if (showContinueCoroutine != null)
        {
            StopCoroutine(showContinueCoroutine);
        }
        priceDisplay.text = price.ToString();
        dissmissed = false;
        clickedButton = MessageBox.Buttons.None;
        gameObject.SetActive(true);
        showContinueCoroutine = StartCoroutine("ShowContinueButton");

        TimeSpan limit = TimeSpan.FromSeconds(IslandsManager.Instance.timeToContinue);        
        while (clickedButton == MessageBox.Buttons.None && !dissmissed)
        {
            DateTime current = DateTime.UtcNow;
            // The caller must set showTime in UTC before this runs. With a limit of 10 s and 4 s
            // elapsed, the display reads "00:06".
            TimeSpan timeElapsed = current - showTime;
            TimeSpan timeLeft = limit.Subtract(timeElapsed);
            countdownDisplay.text = timeLeft.Minutes.ToString("D2") + ":" + timeLeft.Seconds.ToString("D2");

            // Reaching the limit records No, so the loop ends on its next check.
            if (timeElapsed >= limit)
            {
                Cancel();
            }
            yield return null;
        }

        gameObject.SetActive(false);
        yield return clickedButton;
    }

    public void Dissmiss()
    {
        dissmissed = true;
    }

    public void Continue()
    {
        clickedButton = MessageBox.Buttons.Yes;
    }

    public void Cancel()
    {
        clickedButton = MessageBox.Buttons.No;
    }

}
