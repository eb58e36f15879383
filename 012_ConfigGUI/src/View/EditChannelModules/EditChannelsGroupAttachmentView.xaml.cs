/*
 * Code-behind for a WPF user control that adds no behaviour and only builds its XAML-declared
 * layout.
 */
using System.Windows.Controls;

namespace ConfigGUI.View.EditChannelModules
{
    /// <summary>
    /// Логика взаимодействия для EditChannelsGroupAttachmentView.xaml
    /// </summary>
    public partial class EditChannelsGroupAttachmentView : UserControl
    {
        public EditChannelsGroupAttachmentView()
        {
            InitializeComponent();
        }
    }
}
