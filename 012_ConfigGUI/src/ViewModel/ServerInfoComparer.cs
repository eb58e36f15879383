/*
 * Orders ServerData by host through HostComparer, swapping the arguments for a descending sort.
 * The untyped overload casts and forwards, so objects of another type throw InvalidCastException.
 */
using System.ComponentModel;
using ConfigGUI.Model.Data;
using ConfigGUI.Utils;
using ConfigGUI.ViewModel.EditChannelModules;

namespace ConfigGUI.ViewModel;

public class ServerInfoComparer : IComparer<ServerData>, ICustomSorter
{
    public int Compare(ServerData? s1, ServerData? s2)
    {
        // A null ServerData passes a null host to HostComparer.
        return SortDirection == ListSortDirection.Ascending ? _hostComparer.Compare(s1?.Host, s2?.Host) : _hostComparer.Compare(s2?.Host, s1?.Host);
    }

    public int Compare(object? x, object? y)
    {
        return Compare((ServerData?)x, (ServerData?)y);
    }

    /// <inheritdoc />
    public ListSortDirection SortDirection { get; set; }

    private readonly HostComparer _hostComparer = new();
}
