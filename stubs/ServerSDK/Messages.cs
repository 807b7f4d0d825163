// Stand-in for the game's server SDK (ServerSDK.Messages): the message and dialog records that the server sends, as plain data holders.
using System;

namespace ServerSDK.Messages
{
    /// <summary>What a message's button does. The numbers are stored in save files, so they stay fixed.</summary>
    public enum MessageAction
    {
        None = 0,
        Info = 1,
        Hide = 2
    }

    /// <summary>A popup that a message may carry.</summary>
    [Serializable]
    public class MessageDialog
    {
        /// <summary>What the dialog's button does. The numbers are stored in save files, so they stay fixed.</summary>
        public enum DialogAction
        {
            Close = 0,
            OpenGameShop = 1,
            OpenSystemShop = 2
        }

        public string title;
        public string description;
        public string image;
        public DialogAction action = DialogAction.Close;
        public bool autoShow;

        public void CopyFrom(MessageDialog other)
        {
            title = other.title;
            description = other.description;
            image = other.image;
            action = other.action;
            autoShow = other.autoShow;
        }
    }

    /// <summary>A message of the inbox; validFrom and validUntil are optional bounds (UTC).</summary>
    [Serializable]
    public class Message<TDialog> where TDialog : MessageDialog, new()
    {
        public string messageId;
        public string title;
        public string description;
        public string icon;
        public MessageAction action = MessageAction.None;
        public DateTime? validFrom;
        public DateTime? validUntil;
        public TDialog dialog;

        /// <summary>Copies every field; the dialog becomes a new TDialog holding the other dialog's fields (null stays null).</summary>
        public void CopyFrom<TOtherDialog>(Message<TOtherDialog> other) where TOtherDialog : MessageDialog, new()
        {
            messageId = other.messageId;
            title = other.title;
            description = other.description;
            icon = other.icon;
            action = other.action;
            validFrom = other.validFrom;
            validUntil = other.validUntil;
            if (other.dialog == null)
            {
                dialog = null;
            }
            else
            {
                dialog = new TDialog();
                dialog.CopyFrom(other.dialog);
            }
        }
    }
}
