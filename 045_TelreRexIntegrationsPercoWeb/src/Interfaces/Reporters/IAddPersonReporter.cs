/*
 * Receives outcomes of adding a person, including a photo that holds several faces.
 */
namespace TelreRex.Integrations.PercoWeb.Interfaces.Reporters;

public interface IAddPersonReporter : IAnalyticsServerSendRequestReporter, IUnknowExceptionReporter
{
    void ThereAreManyFacesInPhoto(string name);
}
