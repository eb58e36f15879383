/*
 * A wizard slide that edits the login and password used for camera discovery. Both fields are
 * bound straight to a settings model loaded from the server. The Next command saves the model to
 * the server with a 10-second timeout and moves to the next slide only if the save succeeds. On
 * failure it shows the error in the slide's snackbar and stays on this slide. Start and Stop do
 * nothing.
 */
using MaterialDesignThemes.Wpf;
using TelreRex.Configurator.SDK.Models.Servers;
using TelreRex.Configurator.SDK;
using TelreRex.ConfiguratorCore.Services;
using Catel.Data;
using Catel.MVVM;
using Catel;


namespace TelreRex.Configurator.ViewModels;

public class CamerasAuthSettingsSlideViewModel : SlideViewModel
{
    public static readonly PropertyData ModelProperty = RegisterProperty<CamerasAuthSettingsSlideViewModel, CamerasDiscoverySettings>(x => x.Model);

    public static readonly PropertyData LoginProperty =
        RegisterProperty<CamerasAuthSettingsSlideViewModel, string>(x => x.Login);

    public static readonly PropertyData PasswordProperty =
        RegisterProperty<CamerasAuthSettingsSlideViewModel, string>(x => x.Password);

    private readonly ITraceSystem _traceSystem;
    private readonly CancellationTokenSource _lifetime;

    private readonly OnvifCamerasWizzardViewModel.SlidesNavigator _slidesNavigator;

    /// <summary>
    /// With IEditableObject support turned off, edits go straight into the model with no
    /// begin/cancel edit cycle. SaveAsync then sends exactly what the user typed.
    /// </summary>
    [Model(SupportIEditableObject = false)]
    public CamerasDiscoverySettings Model
    {
        get { return GetValue<CamerasDiscoverySettings>(ModelProperty); }
        private set { SetValue(ModelProperty, value); }
    }

    /// <summary>
    /// Mapped to the model property of the same name, so every change is written to Model
    /// immediately.
    /// </summary>
    [ViewModelToModel]
    public string? Login
    {
        get { return GetValue<string>(LoginProperty); }
        set { SetValue(LoginProperty, value); }
    }

    [ViewModelToModel]
    public string? Password
    {
        get { return GetValue<string>(PasswordProperty); }
        set { SetValue(PasswordProperty, value); }
    }

    public SnackbarMessageQueue MessageQueue { get; }
    public Command NextSlideCommand { get; }
    public Command PreviousSlideCommand { get; }


    /// <summary>
    /// The server is only used here to load the settings model and is not kept.
    /// </summary>
    public CamerasAuthSettingsSlideViewModel(ConstructorArgs args, ITraceSystem traceSystem)
    {
        if (args is null)
            throw new ArgumentNullException(nameof(args));

        ArgumentNullException.ThrowIfNull(args.Server, nameof(args.Server));
        _traceSystem = traceSystem ?? throw new ArgumentNullException(nameof(traceSystem));
        _slidesNavigator = args.SlidesNavigator ?? throw new ArgumentNullException(nameof(args.SlidesNavigator));

        _lifetime = new CancellationTokenSource();
        MessageQueue = new SnackbarMessageQueue();
        // Loaded once. Going back and returning keeps the edited values as long as this instance
        // is reused.
        Model = args.Server.GetCamerasDiscoverySettings();

        PreviousSlideCommand = new Command(() =>
        {
            _slidesNavigator.PreviousSlide(this);
        });

        NextSlideCommand = new Command(ExecuteNextSlideCommand);
    }

    /// <summary>
    /// Async void, so every exception has to be caught here. Each failure path returns before
    /// navigation.
    /// </summary>
    private async void ExecuteNextSlideCommand()
    {
        try
        {
            using var timeout = new CancellationTokenSource(TimeSpan.FromSeconds(10)); 
            using var combined = CancellationTokenSource.CreateLinkedTokenSource(_lifetime.Token, timeout.Token); 

            // Cancelled by the 10-second timeout or by the lifetime source, whichever comes first.
            await Model.SaveAsync(_traceSystem.Trace, combined.Token);
        }
        catch (OperationCanceledException)
        {
            // A timeout and a cancellation show the same message.
            MessageQueue.Enqueue(Localization.SetSettingError + ": " + Localization.ServerTimeoutError);
            return;
        }
        catch (TimeoutException)
        {
            MessageQueue.Enqueue(Localization.SetSettingError + ": " + Localization.ServerTimeoutError);
            return;
        }
        catch (Exception ex)
        {
            MessageQueue.Enqueue(Localization.SetSettingError + ": " + ex.Message);
            return;
        }

        // Reached only after the save has completed.
        _slidesNavigator.NextSlide(this);
    }

    public override void Start()
    {
    }

    public override void Stop()
    {
    }

    public class ConstructorArgs
    {
        public IVideoServer? Server { get; }
        public OnvifCamerasWizzardViewModel.SlidesNavigator? SlidesNavigator { get; }

        public ConstructorArgs(IVideoServer? server, OnvifCamerasWizzardViewModel.SlidesNavigator? slidesNavigator)
        {
            Server = server;
            SlidesNavigator = slidesNavigator;
        }
    }
}
