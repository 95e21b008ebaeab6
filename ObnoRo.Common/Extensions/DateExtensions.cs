/*
 * Date helpers for a relative display label, a fixed ten-hour shift from UTC, and parsing of
 * dd/MM/yyyy strings. The nullable and string overloads fall back to a caller-supplied default.
 */
using System;

namespace ObnoRo.Common.Extensions {
    public static class DateExtensions {
        /// <summary>
        /// Only calendar dates are compared, so the time of day is ignored. A value dated yesterday
        /// gives Yesterday. Other dates this year show day and month only, and dates in other years
        /// add a two-digit year. Month names come from the current culture.
        /// </summary>
        public static string ToSmartDateString(this DateTime value) {
            if (value.Date == DateTime.Today) {
                return "Today";
            }

            if (value.Date == DateTime.Today.AddDays(-1)) {
                return "Yesterday";
            }

            if (value.Date == DateTime.Today.AddDays(1)) {
                return "Tomorrow";
            }

            if (value.Year == DateTime.Today.Year) {
                return value.ToString("dd MMM");
            }

            return value.ToString("dd MMM yy");
        }

        public static DateTime ToAUSEasternStandardTime(this DateTime value) {
            // Adds ten hours to UTC with no daylight-saving change. An Unspecified Kind is treated
            // as local, and the result keeps Kind Utc.
            return value.ToUniversalTime().AddHours(10);
        }

        public static DateTime ToAUSEasternStandardTime(this DateTime? value, DateTime defaultIfNull) {
            if (value == null) {
                return defaultIfNull;
            }

            return ((DateTime)value).ToAUSEasternStandardTime();
        }

        public static DateTime ToDate(this string value) {
            // The null provider means the current culture is used, so / matches that culture's
            // date separator. Text that doesn't match throws FormatException.
            return DateTime.ParseExact(value, "dd/MM/yyyy", null);
        }

        public static DateTime ToDate(this string value, DateTime defaultIfNull) {
            // Only null or empty text gives the default. Whitespace or malformed text still
            // throws.
            if (string.IsNullOrEmpty(value)) {
                return defaultIfNull;
            }

            return value.ToDate();
        }
    }
}
