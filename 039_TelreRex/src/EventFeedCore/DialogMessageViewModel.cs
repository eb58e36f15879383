/*
 * Supplies the title, message, button text, and title and message brushes for a one-button message
 * dialog. DialogMessageViewModelParameters bundles them, and the view model copies each into its
 * own properties once, at construction. Its CloseCommand only raises CloseView.
 */
using System.Windows.Media;
using System;
using Catel.MVVM;

namespace TelreRex.EventFeedCore
{
    public class DialogMessageViewModelParameters
    {
        /// <summary>
        /// Values are stored as given, with no null checks; titleBrush and messageBrush become
        /// TitleColor and MessageColor.
        /// </summary>
        public DialogMessageViewModelParameters(string title, string message, string buttonText, Brush titleBrush,
                                                Brush messageBrush)
        {
            Title = title;
            Message = message;
            ButtonText = buttonText;
            TitleColor = titleBrush;
            MessageColor = messageBrush;
        }

        public Brush TitleColor { get; set; }
        public Brush MessageColor { get; set; }
        public string Title { get; set; }
        public string Message { get; set; }
        public string ButtonText { get; set; }
    }

    public class DialogMessageViewModel : ViewModelBase
    {
        public event EventHandler CloseView;

        public string TitleDialog { get; set; }
        public string Message { get; set; }
        public string ButtonText { get; set; }
        public Brush TitleColor { get; set; }
        public Brush MessageColor { get; set; }
        public Command CloseCommand { get; set; }

        /// <summary>
        /// parameters must not be null, since its members are read directly; later changes to it
        /// are not seen, because each value is copied here.
        /// </summary>
        public DialogMessageViewModel(DialogMessageViewModelParameters parameters)
        {
            TitleDialog = parameters.Title;
            Message = parameters.Message;
            ButtonText = parameters.ButtonText;
            TitleColor = parameters.TitleColor;
            MessageColor = parameters.MessageColor;
            // The lambda reads CloseView when the command runs, so handlers added after
            // construction are still called.
            CloseCommand = new Command(() => CloseView?.Invoke(this, EventArgs.Empty));
        }
    }
}
