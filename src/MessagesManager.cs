/*
 * Keeps the game's inbox messages and popup dialogs, together with the player state that decides
 * which of them show. Configuration templates come in through Deserialize. Player progress is
 * saved locally by SerializeData and DeserializeData, and most of it is also written to the cloud
 * by SerializeCloud and DeserializeCloud. Messages downloaded from the server are held as a weak
 * field: they are written to disk and reloaded lazily by the Messages property. The Instance
 * getter builds the singleton by calling Load, then LoadData, then InitializeWeakFields. The
 * display queries filter messages by their validity window and by two id sets, and the close and
 * action handlers add to those sets and counters and then call SaveData.
 */
using System.Collections.Generic;
using ServerSDK;
using UnityEngine;
using Managers;
using System;
using System.IO;
using System.Collections;

using Managers.Serialization;

public class MessagesManager : CloudManager
{
    /// <summary>
    /// Configured template for the pending-lives inbox entry. GetActiveMessages overwrites its
    /// parameters with the current count, and ApplyMessageAction recognises it by reference.
    /// </summary>
    [ManagerSerializableField] private MessagesManager.Message lifeMessage;
    /// <summary>
    /// This dialog and the two below are configured templates that DialogClosed tells apart by
    /// reference identity, so each must stay the same instance the query methods handed out.
    /// </summary>
    [ManagerSerializableField] private MessagesManager.MessageDialog firstTimeDialog;
    [ManagerSerializableField] private MessagesManager.MessageDialog versionMessage;
    [ManagerSerializableField] private MessagesManager.MessageDialog firstZeroLife;

    /// <summary>
    /// Number of pending lives waiting in the inbox. AddLifeMessage adds to it and
    /// RemoveLifeMessage takes one away but never goes below zero. Any value above zero adds
    /// exactly one inbox entry.
    /// </summary>
    [ManagerSerializableField, ManagerLoadableField, CloudField]
    private int totalLifeMessages = 0;

    /// <summary>
    /// Compared with lastShowedVersionMessage. The version dialog keeps auto-showing while the
    /// stored value is lower than this one.
    /// </summary>
    [ManagerSerializableField]
    private int versionNumber = 1;

    [ManagerLoadableField, CloudField]
    private int lastShowedVersionMessage = 0;

    [ManagerLoadableField, CloudField]
    private bool firstTimeDialogShown = false;

    /// <summary>
    /// Null means the list is not in memory, and the next read of Messages reloads it from disk.
    /// </summary>
    [ManagerWeakField]
    private List<Message> messages = new List<Message>();

    /// <summary>
    /// Ids of downloaded messages whose popup has been closed. Their dialogs no longer auto-show,
    /// but the messages stay in the inbox.
    /// </summary>
    [ManagerLoadableField, CloudField]
    private HashSet<string> disabledPopups = new HashSet<string>();

    /// <summary>
    /// Ids of messages hidden from the inbox by a Hide action.
    /// </summary>
    [ManagerLoadableField, CloudField]
    private HashSet<string> removedMessages = new HashSet<string>();

    /// <summary>
    /// Minimum number of seconds between server downloads. The default of 3600 allows at most one
    /// request per hour.
    /// </summary>
    [ManagerSerializableField, TimeAttribute]
    private float messagesDownloadDelay = 3600.0f;

    /// <summary>
    /// Starts far in the past, so the throttle check in DownloadMessages passes on the first call.
    /// Saved locally only, never to the cloud.
    /// </summary>
    [ManagerLoadableField]
    private DateTime lastMessagesDownload = new DateTime(2000, 1, 1);

    [ManagerLoadableField, CloudField]
    private bool rateUsDisabled = false;

    [ManagerLoadableField, CloudField]
    private int rateUsTimesShowed = 0;

    [ManagerLoadableField]
    private DateTime rateUsLastShowed;

