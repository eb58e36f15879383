using System;
using System.Threading.Tasks;
using Catel.IoC;
using Catel.MVVM;
using MahApps.Metro.Controls.Dialogs;
using static TelreRex.Client.Localization.Global;
using TelreRex.Client.Models;
using TelreRex.Client.SDK;
using TelreRex.ClientCore.ViewModels;
using TelreRex.Client.Views;

namespace TelreRex.Client.Services;

/// <summary>
/// Defines a <see cref="MahApps"/> implementation of <see cref="IDialogService"/>.
/// </summary>
/// <seealso cref="IDialogService" />
internal class MahAppsDialogService : TelreRex.Client.Models.IDialogService
{
    public IViewModelFactory ViewModelFactory { get; }

    /// <summary>
    /// Initializes a new instance of the <see cref="MahAppsDialogService"/> class.
    /// </summary>
    /// <param name="viewModelFactory">The view model factory.</param>
    /// <exception cref="System.ArgumentNullException">viewModelFactory</exception>
    public MahAppsDialogService(
        IViewModelFactory viewModelFactory)
    {
        ViewModelFactory = viewModelFactory ?? throw new ArgumentNullException(nameof(viewModelFactory));
    }

    /// <summary>
    /// Gets the coordinator.
    /// </summary>
    /// <value>
    /// The dialog coordinator.
    /// </value>
    private static IDialogCoordinator Coordinator { get; } = DialogCoordinator.Instance;

    /// <summary>
    /// Shows the confirm dialog.
    /// </summary>
    /// <param name="viewModel">The view model.</param>
    /// <param name="title">The title.</param>
    /// <param name="message">The message.</param>
    /// <returns>
    /// True if confirmed, False otherwise.
    /// </returns>
    public async Task<bool> ShowConfirmDialogAsync(object viewModel, string title, string message)
    {
        var metroDialogSettings = new MetroDialogSettings()
        {
            AnimateShow = true,
            AnimateHide = true,
            ColorScheme = MetroDialogColorScheme.Theme,
            DefaultButtonFocus = MessageDialogResult.Affirmative,
            AffirmativeButtonText = Language.Yes,
            NegativeButtonText = Language.No,
        };

        var confirmed = await Coordinator.ShowMessageAsync(viewModel, title, message, MessageDialogStyle.AffirmativeAndNegative, metroDialogSettings);
        // Any result other than Affirmative, including a dismissed dialog, counts as not
        // confirmed.
        return confirmed == MessageDialogResult.Affirmative;
    }

    /// <summary>
    /// Shows the confirm with cancel dialog.
    /// </summary>
    /// <param name="viewModel">The view model.</param>
    /// <param name="title">The title.</param>
    /// <param name="message">The message.</param>
    /// <returns>
    /// False if declined, True if confirmed, Null otherwise.
    /// </returns>
    public async Task<bool?> ShowConfirmWithCancelDialogAsync(object viewModel, string title, string message)
    {
        var metroDialogSettings = new MetroDialogSettings()
        {
            AnimateShow = true,
            AnimateHide = true,
            ColorScheme = MetroDialogColorScheme.Theme,
            DefaultButtonFocus = MessageDialogResult.FirstAuxiliary,
            AffirmativeButtonText = Language.Yes,
            NegativeButtonText = Language.No,
            FirstAuxiliaryButtonText = Language.Cancel
        };

        var confirmed = await Coordinator.ShowMessageAsync(viewModel, title, message, MessageDialogStyle.AffirmativeAndNegativeAndSingleAuxiliary, metroDialogSettings);
        // Only the Yes and No buttons map to a value; Cancel and any other close such as Escape
        // return null.
        return confirmed switch
        {
            MessageDialogResult.Negative => false,
            MessageDialogResult.Affirmative => true,
            _ => null,
        };
    }

    /// <summary>
    /// Shows the input dialog.
    /// </summary>
    /// <param name="viewModel">The view model.</param>
    /// <param name="title">The title.</param>
    /// <param name="message">The message.</param>
    /// <param name="oldValue">The old value.</param>
    /// <returns>
    /// Input value.
    /// </returns>
    public Task<string> ShowInputDialogAsync(object viewModel, string title, string message, string oldValue)
    {
        var metroDialogSettings = new MetroDialogSettings()
        {
            ColorScheme = MetroDialogColorScheme.Theme,
            DefaultButtonFocus = MessageDialogResult.Affirmative,
            AffirmativeButtonText = Language.Ok,
            NegativeButtonText = Language.Cancel,
            AnimateShow = true,
            DefaultText = oldValue,
        };

        // The returned task yields the entered text, or null when the user cancels.
        return Coordinator.ShowInputAsync(viewModel, title, message, metroDialogSettings);
    }

