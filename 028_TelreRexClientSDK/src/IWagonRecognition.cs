/*
 * Uses the shared code search and adds no members of its own.
 */
namespace TelreRex.Client.SDK;

public interface IWagonRecognition : ICodeSearch
{
}
