namespace TelreRex.Client.SDK;

/// <summary>
/// Describes a kind of widget: its name and description as the workspace editor lists them, the tag
/// that the widget factory finds its plug-in by, its icon, and how to make a new widget.
/// </summary>
public abstract class WidgetDescriptor
{
    protected WidgetDescriptor(string name, string description, string tag)
    {
        Name = name ?? throw new ArgumentNullException(nameof(name));
        Description = description ?? throw new ArgumentNullException(nameof(description));
        Tag = tag ?? throw new ArgumentNullException(nameof(tag));
    }

    public string Name { get; }

    public string Description { get; }

    public string Tag { get; }

    public abstract Type WidgetType { get; }

    /// <summary>
    /// The icon's name, "Pack.Kind" (e.g. "Material.Star").
    /// </summary>
    public abstract string IconName { get; }

    public abstract Widget CreateWidget();

    /// <summary>
    /// Offered to every user; a widget that is not is offered only with the beta features on.
    /// </summary>
    public virtual bool IsPubliclyVisible => true;

    /// <summary>
    /// Offered only while the client is connected to the enterprise server.
    /// </summary>
    public virtual bool OnlyEnterprise => false;

    public override string ToString() => Name;
}
