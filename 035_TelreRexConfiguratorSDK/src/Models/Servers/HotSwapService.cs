/*
 * Forwards hot-swap disk commands and queries to a server, and exposes a case ID, drive count and
 * value read once at construction.
 */
namespace TelreRex.Configurator.SDK.Models.Servers;

public class HotSwapService : IHotSwapService
{
	private readonly TelreRexServer _server;

	public int CaseId { get; }

	public int HotSwapDrivesCount { get; }

	public int MptNum { get; }

	public HotSwapService(TelreRexServer server)
	{
		_server = server ?? throw new ArgumentNullException(nameof(server));
		// The case ID is derived once from the model feature string; see CalcCaseId.
		this.CaseId = CalcCaseId(server.Settings.ModelFeature);
		this.HotSwapDrivesCount = server.Settings.HotSwapDrivesCount;
		this.MptNum = server.Archive.Storage.MptNum;
	}

	public void Enable(int diskIndex)
	{
		_server.EnableDisk(diskIndex);
	}

	public void Disable(int diskIndex)
	{
		_server.DisableDisk(diskIndex);
	}

	public Task<DisksStates> GetDisksStatesAsync(CancellationToken cancellationToken)
	{
		return _server.GetDisksStatesAsync(cancellationToken);
	}

	/// <summary>
	/// Null or empty gives 0; the first character must be the digit 1, and the second digit is
	/// returned; for example, "13" gives 3, while "23", "1" and "1x" give -1.
	/// </summary>
	internal static int CalcCaseId(string modelFeature)
	{
		if (string.IsNullOrEmpty(modelFeature))
			return 0;
		if (!int.TryParse(modelFeature[0].ToString(), out int firstCharAsNumber)
			|| firstCharAsNumber != 1)
			return -1;

		if (modelFeature.Length < 2 || !int.TryParse(modelFeature[1].ToString(), out int secondCharAsNumber))
			return -1;

		return secondCharAsNumber;
	}
}
