/*
 * WPF user control whose constructor does nothing but build its visual content.
 */
using System.Windows.Controls;

namespace TelreRex.Client.Resources {
    
    
    /// <summary>
    /// TrayReloginLayout
    /// </summary>
    public partial class TrayReloginLayout : UserControl {
        
        /// <summary>
        /// TrayReloginLayout
        /// </summary>
        public TrayReloginLayout() {
            // Without this call the control shows nothing.
            this.InitializeComponent();
        }
    }
}
