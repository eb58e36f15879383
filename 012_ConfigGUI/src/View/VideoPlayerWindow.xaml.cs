namespace ConfigGUI.View;

using System.Windows;

/// <summary>
/// Логика взаимодействия для VideoPlayerWindow.xaml
/// </summary>
public partial class VideoPlayerWindow : Window
{
    /// <summary>
    /// Window content comes entirely from VideoPlayerWindow.xaml; no code-behind logic here.
    /// </summary>
    public VideoPlayerWindow()
    {
        InitializeComponent();
    }
}
