/*
 * Exposes bindable WPF dependency properties for a size-settings control: a settings name, an
 * image size, mode and edit flags, width and height values, and commands to start, cancel and
 * apply a size edit. The class holds no logic of its own. Each CLR property only forwards to
 * GetValue or SetValue, so values from XAML bindings, styles or code all land in the same
 * property-system slot.
 */
using System.Windows;
using System.Windows.Controls;
using Config.GUI.Helpers.Wpf;
using ConfigGUI.ViewModel.EditChannelModules;

namespace ConfigGUI.View.EditChannelModules.Module;

public class SizesObjectsView : Control
{
    /// <summary>
    /// Bindings write the dependency property directly and skip this setter, so code added to any
    /// of these wrappers would not run for bound values.
    /// </summary>
    public string NameOfSettings
    {
        get => (string)GetValue(NameOfSettingsProperty);
        set => SetValue(NameOfSettingsProperty, value);
    }
    
    public ImageSize ImageSize
    {
        get => (ImageSize)GetValue(ImageSizeProperty);
        set => SetValue(ImageSizeProperty, value);
    }

    public bool IsMainMode
    {
        get => (bool)GetValue(IsMainModeProperty);
        set => SetValue(IsMainModeProperty, value);
    }

    /// <summary>
    /// Starts as false, from its registered metadata, until a binding or caller sets it.
    /// </summary>
    public bool CanEditSize
    {
        get => (bool)GetValue(CanEditSizeProperty);
        set => SetValue(CanEditSizeProperty, value);
    }

    public CommandHandler EditCommand
    {
        get => (CommandHandler)GetValue(EditCommandProperty);
        set => SetValue(EditCommandProperty, value);
    }

    /// <summary>
    /// Width and height start at 0.0; nothing here checks their range or sign.
    /// </summary>
    public double WidthValue
    {
        get => (double)GetValue(WidthValueProperty);
        set => SetValue(WidthValueProperty, value);
    }

    public double HeightValue
    {
        get => (double)GetValue(HeightValueProperty);
        set => SetValue(HeightValueProperty, value);
    }

    /// <summary>
    /// Its backing field is named differently from the property. It is registered under this
    /// property's name, which is the name XAML and bindings use.
    /// </summary>
    public CommandHandler CancelEditSizeCommand
    {
        get => (CommandHandler)GetValue(CancelEditMinObjectSizeCommandProperty);
        set => SetValue(CancelEditMinObjectSizeCommandProperty, value);
    }

    public CommandHandler ApplyEditSizeCommand
    {
        get => (CommandHandler)GetValue(ApplyEditMinObjectSizeCommandProperty);
        set => SetValue(ApplyEditMinObjectSizeCommandProperty, value);
    }


    /// <summary>
    /// Each field is registered once, when the type initializes, with the CLR property's name and
    /// this class as owner.
    /// </summary>
    public static readonly DependencyProperty NameOfSettingsProperty =
        DependencyProperty.Register(nameof(NameOfSettings), typeof(string), typeof(SizesObjectsView),
            new PropertyMetadata(default(string)));

    /// <summary>
    /// The default is default(ImageSize), which is null if ImageSize is a reference type.
    /// </summary>
    public static readonly DependencyProperty ImageSizeProperty =
        DependencyProperty.Register(nameof(ImageSize), typeof(ImageSize), typeof(SizesObjectsView),
            new PropertyMetadata(default(ImageSize)));

    public static readonly DependencyProperty IsMainModeProperty =
        DependencyProperty.Register(nameof(IsMainMode), typeof(bool), typeof(SizesObjectsView),
            new PropertyMetadata(default(bool)));

    public static readonly DependencyProperty CanEditSizeProperty =
        DependencyProperty.Register(nameof(CanEditSize), typeof(bool), typeof(SizesObjectsView), new PropertyMetadata(default(bool)));

    /// <summary>
    /// Command properties default to null, so no command runs until one is bound.
    /// </summary>
    public static readonly DependencyProperty EditCommandProperty =
        DependencyProperty.Register(nameof(EditCommand), typeof(CommandHandler), typeof(SizesObjectsView),
            new PropertyMetadata(default(CommandHandler)));

    public static readonly DependencyProperty WidthValueProperty =
        DependencyProperty.Register(nameof(WidthValue), typeof(double), typeof(SizesObjectsView),
            new PropertyMetadata(default(double)));

    public static readonly DependencyProperty HeightValueProperty =
        DependencyProperty.Register(nameof(HeightValue), typeof(double), typeof(SizesObjectsView),
            new PropertyMetadata(default(double)));

    public static readonly DependencyProperty CancelEditMinObjectSizeCommandProperty =
        DependencyProperty.Register(nameof(CancelEditSizeCommand), typeof(CommandHandler), typeof(SizesObjectsView),
            new PropertyMetadata(default(CommandHandler)));
    
    public static readonly DependencyProperty ApplyEditMinObjectSizeCommandProperty =
        DependencyProperty.Register(nameof(ApplyEditSizeCommand), typeof(CommandHandler), typeof(SizesObjectsView),
            new PropertyMetadata(default(CommandHandler)));
}
