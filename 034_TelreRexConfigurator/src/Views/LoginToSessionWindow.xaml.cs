/*
 * Code-behind for a Catel window whose layout and behaviour are declared in its XAML; the
 * constructor only loads that markup, and nullable reference annotations are switched off for this
 * file.
 */
#nullable disable
using System.Diagnostics.CodeAnalysis;
using System.Net.NetworkInformation;
using System.Windows;
using System.Windows.Controls;
using Catel.Windows.Controls;
using TelreRex.Configurator.Interfaces;

namespace TelreRex.Configurator.Views
{
    using TelreRex.UICommon;

    /// <summary>
    /// Представляет View окна подключения к серверу.
    /// </summary>
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification="This is wpf view")]
    public partial class LoginToSessionWindow : CatelWindow
    {    
        /// <summary>
        /// Конструктор.
        /// </summary>
        public LoginToSessionWindow()
        {
            // Builds the controls declared in the markup; without this call the window opens
            // empty.
            this.InitializeComponent();
        }
    }
}
