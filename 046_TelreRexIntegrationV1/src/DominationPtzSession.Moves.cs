namespace TelreRex.IntegrationV1;

/// <summary>
/// The camera moves: each is sent without waiting, and a failure reaches only Diagnostic.
/// </summary>
public sealed partial class DominationPtzSession
{
	public void Stop() => Try(_session.Stop);

	public void Left() => Try(_session.Left);

	public void Right() => Try(_session.Right);

	public void Up() => Try(_session.Up);

	public void Down() => Try(_session.Down);

	public void UpLeft() => Try(_session.UpLeft);

	public void UpRight() => Try(_session.UpRight);

	public void DownLeft() => Try(_session.DownLeft);

	public void DownRight() => Try(_session.DownRight);

	public void ZoomIn() => Try(_session.ZoomIn);

	public void ZoomOut() => Try(_session.ZoomOut);

	public void FocusIn() => Try(_session.FocusIn);

	public void FocusOut() => Try(_session.FocusOut);
}
