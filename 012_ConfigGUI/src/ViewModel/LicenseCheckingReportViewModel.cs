/*
 * Exposes the active server's cached data to its view; Back returns to the ConfigMain view with
 * the same model and HTTP service.
 */
using TelreRex.Analytics.SDK.Http;
using ConfigGUI.Model.Data;
using ConfigGUI.View;

namespace ConfigGUI.ViewModel;

public class LicenseCheckingReportViewModel(AnalyticServiceHttp httpService) 
    : Base.HttpServiceViewModel<LicenseCheckingReportView, Model.Data.DataModel>(httpService)
{
    public ServerData ServerData => Model.Data.ActiveServer!.Data;
    protected override void Back()
    {
        base.Back();

        NavigationManager.NavigateTo<ConfigMain, ConfigMainViewModel, DataModel>(
            Model,
            ViewContainer,
            _httpService);
    }
}
