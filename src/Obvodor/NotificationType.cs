using System;

namespace Obvodor
{
    /// <summary>
    /// Flags may be combined, for example Alert | Sound = 3, and all three together = 7.
    /// </summary>
    [Flags]
    public enum NotificationType
    {
        /// <summary>
        ///     Alert the user only in the Notification Center.
        /// </summary>
        Alert = 1 << 0,
        /// <summary>
        ///     Play a sound.
        /// </summary>
        Sound = 1 << 1,
        /// <summary>
        ///     Shows a badge on the bottom of the App Home screen.
        /// </summary>
        Badge = 1 << 2
    }
}
