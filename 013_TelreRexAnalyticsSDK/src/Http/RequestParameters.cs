/*
 * Connection settings for SDK requests, holding the server address, timeout and user; the user
 * defaults to the anonymous user.
 */
using System;

using JetBrains.Annotations;

namespace TelreRex.Analytics.SDK.Http
{
    [PublicAPI]
    public class RequestParameters
    {
        public Uri ServerAddress { get; set; }
        public TimeSpan Timeout { get; set; }

        /// <summary>
        /// Returns a modified copy: it copies the three properties first and then lets setter edit
        /// the copy, so the original instance stays unchanged.
        /// </summary>
        public RequestParameters With(Action<RequestParameters> setter)
        {
            var result = new RequestParameters
            {
                ServerAddress = ServerAddress,
                User = User,
                Timeout = Timeout
            };
            setter(result);
            return result;
        }

        public IUser User { get; set; } = AnonymousUser.User;
    }
}
