/*
 * Identifies a gamepad by Guid and name, with IEquatable equality between markers.
 */
namespace TelreRex.Client.SDK.GamePad;

public interface IGamePadMarker : IEquatable<IGamePadMarker> {
    Guid Id { get; }
    string Name { get; }
}
