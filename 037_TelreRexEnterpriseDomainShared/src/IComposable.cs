namespace TelreRex.Enterprise.Domain.Shared;

/// <summary>
///     A value that can be merged with another of its kind into one covering both
/// </summary>
public interface IComposable<T>
{
    bool CanComposeWith(T other);

    bool TryComposeWith(T other, out T composition);
}
