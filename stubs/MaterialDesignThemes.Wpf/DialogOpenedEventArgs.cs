// Stand-in for MaterialDesignThemes (not served here): what DialogHost hands on when a dialog opens.
using System;

namespace MaterialDesignThemes.Wpf;

public class DialogOpenedEventArgs : EventArgs
{
    public DialogOpenedEventArgs(DialogSession session)
    {
        Session = session;
    }

    public DialogSession Session { get; }
}
