/*
 * A PTZ session combines pan-tilt, zoom, preset positions, focus and auto-pan, each with its own
 * support flag. It adds user and default preferences, diagnostics, the source marker and Stop, and
 * it is disposable.
 */
namespace TelreRex.Client.SDK;

using System;
using System.Collections.Generic;
using System.Threading.Tasks;

public interface IPtzSession: IPtzPanTilt, IPtzZoom, IPtzPreposition, IPtzFocus, IPtzAutoPan, IDisposable
{
    Marker SourceMarker { get; }
    IDiagnostic Diagnostic { get; }
    PtzUserPreferences PtzUserPreferences { get; set; }
    PtzUserPreferences DefaultUserPreferences { get; }
    void Stop();
}

public interface IPtzZoom
{
    bool IsZoomSupported { get; }

    void ZoomIn();
    void ZoomOut();
}

public interface IPtzPreposition
{
    bool IsPrepositionListSupported { get; }
    /// <summary>
    /// The preset list arrives asynchronously; GoToPosition takes a position number.
    /// </summary>
    Task<IReadOnlyList<PrepositionDescription>> GetPrepositionsListAsync();
    PositionDescriptions PositionDescriptions { get; }
    void GoToPosition(int position);
}

public interface IPtzFocus
{
    bool IsFocusSupported { get; }

    void FocusIn();
    void FocusOut();
}

public interface IPtzAutoPan
{
    bool IsAutoPanSupported { get; }

    void StartAutoPan();
    void StopAutoPan();
}
