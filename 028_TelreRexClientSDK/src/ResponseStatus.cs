namespace TelreRex.Client.SDK;

/// <summary>
/// How a server answered a change; the kind of answer is its type.
/// </summary>
public interface IResponseStatus;

public sealed class SuccessResponse : IResponseStatus;

public sealed class FailedResponse : IResponseStatus;

/// <summary>
/// The user may not make the change.
/// </summary>
public sealed class AccessDeniedResponse : IResponseStatus;

/// <summary>
/// A person checkpoint's schedule can't change while it runs.
/// </summary>
public sealed class CheckpointRunningResponse : IResponseStatus;
