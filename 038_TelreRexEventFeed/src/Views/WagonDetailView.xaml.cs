/*
 * Code-behind for the wagon detail view. It exposes the displayed Event and a ToClipboardCommand,
 * which the constructor creates so that executing it with a string parameter copies that string to
 * the system clipboard.
 */
using System.Windows;
using System.Windows.Controls;

namespace TelreRex.EventFeed.Views
{
    using Client.ViewModels;
    using Catel.MVVM;

    /// <summary>
    /// Interaction logic for WagonDetailView.xaml
    /// </summary>
    public partial class WagonDetailView : UserControl
    {
        public static readonly DependencyProperty ToClipboardCommandProperty =
            DependencyProperty.Register(nameof(ToClipboardCommand),
                typeof(Command<string>), typeof(WagonDetailView),
                new PropertyMetadata(null));
        public Command<string> ToClipboardCommand
        {
            get => (Command<string>)GetValue(ToClipboardCommandProperty);
            set => SetValue(ToClipboardCommandProperty, value);
        }
        public static readonly DependencyProperty EventProperty =
            DependencyProperty.Register(nameof(Event),
                typeof(WagonNumberEventViewModel), typeof(WagonDetailView),
                new PropertyMetadata(null));
        public WagonNumberEventViewModel Event
        {
            get => (WagonNumberEventViewModel)GetValue(EventProperty);
            set => SetValue(EventProperty, value);
        }

        /// <summary>
        /// A null parameter returns early because Clipboard.SetText rejects null; any other string
        /// replaces the current clipboard text.
        /// </summary>
        private static void ToClipboard(string number)
        {
            if (number is null)
            {
                return;
            }
            Clipboard.SetText(number);
        }
        #region Constructors

        public WagonDetailView()
        {
            InitializeComponent();
            // This is set after InitializeComponent as a local value, so any value or binding
            // applied to this property later replaces the built-in command.
            ToClipboardCommand =
                new Command<string>(ToClipboard);
        }
        #endregion
    }
}
