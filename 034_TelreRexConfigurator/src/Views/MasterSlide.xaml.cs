/*
 * Code-behind for a slide whose content is defined entirely in its paired XAML.
 */
using System.Windows;
using System.Windows.Media.Effects;
using System.Windows.Controls;

namespace TelreRex.Configurator.Views
{
    /// <summary>
    /// Логика взаимодействия для MasterSlide.xaml
    /// </summary>
    public partial class MasterSlide
    {
        public MasterSlide()
        {
            // Builds that content from the markup.
            InitializeComponent();
        }
    }
}
