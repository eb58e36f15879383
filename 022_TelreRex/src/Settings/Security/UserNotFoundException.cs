/*
 * Exception for a user lookup that failed; it keeps the requested name and id and puts both into
 * its message, and the protected constructor supports runtime serialization.
 */
using System;
using System.Runtime.Serialization;

namespace TelreRex.Settings.Security
{
    public class UserNotFoundException : Exception
    {
        public string UserName { get; }
        public int UserId { get; }

        public UserNotFoundException(string userName, int userId)
            : base($"User '{userName}' with id={userId} hasn't been found")
        {
            UserName = userName;
            UserId = userId;
        }

        protected UserNotFoundException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
