using System.ComponentModel;
using Catel.MVVM;
using TelreRex.Client.SDK;
using TelreRex.Client.ViewModels;

namespace TelreRex.Client.Models;

/// <summary>
/// A detector of a video cell that draws its tracks over the video while active
/// (ActiveDetectorBase).
/// </summary>
public interface IActiveDetector : INotifyPropertyChanged, IDisposable
{
    AnalyticsModule DetectorType { get; }

    IDetectorSettings? DetectorSettings { get; }

    Type[] AnalyticsEventTypes { get; }

    bool IsActive { get; }

    Command ActivateCommand { get; }

    IDrawable Drawable { get; }

    event EventHandler? ReDraw;

    /// <summary>
    /// Draws the tracks as at the moment given.
    /// </summary>
    void Draw(DateTime date);

    void Track(Marker marker);

    void Activate();

    void DeActivate();

    void AddDetectorSettings(AnalyticsDetectorSettings settings);
}
