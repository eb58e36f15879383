/*
 * Plain WPF user control, not a Catel one, that previews a single event. It exposes two bindable
 * flags, IsAnimating and ExtraPictureRequired.
 */
using System.Windows;
using System.Windows.Controls;

namespace TelreRex.PersonCheckpoint.Views;

public partial class PersonCheckpointEventPreview : UserControl
{
    public bool IsAnimating
    {
        get => (bool)GetValue(IsAnimatingProperty);
        set => SetValue(IsAnimatingProperty, value);
    }
    
    public bool ExtraPictureRequired
    {
        get => (bool)GetValue(ExtraPictureRequiredProperty);
        set => SetValue(ExtraPictureRequiredProperty, value);
    }

    /// <summary>
    /// Animation is off unless a parent binds it on.
    /// </summary>
    public static readonly DependencyProperty IsAnimatingProperty =
        DependencyProperty.Register(nameof(IsAnimating), typeof(bool), typeof(PersonCheckpointEventPreview), new PropertyMetadata(false));
    
    /// <summary>
    /// When nothing sets ExtraPictureRequired, it reads false.
    /// </summary>
    public static readonly DependencyProperty ExtraPictureRequiredProperty =
        DependencyProperty.Register(nameof(ExtraPictureRequired), typeof(bool), typeof(PersonCheckpointEventPreview), new PropertyMetadata(false));
    
    public PersonCheckpointEventPreview()
    {
        InitializeComponent();
    }
}
