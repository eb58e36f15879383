/*
 * Reporter for synchronizing one person, adding two notices that carry the person's name:
 * InvalidFio and PhotoIsRequired.
 */
namespace TelreRex.Integration.PercoWeb.Interfaces.Reporters;

public interface ISynchronizePersonReporter : IAddPersonReporter, IAnalyticsServerSendRequestReporter,
    IUnknowExceptionReporter
{
    void InvalidFio(string name);

    void PhotoIsRequired(string name);
}