    #region CloudManager
    /// <summary>
    /// Reads the configuration fields. Each block runs only if its field is present, so a missing
    /// field keeps its initializer value. Every EnterField that succeeds is paired with an
    /// ExitField.
    /// </summary>
    public override void Deserialize(Managers.Serialization.Deserializer deserializer)
    {
        if (deserializer.EnterField("lifeMessage"))
        {
            ManagersHelper.Read(deserializer, out lifeMessage);
            deserializer.ExitField();
        }

        if (deserializer.EnterField("firstTimeDialog"))
        {
            ManagersHelper.Read(deserializer, out firstTimeDialog);
            deserializer.ExitField();
        }

        if (deserializer.EnterField("versionMessage"))
        {
            ManagersHelper.Read(deserializer, out versionMessage);
            deserializer.ExitField();
        }

        if (deserializer.EnterField("firstZeroLife"))
        {
            ManagersHelper.Read(deserializer, out firstZeroLife);
            deserializer.ExitField();
        }

        if (deserializer.EnterField("versionNumber"))
        {
            deserializer.Read(out versionNumber);
            deserializer.ExitField();
        }

        if (deserializer.EnterField("messagesDownloadDelay"))
        {
            deserializer.Read(out messagesDownloadDelay);
            deserializer.ExitField();
        }
    }

    /// <summary>
    /// Writes the full local save. The field names must match the ones DeserializeData looks for. A
    /// null set is skipped, and on reload a missing field leaves the set as it was.
    /// </summary>
    public override void SerializeData(Managers.Serialization.Serializer serializer)
    {
        serializer.WriteStartField("totalLifeMessages");
        serializer.Write(totalLifeMessages);
        serializer.WriteEndField();

        serializer.WriteStartField("lastShowedVersionMessage");
        serializer.Write(lastShowedVersionMessage);
        serializer.WriteEndField();

        serializer.WriteStartField("firstTimeDialogShown");
        serializer.Write(firstTimeDialogShown);
        serializer.WriteEndField();

        if (disabledPopups != null)
        {
            serializer.WriteStartField("disabledPopups");

            // The element count goes first, and the reader uses it as the loop bound.
            serializer.WriteStartContainer(disabledPopups.Count);

            foreach (string i in disabledPopups)
            {
                serializer.WriteStartElement();
                serializer.Write(i);
                serializer.WriteEndElement();
            }

            serializer.WriteEndContainer();

            serializer.WriteEndField();
        }

        if (removedMessages != null)
        {
            serializer.WriteStartField("removedMessages");

            serializer.WriteStartContainer(removedMessages.Count);

            foreach (string i in removedMessages)
            {
                serializer.WriteStartElement();
                serializer.Write(i);
                serializer.WriteEndElement();
            }

            serializer.WriteEndContainer();

            serializer.WriteEndField();
        }

        serializer.WriteStartField("lastMessagesDownload");
        serializer.Write(lastMessagesDownload);
        serializer.WriteEndField();

        serializer.WriteStartField("rateUsDisabled");
        serializer.Write(rateUsDisabled);
        serializer.WriteEndField();

        serializer.WriteStartField("rateUsTimesShowed");
        serializer.Write(rateUsTimesShowed);
        serializer.WriteEndField();

        serializer.WriteStartField("rateUsLastShowed");
        serializer.Write(rateUsLastShowed);
        serializer.WriteEndField();
    }

    /// <summary>
    /// Restores the local save. Each set is cleared before it is refilled, so loaded data replaces
    /// the current contents instead of merging with them.
    /// </summary>
    public override void DeserializeData(Managers.Serialization.Deserializer deserializer)
    {
        if (deserializer.EnterField("totalLifeMessages"))
        {
            deserializer.Read(out totalLifeMessages);
            deserializer.ExitField();
        }

        if (deserializer.EnterField("lastShowedVersionMessage"))
        {
            deserializer.Read(out lastShowedVersionMessage);
            deserializer.ExitField();
        }

        if (deserializer.EnterField("firstTimeDialogShown"))
        {
            deserializer.Read(out firstTimeDialogShown);
            deserializer.ExitField();
        }

        if (deserializer.EnterField("disabledPopups"))
        {
            int size = deserializer.EnterContainer();
            if (disabledPopups == null)
                disabledPopups = new HashSet<string>();
            else
                disabledPopups.Clear();

            // An element for which EnterElement returns false is skipped. Duplicate ids collapse
            // in the HashSet, so the set can end up with fewer than size entries.
            for (int i = 0; i < size; i++)
            {
                if (deserializer.EnterElement())
                {
                    string id = null;

                    deserializer.Read(out id);

                    disabledPopups.Add(id);

                    deserializer.ExitElement();
                }
            }

            deserializer.ExitContainer();

            deserializer.ExitField();
        }

        if (deserializer.EnterField("removedMessages"))
        {
            int size = deserializer.EnterContainer();
            if (removedMessages == null)
                removedMessages = new HashSet<string>();
            else
                removedMessages.Clear();

            for (int i = 0; i < size; i++)
            {
                if (deserializer.EnterElement())
                {
                    string id = null;

                    deserializer.Read(out id);

                    removedMessages.Add(id);

                    deserializer.ExitElement();
                }
            }

            deserializer.ExitContainer();

            deserializer.ExitField();
        }

        if (deserializer.EnterField("lastMessagesDownload"))
        {
            deserializer.Read(out lastMessagesDownload);
            deserializer.ExitField();
        }

        if (deserializer.EnterField("rateUsDisabled"))
        {
            deserializer.Read(out rateUsDisabled);
            deserializer.ExitField();
        }

        if (deserializer.EnterField("rateUsTimesShowed"))
        {
            deserializer.Read(out rateUsTimesShowed);
            deserializer.ExitField();
        }

        if (deserializer.EnterField("rateUsLastShowed"))
        {
            deserializer.Read(out rateUsLastShowed);
            deserializer.ExitField();
        }
    }

