/*
 * Shows the details of one code event bound through Event, and offers a command that copies that
 * event's Number to the clipboard. The command is built once in the constructor and reads Event
 * only when it runs, so it always copies the event bound at that moment.
 */
using System.Windows;
using System.Windows.Controls;
using Catel.MVVM;
using TelreRex.Client.ViewModels;

namespace TelreRex.EventFeed.Views;

public partial class CodeDetailView : UserControl
{
    public static readonly DependencyProperty ToClipboardCommandProperty =
        DependencyProperty.Register(
            nameof(ToClipboardCommand),
            typeof(Command<string>),
            typeof(CodeDetailView),
            new PropertyMetadata(null));
    
    public static readonly DependencyProperty EventProperty =
        DependencyProperty.Register(
            nameof(Event),
            typeof(CodeEventViewModel),
            typeof(CodeDetailView),
            new PropertyMetadata(null));
    
    public Command<string> ToClipboardCommand
    {
        get => (Command<string>)GetValue(ToClipboardCommandProperty);
        set => SetValue(ToClipboardCommandProperty, value);
    }

    public CodeEventViewModel Event
    {
        get => (CodeEventViewModel)GetValue(EventProperty);
        set => SetValue(EventProperty, value);
    }

    static void ToClipboard(string number)
    {
        if (number == null) return;

        Clipboard.SetText(number);
    }
    
    public CodeDetailView()
    {
        InitializeComponent();
        
        // The command parameter is ignored and the number is read from Event when the command
        // runs. If Event is missing, the call passes null, and ToClipboard skips it.
        ToClipboardCommand = new ((_) =>
        {
            ToClipboard(Event?.Number);
        });
    }
}
