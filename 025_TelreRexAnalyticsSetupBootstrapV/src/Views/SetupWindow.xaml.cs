using System.Windows;

namespace TelreRex.Analytics.SetupBootstrap.Views
{
    /// <summary>
    /// The installer's one window: the current page, its header and progress, and the next button.
    /// </summary>
    public partial class SetupWindow : Window
    {
        public SetupWindow()
        {
            InitializeComponent();
        }
    }
}
