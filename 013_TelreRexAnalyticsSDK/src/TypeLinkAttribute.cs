/*
 * Attribute holding a required Type; passing null throws ArgumentNullException.
 */
using System;

namespace TelreRex.Analytics.SDK
{
    public class TypeLinkAttribute : System.Attribute
    {
        public Type Type { get; }

        public TypeLinkAttribute(Type type) => Type = type ?? throw new ArgumentNullException(nameof(type));
    }
}
