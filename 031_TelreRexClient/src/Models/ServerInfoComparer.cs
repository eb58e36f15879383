/*
 * Orders ServerInfo items by Scheme ascending first. Within one scheme it orders by host through
 * HostComparer, and only the host order is reversed when SortDirection is Descending. The untyped
 * overload casts both arguments and delegates to the typed one.
 */
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using TelreRex.Client.Helpers;
using TelreRex.UICommon.Behavior;

namespace TelreRex.Client.Models
{
    public class ServerInfoComparer : IComparer<ServerInfo>, ICustomSorter
    {
        private readonly HostComparer _hcm = new ();

        public int Compare(ServerInfo? s1, ServerInfo? s2)
        {
            if (s1!.Scheme == s2!.Scheme)
            {
                if (SortDirection == ListSortDirection.Descending)
                {
                    return _hcm.Compare(s2.Host, s1.Host);
                }
                return _hcm.Compare(s1.Host, s2.Host);
            }

            return s1.Scheme.CompareTo(s2.Scheme);
        }

        public int Compare(object? x, object? y)
        {
            return Compare((ServerInfo)x!, (ServerInfo)y!);
        }

        public ListSortDirection SortDirection { get; set; }
    }
}
