// Stand-in for the device's local-notification plugin (Obvodor.NotificationServices), built with the game because it needs src/Obvodor's LocalNotification: it keeps the scheduled notifications in a list; nothing reaches a device.
using System.Collections.Generic;

namespace Obvodor
{
    /// <summary>
    /// The game's side of local notifications, shaped like Unity's iOS NotificationServices. This
    /// build has no device to hand them to, so the scheduled notifications are kept here until they
    /// are cancelled; localNotifications lists the ones the player opened the game from, of which
    /// there are none without a device.
    /// </summary>
    public static class NotificationServices
    {
        private static readonly List<LocalNotification> scheduled = new List<LocalNotification>();
        private static readonly List<LocalNotification> received = new List<LocalNotification>();
        private static int lastId = 0;

        public static NotificationType enabledNotificationTypes { get; private set; }

        public static void RegisterForNotifications(NotificationType notificationTypes, bool registerForRemote)
        {
            enabledNotificationTypes = notificationTypes;
        }

        /// <summary>A copy, so a caller may cancel while it walks the list.</summary>
        public static LocalNotification[] scheduledLocalNotifications
        {
            get { return scheduled.ToArray(); }
        }

        public static LocalNotification[] localNotifications
        {
            get { return received.ToArray(); }
        }

        /// <summary>
        /// A notification without an id gets the next free one. Scheduling an id again replaces the
        /// earlier notification, as the device does.
        /// </summary>
        public static void ScheduleLocalNotification(LocalNotification notification)
        {
            if (notification.id == 0)
            {
                notification.id = ++lastId;
            }
            else if (notification.id > lastId)
            {
                lastId = notification.id;
            }

            scheduled.RemoveAll(n => n == notification || n.id == notification.id);
            scheduled.Add(notification);
        }

        public static void CancelLocalNotification(LocalNotification notification)
        {
            scheduled.RemoveAll(n => n == notification || n.id == notification.id);
        }

        public static void CancelAllLocalNotifications()
        {
            scheduled.Clear();
        }

        public static void ClearLocalNotifications()
        {
            received.Clear();
        }
    }
}
