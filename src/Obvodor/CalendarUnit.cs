using System;
using DateTime = System.DateTime;

namespace Obvodor
{
    /// <summary>
    ///     Units of time applicable to the Gregorian calendar.
    /// </summary>
    /// 
    /// <seealso cref="T:System.DateTime" />
    public enum CalendarUnit
    {
        /// <summary>
        /// Shifts start at 1 &lt;&lt; 1, so bit 1 is unused and no member equals zero;
        /// default(CalendarUnit) matches no name.
        /// </summary>
        Year = 1 << 1,
        Month = 1 << 2,
        Day = 1 << 3,
        Hour = 1 << 4,
        Minute = 1 << 5,
        Second = 1 << 6,
        Week = 1 << 7,
        Quarter = 1 << 8,
        Era = 1 << 9 
    }
}
