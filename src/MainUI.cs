/*
 * Gates the system message popups shown when the main UI starts: LockPopups turns them off and can
 * disable the EventSystem until UnlockPopups turns them back on. ShowSystemPopups shows each
 * active message dialog behind a blocker, or a rate-us prompt when there are none, and runs any
 * follow-up action that a popup hands back.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class MainUI : MonoBehaviour
{
    [SerializeField]
    [HideInInspector]
    private bool showPopups = true;

    public Shop2 noLifesPopup;

    public GameObject preGamePopup;

    public MessageBox messageBox;

    public Messages messages;

    public SystemMessagesPopup systemMessagesPopup;

    public GameObject blocker;

    public MainMap mainMap;

    public GameObject gameOfTheDayBadge;

    public MainUI()
    {
    }

    public void Awake()
    {
        // Resets to true on every Awake, whatever value was serialized.
        this.showPopups = true;
    }

    public void LockPopups(bool blockInputUntilUnlock)
    {
        this.showPopups = false;
        if (blockInputUntilUnlock)
        {
            base.StartCoroutine(this.LockInput());
        }
    }

    private IEnumerator LockInput()
    {
        // Waits while no EventSystem exists yet; if popups are unlocked first, it ends without
        // touching input.
        while (EventSystem.current == null && !this.showPopups)
        {
            yield return null;
        }
        if (EventSystem.current != null)
        {
            EventSystem currentEventSystem = EventSystem.current;
            // The same EventSystem instance is re-enabled later, even if EventSystem.current has
            // changed in the meantime.
            currentEventSystem.enabled = false;
            while (!this.showPopups)
            {
                yield return null;
            }
            currentEventSystem.enabled = true;
        }
    }

    public void Start()
    {
        if (this.showPopups)
        {
            base.StartCoroutine(this.ShowSystemPopups());
        }
    }

    public IEnumerator ShowSystemPopups()
    {
        MessagesManager messagesManager = MessagesManager.Instance;
        List<MessagesManager.MessageDialog> allPopups = messagesManager.GetAllActiveMessageDialogs();
        if (allPopups.Count <= 0)
        {
            if (messagesManager.ShouldDisplayRateUs())
            {
                IEnumerator rateUs = messagesManager.DisplayRateUs(this.messageBox);
                while (rateUs.MoveNext())
                {
                    yield return null;
                }
            }
        }
        else
        {
            this.blocker.SetActive(true);
            bool showNextPopup = true;
            IEnumerator nextAction = null;
            foreach (MessagesManager.MessageDialog message in allPopups)
            {
                IEnumerator popup = this.systemMessagesPopup.Show(message);
                while (popup.MoveNext())
                {
                    // A popup yields a bool to say whether the next one may show, an IEnumerator
                    // as a follow-up action, or anything else to wait a frame.
                    if (!(popup.Current is bool))
                    {
                        nextAction = popup.Current as IEnumerator;
                        if (nextAction == null)
                        {
                            yield return null;
                        }
                    }
                    else
                    {
                        showNextPopup = (bool)popup.Current;
                    }
                }
                this.mainMap.UpdateUI();
                // Stops after a popup that returned false or handed over an action, so that the
                // action runs after the blocker is hidden.
                if (!showNextPopup || nextAction != null)
                {
                    break;
                }
            }
            this.blocker.SetActive(false);
            if (nextAction != null)
            {
                while (nextAction.MoveNext())
                {
                    yield return null;
                }
            }
        }
    }

    public void UnlockPopups(bool shownow)
    {
        this.showPopups = true;
        if (shownow)
        {
            // Calling Start runs ShowSystemPopups again, since showPopups was just set to true.
            this.Start();
        }
    }
}
