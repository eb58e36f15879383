/*
 * Hands out one reporter per Web API operation, such as authentication, channel lookup,
 * configuration saves, synchronization start and cancel, and server connection checks. Each
 * reporter comes wrapped in the nested Wrapper type of WebApiReportersFactory<T> rather than as
 * the bare reporter interface.
 */
using Microsoft.AspNetCore.Mvc;
using TelreRex.Integration.PercoWeb.Interfaces.Reporters;
using TelreRex.Integration.PercoWeb.Reporters;

namespace TelreRex.Integration.PercoWeb.Interfaces;

/// <summary>
/// The ControllerBase constraint limits T to ASP.NET Core controllers, so each controller type gets
/// its own closed factory and wrapper types.
/// </summary>
public interface IWebApiReportersFactory<T> where T : ControllerBase
{
    WebApiReportersFactory<T>.Wrapper<IUsersAuthenticationReporter> CreateUsersAuthenticationReporter();

    WebApiReportersFactory<T>.Wrapper<IGetAnalyticsServerChannelsReporter> CreateAnalyticsServerChannelsReporter();

    WebApiReportersFactory<T>.Wrapper<ISaveConfigurationReporter> CreateSaveConfigurationReporter();

    WebApiReportersFactory<T>.Wrapper<IRemoveAnalyticsServerConfigurationReporter> CreateRemoveAnalyticsServerConfigurationReporter();

    WebApiReportersFactory<T>.Wrapper<ISavePairConfigurationReporter> CreateSavePairConfigurationReporter();

    WebApiReportersFactory<T>.Wrapper<IStartSynchronizationReporter> CreateStartSynchronizationReporter();

    WebApiReportersFactory<T>.Wrapper<ICancelSynchronizationReporter> CreateCancelSynchronizationReporter();

    WebApiReportersFactory<T>.Wrapper<IPercoWebServerConnectionReporter> CreatePercoWebServerConnectionReporter();

    WebApiReportersFactory<T>.Wrapper<IAddAnalyticsServerConfigurationReporter> CreateAddAnalyticsServerConfigurationReporter();
}
