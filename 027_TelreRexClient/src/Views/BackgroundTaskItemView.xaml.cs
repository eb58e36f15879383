/*
 * Code-behind for a plain WPF item view with one dependency property, so the hosting XAML can bind
 * a Command<BackgroundTask> to CloseTaskCommand.
 */
using System.Windows;
using System.Windows.Controls;
using Catel.MVVM;
using TelreRex.Client.SDK.Services.BackgroundTaskService;

namespace TelreRex.Client.Views;

/// <summary>
/// Interaction logic for BackgroundTaskItemView.xaml
/// </summary>
public partial class BackgroundTaskItemView : UserControl
{
    /// <summary>
    /// The default value is null, so CloseTaskCommand reads null until a binding or setter supplies
    /// a command.
    /// </summary>
    public static readonly DependencyProperty CloseTaskCommandProperty =
        DependencyProperty.Register(nameof(CloseTaskCommand), typeof(Command<BackgroundTask>), typeof(BackgroundTaskItemView), new PropertyMetadata(null));

    public Command<BackgroundTask> CloseTaskCommand
    {
        get => (Command<BackgroundTask>)GetValue(CloseTaskCommandProperty);
        set => SetValue(CloseTaskCommandProperty, value);
    }
    
    public BackgroundTaskItemView()
    {
        InitializeComponent();
    }
}
