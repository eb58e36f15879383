/*
 * Receives a point id with no binding.
 */
namespace TelreRex.Integrations.PercoWeb.Interfaces.Reporters;

public interface ISearchBindingReporter
{
    void BindingNotFound(uint pointId);
}
