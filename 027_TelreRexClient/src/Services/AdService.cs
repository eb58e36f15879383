using System;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using Catel.MVVM;
using TelreRex.Client.ViewModels;
using TelreRex.ClientCore.ViewModels;

namespace TelreRex.Client.Services;

/// <summary>
/// Defines an advertising service class.
/// </summary>
/// <seealso cref="Client.Services.IAdService" />
public class AdService : IAdService
{
    private IWindowManager WindowManager { get; }
    private TelreRex.Client.Models.IDialogService DialogService { get; }
    private IAppOptions AppOptions { get; }
    private TelreRex.Client.Models.AppInformation AppInformation { get; }
    /// <summary>
    /// Resolved against the assembly file location, so "ad/index.html" replaces the file name: a
    /// DLL in C:\App\x.dll gives C:\App\ad\index.html.
    /// </summary>
    private Uri RelativePath { get; } = new("ad/index.html", UriKind.Relative);

    /// <summary>
    /// Initializes a new instance of the <see cref="AdService"/> class.
    /// </summary>
    /// <param name="windowManager">The window manager.</param>
    /// <param name="dialogService">The dialog service.</param>
    /// <param name="appOptions">The application options.</param>
    /// <param name="appInformation">The application information.</param>
    /// <exception cref="System.ArgumentNullException">
    /// windowManager
    /// or
    /// dialogService
    /// or
    /// appOptions
    /// or
    /// appInformation
    /// </exception>
    public AdService(IWindowManager windowManager, TelreRex.Client.Models.IDialogService dialogService, IAppOptions appOptions, TelreRex.Client.Models.AppInformation appInformation)
    {
        WindowManager = windowManager ?? throw new ArgumentNullException(nameof(windowManager));
        DialogService = dialogService ?? throw new ArgumentNullException(nameof(dialogService));
        AppOptions = appOptions ?? throw new ArgumentNullException(nameof(appOptions));
        AppInformation = appInformation ?? throw new ArgumentNullException(nameof(appInformation));
    }

    /// <summary>
    /// Shows the advertising asynchronous.
    /// </summary>
    /// <returns>
    /// An awaitable task.
    /// </returns>
    public async Task ShowAsync()
    {
        // The ad shows at most once per product version; LastVersion is written only after the
        // user checks the ad, so dismissing it without checking brings it back on the next call.
        if (AppOptions.LastVersion == AppInformation.ProductVersion)
            return;

        // Path resolves next to the executing assembly, so a build without the ad folder skips the
        // dialog rather than opening an empty page.
        if (!File.Exists(Path.LocalPath))
            return;

        // The primary view model is preferred as the dialog host; if neither it nor an active one
        // exists, nothing is shown and LastVersion stays unchanged.
        var viewModel = WindowManager.GetPrimaryViewModel() ?? WindowManager.GetActiveViewModel();
        if (viewModel is null)
            return;

        var checkedAd = await DialogService.ShowAdDialogAsync(viewModel);
        if (checkedAd)
        {
            AppOptions.LastVersion = AppInformation.ProductVersion;
        }
    }

    /// <summary>
    /// Gets the current advertising path.
    /// </summary>
    /// <value>
    /// The path.
    /// </value>
    public Uri Path => new(new Uri(Assembly.GetExecutingAssembly().Location), RelativePath);
}
