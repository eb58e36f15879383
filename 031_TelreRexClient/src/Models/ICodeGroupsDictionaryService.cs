using TelreRex.Client.SDK;

namespace TelreRex.Client.Models;

/// <summary>
/// The code groups of the analytics servers, cached (CodeGroupsDictionaryService).
/// </summary>
public interface ICodeGroupsDictionaryService
{
    Task<CodesGroup> GetCodeGroupsAsync(string codeGroupID, Marker source);
}
