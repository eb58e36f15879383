/*
 * Lets a WebBrowser's page be driven through a bindable Uri property. The property's change
 * callback copies each new non-null Uri onto the attached browser's Source.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Xaml.Behaviors;

namespace TelreRex.UICommon.Behavior;

public class BindableWebBrowserSourceBehavior : Behavior<WebBrowser>
{
    public static readonly DependencyProperty SourceProperty =
        DependencyProperty.Register(nameof(Source), typeof(Uri), typeof(BindableWebBrowserSourceBehavior),
            new PropertyMetadata(null, OnSourceChanged));

    private static void OnSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        // A null new value is ignored, so clearing the binding leaves the browser on its current
        // page.
        if (e.NewValue is Uri uri)
        {
            if (d is BindableWebBrowserSourceBehavior behavior)
            {
                behavior.AssociatedObject.Source = uri;
            }
        }
    }

    public Uri Source
    {
        get => (Uri)GetValue(SourceProperty);
        set => SetValue(SourceProperty, value);
    }
}
