/*
 * Reads login options from tokens of the form user:, pwd:, pwdEnc: and enterprise:, plus a
 * -on_relogin flag, and builds such strings for a restarted process. Parse splits one command line
 * into tokens, and the constructor fills the properties once. The Try methods then turn those
 * strings into a Credential or an EnterpriseConnectionInfo.
 */
using TelreRex.Client.Models;
using System.Diagnostics.CodeAnalysis;
using System.Security.Cryptography;
using System.Text.RegularExpressions;

namespace TelreRex.Client;

public class CommandLineArguments : ICommandLineArguments
{
    private const string UserNameParamPrefix = "user:";
    private const string PasswordParamPrefix = "pwd:";
    private const string EncryptedPasswordParamPrefix = "pwdEnc:";
    private const string EnterpriseAddressParamPrefix = "enterprise:";
    private const string AfterReloginPrefix = "-on_relogin";

    public bool AfterRelogin { get; }
    public string? Login { get; private set; }
    public string? Password { get; private set; }
    public string? EnterpriseServerAddress { get; private set; }

    internal CommandLineArguments(string[] commandLineArgs)
    {
        // The flag must match a whole token, ignoring case. Each prefixed option below takes only
        // the first token that starts with it. A pwdEnc: token never matches "pwd:", because the
        // fourth character differs.
        AfterRelogin = commandLineArgs.Any(s => string.Equals(s, AfterReloginPrefix, StringComparison.OrdinalIgnoreCase));
        var userPart = commandLineArgs.FirstOrDefault(p => p.StartsWith(UserNameParamPrefix));
        var passwordPart = commandLineArgs.FirstOrDefault(p => p.StartsWith(PasswordParamPrefix));
        var encryptedPasswordPart = commandLineArgs.FirstOrDefault(p => p.StartsWith(EncryptedPasswordParamPrefix));
        var enterprisePart = commandLineArgs.FirstOrDefault(p => p.StartsWith(EnterpriseAddressParamPrefix));

        Login = userPart?.Substring(UserNameParamPrefix.Length).Trim('"');
        // A pwdEnc: value that decrypts wins. If it is absent or fails to decrypt, the plain pwd:
        // value is used; with neither, Password stays null.
        Password = TryDecryptPassword(encryptedPasswordPart?.Substring(EncryptedPasswordParamPrefix.Length).Trim('"')) ?? passwordPart?.Substring(PasswordParamPrefix.Length).Trim('"');
        EnterpriseServerAddress = enterprisePart?.Substring(EnterpriseAddressParamPrefix.Length).Trim('"');
    }

    public bool TryGetCredentials([NotNullWhen(true)] out Credential? credential)
    {
        // Credentials are offered only when no enterprise address is set; a non-blank address
        // makes this return false even with user and password present.
        if (string.IsNullOrWhiteSpace(EnterpriseServerAddress) && Credential.TryCreate(Login, Password, out credential))
        {
            return true;
        }

        credential = null;

        return false;
    }

    public static string BuildReloginArguments(string? userName, string? password)
    {
        var inputArgumentsPart = GenerateFirstArgument(userName, password);
        var arg = $"{inputArgumentsPart}{AfterReloginPrefix}";

        return arg.Trim();
    }

    /// <summary>
    /// Null input and values that EncryptedStorage rejects with CryptographicException or
    /// FormatException give null, so the plain password is tried next; other exceptions propagate.
    /// </summary>
    private static string? TryDecryptPassword(string? password)
    {
        if (password == null)
        {
            return null;
        }

        var storage = new EncryptedStorage();

        try
        {
            return storage.Decrypt(password);
        }
        catch (CryptographicException)
        {
            return null;
        }
        catch (FormatException)
        {
            return null;
        }
    }

    private static string GenerateFirstArgument(string? userName, string? password)
    {
        // Only two empty strings give no part, while nulls still produce tokens. For "bob" and "x"
        // the result is user:"bob" pwdEnc:<cipher> with a trailing space before the next option.
        if (userName == string.Empty && password == string.Empty)
        {
            return string.Empty;
        }

        var userArg = "\"" + userName + "\"";

        var encryptedStorage = new EncryptedStorage();
        var encryptedPassword = encryptedStorage.Encrypt(password);
        var passArg = $"{EncryptedPasswordParamPrefix}{encryptedPassword ?? ""}";

        var arg = $"{UserNameParamPrefix}{userArg} {passArg} ";

        return arg;
    }

    public static string BuildEnterpriseLoginArguments(string? userName, string? password, Uri enterpriseServerAddress)
    {
        var inputArgumentsPart = GenerateFirstArgument(userName, password);

        // Escaping keeps spaces and quotes out of the token, so the splitter cannot cut it;
        // TryGetEnterpriseConnectionInfo unescapes it.
        var arg = $"{inputArgumentsPart}{EnterpriseAddressParamPrefix}{Uri.EscapeDataString(enterpriseServerAddress.ToString())}";

        return arg.Trim();
    }

    internal static CommandLineArguments Parse(string commandLine)
    {
        var args = ParseArguments(commandLine, ignoreFirstArgument: true);
        var result = new CommandLineArguments(args);

        return result;
    }

    private static string[] ParseArguments(string commandLine, bool ignoreFirstArgument = false)
    {
        // Splits on spaces followed by an even number of quotes, that is, spaces outside quotes.
        // The line app.exe user:"a b" gives app.exe and user:"a b". The trim turns the second into
        // user:"a b, and the constructor strips the remaining quote.
        var spaceOutsideQuotes = new System.Text.RegularExpressions.Regex("[ ](?=(?:[^\"]*\"[^\"]*\")*[^\"]*$)", RegexOptions.Multiline);

        var result = spaceOutsideQuotes.Split(commandLine).Select(x => x.Trim('"'));

        if (ignoreFirstArgument)
        {
            result = result.Skip(1);
        }

        return result.ToArray();
    }

    public bool TryGetEnterpriseConnectionInfo([NotNullWhen(true)] out EnterpriseConnectionInfo? enterpriseConnectionInfo)
    {
        enterpriseConnectionInfo = null;

        // Fails with no address or when the unescaped text is not an absolute URI; Login and
        // Password are passed on even if null.
        if (EnterpriseServerAddress == null
            || !Uri.TryCreate(Uri.UnescapeDataString(EnterpriseServerAddress), UriKind.Absolute, out var address))
        {
            return false;
        }

        var isCreate = EnterpriseConnectionInfo.TryCreate(address, Login, Password, out enterpriseConnectionInfo);

        return isCreate;
    }
}
