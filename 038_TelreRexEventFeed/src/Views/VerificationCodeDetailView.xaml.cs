/*
 * Shows one code event through Event and provides ToClipboardCommand, which copies that event's
 * Number to the clipboard.
 */
using System.Windows;
using System.Windows.Controls;
using Catel.MVVM;
using TelreRex.Client.ViewModels;

namespace TelreRex.EventFeed.Views;

public partial class VerificationCodeDetailView : UserControl
{
    public static readonly DependencyProperty ToClipboardCommandProperty =
        DependencyProperty.Register(
            nameof(ToClipboardCommand),
            typeof(Command<string>),
            typeof(VerificationCodeDetailView),
            new PropertyMetadata(null));
    
    public static readonly DependencyProperty EventProperty =
        DependencyProperty.Register(
            nameof(Event),
            typeof(CodeEventViewModel),
            typeof(VerificationCodeDetailView),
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
        // Clipboard.SetText throws on a null string. This guard makes a missing Number or a
        // missing Event return here without touching the clipboard.
        if (number == null) return;

        Clipboard.SetText(number);
    }
    
    public VerificationCodeDetailView()
    {
        InitializeComponent();
        
        // The command is built once in the constructor. The lambda ignores the command parameter
        // and reads Event each time it runs, so it follows later changes to the binding.
        ToClipboardCommand = new ((_) =>
        {
            ToClipboard(Event?.Number);
        });
    }
}
