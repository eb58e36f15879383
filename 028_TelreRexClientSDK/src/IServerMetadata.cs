/*
 * Describes a server by a type string and a description text.
 */
namespace TelreRex.Client.SDK;

public interface IServerMetadata {
    string ServerType { get; }
    string Description { get; }
}