    /// <summary>
    /// Same fields as SerializeData except lastMessagesDownload and rateUsLastShowed, so the
    /// download throttle and the rate-us day check stay tied to the device.
    /// </summary>
    public override void SerializeCloud(Managers.Serialization.Serializer serializer)
    {
        serializer.WriteStartField("totalLifeMessages");
        serializer.Write(totalLifeMessages);
        serializer.WriteEndField();

        serializer.WriteStartField("lastShowedVersionMessage");
        serializer.Write(lastShowedVersionMessage);
        serializer.WriteEndField();

        serializer.WriteStartField("firstTimeDialogShown");
        serializer.Write(firstTimeDialogShown);
        serializer.WriteEndField();

        if (disabledPopups != null)
        {
            serializer.WriteStartField("disabledPopups");

            serializer.WriteStartContainer(disabledPopups.Count);

            foreach (string i in disabledPopups)
            {
                serializer.WriteStartElement();
                serializer.Write(i);
                serializer.WriteEndElement();
            }

            serializer.WriteEndContainer();

            serializer.WriteEndField();
        }

        if (removedMessages != null)
        {
            serializer.WriteStartField("removedMessages");

            serializer.WriteStartContainer(removedMessages.Count);

            foreach (string i in removedMessages)
            {
                serializer.WriteStartElement();
                serializer.Write(i);
                serializer.WriteEndElement();
            }

            serializer.WriteEndContainer();

            serializer.WriteEndField();
        }

        serializer.WriteStartField("rateUsDisabled");
        serializer.Write(rateUsDisabled);
        serializer.WriteEndField();

        serializer.WriteStartField("rateUsTimesShowed");
        serializer.Write(rateUsTimesShowed);
        serializer.WriteEndField();
    }

    /// <summary>
    /// Mirror of SerializeCloud. Cloud values overwrite the loaded ones only for fields the payload
    /// contains.
    /// </summary>
    public override void DeserializeCloud(Managers.Serialization.Deserializer deserializer)
    {
        if (deserializer.EnterField("totalLifeMessages"))
        {
            deserializer.Read(out totalLifeMessages);
            deserializer.ExitField();
        }

        if (deserializer.EnterField("lastShowedVersionMessage"))
        {
            deserializer.Read(out lastShowedVersionMessage);
            deserializer.ExitField();
        }

        if (deserializer.EnterField("firstTimeDialogShown"))
        {
            deserializer.Read(out firstTimeDialogShown);
            deserializer.ExitField();
        }

        if (deserializer.EnterField("disabledPopups"))
        {
            int size = deserializer.EnterContainer();
            if (disabledPopups == null)
                disabledPopups = new HashSet<string>();
            else
                disabledPopups.Clear();

            for (int i = 0; i < size; i++)
            {
                if (deserializer.EnterElement())
                {
                    string id = null;

                    deserializer.Read(out id);

                    disabledPopups.Add(id);

                    deserializer.ExitElement();
                }
            }

            deserializer.ExitContainer();

            deserializer.ExitField();
        }

        if (deserializer.EnterField("removedMessages"))
        {
            int size = deserializer.EnterContainer();
            if (removedMessages == null)
                removedMessages = new HashSet<string>();
            else
                removedMessages.Clear();

            for (int i = 0; i < size; i++)
            {
                if (deserializer.EnterElement())
                {
                    string id = null;

                    deserializer.Read(out id);

                    removedMessages.Add(id);

                    deserializer.ExitElement();
                }
            }

            deserializer.ExitContainer();

            deserializer.ExitField();
        }

        if (deserializer.EnterField("rateUsDisabled"))
        {
            deserializer.Read(out rateUsDisabled);
            deserializer.ExitField();
        }

        if (deserializer.EnterField("rateUsTimesShowed"))
        {
            deserializer.Read(out rateUsTimesShowed);
            deserializer.ExitField();
        }
    }

