// Stand-in for Microsoft.Xaml.Behaviors.Wpf (not served here): the attached behaviour list.
using System.Windows;

namespace Microsoft.Xaml.Behaviors;

/// <summary>
/// Holds the behaviours of an element: &lt;Interaction.Behaviors&gt; in XAML, or
/// <see cref="GetBehaviors"/> in code, which creates the list on first use.
/// </summary>
public static class Interaction
{
    // Registered under another name than "Behaviors", so that XAML adds to the list that
    // GetBehaviors returns instead of trying to set the property.
    private static readonly DependencyProperty BehaviorsProperty = DependencyProperty.RegisterAttached(
        "ShadowBehaviors", typeof(BehaviorCollection), typeof(Interaction),
        new FrameworkPropertyMetadata(null, OnBehaviorsChanged));

    public static BehaviorCollection GetBehaviors(DependencyObject obj)
    {
        var behaviors = (BehaviorCollection)obj.GetValue(BehaviorsProperty);
        if (behaviors == null)
        {
            behaviors = new BehaviorCollection();
            obj.SetValue(BehaviorsProperty, behaviors);
        }

        return behaviors;
    }

    private static void OnBehaviorsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        ((BehaviorCollection)e.OldValue)?.Detach();
        ((BehaviorCollection)e.NewValue)?.Attach(d);
    }
}
