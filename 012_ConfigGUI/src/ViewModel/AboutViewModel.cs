/*
 * Backs an about screen that shows the configurator's version and commit hash from AppInformation,
 * fixed contact values, and commands that hand a link or mailto address to the shell. Once the
 * model is initialized, it fetches the active server's info in the background and publishes the
 * server's commit hash through a change-notifying property. Back then returns to the main
 * configuration view with the same model, container and HTTP service.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using ConfigGUI.Model.Data;
using ConfigGUI.View;
using ConfigGUI.ViewModel.Base;
using JetBrains.Annotations;
using TelreRex.Analytics.SDK;
using TelreRex.Analytics.SDK.Http;
using RendaTra;
using ConfigMain = ConfigGUI.View.ConfigMain;

namespace ConfigGUI.ViewModel
{
    [UsedImplicitly]
    public class AboutViewModel(AnalyticServiceHttp httpService) : HttpServiceViewModel<AboutView, DataModel>(httpService)
    {
        private readonly AppInformation _appInfo = AppInformation.Create();
        
        public string ConfiguratorVersion => _appInfo.ProductVersion;
        
        public string ConfiguratorCommitHash => _appInfo.Hash;
        
        /// <summary>
        /// Starts empty, so a bound view shows nothing until a server reply supplies a hash.
        /// </summary>
        private string _serverCommitHash = string.Empty;
        public string ServerCommitHash
        {
            get => _serverCommitHash;
            private set => RaisePropertyChanged(ref _serverCommitHash, value);
        }
        
        public string WebSite => "https://www.company.example";
        
        public string SupportEmail => "support@company.example";
        
        public string ModulesLink => "https://www.company.example/catalog/videoanalitika-0000000024/";
        
        public string DominationFoundationYear => "2004";
        public string DominationCurrentYear => "2026";

        /// <summary>
        /// Each read of these command properties builds a new RelayCommand.
        /// </summary>
        public System.Windows.Input.ICommand GoToWebSiteCommand => new RelayCommand(GoToWebSite);
        
        public System.Windows.Input.ICommand GoToModulesWebSiteCommand => new RelayCommand(GoToModules);
        
        public System.Windows.Input.ICommand GoToDownloadCommand => new RelayCommand(GoToDownload);
        
        public System.Windows.Input.ICommand MailToSupportCommand => new RelayCommand(MailToSupport);

        private void GoToDownload() => SafeRunProcess(WebSite);
        
        private void GoToModules() => SafeRunProcess(ModulesLink);

        private void GoToWebSite() => SafeRunProcess(WebSite);

        private void MailToSupport() => SafeRunProcess("mailto:" + SupportEmail);

        protected override void OnModelInitalized()
        {
            base.OnModelInitalized();

            // The task is discarded, so initialization does not wait for the server round trip.
            _ = GetServerInfoWithAppInformation();
        }

        private async Task GetServerInfoWithAppInformation()
        {
            var serverData = Model.Data.ActiveServer.Data;
            var serviceUri = GetServerUri(serverData);
            // Cancels the request after five seconds; the source is disposed when the method
            // returns, after the await.
            using var cts = new CancellationTokenSource(TimeSpan.FromSeconds(5));

            // ConfigureAwait(false) lets the rest of the method, including the ServerCommitHash
            // change notification, run off the calling thread.
            var info = await GetServerInfoAsync(serviceUri, cts.Token, true).ConfigureAwait(false);
            // A null reply or missing AppInformation leaves the hash empty.
            if (info?.AppInformation != null)
            {
                ServerCommitHash = info.AppInformation.Hash;
            }
        }
        
        /// <summary>
        /// With UseShellExecute set, the operating system opens the URL or mailto address in its
        /// default handler; any launch failure is swallowed, so nothing is reported to the user.
        /// </summary>
        private static void SafeRunProcess(string value)
        {
            try
            {
                var psi = new ProcessStartInfo
                {
                    FileName = value,
                    UseShellExecute = true,
                };
                
                Process.Start(psi);
            }
            catch
            {
                // ignored
            }
        }
        
        protected override void Back()
        {
            base.Back();
            NavigationManager.NavigateTo<ConfigMain, ConfigMainViewModel, DataModel>(Model, ViewContainer, _httpService);
        }
    }
}
