// Stand-in for LambdaConverters (not served here): what a template choice is given.
using System.Windows;

namespace LambdaConverters;

public readonly struct TemplateSelectorArgs<T>
{
    internal TemplateSelectorArgs(T item, DependencyObject container)
    {
        Item = item;
        Container = container;
    }

    public T Item { get; }

    public DependencyObject Container { get; }
}
