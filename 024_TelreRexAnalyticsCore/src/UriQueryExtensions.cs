using System;
using System.Globalization;
using System.Web;

namespace TelreRex.Analytics.Core
{
    /// <summary>
    /// Reads the query parameters of a source URI; a missing or unreadable parameter gives the default.
    /// </summary>
    public static class UriQueryExtensions
    {
        private static string Read(Uri uri, string name) => HttpUtility.ParseQueryString(uri.Query)[name];

        public static DateTime ReadDateTime(this Uri uri, string name, DateTime defaultValue = default)
            => DateTime.TryParse(Read(uri, name), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out var value) ? value : defaultValue;

        public static int ReadInteger(this Uri uri, string name, int defaultValue = default)
            => int.TryParse(Read(uri, name), NumberStyles.Integer, CultureInfo.InvariantCulture, out var value) ? value : defaultValue;

        public static bool ReadBool(this Uri uri, string name, bool defaultValue = false)
            => bool.TryParse(Read(uri, name), out var value) ? value : defaultValue;

        public static TimeSpan ReadTime(this Uri uri, string name, TimeSpan defaultValue = default)
            => TimeSpan.TryParse(Read(uri, name), CultureInfo.InvariantCulture, out var value) ? value : defaultValue;
    }
}
