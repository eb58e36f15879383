/*
 * Loads and saves the license-server host and port of the active analytics server for the ALPR
 * core settings view. Once the model is initialized, a background task checks that the server
 * supports this feature and runs on Linux. Only then does it read the current configuration over
 * HTTP. SaveLicenseServerSettingsAsync sends the edited values back. A shared one-permit semaphore
 * keeps loading and saving from overlapping.
 */
#nullable enable

using System;
using System.Threading;
using System.Threading.Tasks;
using Config.GUI.Helpers.Wpf;
using ConfigGUI.Model.Data;
using ConfigGUI.View;
using TelreRex.Analytics.SDK.Http;
using TelreRex.Analytics.SDK;
using ConfigGUI.Utils;
using ConfigGUI.ViewModel.Base;
using Microsoft.Extensions.Logging;
using static ConfigGUI.Utils.VersionHelper;

namespace ConfigGUI.ViewModel;

public class AlprCoreLicenseSettingsViewModel : HttpServiceViewModel<AlprCoreLicenseSettings, DataModel>
{
    /// <summary>
    /// With one permit, at most one load or save talks to the server at a time.
    /// </summary>
    private readonly SemaphoreSlim _licenseSemaphore        = new(1, 1);
    /// <summary>
    /// These defaults remain when the server is unsupported or returns no configuration.
    /// </summary>
    private          string        _licenseServerHost       = "127.0.0.1";
    private          ushort        _licenseServerPort       = 9433;
    private          bool          _licenseServerIsSupported;
    
    public string LicenseServerHost
    {
        get => _licenseServerHost;
        set => RaisePropertyChanged(ref _licenseServerHost, value);
    }
    
    public ushort LicenseServerPort
    {
        get => _licenseServerPort;
        set => RaisePropertyChanged(ref _licenseServerPort, value);
    }
    
    public bool LicenseServerIsSupported
    {
        get => _licenseServerIsSupported;
        private set => RaisePropertyChanged(ref _licenseServerIsSupported, value);
    }

    public AlprCoreLicenseSettingsViewModel(AnalyticServiceHttp httpService) : base(httpService)
    {
    }

    protected override void OnModelInitalized()
    {
        base.OnModelInitalized();
        
        // The task is started without being awaited, so the properties fill in later and its
        // failures are not observed here.
        Task.Run(GetLicenseServerSettingsAsync);
    }

    private async Task GetLicenseServerSettingsAsync()
    {
        await _licenseSemaphore.WaitAsync();
        try
        {
            ServerData serverData = Model.Data.ActiveServer.Data;
            // Both the version-based feature check and a Linux platform are required. Otherwise
            // the defaults stay and saving does nothing.
            LicenseServerIsSupported = IsSupport(serverData, ServerFeatures.IsAlprCoreServerLicenseSupported) 
                                       && serverData.OsPlatform == OsPlatforms.Linux;
            if (!LicenseServerIsSupported)
                return;
            
            Uri serviceUri = GetServerUri(serverData);
            AlprCoreLicenseServerConfiguration? licenseServerConfiguration = await GetAlprCoreLicenseServerSettingsAsync(serviceUri);
            // A null result leaves the current host and port untouched.
            if (licenseServerConfiguration is not null)
            {
                LicenseServerHost = licenseServerConfiguration.Host;
                LicenseServerPort = licenseServerConfiguration.Port;
            }
        }
        finally
        {
            _licenseSemaphore.Release();
        }
    }

    public async Task<bool> SaveLicenseServerSettingsAsync()
    {
        // Nothing is sent for an unsupported server, and that counts as success.
        if (!LicenseServerIsSupported)
            return true;
        
        await _licenseSemaphore.WaitAsync();
        try
        {
            ServerData serverData = Model.Data.ActiveServer.Data;
            Uri serviceUri = GetServerUri(serverData);
            AlprCoreLicenseServerConfiguration configuration = new(LicenseServerHost, LicenseServerPort);
            AlprCoreLicenseServerConfiguration? newConfiguration = await SetAlprCoreLicenseServerSettingsAsync(serviceUri, configuration);
            // Success means the server answered with a configuration. The answer is not compared
            // with the values sent.
            return newConfiguration is not null;
        }
        finally
        {
            _licenseSemaphore.Release();
        }
    }
}
