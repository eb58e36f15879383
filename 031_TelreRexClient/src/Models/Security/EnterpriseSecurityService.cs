using System.ComponentModel;
using TelreRex.Client.SDK;

namespace TelreRex.Client.Models.Security;

/// <summary>
/// Takes its security settings from the enterprise client and re-evaluates rights on any change.
/// </summary>
public class EnterpriseSecurityService : SecurityService
{
    // Initialised before the base constructor runs, so an early settings load waits for the model.
    private readonly TaskCompletionSource<SecurityModel> _settingsSource =
        new(TaskCreationOptions.RunContinuationsAsynchronously);

    public EnterpriseSecurityService(IAuthenticationService authenticationService,
        IEnterpriseClientService enterpriseClientService) : base(authenticationService)
    {
        SecurityModel = enterpriseClientService.SecurityModel;
        _settingsSource.TrySetResult(SecurityModel);
        // Three sources are watched; Dispose must unsubscribe from the same three to release this
        // service. The model's own users are watched: CurrentUser is built anew on each read, and
        // before login or for a user missing from the model it is a stand-in that never changes.
        SecurityModel.PropertyChanged += PropertyChanged;
        foreach (var user in SecurityModel.SecurityUsers)
            user.PropertyChanged += PropertyChanged;
        SecurityModel.CommonSecuritySettings.PropertyChanged += PropertyChanged;
    }

    private void PropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        ActualizeSettings();
    }

    protected override Task<SecurityModel> GetSettingsAsync() => _settingsSource.Task;

    public override void Dispose()
    {
        foreach (var user in SecurityModel.SecurityUsers)
            user.PropertyChanged -= PropertyChanged;
        SecurityModel.CommonSecuritySettings.PropertyChanged -= PropertyChanged;
        SecurityModel.PropertyChanged -= PropertyChanged;
        base.Dispose();
    }
}
