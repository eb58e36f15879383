namespace TelreRex.Client.Models;

/// <summary>
/// How a channel records (none, on motion, constantly); the kind is the type.
/// </summary>
public interface IRecState;
