// Stand-in for TelreRex.ConsoleWindow.CommandDescription: a command the console lists for the user.
namespace TelreRex.ConsoleWindow;

public class CommandDescription
{
	public CommandDescription(string commandName)
	{
		CommandName = commandName;
		CommandSignature = commandName;
	}

	public string CommandName { get; }

	public string CommandSignature { get; set; }

	public string? Description { get; set; }

	public override string ToString() => Description is null ? CommandSignature : $"{CommandSignature} - {Description}";
}