    /// <summary>
    /// This manager has no description fields, so writing and reading them do nothing.
    /// </summary>
    public override void WriteDescriptionFields(Managers.Serialization.Serializer serializer)
    {
    }

    public override void ReadDescriptionFields(Managers.Serialization.Deserializer deserializer)
    {
    }

    /// <summary>
    /// With no description fields there is nothing to compare, and 0 is always returned.
    /// </summary>
    public override int CompareDescriptionFields(Managers.Serialization.Deserializer deserializer)
    {
        return 0;
    }
    #endregion

    #region Properties
    /// <summary>
    /// Lazily loads the downloaded messages from weak-field storage the first time they are needed
    /// after being cleared. A missing or empty store gives an empty list.
    /// </summary>
    public List<Message> Messages
    {
        get
        {
            if (messages == null)
            {
                try
                {
                    // The deserializer may be null, which the check below handles by leaving the
                    // list empty.
                    using (Deserializer weakFieldDeserializer = CreateWeakFieldDeserializer("messages"))
                    {
                        messages = new List<Message>();
                        if (weakFieldDeserializer != null && weakFieldDeserializer.EnterField("messages"))
                        {
                            int size = weakFieldDeserializer.EnterContainer();
                            if (messages == null)
                                messages = new List<Message>(size);
                            else
                                messages.Clear();

                            for (int i = 0; i < size; i++)
                            {
                                if (weakFieldDeserializer.EnterElement())
                                {
                                    Message item = null;
                                    ManagersHelper.Read(weakFieldDeserializer, out item);
                                    messages.Add(item);
                                    weakFieldDeserializer.ExitElement();
                                }
                            }

                            weakFieldDeserializer.ExitContainer();

                            weakFieldDeserializer.ExitField();

                            // Finish is reached only when the field was found and read completely.
                            weakFieldDeserializer.Finish();
                        }
                    }
                }
                catch (IOException)
                {
                    // On a read failure, a backup is restored if one exists, and the getter calls
                    // itself again to reread it, since messages is still null. Otherwise the
                    // cached copy is dropped and an empty list is used.
                    if (RestoreWeakFieldBackup("messages"))
                    {
                        return Messages;
                    }
                    
                    ClearWeakFieldCache("messages");

                    messages = new List<Message>();
                }
            }

            return messages;
        }
        // Assigning a list replaces the one in memory and writes it to disk. Assigning null only
        // drops the in-memory copy and leaves the stored data untouched, which is how
        // ClearWeakFields frees memory.
        set
        {
            messages = value;

            if (value != null)
            {
                using (Serializer weakFieldSerializer = CreateWeakFieldSerializer("messages"))
                {
                    weakFieldSerializer.WriteStartField("messages");

                    // The element count is written before the elements, matching the
                    // EnterContainer size the getter reads.
                    weakFieldSerializer.WriteStartContainer(messages.Count);

                    foreach (Message item in messages)
                    {
                        weakFieldSerializer.WriteStartElement();
                        ManagersHelper.Write(weakFieldSerializer, item);
                        weakFieldSerializer.WriteEndElement();
                    }

                    weakFieldSerializer.WriteEndContainer();

                    weakFieldSerializer.WriteEndField();

                    weakFieldSerializer.Finish();
                }

                // Called after the using block has disposed the serializer.
                FinishWeakFieldSerializer("messages");
            }
        }
    }
    #endregion

    #region Weak Fields
    /// <summary>
    /// Goes through the property setter with null, so nothing is written and the next read of
    /// Messages reloads from disk.
    /// </summary>
    public override void ClearWeakFields()
    {
        Messages = null;
    }

    public override void ClearWeakFieldsCache()
    {
        ClearWeakFieldCache("messages");
    }

