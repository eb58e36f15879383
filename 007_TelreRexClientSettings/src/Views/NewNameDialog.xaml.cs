/*
 * Derives from MahApps' BaseMetroDialog so it can be shown as an in-window dialog; its constructor
 * only loads the markup.
 */
using MahApps.Metro.Controls.Dialogs;
using System.Windows;

namespace TelreRex.ClientSettings.Views
{
    /// <summary>
    /// Логика взаимодействия для NewNameDialog.xaml
    /// </summary>
    public partial class NewNameDialog : BaseMetroDialog
    {
        public NewNameDialog()
        {
            InitializeComponent();
        }
    }
}
