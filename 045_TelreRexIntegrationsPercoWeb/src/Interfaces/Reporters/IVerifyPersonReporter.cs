namespace TelreRex.Integrations.PercoWeb.Interfaces.Reporters;

/// <summary>
/// Verifying a person, by the face the analytics server identifies: the point's binding is looked up, the access-control server asked and the
/// analytics server waited on.
/// </summary>
public interface IVerifyPersonReporter :
    ISearchBindingReporter,
    IWaitUntilReporter,
    IPercoWebServerConnectionReporter,
    IUnknowExceptionReporter;