    /// <summary>
    /// Creates a folder for this manager under SaveFilePath, named after the runtime type.
    /// </summary>
    public override void InitializeWeakFields()
    {
        Directory.CreateDirectory(Path.Combine(SaveFilePath, GetType().Name));

        // If nothing is cached yet, the current in-memory list, empty right after construction, is
        // written out so a stored copy exists. The list is then dropped from memory.
        if (!IsWeakFieldCached("messages"))
        {
            Messages = messages;
        }

        ClearWeakFields();
    }
    #endregion

    #region Singleton ManagerBase
    private static object lockObject = new object();
    private static MessagesManager instance = null;

    /// <summary>
    /// Lazily created singleton using double-checked locking. Load reads the configuration,
    /// LoadData restores saved state, and the weak fields are set up last, once the save path is
    /// usable.
    /// </summary>
    public static MessagesManager Instance
    {
        get
        {
            if (instance == null)
            {
                lock (lockObject)
                {
                    if (instance == null)
                    {
                        instance = new MessagesManager();
                        instance.Load();
                        instance.LoadData();
                        instance.InitializeWeakFields();
                    }
                }
            }
            return instance;
        }
    }
    #endregion

    /// <summary>
    /// Builds the dialogs to pop up in this order: first-zero-lives, first-time, version, then
    /// downloaded dialogs. Reading Messages here may load the list from disk.
    /// </summary>
    public List<MessageDialog> GetAllActiveMessageDialogs()
    {
        List<MessageDialog> messagesToDisplay = new List<MessageDialog>();
        PlayerManager playerManager = PlayerManager.Instance;

        // Shown while the player has no lives and has not yet been awarded. The reward amount
        // becomes format parameter {0} of the dialog text.
        if (!playerManager.firstZeroLifesAwarded && playerManager.GetLifes() == 0)
        {
            firstZeroLife.parameters = new string[] {
                playerManager.FirstTimeZeroLifesReward.ToString()
            };
            messagesToDisplay.Add(firstZeroLife);
        }

        if (!firstTimeDialogShown)
        {
            int invitReward = SocialManager.Instance.InviteReward;

            // For an invited player the description is replaced with translated text that includes
            // the invite reward. Otherwise the configured text is kept.
            if (SocialManager.Instance.WasInvited)
            {
                firstTimeDialog.description = TranslationManager.Instance.GetTranslationFormat("messages", "first_time_invite_description", invitReward);
            }

            messagesToDisplay.Add(firstTimeDialog);
        }

        // For example, with versionNumber 2 and lastShowedVersionMessage 1 the dialog shows until
        // DialogClosed sets the stored value to 2.
        if (versionMessage.autoShow && lastShowedVersionMessage < versionNumber)
        {
            messagesToDisplay.Add(versionMessage);
        }

        DateTime now = DateTime.UtcNow;

        foreach (Message message in Messages)
        {
            MessageDialog dialog = message.dialog;
            // A downloaded dialog is shown only if it is marked autoShow, has not been closed
            // before, and its message is inside its validity window.
            if (dialog != null && dialog.autoShow && !disabledPopups.Contains(message.messageId) && message.IsActive(now))
            {
                messagesToDisplay.Add(dialog);
            }
        }

        return messagesToDisplay;
    }

    /// <summary>
    /// Builds the inbox list. A pending-lives entry comes first when the count is above zero,
    /// followed by downloaded messages that are in their window and not hidden.
    /// </summary>
    public List<Message> GetActiveMessages()
    {
        List<Message> activeMessages = new List<Message>();

        if (totalLifeMessages > 0)
        {
            // Sets the template's parameters to a one-element array. ApplyMessageAction later
            // writes to index 0 of this array.
            lifeMessage.parameters = new string[] {
                totalLifeMessages.ToString()
            };
            activeMessages.Add(lifeMessage);
        }

        DateTime now = DateTime.UtcNow;

        foreach (Message message in Messages)
        {
            if (message.IsActive(now) && !removedMessages.Contains(message.messageId))
            {
                activeMessages.Add(message);
            }
        }

        return activeMessages;
    }

    /// <summary>
    /// Must use the same rules as GetActiveMessages, so both report the same total. A change to one
    /// needs the same change in the other.
    /// </summary>
    public int GetActiveMessagesCount()
    {
        int result = 0;

        if (totalLifeMessages > 0)
        {
            ++result;
        }

        DateTime now = DateTime.UtcNow;

        foreach (Message message in Messages)
        {
            if (message.IsActive(now) && !removedMessages.Contains(message.messageId))
            {
                ++result;
            }
        }

        return result;
    }

