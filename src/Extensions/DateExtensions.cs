/*
 * Formats dates for display with a two-digit year and day-first order.
 */
using System;

#pragma warning disable 1591

namespace Lantevan.Lss.Common.Extensions
{
    public static class DateExtensions
    {
        /// <summary>
        /// In a custom format the colon is the culture's time separator, while the dots are
        /// literal, and HH gives a 24-hour clock.
        /// </summary>
        private const string LongDateFormat = "dd.MM.yy HH:mm";
        private const string ShortDateFormat = "dd.MM.yy";

        public static string ToLongUserInterfaceDate(this DateTime dateTime)
        {
            return dateTime.ToString(LongDateFormat);
        }

        public static string ToShortUserInterfaceDate(this DateTime dateTime)
        {
            return dateTime.ToString(ShortDateFormat);
        }
    }
}
