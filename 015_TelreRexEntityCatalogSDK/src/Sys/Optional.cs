using System;
using System.Diagnostics.CodeAnalysis;

namespace TelreRex.EntityCatalog.SDK.Sys;

/// <summary>
/// Represents a value that can be either undefined, null, or contain an actual value.
/// This is used for PATCH operations where properties need to distinguish between:
/// - Not provided (undefined)
/// - Explicitly set to null
/// - Set to a value
/// </summary>
/// <typeparam name="TValue">The type of the value.</typeparam>
public struct Optional<TValue>
{
    /// <summary>
    /// Represents an undefined value (not provided in the request).
    /// </summary>
    public static readonly Optional<TValue> Undefined = new(false, false);

    /// <summary>
    /// Represents an explicit null value.
    /// </summary>
    public static readonly Optional<TValue> Null = new(true, true);

    /// <summary>
    /// A default(Optional&lt;TValue&gt;) has both flags false, so it equals Undefined. An unset
    /// field in a PATCH model therefore means "not provided".
    /// </summary>
    private readonly bool _isDefined;
    /// <summary>
    /// Null is the only state with both flags true. The value constructor always sets this flag to
    /// false.
    /// </summary>
    private readonly bool _isNull;
    private readonly TValue? _value;

    /// <summary>
    /// Gets whether this optional is defined (has been provided).
    /// </summary>
    public readonly bool IsDefined => _isDefined;

    /// <summary>
    /// Gets whether this optional is explicitly null.
    /// </summary>
    public readonly bool IsNull => _isNull;

    private Optional(bool isDefined, bool isNull)
    {
        _value = default;
        _isDefined = isDefined;
        _isNull = isNull;
    }

    private Optional(TValue value)
    {
        _isNull = false;
        _isDefined = true;
        _value = value;
    }

    /// <summary>
    /// Gets the value if it is available.
    /// </summary>
    public bool TryGetValue([NotNullWhen(true)] out TValue? value)
    {
        // This returns false for Undefined, for Null, and for a value built from a null reference,
        // such as an implicit conversion of a null string. In that last case the optional is
        // defined but yields no value.
        if (IsDefined && !IsNull && _value is not null)
        {
            value = _value;
            return true;
        }

        value = default;
        return false;
    }

    /// <summary>
    /// Creates an Optional from a non-nullable value.
    /// </summary>
    public static Optional<TValue> Create(TValue value)
        => new(value);

    /// <summary>
    /// Implicit conversion from a value to an Optional.
    /// </summary>
    public static implicit operator Optional<TValue>(TValue value)
        => Create(value);

    /// <summary>
    /// Creates an Optional from a nullable object with an undefined constant.
    /// Used for parameters/request building.
    /// </summary>
    public static Optional<TValue> Create(TValue value, TValue undefinedConstant)
    {
        // Null takes precedence over the sentinel. A null input becomes Null even when
        // undefinedConstant is itself null.
        if (value is null)
        {
            return Null;
        }

        // The sentinel is compared with Equals on the value. For example, with a sentinel of -1,
        // an input of -1 gives Undefined and an input of 5 gives a defined 5.
        if (value.Equals(undefinedConstant))
        {
            return Undefined;
        }

        return new Optional<TValue>(value);
    }

    /// <summary>
    /// Creates an Optional from a nullable struct with an undefined constant.
    /// </summary>
    public static Optional<TValue> Create<TArg>(TArg? arg, TValue undefinedConstant) where TArg : struct, TValue
    {
        // A nullable struct with no value maps to an explicit Null, not to Undefined.
        if (!arg.HasValue)
        {
            return Null;
        }

        if (arg.Value.Equals(undefinedConstant))
        {
            return Undefined;
        }

        return new Optional<TValue>(arg.Value);
    }

    /// <summary>
    /// Creates an Optional from a reference type with an undefined constant.
    /// </summary>
    public static Optional<TValue> Create<TArg>(TArg? arg, TArg undefinedConstant, Func<TArg, TValue> conversion)
    {
        // The conversion runs only for non-null values that differ from the sentinel. It is never
        // called for Null or Undefined.
        if (arg is null)
        {
            return Null;
        }

        if (arg.Equals(undefinedConstant))
        {
            return Undefined;
        }

        return new Optional<TValue>(conversion(arg));
    }
}
