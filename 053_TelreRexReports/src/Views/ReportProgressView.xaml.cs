using System.Windows.Controls;

namespace TelreRex.Reports.Views
{
    /// <summary>
    /// Логика взаимодействия для ReportProgressView.xaml
    /// </summary>
    public partial class ReportProgressView : UserControl
    {
        /// <summary>
        /// Only loads the XAML layout; this file holds no logic.
        /// </summary>
        public ReportProgressView()
        {
            InitializeComponent();
        }        
    }
}
