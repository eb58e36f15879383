namespace TelreRex.Client
{
    /// <summary>
    /// The programs that the client starts beside itself (the client settings), one copy each.
    /// </summary>
    public interface IProcessManagerService
    {
        /// <summary>
        /// The client settings program (TelreRex.ClientSettings).
        /// </summary>
        ManagedProcess ClientSettingsProcess { get; }

        /// <summary>
        /// Brings the running program's window to the front.
        /// </summary>
        void FocusProcess(ManagedProcess process);

        /// <summary>
        /// Starts the program with administrator rights (it changes machine settings), with the
        /// given arguments or none.
        /// </summary>
        void RunProcessAsAdmin(ManagedProcess process, string arguments);
    }
}
