namespace TelreRex.Configurator.Views
{
    /// <summary>
    /// Логика взаимодействия для IntroSlide.xaml
    /// </summary>
    public partial class IntroSlide
    {
        public IntroSlide()
        {
            // Builds the intro slide from XAML; it must run before anything else here.
            InitializeComponent();
        }
    }
}
