using System.Windows.Media.Effects;

namespace TelreRex.Configurator.Views
{
    /// <summary>
    /// Логика взаимодействия для ResolveConflictsSlide.xaml
    /// </summary>
    public partial class ResolveConflictsSlide
    {
        public ResolveConflictsSlide()
        {
            // Builds the slide from XAML; added code must follow InitializeComponent here.
            InitializeComponent();
        }
    }
}
