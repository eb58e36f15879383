/*
 * Code-behind for a user control that derives from Catel's UserControl rather than WPF's; it holds
 * no logic of its own, and the constructor only loads the XAML-declared layout.
 */
using Catel.Windows.Controls;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;

namespace TelreRex.Configurator.Views
{
    /// <summary>
    /// Представляет View окна поиска серверов.
    /// </summary>
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification="This is wpf view")]
    public partial class ServersSearchView : Catel.Windows.Controls.UserControl
    {       
        /// <summary>
        /// Конструктор.
        /// </summary>
        public ServersSearchView()
        {
            this.InitializeComponent();
        }
    }
}