    /// <summary>
    /// Shows the message.
    /// </summary>
    /// <param name="viewModel">The view model.</param>
    /// <param name="title">The title.</param>
    /// <param name="message">The message.</param>
    /// <returns>
    /// An awaitable task.
    /// </returns>
    public async Task ShowMessageAsync(object viewModel, string title, string message)
    {
        var metroDialogSettings = new MetroDialogSettings()
        {
            ColorScheme = MetroDialogColorScheme.Theme,
            AnimateShow = true,
        };

        // Completes only after the single OK button closes the dialog.
        await Coordinator.ShowMessageAsync(viewModel, title, message, MessageDialogStyle.Affirmative, metroDialogSettings).ConfigureAwait(true);
    }

    /// <summary>
    /// Shows advertising dialog.
    /// </summary>
    /// <param name="viewModel">The view model.</param>
    public async Task<bool> ShowAdDialogAsync(object viewModel)
    {
        var viewModelDialog = ViewModelFactory.CreateViewModel<AdvertisingViewModel>(null);
        var dialog = new AdvertisingView
        {
            DataContext = viewModelDialog
        };

        // The dialog is shown before awaiting Completion, so the view model can only finish after
        // the user sees it.
        await Coordinator.ShowMetroDialogAsync(viewModel, dialog, new MetroDialogSettings()
        {
            ColorScheme = MetroDialogColorScheme.Theme,
            AnimateShow = true,
        }).ConfigureAwait(true);

        // The finally hides the dialog even when Completion faults or is cancelled, so a failed
        // dialog never stays over the host window.
        try
        {
            return await viewModelDialog.Completion.ConfigureAwait(true);
        }
        finally
        {
            await Coordinator.HideMetroDialogAsync(viewModel, dialog, new MetroDialogSettings { AnimateHide = true }).ConfigureAwait(true);
        }
    }

    /// <summary>
    /// Shows guarantee confirmation dialog.
    /// </summary>
    /// <param name="viewModel">The view model.</param>
    public async Task<bool> ShowGuaranteeConfirmationDialogAsync(object viewModel)
    {
        var viewModelDialog = ViewModelFactory.CreateViewModel<GuaranteeConfirmationViewModel>(null);
        var dialog = new GuaranteeConfirmationView
        {
            DataContext = viewModelDialog
        };

        await Coordinator.ShowMetroDialogAsync(viewModel, dialog, new MetroDialogSettings()
        {
            ColorScheme = MetroDialogColorScheme.Theme,
            AnimateShow = true,
        }).ConfigureAwait(true);

        try
        {
            return await viewModelDialog.Completion.ConfigureAwait(true);
        }
        finally
        {
            await Coordinator.HideMetroDialogAsync(viewModel, dialog, new MetroDialogSettings { AnimateHide = true }).ConfigureAwait(true);
        }
    }

    /// <summary>
    /// Shows the add server dialog.
    /// </summary>
    /// <param name="viewModel">The view model.</param>
    /// <param name="title">The title.</param>
    /// <param name="factoryDescription">The server factory description.</param>
    /// <param name="servers">The servers.</param>
    /// <returns>
    /// Object identifier.
    /// </returns>
    public async Task<Marker> ShowAddServerDialogAsync(object viewModel, string title, ServerFactoryDescription factoryDescription, ServerInfoCollection servers)
    {
        // The factory description is passed as the view model's constructor argument; Servers is
        // set after creation, so the view model cannot read it during construction.
        var viewModelDialog = ViewModelFactory.CreateViewModel<Client.ViewModels.AddServerDialogViewModel>(factoryDescription);
        viewModelDialog.Servers = servers;
        var dialog = new AddServerDialog
        {
            DataContext = viewModelDialog,
            Title = title,
        };

        await Coordinator.ShowMetroDialogAsync(viewModel, dialog, new MetroDialogSettings()
        {
            ColorScheme = MetroDialogColorScheme.Theme,
            AnimateShow = true,
        }).ConfigureAwait(true);

        try
        {
            return await viewModelDialog.Completion.ConfigureAwait(true);
        }
        finally
        {
            await Coordinator.HideMetroDialogAsync(viewModel, dialog, new MetroDialogSettings { AnimateHide = true }).ConfigureAwait(true);
        }
    }

    /// <summary>
    /// Shows the progress message.
    /// </summary>
    /// <param name="viewModel">The view model.</param>
    /// <param name="title">The title.</param>
    /// <param name="message">The message.</param>
    /// <param name="duration">The duration.</param>
    /// <returns>
    /// An awaitable task.
    /// </returns>
    public async Task ShowProgressMessageAsync(object viewModel, string title, string message, TimeSpan duration)
    {
        var metroDialogSettings = new MetroDialogSettings()
        {
            ColorScheme = MetroDialogColorScheme.Theme,
            AnimateShow = true,
        };

        const bool cancelable = false;
        // Not cancelable, so the dialog always stays open for the full duration.
        var controller = await Coordinator.ShowProgressAsync(viewModel, title, message, cancelable, metroDialogSettings).ConfigureAwait(true);
        // Indeterminate because no real progress is reported; only the fixed delay ends the
        // dialog.
        controller.SetIndeterminate();

        await Task.Delay(duration).ConfigureAwait(true);

        await controller.CloseAsync().ConfigureAwait(true);
    }
}
