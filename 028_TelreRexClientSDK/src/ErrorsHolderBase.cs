namespace TelreRex.Client.SDK;

/// <summary>
/// Keeps track of the errors one part puts into a shared container, so that it can take back its
/// own and no others.
/// </summary>
public abstract class ErrorsHolderBase(ErrorsContainer internalContainer)
{
    protected ErrorsContainer InternalContainer { get; } =
        internalContainer ?? throw new ArgumentNullException(nameof(internalContainer));

    protected IErrorDescriptor AddError(IErrorDescriptor error) => InternalContainer.AddError(error);

    protected IErrorDescriptor AddError(Exception exception) => AddError(ErrorDescriptorFactory.CreateFrom(exception));

    /// <summary>
    /// Takes the error out of the container, if it is there, and forgets it.
    /// </summary>
    protected void RemoveError(ref IErrorDescriptor error)
    {
        var removed = Interlocked.Exchange(ref error, null);
        if (removed != null)
            InternalContainer.RemoveError(removed);
    }
}

/// <summary>
/// The errors gathered from several sources: each SetErrors replaces the ones it set before.
/// </summary>
public sealed class CompositeErrorsHolder(ErrorsContainer internalContainer) : ErrorsHolderBase(internalContainer)
{
    private readonly object _sync = new();
    private IReadOnlyList<IErrorDescriptor> _errors = [];

    public void SetErrors(IReadOnlyList<IErrorDescriptor> errors)
    {
        lock (_sync)
        {
            foreach (var error in _errors)
                InternalContainer.RemoveError(error);
            foreach (var error in errors)
                InternalContainer.AddError(error);
            _errors = errors.ToList();
        }
    }
}
