/*
 * Represents a fixed set of application exit codes as private subclasses of an abstract base, each
 * returning a constant integer from ExitCode, and reachable only through the static properties.
 */
namespace TelreRex.Configurator.SDK;

public abstract class AppExitCode
{
    public abstract int ExitCode { get; }
    public override string ToString()
    {
        // For example, Error formats as ExitCode=3.
        return $"ExitCode={ExitCode}";
    }
    
    /// <summary>
    /// Each read builds a new instance, so two reads are never the same reference; compare ExitCode
    /// values instead.
    /// </summary>
    public static AppExitCode Unknown => new UnknownExitCode();
    public static AppExitCode UserRequest => new UserRequestExitCode();
    public static AppExitCode NotAuthorized => new NotAuthorizedExitCode();
    public static AppExitCode Error => new ErrorExitCode();
    public static AppExitCode SessionEnding => new SessionEndingExitCode();

    private class UnknownExitCode : AppExitCode
    {
        /// <summary>
        /// Has no initializer, so it reports 0.
        /// </summary>
        public override int ExitCode { get; }
    }

    private class UserRequestExitCode : AppExitCode
    {
        public override int ExitCode { get; } = 1;
    }

    private class NotAuthorizedExitCode : AppExitCode
    {
        public override int ExitCode { get; } = 2;
    }

    private class ErrorExitCode : AppExitCode
    {
        public override int ExitCode { get; } = 3;
    }

    private class SessionEndingExitCode : AppExitCode
    {
        public override int ExitCode { get; } = 4;
    }
}
