/*
 * CarOrganizationRequest extends the add request with an Id that addresses an existing
 * organization, while CarOrganization is the plain Id-and-name record.
 */
using JetBrains.Annotations;

namespace TelreRex.Analytics.Core
{
    public class CarOrganizationRequest : AddCarOrganization
    {
        public CarOrganizationRequest([NotNull] AuthorizedUser user) : base(user)
        {
        }

        public Guid Id { get; set; }
    }

    public class CarOrganization
    {
        public Guid Id { get; set; }

        public string Name { get; set; }
    }
}
