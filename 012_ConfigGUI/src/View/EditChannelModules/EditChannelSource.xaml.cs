using System.Windows.Controls;

namespace ConfigGUI.View.EditChannelModules
{
    /// <summary>
    /// Логика взаимодействия для EditChannelSource.xaml
    /// </summary>
    public partial class EditChannelSource : UserControl
    {
        /// <summary>
        /// Builds the video source screen purely from its XAML markup.
        /// </summary>
        public EditChannelSource()
        {
            InitializeComponent();
        }
    }
}
