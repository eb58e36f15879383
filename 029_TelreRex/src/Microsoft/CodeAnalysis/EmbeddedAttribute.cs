#pragma warning disable CS1591 // for documentation

using System;

namespace Microsoft.CodeAnalysis
{
    /// <summary>
    /// Marker attribute for types embedded in this assembly.
    /// </summary>
    internal sealed class EmbeddedAttribute : Attribute
    {
        public EmbeddedAttribute()
        {
        }
    }
}

#pragma warning restore CS1591
