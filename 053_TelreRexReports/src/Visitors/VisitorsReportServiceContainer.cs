/*
 * Registers the visitors report settings service as transient, so each resolution creates a new
 * instance that subscribes to settings saves.
 */
using Catel.IoC;
using TelreRex.Client.SDK;

namespace TelreRex.Reports.Visitors;

public class VisitorsReportServiceContainer : IServiceContainer
{
    public void RegisterServices(IServiceLocator serviceLocator)
    {
        serviceLocator.RegisterType<IVisitorsReportSaveSettingsService, VisitorsReportSaveSettingsService>(RegistrationType.Transient);
    }
}
