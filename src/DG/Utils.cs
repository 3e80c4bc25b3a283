using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace DG
{
    /// <summary>
    /// Shared helpers: time stamps, UI canvas size, bezier points, arrays, weighted picks.
    /// Unix timestamps are seconds since 1970-01-01 UTC. "Local" timestamps are seconds since
    /// 1970-01-01 on the device's wall clock (no time-zone shift), so a local stamp read back with
    /// ConvertFromLocalTimestamp gives the same wall-clock time on any zone.
    /// </summary>
    public static class Utils
    {
        static readonly DateTime sUnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        static readonly DateTime sLocalEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Unspecified);

        // The UI canvases are laid out for 640x1136 (CanvasScaler keeps the width at 640 on tall
        // screens and the height at 1136 on wide ones).
        const float kDesignWidth = 640f;
        const float kDesignHeight = 1136f;

        #region time
        public static double ConvertToUnixTimestamp(DateTime date)
        {
            return Math.Floor((date.ToUniversalTime() - sUnixEpoch).TotalSeconds);
        }

        /// <summary>
        /// Returns the device's local time.
        /// </summary>
        public static DateTime ConvertFromUnixTimestamp(double timestamp)
        {
            return sUnixEpoch.AddSeconds(timestamp).ToLocalTime();
        }

        public static double ConvertToLocalTimestamp(this DateTime date)
        {
            return Math.Floor((new DateTime(date.Ticks, DateTimeKind.Unspecified) - sLocalEpoch).TotalSeconds);
        }

        public static DateTime ConvertFromLocalTimestamp(this double timestamp)
        {
            return new DateTime(sLocalEpoch.AddSeconds(timestamp).Ticks, DateTimeKind.Local);
        }

        /// <summary>
        /// True when the local stamp lies on a day before today.
        /// </summary>
        public static bool IsPastDays(double localTimestamp)
        {
            return ConvertFromLocalTimestamp(localTimestamp).Date < DateTime.Now.Date;
        }

        /// <summary>
        /// Same calendar day for two local stamps.
        /// </summary>
        public static bool bSameDay(double localTimestamp1, double localTimestamp2)
        {
            return ConvertFromLocalTimestamp(localTimestamp1).Date == ConvertFromLocalTimestamp(localTimestamp2).Date;
        }

        /// <summary>
        /// Same calendar day on the device clock for two Unix stamps.
        /// </summary>
        public static bool bSameDayWithUnixTimestamp(double timestamp1, double timestamp2)
        {
            return ConvertFromUnixTimestamp(timestamp1).Date == ConvertFromUnixTimestamp(timestamp2).Date;
        }

        public static bool bSameUtcDayWithUnixTimestamp(double timestamp1, double timestamp2)
        {
            return sUnixEpoch.AddSeconds(timestamp1).Date == sUnixEpoch.AddSeconds(timestamp2).Date;
        }

        public static bool bSameUtcMonthWithUnixTimestamp(double timestamp1, double timestamp2)
        {
            DateTime t1 = sUnixEpoch.AddSeconds(timestamp1);
            DateTime t2 = sUnixEpoch.AddSeconds(timestamp2);
            return t1.Year == t2.Year && t1.Month == t2.Month;
        }

        /// <summary>
        /// Start of the next UTC day.
        /// </summary>
        public static int GetNextUnixDayWithUnixTimestamp(int timestamp)
        {
            DateTime next = sUnixEpoch.AddSeconds(timestamp).Date.AddDays(1);
            return (int)ConvertToUnixTimestamp(next);
        }

        /// <summary>
        /// Start of the next UTC week; weeks begin on Monday.
        /// </summary>
        public static int GetNextUnixWeekWithUnixTimestamp(int timestamp)
        {
            DateTime day = sUnixEpoch.AddSeconds(timestamp).Date;
            int sinceMonday = ((int)day.DayOfWeek + 6) % 7;
            return (int)ConvertToUnixTimestamp(day.AddDays(7 - sinceMonday));
        }

        /// <summary>
        /// Start of the next UTC month.
        /// </summary>
        public static int GetNextUnixMonthWithUnixTimestamp(int timestamp)
        {
            DateTime t = sUnixEpoch.AddSeconds(timestamp);
            DateTime next = new DateTime(t.Year, t.Month, 1, 0, 0, 0, DateTimeKind.Utc).AddMonths(1);
            return (int)ConvertToUnixTimestamp(next);
        }

        /// <summary>
        /// The Unix time of secondsOfDay past local midnight, days after the day of timestamp; e.g.
        /// (stamp of Monday 15:00, 1, 69300) gives Tuesday 19:15 local time.
        /// </summary>
        public static int GetAnotherDayTimeWithUnixTimestamp(int timestamp, int days, int secondsOfDay)
        {
            DateTime day = ConvertFromUnixTimestamp(timestamp).Date.AddDays(days);
            return (int)ConvertToUnixTimestamp(day.AddSeconds(secondsOfDay));
        }
        #endregion

        #region screen
        public static Vector2 GetCanvasSize()
        {
            float aspect = (float)Screen.width / Screen.height;
            if (aspect > kDesignWidth / kDesignHeight)
            {
                return new Vector2(kDesignHeight * aspect, kDesignHeight);
            }
            return new Vector2(kDesignWidth, kDesignWidth / aspect);
        }

        /// <summary>
        /// UI units per screen pixel.
        /// </summary>
        public static float GetUIScaleFactor()
        {
            return GetCanvasSize().x / Screen.width;
        }

        public static bool IsIpad()
        {
            return DDJni.IsIpad();
        }

        public static Vector3 CalculateBezierPoint(float t, Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3)
        {
            float u = 1f - t;
            return u * u * u * p0 + 3f * u * u * t * p1 + 3f * u * t * t * p2 + t * t * t * p3;
        }
        #endregion

        #region arrays
        public static bool ArrayContains<T>(T[] array, T item)
        {
            return array != null && Array.IndexOf(array, item) >= 0;
        }

        public static void ArrayAdd<T>(ref T[] array, T item)
        {
            int count = array == null ? 0 : array.Length;
            T[] result = new T[count + 1];
            if (count > 0)
            {
                Array.Copy(array, result, count);
            }
            result[count] = item;
            array = result;
        }

        public static T[] ArrayRemove<T>(T[] array, int index)
        {
            T[] result = new T[array.Length - 1];
            Array.Copy(array, 0, result, 0, index);
            Array.Copy(array, index + 1, result, index, array.Length - index - 1);
            return result;
        }

        /// <summary>
        /// The first length1 items of array1 followed by the first length2 items of array2.
        /// </summary>
        public static T[] MergeArray<T>(T[] array1, int length1, T[] array2, int length2)
        {
            T[] result = new T[length1 + length2];
            Array.Copy(array1, 0, result, 0, length1);
            Array.Copy(array2, 0, result, length1, length2);
            return result;
        }

        /// <summary>
        /// Picks an index with probability weight/sum; e.g. {70, 30} gives 0 about 70% of the time.
        /// </summary>
        public static int RandomIndex(int[] weights)
        {
            int sum = 0;
            for (int i = 0; i < weights.Length; i++)
            {
                sum += weights[i];
            }
            int r = UnityEngine.Random.Range(0, sum);
            for (int i = 0; i < weights.Length; i++)
            {
                if (r < weights[i])
                {
                    return i;
                }
                r -= weights[i];
            }
            return weights.Length - 1;
        }
        #endregion

        #region strings
        /// <summary>
        /// "1.2.3" gives 10203: two decimal digits for each part after the first.
        /// </summary>
        public static int ConvertVersionStringToNumber(string version)
        {
            int number = 0;
            string[] parts = version.Split('.');
            for (int i = 0; i < 3; i++)
            {
                int part = 0;
                if (i < parts.Length)
                {
                    int.TryParse(parts[i], out part);
                }
                number = number * 100 + part;
            }
            return number;
        }

        /// <summary>
        /// The query parameters of a url, unescaped; "a?x=1&amp;y=2" gives {x:1, y:2}.
        /// </summary>
        public static IDictionary<string, string> ParseQuery(string url)
        {
            Dictionary<string, string> query = new Dictionary<string, string>();
            int start = url.IndexOf('?');
            if (start < 0)
            {
                return query;
            }
            string[] pairs = url.Substring(start + 1).Split('&');
            foreach (string pair in pairs)
            {
                if (pair.Length == 0)
                {
                    continue;
                }
                int eq = pair.IndexOf('=');
                string key = eq < 0 ? pair : pair.Substring(0, eq);
                string value = eq < 0 ? string.Empty : pair.Substring(eq + 1);
                query[Uri.UnescapeDataString(key)] = Uri.UnescapeDataString(value.Replace('+', ' '));
            }
            return query;
        }

        /// <summary>
        /// Drops emoji: characters outside the basic plane (surrogate pairs), the symbol blocks
        /// U+2600-U+27BF, variation selectors and the zero-width joiner.
        /// </summary>
        public static string trimEmoji(string text)
        {
            StringBuilder sb = new StringBuilder(text.Length);
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (char.IsSurrogate(c))
                {
                    continue;
                }
                if ((c >= '\u2600' && c <= '\u27BF') || (c >= '\uFE00' && c <= '\uFE0F') || c == '\u200D')
                {
                    continue;
                }
                sb.Append(c);
            }
            return sb.ToString();
        }
        #endregion
    }
}
