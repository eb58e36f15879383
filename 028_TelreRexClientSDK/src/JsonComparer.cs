using System.Text.Json;

namespace TelreRex.Client.SDK;

/// <summary>
/// Two objects are equal when their JSON texts are.
/// </summary>
public abstract class JsonComparer<T> : IEquatable<T> where T : JsonComparer<T>
{
    public bool Equals(T? other) => other is not null && ToJson() == other.ToJson();

    public override bool Equals(object? obj) => Equals(obj as T);

    public override int GetHashCode() => ToJson().GetHashCode();

    private string ToJson() => JsonSerializer.Serialize((T)this);
}
