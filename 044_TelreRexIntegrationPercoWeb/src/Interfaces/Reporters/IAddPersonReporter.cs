/*
 * Reporter for adding a person, with a notice for photos containing several faces.
 */
namespace TelreRex.Integration.PercoWeb.Interfaces.Reporters;

public interface IAddPersonReporter : IAnalyticsServerSendRequestReporter, IUnknowExceptionReporter
{
    void ThereAreManyFacesInPhoto(string name);
}
