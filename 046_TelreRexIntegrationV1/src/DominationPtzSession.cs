/*
 * Adapts an SDK PTZ session to the ptz capability interfaces by forwarding capability flags and
 * commands to the wrapped session. Command failures are not rethrown: each exception goes through
 * the ExceptionsTranslator, becomes an error descriptor and is passed to the errors container,
 * which callers read through Diagnostic. GoToPosition and the auto pan commands run through an
 * async void helper, so they return to the caller before the SDK call finishes.
 */
using TelreRex.Client.SDK;
using TelreRex.ptz;

namespace TelreRex.IntegrationV1;

public sealed partial class DominationPtzSession : 
    IPtzSession,
    IPtzPanTilt,
    IPtzZoom,
    IPtzPreposition,
    IPtzFocus,
    IPtzAutoPan,
    IDisposable
{
    private readonly IPTZSession _session;
    private static readonly PtzUserPreferences DefaultUserPreferences = new(25, 25, false);
    private readonly ErrorsContainer _errorsContainer;
    private readonly ExceptionsTranslator _exceptionsTranslator;
    private PtzUserPreferences _ptzUserPreferences;

    public DominationPtzSession(IPTZSession session)
    {
        _session = session;
        _exceptionsTranslator = new ExceptionsTranslator(SourceMarker);
        PositionDescriptions = PositionDescriptions.CreateNotSupported();
        _errorsContainer = new ErrorsContainer();
    }

    public Marker SourceMarker { get; } = Marker.DomainBase;

    public IDiagnostic Diagnostic => _errorsContainer;
    public PtzUserPreferences PtzUserPreferences
    {
        get => _ptzUserPreferences;
        set
        {
            // A null value throws before anything is stored, so neither the field nor the SDK
            // session changes.
            _ptzUserPreferences = value ?? throw new ArgumentNullException(nameof(value),
                "User preferences should not be null!");
            // Only pan-tilt speed and zoom speed reach the SDK; the preference's third value is
            // kept locally but not applied.
            _session.Apply(Convert(value));
        }
    }

    PtzUserPreferences IPtzSession.DefaultUserPreferences { get; } = DefaultUserPreferences;

    public void Dispose()
    {
        // Recorded errors are cleared before the wrapped session is released.
        _errorsContainer.ClearErrors();
        _session.Dispose();
    }

    public bool IsHorizontalPanSupported => _session.IsHorizontalPanSupported;

    public bool IsVerticalPanSupported => _session.IsVerticalPanSupported;

    public bool IsZoomSupported => _session.IsZoomSupported;

    public async Task PanTiltAsync(float x, float y)
    {
        try
        {
            await _session.PanTiltAsync(x, y).ConfigureAwait(false);
        }
        catch (Exception ex)
        {
            var exception = _exceptionsTranslator.Translate(ex);
            var error = ErrorDescriptorFactory.CreateFrom(exception);
            _errorsContainer.SetErrors(new[]{error});
        }
    }
    
    public PositionDescriptions PositionDescriptions { get; }

    public void GoToPosition(int position)
    {
        Try(() => _session.GoToPosition(position));
    }

    public bool IsFocusSupported => _session.IsFocusSupported;

    public bool IsAutoPanSupported => _session.IsAutoPanSupported;

    public void StartAutoPan()
    {
        Try(() => _session.AutoPan(true));
    }

    public void StopAutoPan()
    {
        Try(() => _session.AutoPan(false));
    }

    public bool IsPrepositionListSupported => _session.IsPrepositionNamesSupported;

    public async Task<IReadOnlyList<PrepositionDescription>> GetPrepositionsListAsync()
    {
        try
        {
            var preSets = await _session.GetPrepositionsNames().ConfigureAwait(false);
            // Each SDK preset's name and id become one PrepositionDescription, and ToArray builds
            // the list before returning.
            return preSets
                .Select(x => new PrepositionDescription(x.Name, x.Id)).ToArray();
        }
        catch (Exception ex)
        {
            SetError(ex);
            // After recording the error, an empty array is returned, so callers see no presets
            // instead of an exception.
            return Array.Empty<PrepositionDescription>();
        }
    }

    /// <summary>
    /// The caller cannot await this method, so a command's completion or failure shows only through
    /// Diagnostic, never as an exception at the call site.
    /// </summary>
    private async void Try(Func<Task> action)
    {
        try
        {
            await action().ConfigureAwait(false);
        }
        catch (Exception ex)
        {
            SetError(ex);
        }
    }

    private void SetError(Exception ex)
    {
        var exception = _exceptionsTranslator.Translate(ex);
        var error = ErrorDescriptorFactory.CreateFrom(exception);
        _errorsContainer.SetErrors(new[]{error});
    }

    /// <summary>
    /// Builds the SDK preference object from the pan-tilt and zoom speeds only.
    /// </summary>
    private static PTZUserPreferences Convert(PtzUserPreferences value) => new(value.PanTiltSpeed, value.ZoomSpeed);
}
