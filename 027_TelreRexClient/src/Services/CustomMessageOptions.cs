using ToastNotifications.Core;

namespace TelreRex.Client.Services;

/// <summary>
/// A toast's behaviour with the height that its view may take at most.
/// </summary>
public sealed class CustomMessageOptions : MessageOptions
{
    public double MaxHeight { get; set; } = double.PositiveInfinity;
}
