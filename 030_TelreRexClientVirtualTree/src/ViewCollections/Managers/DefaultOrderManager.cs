using System.Collections;
using System.ComponentModel;
using System.Globalization;

namespace TelreRex.Client.VirtualTree.ViewCollections.Managers;

/// <summary>
/// Orders items by the view's sort descriptions, each a property of the item read by name, in the
/// culture's order; ties go to the next description. Without descriptions, items are ordered by
/// their text (ToString).
/// </summary>
public class DefaultOrderManager<T> : IOrderManager<T>
{
    private readonly CultureInfo _culture;
    private readonly Comparer _comparer;
    private SortDescription[] _sortDescriptions = Array.Empty<SortDescription>();

    public DefaultOrderManager() : this(CultureInfo.CurrentCulture)
    {
    }

    public DefaultOrderManager(CultureInfo culture)
    {
        _culture = culture;
        _comparer = new Comparer(culture);
    }

    public void UpdateCurrentComparer(SortDescriptionCollection collection)
    {
        _sortDescriptions = collection.ToArray();
    }

    public virtual int Compare(T left, T rigth)
    {
        if (_sortDescriptions.Length == 0)
        {
            return string.Compare(left?.ToString(), rigth?.ToString(), _culture, CompareOptions.None);
        }

        foreach (var sortDescription in _sortDescriptions)
        {
            var result = _comparer.Compare(GetValue(left, sortDescription.PropertyName), GetValue(rigth, sortDescription.PropertyName));
            if (result != 0)
            {
                return sortDescription.Direction == ListSortDirection.Descending ? -result : result;
            }
        }

        return 0;
    }

    /// <summary>
    /// Calls Compare, so a derived manager's Compare orders the view.
    /// </summary>
    public IComparer<T> GetComparer() => Comparer<T>.Create(Compare);

    /// <summary>
    /// The property is looked up on the item's own type, so items of derived types sort by their
    /// own properties; an item without it gives null, which sorts first.
    /// </summary>
    private static object? GetValue(T item, string propertyName)
        => item?.GetType().GetProperty(propertyName)?.GetValue(item);
}
