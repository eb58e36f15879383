namespace TelreRex.Integrations.PercoWeb.Interfaces.Reporters;

/// <summary>
/// One run of the synchronization: creating the synchronizer, reading the access-control server,
/// adding each person and checking their cars.
/// </summary>
public interface ISynchronizeReporter :
    ICreateSynchronizerReporter,
    IPercoWebServerConnectionReporter,
    ISynchronizePersonReporter,
    IValidateCarsReporter;
