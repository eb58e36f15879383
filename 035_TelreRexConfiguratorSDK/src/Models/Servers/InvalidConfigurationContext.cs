/*
 * Keeps the error message and raw text of a configuration that could not be used; ToString puts
 * them on two lines.
 */
namespace TelreRex.Configurator.SDK.Models.Servers;

public class InvalidConfigurationContext
{
	public string? JunkSettingForTheNextTryToConnect { get; set; }
	public string ErrorMessage { get; }
	public string RawConfiguration { get; }

	public InvalidConfigurationContext(string errorMessage, string rawConfiguration)
	{
		this.ErrorMessage = errorMessage;
		this.RawConfiguration = rawConfiguration;
	}

	public override string ToString()
	{
		return ErrorMessage + Environment.NewLine + RawConfiguration;
	}
}
