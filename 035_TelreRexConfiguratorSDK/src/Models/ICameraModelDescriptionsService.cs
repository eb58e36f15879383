using TelreRex.IPCamsDesc;

namespace TelreRex.Configurator.SDK.Models;

public interface ICameraModelDescriptionsService : ICameraModelDescriptions
{
    /// <summary>
    /// Errors collected while loading model descriptions stay here until ClearErrors is called.
    /// </summary>
    IReadOnlyList<string> Errors { get; }
    void ClearErrors();
}
