/*
 * Code-behind that loads the XAML layout and turns a middle mouse button press into the view
 * model's zoom-activate command.
 */
using ConfigGUI.ViewModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ConfigGUI.View
{
    /// <summary>
    /// Логика взаимодействия для VideoPlayerView.xaml
    /// </summary>
    public partial class VideoPlayerView : UserControl
    {
        public VideoPlayerView()
        {
            InitializeComponent();
        }

        private void UIElement_OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton != MouseButton.Middle)
                return;

            // Other buttons are ignored, and so is the press when DataContext is not a
            // VideoPlayerViewModel.
            var vm = DataContext as VideoPlayerViewModel;
            if (vm != null)
            {
                // The command runs with a null parameter and without a CanExecute check first.
                vm.ZoomActivateCommand.Execute(null);
            }
        }
    }
}
