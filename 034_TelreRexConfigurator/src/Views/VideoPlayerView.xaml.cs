/*
 * Code-behind for a Catel user control with no logic of its own; the constructor only loads the
 * layout declared in XAML.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;
using Catel.Threading;
using Catel.Windows.Controls;
using TelreRex.Configurator.Interfaces;

namespace TelreRex.Configurator.Views;

public partial class VideoPlayerView : Catel.Windows.Controls.UserControl
{
    public VideoPlayerView()
    {
        InitializeComponent();
    }
}
