using JetBrains.Annotations;
using TelreRex.Enterprise.Domain.Shared;
using System;

namespace TelreRex.Messaging
{
    /// <summary>
    /// Command to delete a temporary user which was accessed with the help of refresh server token via "approve device again" feature
    /// </summary>
    internal class DeleteApprovedUserCommand : DeleteUserCommand
    {
        /// <param name="userID">User ID</param>
        public DeleteApprovedUserCommand(UserId userID)
        {
            UserID = userID;
        }

        /// <summary>
        /// Corresponding user ID
        /// </summary>
        public UserId UserID { get; }

        /// <summary>
        /// The ID bytes are written as lowercase hex in quotes. For example, the bytes 0xAB 0x01
        /// give "ab01".
        /// </summary>
        protected override string GetText(int protocolVersion) => $"guid \"{Convert.ToHexString(UserID.ToByteArray()).ToLowerInvariant()}\"";
    }
}
