// Stand-in for Microsoft.Xaml.Behaviors.Wpf (not served here): the behaviours of one element.
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;

namespace Microsoft.Xaml.Behaviors;

/// <summary>
/// Attaches each behaviour it holds to its owner element, and detaches a behaviour that is removed.
/// </summary>
public sealed class BehaviorCollection : FreezableCollection<Behavior>
{
    private readonly List<Behavior> _attached = new();

    public BehaviorCollection()
    {
        ((INotifyCollectionChanged)this).CollectionChanged += OnCollectionChanged;
    }

    internal DependencyObject AssociatedObject { get; private set; }

    internal void Attach(DependencyObject owner)
    {
        AssociatedObject = owner;
        Synchronize();
    }

    internal void Detach()
    {
        foreach (var behavior in _attached)
            behavior.Detach();
        _attached.Clear();
        AssociatedObject = null;
    }

    private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) => Synchronize();

    /// <summary>
    /// Brings the attached set in line with the collection, whatever the kind of change was.
    /// </summary>
    private void Synchronize()
    {
        if (AssociatedObject == null)
            return;

        foreach (var removed in _attached.Where(b => !Contains(b)).ToList())
        {
            removed.Detach();
            _attached.Remove(removed);
        }

        foreach (var added in this.Where(b => !_attached.Contains(b)).ToList())
        {
            added.Attach(AssociatedObject);
            _attached.Add(added);
        }
    }

    protected override Freezable CreateInstanceCore() => new BehaviorCollection();

    protected override bool FreezeCore(bool isChecking) => false;
}
