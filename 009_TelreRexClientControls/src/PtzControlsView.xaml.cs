using System.Windows.Controls;

namespace TelreRex.Client.Controls
{
    /// <summary>
    /// The PTZ controls of a live cell, found by the view locator for its view model.
    /// </summary>
    public partial class PtzControlsView : UserControl
    {
        public PtzControlsView()
        {
            InitializeComponent();
        }
    }
}
