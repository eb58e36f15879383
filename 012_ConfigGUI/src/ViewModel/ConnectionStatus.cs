/*
 * Immutable pair of a connection status kind and its display text; the constructor rejects values
 * that are not defined members of ConnectionStatusType.
 */
using System.ComponentModel;
using JetBrains.Annotations;

namespace ConfigGUI.ViewModel;

public sealed class ConnectionStatus
{
    public ConnectionStatus(ConnectionStatusType type, [NotNull]string text)
    {
        // For example, an out-of-range integer cast to the enum throws
        // InvalidEnumArgumentException.
        if (!Enum.IsDefined(typeof(ConnectionStatusType), type))
            throw new InvalidEnumArgumentException(nameof(type), (int)type, typeof(ConnectionStatusType));

        Type = type;
        Text = text;
    }

    public string Text { get; }

    public ConnectionStatusType Type { get; }
}
