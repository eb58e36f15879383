/*
 * Receives the point id for which no binding was found.
 */
namespace TelreRex.Integration.PercoWeb.Interfaces.Reporters;

public interface ISearchBindingReporter
{
    void BindingNotFound(uint pointId);
}
