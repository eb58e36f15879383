using System;
using System.Collections;
using System.Collections.Generic;

namespace ConfigGUI.ViewModel.EditChannelModules;

public class HostComparer : IComparer<string>, IComparer
{
    public int Compare(string host1, string host2)
    {
        // Null becomes empty, which fails Version parsing, so null sorts first ordinally and two
        // nulls are equal.
        if (host1 == null) host1 = string.Empty;
        if (host2 == null) host2 = string.Empty;

        bool isHost1Version = Version.TryParse(host1, out var version1);
        bool isHost2Version = Version.TryParse(host2, out var version2);

        if (!isHost1Version || !isHost2Version)
            return string.Compare(host1, host2, StringComparison.Ordinal);

        return version1.CompareTo(version2);
    }

    /// <summary>
    /// A non-string argument throws InvalidCastException.
    /// </summary>
    public int Compare(object x, object y) => Compare((string)x, (string)y);
}
