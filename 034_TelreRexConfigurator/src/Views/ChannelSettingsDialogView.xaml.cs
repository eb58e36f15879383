namespace TelreRex.Configurator.Views
{
    /// <summary>
    /// Логика взаимодействия для ChannelSettingsDialogView.xaml
    /// </summary>
    public partial class ChannelSettingsDialogView
    {
        /// <summary>
        /// Loads the dialog's XAML; named parts exist only after this call.
        /// </summary>
        public ChannelSettingsDialogView()
        {
            InitializeComponent();
        }
    }
}
