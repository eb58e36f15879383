/*
 * Splits an account name into domain and user, trying the backslash form before the at-sign form;
 * with neither separator past position 0 it returns false, an empty domain and the whole input.
 */
namespace TelreRex.Enterprise.Domain.Shared;

public static class DomainHelper
{
    public static bool TryGetDomain(string userName, out string domain, out string userNameWithoutDomain)
    {
        // 1) NTLM
        int index = userName.LastIndexOf('\\');
        if (index > 0)
        {
            domain = userName[..index];
            userNameWithoutDomain = userName[(index + 1)..];
            return true;
        }

        // 2) UPN
        index = userName.LastIndexOf('@');
        if (index > 0)
        {
            userNameWithoutDomain = userName[..index];

            int dotIndex = userName.LastIndexOf('.');
            if (dotIndex > index)
            {
                domain = userName[(index + 1)..dotIndex];
                return true;
            }

            domain = userName[(index + 1)..];
            return true;
        }

        domain = string.Empty;
        userNameWithoutDomain = userName;
        return false;
    }
}
