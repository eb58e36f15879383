/*
 * Mutable settings for a user to be created: a name, a password and an access level, with no
 * validation here.
 */
using TelreRex.Enterprise.Domain.Shared.Security;

namespace TelreRex.Configurator.SDK.Models
{
    // ReSharper disable once UnusedType.Global
    public class NewUserSettings
    {
        public string Name { get; set; }
        public string Password { get; set; }
        public AccessLevel AccessLevel { get; set; }
    }
}
