/*
 * Toggles social login from a button: Click logs out or starts a login and disables the button
 * meanwhile. NotifyChange ends each path by re-enabling the button, matching its icon to the login
 * status and sending FBStatusChanged to notifyObject. On Start, a login already in progress is
 * awaited by polling each frame, while logout is polled every 0.1 seconds up to a timeout.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using Satsuma;
using System.Collections.Generic;

[DisallowMultipleComponent]
public class FBButton : MonoBehaviour {

    public GameObject notifyObject;

    public Sprite LogoutIco;
    public Sprite LoginIco;

    /// <summary>
    /// May be null; each use checks it, so the script also works on an object without a Button.
    /// </summary>
    private Button button;

    void Start()
    {
        button = GetComponent<Button>();
        
        if (SocialManager.Instance.IsLoginInProgress)
        {
            //LOGIN IN PROGRESS
            if (button != null)
            {
                button.interactable = false;
            }
            StartCoroutine(WaitForFinishLogin());
        }
        else if (SocialManager.Instance.CurrentLoginStatus != SocialManager.LoginStatus.NotLoggedIn)
        {
            //NOTIFY STATE
            NotifyChange();
        }
    }

    public void Click()
    {
        if (button != null)
        {
            button.interactable = false;
        }

        // StopCoroutine with a string stops only coroutines started by name, which is why
        // WaitForLogout is started by name; this stops repeated clicks from stacking waits.
        StopCoroutine("WaitForLogout");

        SocialManager socialManager = SocialManager.Instance;

        if (socialManager.CurrentLoginStatus != SocialManager.LoginStatus.NotLoggedIn)
        {
            socialManager.Logout();
            StartCoroutine("WaitForLogout", 2.0f);
        }
        else
        {
            LoseFocus();
            // The login result is ignored; NotifyChange reads the current status instead.
            socialManager.Login((result) =>
            {
                RestoreFocus();
                NotifyChange();
            });
        }
    }

    void LoseFocus()
    {
    }

    void RestoreFocus()
    {
    }

    /// <summary>
    /// Each loop takes 0.1 seconds off timeout, so 2.0 gives about twenty checks. NotifyChange runs
    /// even if the status has not changed by then, which re-enables the button.
    /// </summary>
    IEnumerator WaitForLogout(float timeout)
    {
        SocialManager socialManager = SocialManager.Instance;
        while (socialManager.CurrentLoginStatus != SocialManager.LoginStatus.NotLoggedIn && timeout > 0)
        {
            timeout -= 0.1f;
            yield return new WaitForSeconds(0.1f);
        }
        NotifyChange();
    }

    IEnumerator WaitForFinishLogin()
    {
        SocialManager socialManager = SocialManager.Instance;
        while (socialManager.IsLoginInProgress)
        {
            yield return null;
        }
        NotifyChange();
    }

    void NotifyChange()
    {
        Image buttonImage = GetComponent<Image>();
        // The icon changes only when the image and both sprites are set; re-enabling and notifying
        // happen regardless.
        if (buttonImage != null && LogoutIco != null && LoginIco!= null)
        {
            buttonImage.sprite = SocialManager.Instance.CurrentLoginStatus == SocialManager.LoginStatus.NotLoggedIn ? LoginIco : LogoutIco;
        }
        if (button != null)
        {
            button.interactable = true;
        }
        if (notifyObject != null)
        {
            // SendMessage with no options logs an error when no receiver on notifyObject has
            // FBStatusChanged.
            notifyObject.SendMessage("FBStatusChanged");
        }
    }

    /// <summary>
    /// Turns input on or off by enabling the EventSystem component on each object tagged
    /// EventSystem.
    /// </summary>
    void SetSceneActive(bool active)
    {
        GameObject[] eventSystems = GameObject.FindGameObjectsWithTag("EventSystem");
        foreach (var eventSystem in eventSystems)
        {
            eventSystem.GetComponent<UnityEngine.EventSystems.EventSystem>().enabled = active;
        }
    }

    public void BegForLifes()
    {
        LoseFocus();
        // Uses the same callback pattern as login, re-enabling the button and notifying when the
        // request ends.
        SocialManager.Instance.BegForLifes((result) =>
        {
            RestoreFocus();
            NotifyChange();
        });
    }

}
