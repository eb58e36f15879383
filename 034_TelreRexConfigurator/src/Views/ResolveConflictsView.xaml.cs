using System.Windows.Media.Effects;

namespace TelreRex.Configurator.Views
{
    /// <summary>
    /// Логика взаимодействия для ResolveConflictsView.xaml
    /// </summary>
    public partial class ResolveConflictsView
    {
        public ResolveConflictsView()
        {
            // Loads the view's XAML markup; controls are reachable only after this returns.
            InitializeComponent();
        }
    }
}
