using System.ComponentModel;
using Catel.MVVM;

namespace TelreRex.Client;

/// <summary>
/// The client's windows: the surveillance windows on each display, the login, about and external
/// video windows (027's WindowManager). IsReloginOpened is watched through property change.
/// </summary>
public interface IWindowManager : INotifyPropertyChanged
{
    bool IsReloginOpened { get; }

    void ShowAnything();
    void ShowAllSurveillanceWindows();
    void HideAllSurveillanceWindows();
    void ExitApplication();

    bool CreateSurveillanceWindowOnDisplay(string displayID);
    void CloseSurveillanceWindowOnDisplay(string displayID);

    void SaveMonitorSession();
    bool CanSaveMonitorSession();

    void ActivateNextWindow();
    void ActivatePreviousWindow();
    void BringToForegroundAllWindows();

    void ShowAboutWindow();
    void ShowVideoWindow(VideoWindowOptions videoWindowOptions);
    void PopMessage(string message);

    IViewModel GetActiveViewModel();
    IViewModel GetFocusedViewModel();
    IViewModel GetPrimaryViewModel();

    event EventHandler WindowActivated;
    event EventHandler WindowSizeChanged;
    event EventHandler WindowLocationChanged;
    event EventHandler WindowFullScreenChanged;
}
