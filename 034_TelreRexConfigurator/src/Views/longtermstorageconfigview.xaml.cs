/*
 * Code-behind for a Catel UserControl whose only logic is loading its XAML-defined layout through
 * InitializeComponent in the constructor.
 */
using System.Windows;
using System.Windows.Controls;

namespace TelreRex.Configurator.Views
{
    /// <summary>
    /// Interaction logic for LongTermStorageConfigView.xaml
    /// </summary>
    public partial class LongTermStorageConfigView : Catel.Windows.Controls.UserControl
    {
        public LongTermStorageConfigView() : base()
        {
            InitializeComponent();
        }
    }
}
