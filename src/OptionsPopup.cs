/*
 * A settings popup with an options tab and a notifications tab. On start it sets the music, sounds
 * and HD switches from PlayerManager, matching each switch by its parent object's name. The
 * notifications tab is rebuilt on each tab setup: it gets one entry per notification type, each
 * with a translated label and a toggle that writes to NotificationsManager. Language buttons step
 * through the available languages and update the displayed name. DestroyEntries keeps the
 * "options" child and removes everything else, so options content survives a tab switch.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using UnityQuery;

public class OptionsPopup : TabbedPopup
{
    protected enum Tabs
    {
        Default = -1,
        Options = 0,
        Notifications = 1,
    }

    public GameObject contentObject;
    public GameObject notificationEntryPrefab;

    /// <summary>
    /// Set to true by every notification toggle change.
    /// </summary>
    private bool notificationsChanged = false;

    public Text languageName;

    protected override void OnStart()
    {
        languageName.text = Utils.CapitalizeFirstLetter(TranslationManager.Instance.GetCurrentLanguage());

        //setting proper values
        var switches = GetComponentsInChildren<SwitchButton>();

        foreach (var b in switches)
        {
            // Switches are matched by their parent object's name; a switch under any other parent
            // is left as it is.
            var parentName = b.gameObject.GetParent().name;

            if (parentName == "music")
            {
                b.IsOn = PlayerManager.Instance.ShouldPlayMusic;
            }
            else if (parentName == "sounds")
            {
                b.IsOn = PlayerManager.Instance.ShouldPlaySounds;
            }
            else if (parentName == "hd")
            {
                // Listeners are cleared before IsOn is set, and OnHDChanged is attached only
                // afterwards. The initial assignment therefore cannot reach OnHDChanged, and a
                // repeated OnStart still leaves a single listener.
                b.onValueChanged.RemoveAllListeners();
                b.IsOn = PlayerManager.Instance.graphicsQuality != GameGraphicsQuality.SD;
                b.onValueChanged.AddListener( OnHDChanged );
            }
        }
    }

    protected override void OnClose()
    {
        DestroyEntries();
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
    /// Fills the notifications, but only if current tab is set to notifications
    /// </summary>
    private void FillEntries()
    {
        if (ActiveTab == (int)Tabs.Notifications)
        {
            var notManager = NotificationsManager.Instance;

            // One entry is created for each value of the notification type enum, in enum order.
            foreach (var notificationType in Enum.GetValues(typeof(NotificationsManager.NotificationDataType)))
            {
                var notification = contentObject.AddChild(notificationEntryPrefab);

                //setup entry name
                var translation = notification.GetComponentInChildren<TranslateText>();
                if (translation != null)
                {
                    // The enum value's name is used as the translation key.
                    translation.entry = notificationType.ToString();
                    translation.TranslationChanged();
                }

                //setup entry toggle
                var entryToggle = notification.GetComponentInChildren<Toggle>();
                if (entryToggle != null)
                {
                    // The initial state is set before the listener is connected, so filling the
                    // list does not save data or remove scheduled notifications.
                    entryToggle.isOn = notManager.IsNotificationEnabled((NotificationsManager.NotificationDataType)notificationType);
                    ConnectToggleAction(entryToggle, (NotificationsManager.NotificationDataType)notificationType);
                }
            }
        }
    }


    /// <summary>
    /// Toggle which enables or disables given notification type
    /// </summary>
    /// <param name="toggle"></param>
    /// <param name="notificationType"></param>
    private void ConnectToggleAction(Toggle toggle, NotificationsManager.NotificationDataType notificationType)
    {
        // Clears any listener already on the toggle, so each change runs only the one added below.
        toggle.onValueChanged.RemoveAllListeners();

        toggle.onValueChanged.AddListener(delegate(bool isToggled)
        {
            var notificationManager = NotificationsManager.Instance;

            notificationManager.SetNotificationEnabled(notificationType, isToggled);
            notificationManager.SaveData();

            // Turning a type off also removes its already scheduled notifications; turning it on
            // schedules nothing here.
            if (!isToggled)
                notificationManager.RemoveScheduledNotifications( notificationType );

            notificationsChanged = true;
            UberManager.Instance.PlayUISound("clickDefault");
        });
    }

    /// <summary>
    /// Switching sounds on/off
    /// </summary>
    /// <param name="isOn"></param>
    public void OnSoundsChanged( bool isOn )
    {
        PlayerManager.Instance.ShouldPlaySounds = isOn;
    }

    /// <summary>
    /// Switching music on/off
    /// </summary>
    /// <param name="isOn"></param>
    public void OnMusicChanged( bool isOn )
    {
        PlayerManager.Instance.ShouldPlayMusic = isOn;
    }

    /// <summary>
    /// Switching retina / custom graphics
    /// </summary>
    /// <param name="isOn"></param>
    public void OnHDChanged( bool isOn )
    {
        // Off selects SD and on selects HD; OnStart shows the switch as on for any quality other
        // than SD.
        PlayerManager.Instance.graphicsQuality = isOn ? GameGraphicsQuality.HD : GameGraphicsQuality.SD;
    }

    /// <summary>
    /// Destroy all entries
    /// </summary>
    private void DestroyEntries()
    {
        foreach (var c in contentObject.GetChildren())
        {
            // The child named "options" holds the options tab and is kept; every other child is a
            // notification entry.
            if (c.name != "options")
                Destroy(c);
        }
    }

    /// <summary>
    /// Change game language
    /// </summary>
    /// <param name="i">+/- 1 left-right in languages list</param>
    public void OnLanguageChange(int i)
    {
        var translationManager = TranslationManager.Instance;
        var languages = translationManager.GetAvaibleLanguages();

        int index = translationManager.GetCurrentLanguageId() + i;

        // Stepping past the last language wraps back to the start; for example, with 4 languages,
        // id 3 and i = 1 give index 4, which becomes 0.
        if (index < 0)
            index = languages.Length - index;
        else if (index >= languages.Length)
            index -= languages.Length;

        // The clamp keeps the final index inside the languages array.
        translationManager.ChangeLanguage( languages[ Mathf.Clamp( index, 0, languages.Length-1 ) ], true );

        //changin displayed language name
        languageName.text = Utils.CapitalizeFirstLetter(translationManager.GetCurrentLanguage());
    }
}
