/*
 * Receives a person rejected for an invalid full name or a missing photo.
 */
namespace TelreRex.Integrations.PercoWeb.Interfaces.Reporters;

public interface ISynchronizePersonReporter :
    IAddPersonReporter,
    IAnalyticsServerSendRequestReporter,
    IUnknowExceptionReporter
{
    void InvalidFio(string name);

    void PhotoIsRequired(string name);
}
