namespace TelreRex.Integrations.PercoWeb.Interfaces.Reporters;

/// <summary>
/// Verifying a person or one of their cars: the point's binding is looked up, the access-control server asked and the
/// analytics server waited on.
/// </summary>
public interface IVerifyMixReporter :
    ISearchBindingReporter,
    IWaitUntilReporter,
    IPercoWebServerConnectionReporter,
    IUnknowExceptionReporter;
