using Newtonsoft.Json;

namespace TelreRex.Client.SDK;

/// <summary>
/// A snapshot that equals another when both give the same JSON: a server's status, polled again,
/// tells whether anything in it changed.
/// </summary>
public abstract class JsonComparer<T> : IEquatable<T> where T : JsonComparer<T>
{
    public bool Equals(T? other) =>
        other is not null && JsonConvert.SerializeObject(this) == JsonConvert.SerializeObject(other);

    public override bool Equals(object? obj) => obj is T other && Equals(other);

    public override int GetHashCode() => JsonConvert.SerializeObject(this).GetHashCode();
}
