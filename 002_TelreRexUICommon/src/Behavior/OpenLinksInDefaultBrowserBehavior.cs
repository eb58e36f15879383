/*
 * Stops a WebBrowser from navigating inside itself and hands http and https links to the operating
 * system shell, which opens them in the default browser. Links with other schemes are blocked.
 * With IgnoreLocalFiles set, absolute file URIs pass through and load inside the control.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Xaml.Behaviors;

namespace TelreRex.UICommon.Behavior;

public class OpenLinksInDefaultBrowserBehavior : Behavior<WebBrowser>
{
    public static readonly DependencyProperty IgnoreLocalFilesProperty =
        DependencyProperty.Register(nameof(IgnoreLocalFiles), typeof(bool), typeof(OpenLinksInDefaultBrowserBehavior),
            new PropertyMetadata(false));

    public bool IgnoreLocalFiles
    {
        get => (bool)GetValue(IgnoreLocalFilesProperty);
        set => SetValue(IgnoreLocalFilesProperty, value);
    }

    protected override void OnAttached()
    {
        base.OnAttached();
        if (AssociatedObject != null)
        {
            AssociatedObject.Navigating += OnNavigating;
        }
    }

    protected override void OnDetaching()
    {
        if (AssociatedObject != null)
        {
            AssociatedObject.Navigating -= OnNavigating;
        }

        base.OnDetaching();
    }

    private void OnNavigating(object sender, System.Windows.Navigation.NavigatingCancelEventArgs e)
    {
        if (IgnoreLocalFiles && e.Uri != null && e.Uri.IsAbsoluteUri && e.Uri.IsFile)
        {
            return;
        }

        // Cancelled before the scheme check, so a non-web link such as mailto is dropped rather
        // than loaded in place.
        e.Cancel = true;

        if (!IsWebLink(e.Uri))
        {
            return;
        }

        Process.Start(new ProcessStartInfo
        {
            FileName = e.Uri.AbsoluteUri,
            UseShellExecute = true
        });
    }

    /// <summary>
    /// Requires an absolute URI; a null or relative one is never treated as a web link.
    /// </summary>
    private static bool IsWebLink(Uri uri)
    {
        return uri != null
               && uri.IsAbsoluteUri
               && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps);
    }
}
