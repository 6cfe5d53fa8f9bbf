/*
 * Converts dates to and from one fixed text form and measures elapsed hours, using UTC for the
 * current time.
 */
using System;

namespace CrossPromotion
{
    public static class CPDateHandler
    {
        public static DateTime DateFromString(string rawDate)
        {
            DateTime resultDate;

            // An unparsable string falls back to the current UTC time, so elapsed-hour checks on
            // it come out near zero.
            if(DateTime.TryParse(rawDate, out resultDate))
            {
                return resultDate;
            }
            else
            {
                CPLog.LogWarning("Raw Date string have incorrect format, returning UTC CurrentDate.");
                return DateTime.UtcNow;
            }
        }

        public static string StringFromDate(DateTime date)
        {
            // Keeps seconds precision only. In a custom format, the slash and colon take the
            // current culture's separators.
            return date.ToString("yyyy/MM/dd HH:mm:ss");
        }

        public static string CurrentDate()
        {
             return StringFromDate(DateTime.UtcNow);
        }
        public static string MinValueDate()
        {
            return StringFromDate(DateTime.MinValue);
        }

        public static double HoursDifferenceBetween(DateTime fromDate, DateTime toDate)
        {
           return (toDate - fromDate).TotalHours;
        }

        public static double HoursDifferenceBetween(string fromDate, string toDate)
        {
            return (DateFromString(toDate) - DateFromString(fromDate)).TotalHours;
        }

        /// <summary>
        /// True once at least targetHours have passed. With targetHours 24, a date 30 hours back
        /// gives true and one 10 hours back gives false.
        /// </summary>
        public static bool HoursDifferenceWithNow(DateTime fromDate, int targetHours)
        {
            return (DateTime.UtcNow - fromDate).TotalHours >= targetHours;
        }

        public static bool HoursDifferenceWithNow(string fromDate, int targetHours)
        {
            return (DateTime.UtcNow - DateFromString(fromDate)).TotalHours >= targetHours;
        }
    }
}