    /// <summary>
    /// Tells the dialog apart by reference identity against the templates, and grants rewards when
    /// it is closed.
    /// </summary>
    public void DialogClosed(MessageDialog message)
    {
        if (message == firstZeroLife)
        {
            PlayerManager playerManager = PlayerManager.Instance;
            int amount = playerManager.FirstTimeZeroLifesReward;
            // The award flag is stored on PlayerManager, which stops GetAllActiveMessageDialogs
            // from offering this dialog again.
            playerManager.firstZeroLifesAwarded = true;
            playerManager.AddGold(amount);
            if (GoogleAnalyticsV4.instance != null)
            {
                GoogleAnalyticsV4.instance.LogEvent(new EventHitBuilder().SetEventCategory("Gold gift").SetEventAction("First lives lost").SetEventValue(amount));
                GoogleAnalyticsV4.instance.LogTiming(new TimingHitBuilder().SetTimingCategory("Progress").SetTimingName("First lives lost").SetTimingLabel(IslandsManager.Instance.GetCurrentIsland().name).SetTimingInterval((long)PlayerManager.Instance.TotalGameTime.TotalMilliseconds));
            }
        }
        else if (message == firstTimeDialog)
        {
            if (SocialManager.Instance.WasInvited)
            {
                int amount = SocialManager.Instance.InviteReward;
                if (GoogleAnalyticsV4.instance != null)
                {
                    GoogleAnalyticsV4.instance.LogEvent(new EventHitBuilder().SetEventCategory("Gold gift").SetEventAction("FB Invite").SetEventValue(amount));
                }
                PlayerManager.Instance.AddGold(amount);
            }
            firstTimeDialogShown = true;
            SaveData();
        }
        else if (message == versionMessage)
        {
            lastShowedVersionMessage = versionNumber;
            SaveData();
        }
        else if (!String.IsNullOrEmpty(message.messageId))
        {
            disabledPopups.Add(message.messageId);
            SaveData();
        }
    }

    public void AddLifeMessage(int lifes)
    {
        totalLifeMessages += lifes;
        SaveData();
    }

    /// <summary>
    /// Saves even when the count was already zero and did not change.
    /// </summary>
    public void RemoveLifeMessage()
    {
        if (totalLifeMessages > 0)
        {
            --totalLifeMessages;
        }
        SaveData();
    }

    /// <summary>
    /// Text written as "#[[group:key]]" is replaced with a translation. The first three and last
    /// two characters are dropped without checking them, so "#[[messages:hello]]" becomes
    /// "messages:hello" and looks up group "messages" and key "hello". Any other number of
    /// colon-separated parts gives the invalid marker.
    /// </summary>
    public static string ProcessText(string inputText, string[] parameters = null)
    {
        string processedText = inputText;
        if (!String.IsNullOrEmpty(inputText) && inputText.StartsWith("#[[", StringComparison.InvariantCulture))
        {
            string[] translationKey = inputText.Substring(3, inputText.Length - 5).Split(new char[] { ':' });
            if (translationKey.Length != 2)
                return "## Invalid translation ##";
            processedText = TranslationManager.Instance.GetTranslation(translationKey[0], translationKey[1]);
        }
        // Formatting happens only when parameters are given, so text without parameters keeps any
        // literal braces.
        if (parameters != null && parameters.Length > 0)
        {
            return String.Format(processedText, parameters);
        }
        else
        {
            return processedText;
        }
    }

    /// <summary>
    /// Fetches messages from the server at most once per messagesDownloadDelay. The response
    /// arrives in a callback. On an error nothing changes, including the timestamp, so the next
    /// call tries again.
    /// </summary>
    public void DownloadMessages()
    {
        if ((DateTime.UtcNow - lastMessagesDownload).TotalSeconds >= messagesDownloadDelay)
        {
            ServerSDK.Messages.MessagesApi.GetMessages(
                (ServerSDK.Messages.GetMessagesResponse response) =>
                {
                    DownloadManager downloadManager = DownloadManager.Instance;
                    if (response.ErrorCode == ResponseError.None)
                    {
                        List<Message> messages = new List<Message>();
                        foreach (ServerSDK.Messages.Message<ServerSDK.Messages.MessageDialog> message in response.messages)
                        {
                            Message localMessage = new Message();
                            localMessage.CopyFrom<ServerSDK.Messages.MessageDialog>(message);
                            messages.Add(localMessage);
                            // Remote icons and images are prefetched into the "images" cache so
                            // that LoadImage can read them later.
                            if (localMessage.HasIcon && localMessage.icon.StartsWith("http", StringComparison.InvariantCulture))
                            {
                                downloadManager.DownloadFileAsync(localMessage.icon, "images");
                            }
                            MessageDialog dialog = localMessage.dialog;
                            if (dialog != null)
                            {
                                // Copies the message id onto its dialog so DialogClosed can record
                                // it in disabledPopups.
                                dialog.messageId = localMessage.messageId;
                                if (dialog.HaveImage && dialog.image.StartsWith("http", StringComparison.InvariantCulture))
                                {
                                    downloadManager.DownloadFileAsync(dialog.image, "images");
                                }
                            }
                        }
                        // Goes through the property, so the whole list is replaced and written to
                        // disk. The local variable named messages hides the field inside this
                        // callback.
                        Messages = messages;
                        lastMessagesDownload = DateTime.UtcNow;
                    }
                }
            );
        }
    }

