/*
 * One button that logs in, shares or invites, depending on the social login status and whether
 * sharing is possible. UpdateState picks the action and sets its translated label. Login and
 * invite disable the button until their callback refreshes it, while share just raises onShare.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class ShareButton : MonoBehaviour 
{
    enum ActionType
    {
        Login,
        Share,
        Invite,
        None
    }

    public UnityEngine.UI.Button.ButtonClickedEvent onShare;
    public TranslateText buttonText;
    public bool canShare = false;

    private Button button;
    private ActionType currentAction;

    public void Start()
    {
        button = GetComponent<Button>();
        button.onClick.AddListener(OnClick);

        UpdateState();
    }

    private void OnClick()
    {
        switch (currentAction)
        {
            case ActionType.Login:
                Login();
                break;
            case ActionType.Share:
                Share();
                break;
            case ActionType.Invite:
                Invite();
                break;
        }
    }

    private void Invite()
    {
        button.interactable = false;
        SocialManager.Instance.InviteFriends(result =>
            {
                // The callback may arrive after the object is destroyed; Unity's null check on
                // this skips the refresh then.
                if (this != null)
                {
                    UpdateState();
                }
            });
    }

    private void Login()
    {
        button.interactable = false;
        SocialManager.Instance.Login(result =>
        {
            if (this != null)
            {
                UpdateState();
            }
        });
    }

    private void Share()
    {
        onShare.Invoke();
    }

    public void UpdateState()
    {
        // Does nothing while inactive or before Start has fetched the button.
        if (!gameObject.activeInHierarchy || button == null || currentAction == ActionType.None) return;

        button.interactable = true;

        if (SocialManager.Instance.CurrentLoginStatus == SocialManager.LoginStatus.NotLoggedIn)
        {
            currentAction = ActionType.Login;
        }
        else
        {
            // Once false, canShare stays false, so a missing Facebook app turns sharing into
            // inviting from then on.
            canShare = canShare && Utils.IsFacebookInstalled();
            currentAction = canShare == true ? ActionType.Share : ActionType.Invite;
        }

        switch (currentAction)
        {
            case ActionType.Login:
                buttonText.entry = "login";
                break;
            case ActionType.Share:
                buttonText.entry = "share";
                break;
            case ActionType.Invite:
                buttonText.entry = "invite";
                break;
        }
        buttonText.TranslationChanged();
    }
}
