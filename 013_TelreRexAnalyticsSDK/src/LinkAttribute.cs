/*
 * Attributes that link their target to another Type, one kind for settings and one for draw
 * settings. The linked type must not be null.
 */
using System;

namespace TelreRex.Analytics.SDK;

public abstract class LinkAttribute : Attribute
{
    public Type Type { get; }

    protected LinkAttribute(Type type) {
        Type = type ?? throw new ArgumentNullException(nameof(type));
    }
}

public class SettingsLinkAttribute : LinkAttribute
{
    public SettingsLinkAttribute(Type type) : base(type) { }
}

public class DrawSettingsLinkAttribute : LinkAttribute
{
    public DrawSettingsLinkAttribute(Type type) : base(type) { }
}
