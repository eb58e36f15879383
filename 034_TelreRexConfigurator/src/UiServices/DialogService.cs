/*
 * Shows a view model as a MaterialDesign dialog on a named DialogHost, or on the root host when no
 * id is given. The view is resolved from the view model's type, bound to it and passed to
 * DialogHost.Show, and the result of that call is returned. The view model closes the dialog
 * through its CloseDialog delegate, and the cancellation token can close it from outside.
 */
using Catel.MVVM;
using MaterialDesignThemes.Wpf;
using TelreRex.Configurator.Services;
using TelreRex.Configurator.ViewModels;
using TelreRex.UICommon;
using System.Windows;

namespace TelreRex.Configurator.UiServices;

/// <summary>
/// Класс содержит константы, которые относятся непосредственно к сервису диалогов.
/// </summary>
public static class DialogServiceConsts
{
    /// <summary>
    /// Идентификатор, которым помечен главный <see cref="DialogHost"/> в приложении.
    /// </summary>
    public static string RootDialogHostId => "RootDialogHost";
}

/// <summary>
/// Реализация сервиса предназначена для получения представления <see cref="IDialogViewModel"/>,
/// с учетом возможного указания идентификатора пользовательского DialogHost.
/// </summary>
internal class MaterialDesignUiVisualizerService : IDialogService
{
    public MaterialDesignUiVisualizerService(IViewLocator viewLocator)
    {
        ViewLocator = viewLocator ?? throw new ArgumentNullException(nameof(viewLocator));
    }

    private IViewLocator ViewLocator { get;  }

    public async Task<object?> ShowDialogAsync(IDialogViewModel viewModel, string? dialogHostId, CancellationToken cancellationToken)
    {
        // Only one dialog is allowed per host: if one is already open, the view model is destroyed
        // and null is returned.
        if (DialogHost.IsDialogOpen(dialogHostId ?? DialogServiceConsts.RootDialogHostId))
        {
            CatelViewModelHelper.Destroy(viewModel);
            return null;
        }

        Type vmType = viewModel.GetType();
        FrameworkElement element = ViewHelper.ConstructViewWithViewModel(ViewLocator.ResolveView(vmType), viewModel);
        element.DataContext = viewModel;
      
        using CancellationTokenRegistration _ = cancellationToken.Register(v =>
        {
            // The registration is disposed when the method returns, so cancelling after the dialog
            // has ended does nothing.
            DialogHost.CloseDialogCommand.Execute(null, (FrameworkElement)v!);
        }, element);

        return await DialogHost.Show(element, dialogHostId ?? DialogServiceConsts.RootDialogHostId, (_, args) =>
        {
            viewModel.CloseDialog = parameter =>
            {
                // This check stops an ended session from being closed a second time, for example
                // after cancellation has already closed it.
                if (!args.Session.IsEnded)
                {
                    args.Session.Close(parameter);
                }
            };
        });
    }
}
