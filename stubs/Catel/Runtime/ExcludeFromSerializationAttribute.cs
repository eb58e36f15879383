// Stands in for Catel's Catel.Runtime.Serialization.ExcludeFromSerializationAttribute.
using System;

namespace Catel.Runtime.Serialization;

[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
public class ExcludeFromSerializationAttribute : Attribute
{
}
