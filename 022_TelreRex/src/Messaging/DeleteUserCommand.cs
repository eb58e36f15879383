namespace TelreRex.Messaging
{
    /// <summary>
    /// Represents a command to delete an existing user from the server
    /// Versions from January 22 2009 use a different search method to identify the user and will thus cease to work with via the DeleteUserCommand (instead, use one of its children)
    /// Array of bytes: [pack[1] value], [length of string command (pack[2] == pack[3])], [command], [command parameter], [empty data]
    /// </summary>
    internal abstract class DeleteUserCommand : StringCommand
    {
        /// <summary>
        /// Subclasses supply the text that picks the user, either by numeric ID or by guid, under
        /// the DELETE command.
        /// </summary>
        protected DeleteUserCommand() { }

        internal override StringCommands Command { get; } = StringCommands.DELETE;
    }
}
