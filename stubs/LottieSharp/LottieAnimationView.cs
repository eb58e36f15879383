// Stand-in for LottieSharp (not served here): a plain Lottie animation element. It keeps the
// animation's resource path and playing state but draws nothing, since a Lottie renderer is not
// rebuilt here.
using System.Windows;
using System.Windows.Controls;

namespace LottieSharp.WPF;

public class LottieAnimationView : Control
{
    /// <summary>
    /// The animation file (a pack or file path); null while none is set.
    /// </summary>
    public static readonly DependencyProperty ResourcePathProperty = DependencyProperty.Register(
        nameof(ResourcePath), typeof(string), typeof(LottieAnimationView), new PropertyMetadata(null));

    public string ResourcePath
    {
        get => (string)GetValue(ResourcePathProperty);
        set => SetValue(ResourcePathProperty, value);
    }

    /// <summary>
    /// Whether the animation runs; PlayAnimation and StopAnimation set it.
    /// </summary>
    public bool IsPlaying { get; set; }

    public void PlayAnimation() => IsPlaying = true;

    public void StopAnimation() => IsPlaying = false;
}
