using TelreRex.Client.SDK;

namespace TelreRex.Client.Models;

/// <summary>
/// The alarm codes of the analytics servers, cached (CodeDictionaryService).
/// </summary>
public interface ICodeDictionaryService
{
    Task<AlarmCodeDescription> GetCodeAsync(string codeValue, Marker source);
}
