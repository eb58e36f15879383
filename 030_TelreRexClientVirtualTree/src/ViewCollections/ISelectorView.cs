/*
 * Read-only contract for a selection view over items of T: the selected wrapper, every selected
 * wrapper, all wrappers and the unwrapped selected items.
 */
using System.Collections.Generic;
namespace TelreRex.Client.VirtualTree.ViewCollections
{
    /// <summary>
    /// The out modifier lets a view of a derived type be used where a view of its base type is
    /// expected.
    /// </summary>
    public interface ISelectorView<out T> 
        : ISelectorView
        , ISelectorOptions
    {
        ISelectableDecorator<T> SelectedWrapper
        {
            get;
        }

        IReadOnlyCollection<ISelectableDecorator<T>> SelectedWrappers
        {
            get;
        }

        IEnumerable<ISelectableDecorator<T>> AllWrappers 
        {
            get;
        }

        IEnumerable<T> SelectedItems
        {
            get;
        }
    }
}
