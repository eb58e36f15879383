/*
 * Code-behind for a view whose structure and behaviour are declared in its paired XAML.
 */
using System.Windows;
using System.Windows.Media.Effects;
using System.Windows.Controls;

namespace TelreRex.Configurator.Views
{
    /// <summary>
    /// Логика взаимодействия для CreateConflictsView.xaml
    /// </summary>
    public partial class CreateConflictsView
    {
        public CreateConflictsView()
        {
            // Parses the markup and attaches its element tree.
            InitializeComponent();
        }
    }
}
