using System.ComponentModel;
using System.Windows.Input;
using Catel.MVVM;
using TelreRex.Client.Views;
using ToastNotifications.Core;

namespace TelreRex.Client.Services;

/// <summary>
/// The toast that closes all toasts: hidden (IsHide) while there are fewer than two to close.
/// </summary>
public sealed class CloseAllToastsNotification : NotificationBase, INotifyPropertyChanged
{
    private NotificationDisplayPart? _displayPart;
    private bool _isHide = true;

    public CloseAllToastsNotification(MessageOptions options, Action clearAction) : base(options)
    {
        CloseAllCommand = new Command(clearAction ?? throw new ArgumentNullException(nameof(clearAction)));
    }

    public event PropertyChangedEventHandler? PropertyChanged;

    public override NotificationDisplayPart DisplayPart => _displayPart ??= new CloseAllView(this);

    public ICommand CloseAllCommand { get; }

    public bool IsHide
    {
        get => _isHide;
        set
        {
            if (_isHide == value)
                return;
            _isHide = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsHide)));
        }
    }
}
