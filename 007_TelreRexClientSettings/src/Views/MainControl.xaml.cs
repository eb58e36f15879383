/*
 * Code-behind for the main Catel control. It loads its markup, and when a hamburger-menu item is
 * invoked it sets that item as the menu's content, which shows it.
 */
using System.Windows;
using MahApps.Metro.Controls;

namespace TelreRex.ClientSettings.Views
{
    /// <summary>
    /// Логика взаимодействия для MainControl.xaml
    /// </summary>
    public partial class MainControl : Catel.Windows.Controls.UserControl
    {
        public MainControl()
        {
            InitializeComponent();
        }

        private void HamburgerMenuControl_OnItemInvoked(object sender, HamburgerMenuItemInvokedEventArgs e)
        {
            HamburgerMenuControl.Content = e.InvokedItem;
        }
    }
}
