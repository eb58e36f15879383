/*
 * Request, made on behalf of an authorized user, that carries the name of a new car organization.
 */
using JetBrains.Annotations;

namespace TelreRex.Analytics.Core
{
    public class AddCarOrganization : AuthorizedRequest
    {
        public AddCarOrganization([NotNull] AuthorizedUser user) : base(user)
        {
        }

        public string Name { get; set; }
    }
}
