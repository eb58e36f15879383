/*
 * Wraps an enumerator so each GetValue call advances it once; after exhaustion, the last value
 * keeps returning.
 */
namespace TelreRex.Analytics.Core;

/// <summary>
/// Создание StepEnumerator из готового IEnumerator.
/// </summary>
/// <typeparam name="T"></typeparam>
public class StepEnumerator<T> : IStepEnumerator<T> {
    private readonly IEnumerator<T> _enumerator;
    private T _current;

    public StepEnumerator(IEnumerator<T> enumerator) => _enumerator = enumerator;

    /// <inheritdoc />
    public T GetValue() {
        if (!_enumerator.MoveNext()) {
            // If nothing was ever produced, this returns default.
            return _current;
        }

        var current = _enumerator.Current;
        _current = current;
        return current;
    }
}
