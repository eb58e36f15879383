// Stand-in for MaterialDesignThemes (not served here): one showing of a dialog in a DialogHost.
namespace MaterialDesignThemes.Wpf;

public class DialogSession
{
    private readonly DialogHost _owner;

    internal DialogSession(DialogHost owner)
    {
        _owner = owner;
    }

    /// <summary>
    /// True once the dialog is closed.
    /// </summary>
    public bool IsEnded { get; internal set; }

    /// <summary>
    /// Closes the dialog; <paramref name="parameter"/> becomes the result of DialogHost.Show.
    /// </summary>
    public void Close(object parameter)
    {
        if (!IsEnded)
            _owner.Close(parameter);
    }
}