    /// <summary>
    /// Produces one texture. An http uri is downloaded into the cache and decoded, falling back to
    /// a 1x1 white texture on any failure. Any other uri is loaded from localized resources.
    /// </summary>
    protected static IEnumerator LoadImage(string uri)
    {
        Texture2D resultTexture = null;

        if (uri.StartsWith("http", StringComparison.InvariantCulture))
        {
            string cacheFilePath = null;
            IEnumerator request = DownloadManager.Instance.DownloadFile(uri, "images");
            // The download enumerator is run to completion here without yielding, so this step
            // blocks until it finishes. The last string it yields is taken as the cached file
            // path.
            while (request.MoveNext())
            {
                cacheFilePath = request.Current as string;
            }
            resultTexture = new Texture2D(1, 1, TextureFormat.ARGB32, false);
            try
            {
                if (!resultTexture.LoadImage(File.ReadAllBytes(cacheFilePath)))
                {
                    throw new IOException();
                }
            }
            catch
            {
                resultTexture.SetPixel(0, 0, Color.white);
                // Uploads the single white pixel to the GPU and marks the fallback texture as no
                // longer readable.
                resultTexture.Apply(false, true);
            }
        }
        else
        {
            resultTexture = Utils.LoadLocalizedResources<Texture2D>(uri);
        }

        yield return resultTexture;
    }

