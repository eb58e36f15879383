using Catel.Windows.Controls;

namespace TelreRex.ClientSettings.Views
{
    /// <summary>
    /// Логика взаимодействия для MiscSettingsView.xaml
    /// </summary>
    public partial class MiscSettingsView : UserControl
    {
        /// <summary>
        /// Loads the XAML markup for the misc settings view.
        /// </summary>
        public MiscSettingsView()
        {
            InitializeComponent();
        }
    }
}
