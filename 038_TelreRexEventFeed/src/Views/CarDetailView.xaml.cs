/*
 * Code-behind for a WPF user control that shows the CarNumberEventViewModel held in Event and
 * offers a copy command to XAML; the command is built in the constructor but reads Event each time
 * it runs, so it follows later changes to Event.
 */
using System.Windows;
using System.Windows.Controls;
using Catel.MVVM;
using TelreRex.Client.ViewModels;

namespace TelreRex.EventFeed.Views
{
    /// <summary>
    /// Interaction logic for CarDetailView.xaml
    /// </summary>
    public partial class CarDetailView : UserControl
    {
        public static readonly DependencyProperty ToClipboardCommandProperty = DependencyProperty.Register(
            nameof(ToClipboardCommand), typeof(Command<string>), typeof(CarDetailView));

        public static readonly DependencyProperty EventProperty = DependencyProperty.Register(
            nameof(Event), typeof(CarNumberEventViewModel), typeof(CarDetailView), new PropertyMetadata(default(CarNumberEventViewModel)));

        public CarDetailView()
        {
            InitializeComponent();
            // The command's string parameter is ignored; for Number "A123BC" and Alpha2Name "RU"
            // the copied text is "A123BC RU".
            ToClipboardCommand = new Command<string>(_ => ToClipboard(Event?.Number + " " + Event?.Country?.Alpha2Name));
        }

        public Command<string> ToClipboardCommand
        {
            get { return (Command<string>)GetValue(ToClipboardCommandProperty); }
            set { SetValue(ToClipboardCommandProperty, value); }
        }

        private static void ToClipboard(string number)
        {
            if (number == null)
                return;

            // Passing true keeps the data on the clipboard after the application exits.
            Clipboard.SetDataObject(number, true);
        }

        public CarNumberEventViewModel Event
        {
            get { return (CarNumberEventViewModel)GetValue(EventProperty); }
            set { SetValue(EventProperty, value); }
        }
    }
}
