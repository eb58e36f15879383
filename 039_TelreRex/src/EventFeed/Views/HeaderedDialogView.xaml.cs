/*
 * A dialog host control exposes its title, size limits and margin as WPF dependency properties, so
 * they can be set from XAML, bound or styled. Each CLR property only reads or writes its
 * registered property through GetValue and SetValue.
 */
using System.Windows;
using System.Windows.Controls;

namespace TelreRex.EventFeed.Views;

public partial class HeaderedDialogView : UserControl
{
    public static readonly DependencyProperty TitleProperty = DependencyProperty.Register(nameof(Title), typeof(string), typeof(HeaderedDialogView), new PropertyMetadata(null));
    /// <summary>
    /// This is registered under the name MaxWidth but owned by this control, so it is a separate
    /// property from the inherited one. Its default of double.MaxValue leaves the width unbounded
    /// until a value is set.
    /// </summary>
    public static readonly DependencyProperty MaxWidthBorderProperty = DependencyProperty.Register(nameof(MaxWidth), typeof(double), typeof(HeaderedDialogView), new PropertyMetadata(double.MaxValue));
    /// <summary>
    /// Minimum sizes default to 0.0, so an unset pair of 0.0 and double.MaxValue imposes no limit.
    /// </summary>
    public static readonly DependencyProperty MinWidthBorderProperty = DependencyProperty.Register(nameof(MinWidth), typeof(double), typeof(HeaderedDialogView), new PropertyMetadata(0.0));
    public static readonly DependencyProperty MaxHeightBorderProperty = DependencyProperty.Register(nameof(MaxHeight), typeof(double), typeof(HeaderedDialogView), new PropertyMetadata(double.MaxValue));
    public static readonly DependencyProperty MinHeightBorderProperty = DependencyProperty.Register(nameof(MinHeight), typeof(double), typeof(HeaderedDialogView), new PropertyMetadata(0.0));
    /// <summary>
    /// No metadata is given, so the default is a Thickness of all zeros.
    /// </summary>
    public static readonly DependencyProperty MarginBorderProperty = DependencyProperty.Register(nameof(Margin), typeof(Thickness), typeof(HeaderedDialogView));

    public string? Title
    {
        get => (string?) GetValue(TitleProperty);
        set => SetValue(TitleProperty, value);
    }

    /// <summary>
    /// These accessors hide the inherited FrameworkElement members of the same name instead of
    /// overriding them. Only code typed as HeaderedDialogView reaches these values, while
    /// references typed as a base class read the original properties.
    /// </summary>
    public double MaxWidth
    {
        get => (double) GetValue(MaxWidthBorderProperty);
        set => SetValue(MaxWidthBorderProperty, value);
    }

    public double MinWidth
    {
        get => (double) GetValue(MinWidthBorderProperty);
        set => SetValue(MinWidthBorderProperty, value);
    }

    public double MaxHeight
    {
        get => (double) GetValue(MaxHeightBorderProperty);
        set => SetValue(MaxHeightBorderProperty, value);
    }

    public double MinHeight
    {
        get => (double) GetValue(MinHeightBorderProperty);
        set => SetValue(MinHeightBorderProperty, value);
    }

    public Thickness Margin
    {
        get => (Thickness) GetValue(MarginBorderProperty);
        set => SetValue(MarginBorderProperty, value);
    }

    /// <summary>
    /// InitializeComponent loads the XAML half of this partial class and must run before any named
    /// element in it is used.
    /// </summary>
    public HeaderedDialogView()
    {
        InitializeComponent();
    }
}
