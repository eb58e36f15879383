using System.Windows.Controls.Primitives;
using Catel.Data;
using Catel.MVVM;
using TelreRex.Configurator.SDK.Models.Channels;
using TelreRex.Configurator.SDK.Services;
using TelreRex.UICommon;

namespace TelreRex.Configurator.ViewModels;

/// <summary>
/// PTZ controls of an ONVIF channel: continuous moves and zoom while a button is held, a stop, and
/// pan and tilt by dragging. The camera calls run through the page's operation runner, which gives
/// them its timeout and error reporting. The settings command asks the page for the PTZ settings.
/// </summary>
public class OnvifPtzControlsViewModel : ViewModelBase
{
    public class ConstructorArgs
    {
        public ChannelMarker ChannelMarker { get; }

        public OnvifPTZSession Session { get; }

        public Func<Func<CancellationToken, Task>, string, Action, Task> DoAsyncOperation { get; }

        public ConstructorArgs(ChannelMarker channelMarker, OnvifPTZSession session, Func<Func<CancellationToken, Task>, string, Action, Task> doAsyncOperation)
        {
            ChannelMarker = channelMarker;
            Session = session ?? throw new ArgumentNullException(nameof(session));
            DoAsyncOperation = doAsyncOperation ?? throw new ArgumentNullException(nameof(doAsyncOperation));
        }
    }

    public static readonly PropertyData IsExpandedProperty = RegisterProperty<OnvifPtzControlsViewModel, bool>(x => x.IsExpanded);

    private readonly ConstructorArgs _args;
    private readonly PtzUserPreferencesManager _preferencesManager;

    public event EventHandler SettingsDialogInvoked;

    public bool IsExpanded
    {
        get => GetValue<bool>(IsExpandedProperty);
        set => SetValue(IsExpandedProperty, value);
    }

    public bool IsZoomSupported => _args.Session.IsZoomSupported;

    public bool IsHorizontalPanSupported => _args.Session.IsHorizontalPanSupported;

    public bool IsVerticalPanSupported => _args.Session.IsVerticalPanSupported;

    public Command StopCommand { get; }
    public Command LeftStartCommand { get; }
    public Command RightStartCommand { get; }
    public Command UpStartCommand { get; }
    public Command DownStartCommand { get; }
    public Command TopLeftStartCommand { get; }
    public Command TopRightStartCommand { get; }
    public Command DownLeftStartCommand { get; }
    public Command DownRightStartCommand { get; }
    public Command ZoomInStartCommand { get; }
    public Command ZoomOutStartCommand { get; }
    public Command<DragDeltaEventArgs> PanTiltCommand { get; }
    public Command SettingsCommand { get; }

    public OnvifPtzControlsViewModel(ConstructorArgs args, PtzUserPreferencesManager preferencesManager)
    {
        _args = args ?? throw new ArgumentNullException(nameof(args));
        _preferencesManager = preferencesManager ?? throw new ArgumentNullException(nameof(preferencesManager));
        var session = args.Session;

        StopCommand = new Command(Stop);
        LeftStartCommand = Move(session.Left, () => IsHorizontalPanSupported);
        RightStartCommand = Move(session.Right, () => IsHorizontalPanSupported);
        UpStartCommand = Move(session.Up, () => IsVerticalPanSupported);
        DownStartCommand = Move(session.Down, () => IsVerticalPanSupported);
        TopLeftStartCommand = Move(session.UpLeft, () => IsHorizontalPanSupported && IsVerticalPanSupported);
        TopRightStartCommand = Move(session.UpRight, () => IsHorizontalPanSupported && IsVerticalPanSupported);
        DownLeftStartCommand = Move(session.DownLeft, () => IsHorizontalPanSupported && IsVerticalPanSupported);
        DownRightStartCommand = Move(session.DownRight, () => IsHorizontalPanSupported && IsVerticalPanSupported);
        ZoomInStartCommand = Move(session.ZoomIn, () => IsZoomSupported);
        ZoomOutStartCommand = Move(session.ZoomOut, () => IsZoomSupported);
        PanTiltCommand = new Command<DragDeltaEventArgs>(drag =>
            Run(token => session.PanTiltAsync((float)drag.HorizontalChange, (float)drag.VerticalChange, token)));
        SettingsCommand = new Command(() => SettingsDialogInvoked?.Invoke(this, EventArgs.Empty));

        UpdatePrepositions();
    }

    public void Stop() => Run(_args.Session.Stop);

    /// <summary>
    /// The stored PTZ preferences of the channel, which the settings page may have changed, go to the
    /// session again.
    /// </summary>
    public void UpdatePrepositions()
    {
        if (_preferencesManager.TryGetOnvif(_args.ChannelMarker, out var preferences))
            _args.Session.Apply(preferences);
    }

    private Command Move(Func<CancellationToken, Task> move, Func<bool> canMove) => new(() => Run(move), canMove);

    private void Run(Func<CancellationToken, Task> action)
        => TaskWatcher.Watch(_args.DoAsyncOperation(action, Localization.SetSettingError, () => { }), "PTZ command failed");
}
