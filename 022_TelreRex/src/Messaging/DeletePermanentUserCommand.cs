using JetBrains.Annotations;

namespace TelreRex.Messaging
{
    /// <summary>
    /// Command to delete a permanent-type user
    /// </summary>
    internal class DeletePermanentUserCommand : DeleteUserCommand
    {
        /// <param name="userID">User ID</param>
        public DeletePermanentUserCommand(int userID)
        {
            UserID = userID;
        }

        /// <summary>
        /// Corresponding user ID
        /// </summary>
        public int UserID { get; }

        /// <summary>
        /// Example: ID 5 gives: user 5.
        /// </summary>
        protected override string GetText(int protocolVersion) => $"user {UserID}";
    }
}
