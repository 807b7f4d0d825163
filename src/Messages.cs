/*
 * A two-tab popup that lists Facebook requests (asks for and gifts of lives) or system messages,
 * and acts on the selected requests. OnSetupTab clears the entries container and rebuilds it for
 * the active tab. FB entries are kept in fbItems so AcceptItems can read their selection.
 * Asked-for lives are sent back in one SendLife call, and received lives are accepted through
 * PlayerManager. After actions that change game state, the MainMap found among the parents
 * refreshes its UI. DestroyEntries must run before FillEntries, or old entries would stay in the
 * container and in fbItems.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using ServerSDK.Messages;
using ServerSDK.Facebook;

public class Messages : TabbedPopup
{
    public enum MessagesTab
    {
        Default = -1,
        FBItems = 0,
        Messages = 1,
    }

    public MainUI mainUI;

    public Button acceptButton;
    public RectTransform entriesContainer;
    public GameObject begEntryPrefab;
    public GameObject lifeEntryPrefab;
    public GameObject messagePrefab;

    /// <summary>
    /// Handler shared by every system message entry and built in OnStart; it refreshes the map only
    /// when the reported action is not the default value.
    /// </summary>
    private MessageActionEvent actionEvent;

    /// <summary>
    /// Entries built for the FB tab; AcceptItems walks this list, and DestroyEntries clears it
    /// together with the container's children.
    /// </summary>
    private List<FBItemEntry> fbItems = new List<FBItemEntry>();

    protected override void OnStart()
    {
        actionEvent = delegate(MessageAction a)
        {
            if (a != default(MessageAction)) UpdateUI();
        };
    }

    protected override void OnClose()
    {
        DestroyEntries();
        UpdateUI();
    }

    /// <summary>
    /// Activate fb items tab. Called from UI button
    /// </summary>
    public void ActivateFBItemsTab()
    {
        NextTab = (int)MessagesTab.FBItems;
    }

    /// <summary>
    /// Activate messages tab. Called from UI button
    /// </summary>
    public void ActvateMessagesTab()
    {
        NextTab = (int)MessagesTab.Messages;
    }

    protected override void OnSetupTab()
    {
        // Entries are rebuilt only while the popup object is active.
        if (gameObject.activeSelf)
        {
            DestroyEntries();
            FillEntries();
        }
    }

    /// <summary>
    /// Fills the entries.
    /// </summary>
    private void FillEntries()
    {
        if (ActiveTab == (int)MessagesTab.FBItems)
        {
            var social = SocialManager.Instance;
            // The accept button is hidden first, so it stays hidden when the player isn't logged
            // in and the method returns early.
            acceptButton.transform.parent.gameObject.SetActive(false);

            if (social.CurrentLoginStatus == SocialManager.LoginStatus.NotLoggedIn)
                return;

            var notifications = social.Notifications;

            // Only AskFor and Send notifications get an entry; any other type is skipped.
            foreach (var not in notifications)
            {
                GameObject entryPrefab = null;

                if (not.type == SocialNotification.Type.AskFor)
                    entryPrefab = begEntryPrefab;
                else if (not.type == SocialNotification.Type.Send)
                    entryPrefab = lifeEntryPrefab;
                else
                    continue;

                var go = Instantiate(entryPrefab);
                go.transform.SetParent(entriesContainer, false);

                var item = go.GetComponent<FBItemEntry>();
                item.Initialize(not);

                fbItems.Add(item);
            }

            // Visibility depends on the full notification count, including any types skipped
            // above.
            acceptButton.transform.parent.gameObject.SetActive(notifications.Count > 0);
        }
        else if (ActiveTab == (int)MessagesTab.Messages)
        {
            var messages = MessagesManager.Instance;
            var activeMessages = messages.GetActiveMessages();

            foreach (var msg in activeMessages)
            {
                var e = Instantiate(messagePrefab);
                e.transform.SetParent(entriesContainer, false);

                var message = e.GetComponent<SystemMessageEntry>();
                message.Initialize(msg);

                message.mainUI = mainUI;
                // Entries report their actions through the shared handler, which refreshes the
                // map.
                message.OnAction = actionEvent;
            }
        }
    }

    private void UpdateUI()
    {
        // Requires a MainMap among this object's parents.
        GetComponentInParent<MainMap>().UpdateUI();
    }

    /// <summary>
    /// Accepts selected FB requests
    /// </summary>
    public void AcceptItems()
    {
        //Fb notifications tab
        if (ActiveTab == (int) MessagesTab.FBItems)
        {
            var social = SocialManager.Instance;
            var playerManager = PlayerManager.Instance;

            if (social.CurrentLoginStatus == SocialManager.LoginStatus.NotLoggedIn)
                return;


            var askNotifications = new List<SocialNotification>();

            foreach (var fb in fbItems)
            {
                // Handled entries are hidden rather than destroyed, so the activeSelf check keeps
                // a second press from handling them again.
                if (!fb.Selected || !fb.gameObject.activeSelf) continue;

                var not = fb.Notification;

                //beg
                if (not.type == SocialNotification.Type.AskFor)
                {
                    askNotifications.Add(not);
                    fb.gameObject.SetActive(false);
                    continue;
                }

                //send life
                if (not.type == SocialNotification.Type.Send)
                {
                    // If AcceptLife returns false, the notification is kept and its entry stays
                    // visible and selected.
                    if (!playerManager.AcceptLife())
                        continue;

                    social.DeleteNotification(not);

                    fb.gameObject.SetActive(false);

                    continue;
                }
            }

            //complete beg transation
            if (askNotifications.Count > 0)
            {
                // All requesters are answered in a single SendLife call; for example, three
                // selected requests give an array of three fromId values.
                var toSend = askNotifications.Select(n => n.fromId).ToArray();

                social.SendLife(toSend, result => 
                {
                    // Notifications are deleted only on success; on failure their entries stay
                    // hidden until the tab is rebuilt from social.Notifications.
                    if (result.IsSuccess)
                    {
                        var s = SocialManager.Instance;

                        foreach (var sending in askNotifications)
                        {
                            s.DeleteNotification(sending);
                        }
                    }
                });
            }


        }

        // The refresh runs whichever tab is active.
        UpdateUI();

    }

    /// <summary>
    /// Destroy all entries
    /// </summary>
    private void DestroyEntries()
    {
        fbItems.Clear();

        // Looping up to childCount works because Unity's Destroy takes effect at the end of the
        // frame, so the children keep their indices during the loop.
        for (int i = 0; i < entriesContainer.childCount; i++)
            Destroy(entriesContainer.GetChild(i).gameObject);
    }

    protected override int DefaultTab
    {
        get
        {
            var social = SocialManager.Instance;

            // The FB tab opens by default only when the player is logged in and has at least one
            // notification; otherwise the messages tab opens.
            return (social.CurrentLoginStatus != SocialManager.LoginStatus.NotLoggedIn && 
                        social.Notifications.Count > 0) ? (int)MessagesTab.FBItems : (int)MessagesTab.Messages;
        }
    }
}
