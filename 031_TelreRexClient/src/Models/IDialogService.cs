using TelreRex.Client.SDK;

namespace TelreRex.Client.Models;

/// <summary>
/// The client's dialogs, shown over the window of the given view model (027's MahAppsDialogService).
/// </summary>
public interface IDialogService
{
    /// <summary>
    /// True when the user confirms.
    /// </summary>
    Task<bool> ShowConfirmDialogAsync(object viewModel, string title, string message);

    /// <summary>
    /// True for yes, false for no, null when cancelled.
    /// </summary>
    Task<bool?> ShowConfirmWithCancelDialogAsync(object viewModel, string title, string message);

    /// <summary>
    /// The text entered, or null when cancelled.
    /// </summary>
    Task<string> ShowInputDialogAsync(object viewModel, string title, string message, string oldValue);

    Task ShowMessageAsync(object viewModel, string title, string message);

    Task<bool> ShowAdDialogAsync(object viewModel);

    Task<bool> ShowGuaranteeConfirmationDialogAsync(object viewModel);

    /// <summary>
    /// The marker of the server the user added, or null when cancelled.
    /// </summary>
    Task<Marker> ShowAddServerDialogAsync(object viewModel, string title, ServerFactoryDescription factoryDescription, ServerInfoCollection servers);

    Task ShowProgressMessageAsync(object viewModel, string title, string message, TimeSpan duration);
}
