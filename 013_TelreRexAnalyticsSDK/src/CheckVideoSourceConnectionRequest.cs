namespace TelreRex.Analytics.SDK;

/// <summary>
/// Source defaults to empty rather than null.
/// </summary>
public sealed class CheckVideoSourceConnectionRequest
{
	/// <summary>
	/// URI подключения видеоканала
	/// </summary>
	public string Source { get; set; } = string.Empty;
}
