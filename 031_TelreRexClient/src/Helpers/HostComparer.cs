using System;
using System.Collections;
using System.Collections.Generic;

namespace TelreRex.Client.Helpers
{
    public class HostComparer : IComparer<string>, IComparer
    {
        public int Compare(string host1, string host2)
        {
            host1 = host1 ?? string.Empty;
            host2 = host2 ?? string.Empty;

            Version addressFirst;
            bool isVersionFirst = Version.TryParse(host1, out addressFirst);
            Version addressSecond;
            bool isVersionSecond = Version.TryParse(host2, out addressSecond);

            if (!isVersionFirst || !isVersionSecond)
            {
                return String.Compare(host1, host2, StringComparison.Ordinal);
            }

            return addressFirst.CompareTo(addressSecond);
        }

        public int Compare(object x, object y)
        {
            // Arguments that are not strings throw InvalidCastException.
            return Compare((string) x, (string) y);
        }
    }
}
