namespace TelreRex.Configurator.Views
{
    /// <summary>
    /// Логика взаимодействия для RegistratorWizardView.xaml
    /// </summary>
    public partial class RegistratorWizardView
    {
        public RegistratorWizardView()
        {
            // Loads the wizard view's XAML; it should remain the first statement.
            InitializeComponent();
        }
    }
}