    /// <summary>
    /// Returns true when the entry should leave the list. For lives, accepting one takes the count
    /// from 3 to 2, shows "2" and returns false, while going from 1 to 0 returns true. If
    /// AcceptLife fails, nothing changes and false is returned.
    /// </summary>
    public bool ApplyMessageAction(Message message)
    {
        if (message == lifeMessage)
        {
            if (PlayerManager.Instance.AcceptLife())
            {
                RemoveLifeMessage();
                message.parameters[0] = totalLifeMessages.ToString();
                return totalLifeMessages <= 0;
            }
        }
        else
        {
            // Only Hide is handled here. Any other action returns false and changes nothing.
            switch (message.action)
            {
                case ServerSDK.Messages.MessageAction.Hide:
                    removedMessages.Add(message.messageId);
                    SaveData();
                    return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Every condition must hold: rating not disabled, the device has a network connection, the
    /// player cannot accept a life, the day has changed since the last prompt, at least one island
    /// is unlocked, and more than 20 minutes have been played in total.
    /// </summary>
    public bool ShouldDisplayRateUs()
    {
        return !rateUsDisabled &&
               (Application.internetReachability != NetworkReachability.NotReachable) &&
               !PlayerManager.Instance.CanAcceptLife &&
               Utils.HasDayChanged(rateUsLastShowed, DateTime.UtcNow) &&
               IslandsManager.Instance.UnlockedIslands > 0 &&
               PlayerManager.Instance.TotalGameTime.TotalMinutes > 20;
    }

    /// <summary>
    /// Coroutine that shows the rating prompt. On the first showing, No is labelled "later" and
    /// does not disable the prompt. On later showings No disables it, and Yes always opens the
    /// store page and disables it. The count and timestamp are updated whatever the outcome.
    /// </summary>
    public IEnumerator DisplayRateUs(MessageBox msgBox)
    {
        bool isFirstTime = rateUsTimesShowed == 0;
        MessageBox.ButtonsDescription buttonsDescription = new MessageBox.ButtonsDescription();
        buttonsDescription.SetGroupAll("rateUs");
        if (isFirstTime)
            buttonsDescription.SetEntry(MessageBox.ButtonType.No, "later");
        IEnumerator boxProgress = msgBox.ShowMessageBox("rateUs", isFirstTime ? "first_rate_text" : "rate_text", (MessageBox.Buttons.Yes | MessageBox.Buttons.No), true, buttonsDescription);
        MessageBox.Buttons clickedButton = MessageBox.Buttons.None;
        // Runs the message box one step per frame and keeps the last Buttons value it yields. If
        // no button value is ever yielded, the result stays None and counts as Close.
        while (boxProgress.MoveNext())
        {
            if (boxProgress.Current is MessageBox.Buttons)
                clickedButton = (MessageBox.Buttons)boxProgress.Current;
            yield return null;
        }
        GoogleAnalyticsV4 analytics = GoogleAnalyticsV4.instance;
        if (analytics != null)
        {
            string action = "Close";
            if (clickedButton == MessageBox.Buttons.Yes)
                action = "Rate";
            else if (clickedButton == MessageBox.Buttons.No && !isFirstTime)
                action = "Disable";
            analytics.LogEvent(new EventHitBuilder().SetEventCategory("Rating").SetEventAction(action).SetEventValue(rateUsTimesShowed).SetCustomDimension(1, rateUsTimesShowed.ToString()));
        }
        if (clickedButton == MessageBox.Buttons.Yes)
        {
            Application.OpenURL(string.Format("market://details?id={0}", Application.bundleIdentifier));
            rateUsDisabled = true;
        }
        else if (clickedButton == MessageBox.Buttons.No && !isFirstTime)
        {
            rateUsDisabled = true;
        }
        // Updated even when the box was just closed, so ShouldDisplayRateUs waits for the next day
        // before prompting again.
        rateUsTimesShowed++;
        rateUsLastShowed = DateTime.UtcNow;
        SaveData();
    }

    #region Data
    /// <summary>
    /// Server dialog extended with the owning message id and format parameters for its text.
    /// </summary>
    [Serializable]
    public class MessageDialog : ServerSDK.Messages.MessageDialog
    {
        public string messageId;
        public string[] parameters = null;

        private Texture2D imageTexture = null;

        /// <summary>
        /// Translation and formatting run again on every read.
        /// </summary>
        public string Title { get { return ProcessText(title, parameters); } }
        public string Description { get { return ProcessText(description, parameters); } }
        public Texture2D ImageTexture { get { return imageTexture; } }

        public bool HaveImage { get { return !String.IsNullOrEmpty(image); } }

        /// <summary>
        /// Forwards the shared LoadImage. ImageTexture stays null until this coroutine has produced
        /// a result.
        /// </summary>
        public IEnumerator LoadImage()
        {
            IEnumerator request = MessagesManager.LoadImage(image);
            while (request.MoveNext())
            {
                imageTexture = request.Current as Texture2D;
                yield return imageTexture;
            }
        }
    }

    /// <summary>
    /// Server message extended with format parameters, an icon texture and a validity check.
    /// </summary>
    [Serializable]
    public class Message : ServerSDK.Messages.Message<MessageDialog>
    {
        /// <summary>
        /// Starts as an empty array, so writing to index 0 works only after GetActiveMessages has
        /// set a one-element array.
        /// </summary>
        public string[] parameters = new string[] {};

        private Texture2D iconTexture = null;

        /// <summary>
        /// Both bounds are inclusive, and a missing bound leaves that side open. For example, a
        /// message valid until noon is still active at exactly noon.
        /// </summary>
        public bool IsActive(DateTime date)
        {
            if (validFrom.HasValue && validFrom.Value > date)
            {
                return false;
            }
            if (validUntil.HasValue && validUntil.Value < date)
            {
                return false;
            }
            return true;
        }

        public string Title { get { return ProcessText(title, null); } }
        public string Description { get { return ProcessText(description, null); } }
        public Texture2D IconTexture { get { return iconTexture; } }

        public bool HasIcon { get { return !String.IsNullOrEmpty(icon); } }

        /// <summary>
        /// Same loading pattern as MessageDialog.LoadImage, applied to the icon.
        /// </summary>
        public IEnumerator LoadIcon()
        {
            IEnumerator request = MessagesManager.LoadImage(icon);
            while (request.MoveNext())
            {
                iconTexture = request.Current as Texture2D;
                yield return iconTexture;
            }
        }
    }
    #endregion
}
