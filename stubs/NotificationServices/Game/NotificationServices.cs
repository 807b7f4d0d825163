// Stand-in for the device's local notifications (Obvodor.NotificationServices, the plugin over them), built with the game because it needs src/Obvodor's LocalNotification: the device keeps what the game schedules and, once a notification's time has come on the device's clock (which a test moves with MoveClock), delivers it as the player's tap on it would: it is then in localNotifications, which the game reads when it resumes or starts (NotificationsManager). A repeating one is kept for its next time.
using System;
using System.Collections.Generic;

namespace Obvodor
{
    /// <summary>
    /// The game's side of local notifications, shaped like Unity's iOS NotificationServices: the
    /// scheduled notifications wait for their fireDate (local time) on the device's clock; the
    /// delivered ones, which the player tapped, are in localNotifications until the game clears them.
    /// </summary>
    public static class NotificationServices
    {
        private static readonly List<LocalNotification> scheduled = new List<LocalNotification>();
        private static readonly List<LocalNotification> received = new List<LocalNotification>();
        private static int lastId = 0;
        private static TimeSpan clockMoved = TimeSpan.Zero;

        public static NotificationType enabledNotificationTypes { get; private set; }

        /// <summary>Not the plugin's: the device's clock (local time), ahead of this machine's by what tests moved it.</summary>
        public static DateTime Now
        {
            get { return DateTime.Now + clockMoved; }
        }

        /// <summary>
        /// Not the plugin's: the device's clock moves on by the given time, and each notification
        /// whose time has come is delivered and tapped.
        /// </summary>
        public static void MoveClock(TimeSpan by)
        {
            clockMoved += by;
            foreach (var notification in scheduled.ToArray())
            {
                if (notification.fireDate > Now)
                {
                    continue;
                }
                received.Add(notification);
                if (notification.repeatInterval == 0)
                {
                    scheduled.Remove(notification);
                }
                else
                {
                    while (notification.fireDate <= Now)
                    {
                        notification.fireDate = Next(notification.fireDate, notification.repeatInterval);
                    }
                }
            }
        }

        /// <summary>Not the plugin's: the device as a test begins: nothing scheduled or delivered, its clock right.</summary>
        public static void TestReset()
        {
            scheduled.Clear();
            received.Clear();
            clockMoved = TimeSpan.Zero;
        }

        private static DateTime Next(DateTime time, CalendarUnit unit)
        {
            switch (unit)
            {
                case CalendarUnit.Year: return time.AddYears(1);
                case CalendarUnit.Month: return time.AddMonths(1);
                case CalendarUnit.Quarter: return time.AddMonths(3);
                case CalendarUnit.Week: return time.AddDays(7);
                case CalendarUnit.Day: return time.AddDays(1);
                case CalendarUnit.Hour: return time.AddHours(1);
                case CalendarUnit.Minute: return time.AddMinutes(1);
                default: return time.AddSeconds(1);
            }
        }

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

        public static void ClearLocalNotifications()
        {
            received.Clear();
        }
    }
}
