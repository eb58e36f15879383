using System.ComponentModel;

namespace TelreRex.Client.VirtualTree.ViewCollections;

/// <summary>
/// A wrapper whose selection the view tracks.
/// </summary>
public interface ISelectableDecorator<out T> : IValueDecorator<T>, ISelectable, INotifyPropertyChanged
{
}
