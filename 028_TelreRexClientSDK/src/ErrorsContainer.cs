namespace TelreRex.Client.SDK;

/// <summary>
/// The current errors of an object, which several parts add and remove; every change raises
/// ErrorsChanged with the errors as they are after it.
/// </summary>
public class ErrorsContainer : IDiagnostic
{
    private readonly object _sync = new();
    private List<IErrorDescriptor> _errors = new();

    public event EventHandler<DiagnosticArgs> ErrorsChanged;

    public IReadOnlyList<IErrorDescriptor> Errors
    {
        get
        {
            lock (_sync)
                return _errors;
        }
    }

    public IErrorDescriptor AddError(IErrorDescriptor error)
    {
        Change(errors => errors.Add(error));
        return error;
    }

    public void RemoveError(IErrorDescriptor error) => Change(errors => errors.Remove(error));

    /// <summary>
    /// The errors become exactly these.
    /// </summary>
    public void SetErrors(IEnumerable<IErrorDescriptor> errors) => Change(list =>
    {
        list.Clear();
        list.AddRange(errors);
    });

    public void ClearErrors() => Change(errors => errors.Clear());

    private void Change(Action<List<IErrorDescriptor>> change)
    {
        IReadOnlyList<IErrorDescriptor> result;
        lock (_sync)
        {
            // A new list each time, so a reader keeps the errors it got unchanged.
            var errors = new List<IErrorDescriptor>(_errors);
            change(errors);
            _errors = errors;
            result = errors;
        }

        ErrorsChanged?.Invoke(this, new DiagnosticArgs(result));
    }
}
