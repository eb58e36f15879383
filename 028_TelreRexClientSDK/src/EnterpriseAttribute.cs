using System;

namespace TelreRex.Client.SDK;

/// <summary>
/// Marks settings (a type or a property) that the enterprise server's values override.
/// </summary>
[AttributeUsage(AttributeTargets.Class | AttributeTargets.Property)]
public sealed class EnterpriseAttribute : Attribute
{
}
