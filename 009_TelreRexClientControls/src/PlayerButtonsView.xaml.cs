/*
 * Code-behind for a user control that only loads its XAML content in the constructor and has no
 * logic of its own.
 */
using System.Windows;
using System.Windows.Controls;
using TelreRex.Client.SDK;

namespace TelreRex.Client.Controls
{
    /// <summary>
    /// Логика взаимодействия для PlayerButtonsView.xaml
    /// </summary>
    public partial class PlayerButtonsView : UserControl
    {
        public PlayerButtonsView()
        {
            InitializeComponent();
        }
    }
}
