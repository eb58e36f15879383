namespace TelreRex.Client.VirtualTree.ViewCollections;

/// <summary>
/// The results are read once, at the first move. Before that the cursor stands outside the
/// results: Next goes to the first match, Previous to the last.
/// </summary>
public class SearchEnumerator : ISearchEnumerator
{
    private readonly IEnumerable<object> _source;
    private List<object>? _results;
    private int _index = -1;

    public SearchEnumerator(IEnumerable<object> results)
    {
        _source = results;
    }

    public object Current => _results is not null && _index >= 0 && _index < _results.Count ? _results[_index] : null!;

    public bool Move(FindDirection direction)
    {
        if (_results is null)
        {
            _results = _source.ToList();
            _index = direction == FindDirection.Next ? -1 : _results.Count;
        }

        _index += direction == FindDirection.Next ? 1 : -1;
        return _index >= 0 && _index < _results.Count;
    }
}
