namespace TelreRex.Client.Services;

/// <summary>
/// Shows the guarantee confirmation over the primary window when its date has come: once
/// confirmed it is not asked again, otherwise it is asked again a day later.
/// </summary>
public sealed class GuaranteeConfirmationService : IGuaranteeConfirmationService
{
    public GuaranteeConfirmationService(IWindowManager windowManager, Models.IDialogService dialogService, IAppOptions appOptions)
    {
        WindowManager = windowManager ?? throw new ArgumentNullException(nameof(windowManager));
        DialogService = dialogService ?? throw new ArgumentNullException(nameof(dialogService));
        AppOptions = appOptions ?? throw new ArgumentNullException(nameof(appOptions));
    }

    private IWindowManager WindowManager { get; }
    private Models.IDialogService DialogService { get; }
    private IAppOptions AppOptions { get; }

    public async Task ShowAsync()
    {
        if (DateTime.Now < AppOptions.NextGuaranteeConfirmationDateShow)
            return;

        var viewModel = WindowManager.GetPrimaryViewModel() ?? WindowManager.GetActiveViewModel();
        if (viewModel is null)
            return;

        var confirmed = await DialogService.ShowGuaranteeConfirmationDialogAsync(viewModel);
        AppOptions.NextGuaranteeConfirmationDateShow = confirmed ? DateTime.MaxValue : DateTime.Now.AddDays(1);
    }
}
