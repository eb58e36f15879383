using TelreRex.Client.SDK;

namespace TelreRex.IntegrationV1;

/// <summary>
/// Output pin of a channel, switched through the server by a user who may control the camera.
/// </summary>
public sealed class GpioOutPin(PinProperties pin, Marker marker, int index, DominationServerChannel owner)
	: GpioPin(pin, marker, index, owner), ICameraOutPin
{
	public bool HasControlPermission => owner.CanControlCamera;

	public Task SetStateAsync(bool newState, CancellationToken cancellationToken) =>
		owner.Channel.SwitchOutPinAsync(Index, newState, _ => { }, cancellationToken);

	protected override string GetDefaultName() => "Выход";
}
