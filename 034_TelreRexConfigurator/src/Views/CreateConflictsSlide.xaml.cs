using System.Windows.Media.Effects;

namespace TelreRex.Configurator.Views
{
    /// <summary>
    /// Логика взаимодействия для CreateConflictsSlide.xaml
    /// </summary>
    public partial class CreateConflictsSlide
    {
        /// <summary>
        /// Loads the XAML markup; this partial declares no base class of its own.
        /// </summary>
        public CreateConflictsSlide()
        {
            InitializeComponent();
        }
    }
}
