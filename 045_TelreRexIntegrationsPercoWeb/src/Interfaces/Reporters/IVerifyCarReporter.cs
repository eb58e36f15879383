namespace TelreRex.Integrations.PercoWeb.Interfaces.Reporters;

/// <summary>
/// Verifying a car, by the plate the analytics server reads: the point's binding is looked up, the access-control server asked and the
/// analytics server waited on.
/// </summary>
public interface IVerifyCarReporter :
    ISearchBindingReporter,
    IWaitUntilReporter,
    IPercoWebServerConnectionReporter,
    IUnknowExceptionReporter;
