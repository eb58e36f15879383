/*
 * Defines an attached boolean property, IsRealtimeContext, that any WPF element can carry, read
 * and written through the static Get and Set accessors.
 */
using System.Windows;

namespace TelreRex.EventFeed.FaceRecognition;

public static class FaceRecognitionAssist
{
    /// <summary>
    /// Registered without metadata, so an element that never had it set reports false.
    /// </summary>
    public static readonly DependencyProperty IsRealtimeContextProperty =
        DependencyProperty.RegisterAttached(
            "IsRealtimeContext",
            typeof(bool),
            typeof(FaceRecognitionAssist));

    public static bool GetIsRealtimeContext(DependencyObject element)
    {
        return (bool) element.GetValue(IsRealtimeContextProperty);
    }

    public static void SetIsRealtimeContext(DependencyObject element, bool value)
    {
        element.SetValue(IsRealtimeContextProperty, value);
    }
}
