using Catel.Windows.Controls;

namespace TelreRex.ClientSettings.Views
{
    /// <summary>
    /// Логика взаимодействия для ImportExportView.xaml
    /// </summary>
    public partial class ImportExportView : UserControl
    {
        /// <summary>
        /// Loads the XAML markup for the import and export view.
        /// </summary>
        public ImportExportView()
        {
            InitializeComponent();
        }
    }
}
